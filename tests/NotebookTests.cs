/*
 * Tests for notebooks: naming, menus, closing, details notebooks, cloning, undo and redo by key,
 * help, status, clock, the hosted ticker, and application events that reach controls. Each test
 * opens a zone of its own with ZoneTests.OpenZone and closes it in a finally block, and any option
 * it changes is set back there. Keys reach a notebook through Press, which calls the notebook's
 * ProcessKey as a key press would, and prompts are answered through RunAnswering. EventsProbe
 * records the events it is notified of, and BarTicker is a control type registered only by the
 * ticker test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Notebooks (B1-B9, B21-B25), undo and redo through the keys (F8) and the application events
	/// that reach the controls (L1). Each test works in a zone of its own.
	/// </summary>
	[Collection("Program")]
	public class NotebookTests
	{
		private readonly AppFixture F;

		public NotebookTests(AppFixture fixture)
		{
			F = fixture;
		}

		private IxnelixNotebook Book(IxnelixZone zone, int i)
		{
			// The notebook of the zone's i-th window view.
			return zone.WindowViewCollection[i].IxnelixNotebook;
		}

		/// <summary>The key goes to the notebook as a key press does (ProcessCmdKey).</summary>
		private static bool Press(IxnelixNotebook book, Keys keys)
		{
			// The message only carries the notebook's handle; the key itself goes to ProcessKey,
			// whose return tells whether the notebook handled it.
			Message msg = Message.Create(book.Handle, 0x100, IntPtr.Zero, IntPtr.Zero);
			return book.ProcessKey(ref msg, keys);
		}

		private static List<string> Texts(ToolStripItemCollection items)
		{
			// Only menu items are listed, so separators and hosted controls drop out.
			return items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToList();
		}

		[Fact]
		public void RenameShowsTheNameInTheTitle()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					// The part of the answer before => ends up as the caption once confirmed; the
					// second answer is cancelled and leaves the caption as it was.
					F.RunAnswering(() => book.MenuClick("AceButton", "Rename", ""), "יומן=>אישור");
					Assert.Equal("יומן", book.Caption);
					// The window text joins the application caption, the zone caption after a
					// fixed word and the notebook caption with " - ".
					Assert.Equal(F.App.Caption + " - אזור " + zone.Caption + " - יומן", book.Text);
					F.RunAnswering(() => book.MenuClick("AceButton", "Rename", ""), "אחר=>ביטול");
					Assert.Equal("יומן", book.Caption);
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void HorizontalMenuShowsTheItemsBeforeTheColonAndTheAppMenuShowsAll()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					// The first item of the menu strip is the application menu, which holds every
					// group.
					ToolStripMenuItem appMenu = (ToolStripMenuItem)book.MainMenuStrip.Items[0];
					Assert.Contains("אזורים", Texts(book.MainMenuStrip.Items));
					Assert.DoesNotContain("קובץ", Texts(book.MainMenuStrip.Items));
					Assert.Contains("אזורים", Texts(appMenu.DropDownItems));
					Assert.Contains("קובץ", Texts(appMenu.DropDownItems));
					// No item of the application menu is a bare colon.
					Assert.DoesNotContain(":", Texts(appMenu.DropDownItems));

					// The command toggles the horizontal menu: the first click hides the groups
					// from the strip, while the application menu keeps them; the second click puts
					// them back.
					book.MenuClick("AceButton", "HorizontalMenu", "");
					Assert.False(book.HasHorizontalMenu);
					Assert.DoesNotContain("אזורים", Texts(book.MainMenuStrip.Items));
					appMenu = (ToolStripMenuItem)book.MainMenuStrip.Items[0];
					Assert.Contains("אזורים", Texts(appMenu.DropDownItems));

					book.MenuClick("AceButton", "HorizontalMenu", "");
					Assert.Contains("אזורים", Texts(book.MainMenuStrip.Items));
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AppMenuItemClickRunsItsCommand()
		{
			IxnelixZone zone = null, added = null;
			F.Run(() =>
			{
				zone = ZoneTests.OpenZone(F, 1);
				IxnelixNotebook book = Book(zone, 0);
				ToolStripMenuItem appMenu = (ToolStripMenuItem)book.MainMenuStrip.Items[0];
				ToolStripMenuItem zones = appMenu.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "אזורים");
				// Both menus are opened, as a user would, before the item is clicked.
				appMenu.ShowDropDown();
				zones.ShowDropDown();
				ToolStripMenuItem newZone = zones.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "אזור חדש");
				newZone.PerformClick();
				added = F.App.ZoneCollection.SelectedZone;
				appMenu.HideDropDown();
			});
			// The zone added by the command and the test's own zone are closed in a second run.
			F.Run(() => ZoneTests.CloseZones(F, added, zone));
			Assert.NotSame(zone, added);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void PropertiesAndStyleAndTheSystemMenuItemShowTheNotebook()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					book.MenuClick("AceButton", "Properties", "");
					Assert.Same(book, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					// Cleared so that the next check shows the system menu message selects the
					// notebook again.
					F.App.ObjectBrowser.PropertyGrid.SelectedObject = null;

					Message m = Message.Create(book.Handle, 0x112, (IntPtr)1, IntPtr.Zero);
					// WndProc is protected, so the message goes in through reflection.
					typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(book, new object[] { m });
					Assert.Same(book, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					F.App.ObjectBrowser.FindForm().Hide();

					string styled = null;
					// The Style command does not return while its modal dialog is open, so this
					// timer, ticking in that dialog's message loop, records the dialog's title and
					// closes it.
					Timer timer = new Timer { Interval = 100 };
					timer.Tick += delegate
					{
						Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
						if (dialog == null)
							return;
						styled = dialog.Text;
						dialog.Close();
					};
					timer.Start();
					book.MenuClick("AceButton", "Style", "");
					timer.Dispose();
					Assert.StartsWith("סגנון", styled);
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void CloseFollowsAllowWindowCloseAndThePromptsButtons()
		{
			int exits = 0;
			// Cancelling BeforeExit keeps the program running when the exit answer is chosen, and
			// the count shows the exit was asked for once.
			CancelEventHandler noExit = (s, e) => { exits++; e.Cancel = true; };
			F.Run(() =>
			{
				IxnelixApplicationOptions options = F.App.Options;
				AllowWindowClose allow = options.AllowWindowClose;
				F.App.BeforeExit += noExit;
				IxnelixZone zone = ZoneTests.OpenZone(F, 3);
				try
				{
					IxnelixNotebook book = Book(zone, 2);
					options.AllowWindowClose = AllowWindowClose.No;
					// With AllowWindowClose at No, Close leaves all three notebooks and the closed
					// one stays visible.
					book.Close();
					Assert.Equal(3, zone.WindowViewCollection.Count);
					Assert.True(book.Visible);

					options.AllowWindowClose = AllowWindowClose.Prompt;
					// With Prompt, the cancel answer keeps the notebook; the close-this-notebook
					// answer disposes it and leaves two.
					Assert.Equal(0, F.RunAnswering(() => book.Close(), "ביטול"));
					Assert.Equal(3, zone.WindowViewCollection.Count);
					Assert.True(book.Visible);

					Assert.Equal(0, F.RunAnswering(() => book.Close(), "סגור דפדפת זו"));
					Assert.Equal(2, zone.WindowViewCollection.Count);
					Assert.True(book.IsDisposed);

					// The exit answer raises BeforeExit, which noExit cancels.
					Assert.Equal(0, F.RunAnswering(() => Book(zone, 1).Close(), "צא מהתוכנה"));
					Assert.Equal(1, exits);

					options.AllowWindowClose = AllowWindowClose.Yes;
					book = Book(zone, 0);
					// With Yes, Close disposes the notebook with no prompt, leaving one notebook.
					book.Close();
					Assert.Single(zone.WindowViewCollection);
					Assert.True(book.IsDisposed);
				}
				finally
				{
					options.AllowWindowClose = allow;
					F.App.BeforeExit -= noExit;
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DetailsNotebooksCloseWithoutAPromptOnEscAndAreLeftOutOfTheLayout()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					for (int i = 0; i < 2; i++)
					{
						zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
						// The two added notebooks become details notebooks, so the zone holds one
						// plain and two details notebooks.
						Book(zone, i + 1).DetailsType = DetailsWindowType.Item;
					}
					// the tab header is hidden however a details notebook was made
					IxnelixNotebook made = new IxnelixNotebook();
					made.DetailsType = DetailsWindowType.Item;
					made.InternalAddPage(null, -1);
					IxnelixNotebook clone = Book(zone, 1).Clone();
					foreach (IxnelixNotebook detailsBook in new[] { Book(zone, 1), made, clone })
					{
						StdTabControl tabs = Ui.Get<StdTabControl>(detailsBook, "m_TabControl");
						// A hidden tab header leaves the whole client area for display, and that
						// must hold for a details notebook from the zone, one built by hand and a
						// clone.
						Assert.Equal(tabs.ClientRectangle, tabs.DisplayRectangle);
					}
					made.Dispose();
					clone.Dispose();
					XmlElement saved = zone.WindowViewCollection.GetXmlElement(new XmlDocument());
					// Of the three notebooks only the plain one is written.
					Assert.Equal(1, saved.ChildNodes.Count);

					// Escape on the plain notebook returns false, yet it closes one details
					// notebook with no prompt: three become two.
					Assert.False(Press(book, Keys.Escape));
					Assert.Equal(2, zone.WindowViewCollection.Count);

					IxnelixNotebook details = Book(zone, 1);
					// Called directly, not through RunAnswering, so the details notebook must
					// close without a prompt.
					details.Close();
					Assert.Single(zone.WindowViewCollection);
					Assert.True(details.IsDisposed);
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void MovingAndMaximisingAreUndoneByCtrlZAndRedoneByCtrlY()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					Rectangle start = book.Bounds;
					// Moved 20 right, 10 down and made 40 narrower and 30 shorter, so each undo
					// step can be told apart.
					Rectangle moved = new Rectangle(start.X + 20, start.Y + 10, start.Width - 40, start.Height - 30);
					book.Bounds = moved;
					// Moving the form also updates its view's bounds.
					Assert.Equal(moved, zone.WindowViewCollection[0].Bounds);

					book.MaximizeInScreen();
					Assert.Equal(Screen.PrimaryScreen.WorkingArea, book.Bounds);

					// Undo steps back through the history: maximised, then moved, then start; redo
					// goes forward one step to moved again.
					Assert.True(Press(book, Keys.Control | Keys.Z));
					Assert.Equal(moved, book.Bounds);
					Assert.True(Press(book, Keys.Control | Keys.Z));
					Assert.Equal(start, book.Bounds);
					Assert.True(Press(book, Keys.Control | Keys.Y));
					Assert.Equal(moved, book.Bounds);
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ZoneAndNotebookCommandsAreUndoneAndRedoneByTheKeys()
		{
			F.Run(() =>
			{
				IxnelixZone first = F.App.ZoneCollection.SelectedZone;
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				IxnelixNotebook book = Book(zone, 0);
				try
				{
					// NewWindowCommand
					zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					IxnelixNotebook added = Book(zone, 1);
					// The return value is not checked here; the state after the key is.
					Press(book, Keys.Control | Keys.Z);
					Assert.Single(zone.WindowViewCollection);
					// The undone notebook stays an object but is hidden; the redo puts a visible
					// notebook with one page back at index 1.
					Assert.False(added.Visible, "undone notebook hidden");
					Press(book, Keys.Control | Keys.Y);
					Assert.Equal(2, zone.WindowViewCollection.Count);
					added = Book(zone, 1);
					Assert.True(added.Visible, "redone notebook visible");
					Assert.Equal(1, added.PageViewCollection.Count);

					// RemoveWindowViewCommand
					F.App.Options.AllowWindowClose = AllowWindowClose.Yes;
					added.Close();
					Assert.Single(zone.WindowViewCollection);
					Press(book, Keys.Control | Keys.Z);
					Assert.Equal(2, zone.WindowViewCollection.Count);

					// NewPageCommand
					book.AddPage(null, -1);
					int pages = book.PageViewCollection.Count;
					Press(book, Keys.Control | Keys.Z);
					// Undoing NewPage takes away the page it added.
					Assert.Equal(pages - 1, book.PageViewCollection.Count);

					// NewZoneCommand
					book.MenuClick("AceButton", "NewZone", "");
					IxnelixZone newZone = F.App.ZoneCollection.SelectedZone;
					Press(book, Keys.Control | Keys.Z);
					Assert.DoesNotContain(newZone, F.App.ZoneCollection);
					// Undoing the new zone removes it and selects the zone that was selected
					// before; redo selects the new zone again.
					Assert.Same(zone, F.App.ZoneCollection.SelectedZone);
					Press(book, Keys.Control | Keys.Y);
					Assert.Same(newZone, F.App.ZoneCollection.SelectedZone);
					newZone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					Assert.True(Book(newZone, 0).Visible);
					newZone.Remove(true);

					// RemoveZoneCommand: the zone comes back with its notebooks
					int notebooks = zone.WindowViewCollection.Count;
					zone.Remove(true);
					Assert.DoesNotContain(zone, F.App.ZoneCollection);
					// The removed zone's notebooks are gone, so the key goes to a notebook of the
					// first zone.
					Press(first.WindowViewCollection[0].IxnelixNotebook, Keys.Control | Keys.Z);
					Assert.Contains(zone, F.App.ZoneCollection);
					Assert.Same(zone, F.App.ZoneCollection.SelectedZone);
					// The restored zone is selected again and has as many notebooks as before, the
					// first visible with one page.
					Assert.Equal(notebooks, zone.WindowViewCollection.Count);
					Assert.True(Book(zone, 0).Visible);
					Assert.Equal(1, Book(zone, 0).PageViewCollection.Count);
					// redone, the delete leaves a zone shown
					Press(Book(zone, 0), Keys.Control | Keys.Y);
					Assert.DoesNotContain(zone, F.App.ZoneCollection);
					// The first zone is selected and its notebook shown.
					Assert.Same(F.App.ZoneCollection[0], F.App.ZoneCollection.SelectedZone);
					Assert.True(F.App.ZoneCollection[0].WindowViewCollection[0].IxnelixNotebook.Visible);
				}
				finally
				{
					F.App.Options.AllowWindowClose = AllowWindowClose.Prompt;
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void F1AsksTheApplicationForHelp()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					// F1 is handled and shows a prompt that needs an answer; a plain letter key is
					// not handled.
					Assert.Equal(0, F.RunAnswering(() => Assert.True(Press(book, Keys.F1)), "אשר"));
					Assert.False(Press(book, Keys.A));
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void StatusItemMirrorsTheTrayStatusAndOpensAbout()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					((IxnelixMainForm)F.App.AceBar).SetTrayInfo("acetray.ico", "מחובר לשרת");
					StatusToolStripItem status = book.MainMenuStrip.Items.OfType<StatusToolStripItem>().Single();
					DateTime until = DateTime.Now.AddSeconds(2);
					// The tooltip is updated only while messages are pumped, so the loop pumps for
					// up to two seconds until the text shows.
					while (status.ToolTipText != "מחובר לשרת" && DateTime.Now < until)
						Application.DoEvents();
					Assert.Equal("מחובר לשרת", status.ToolTipText);
					Assert.NotNull(status.Image);
					// Clicking the item opens a window that waits for an answer.
					Assert.Equal(0, F.RunAnswering(() => status.PerformClick(), "המשך"));
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ClockShowsTheTimeAndDoubleClickShowsMemory()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					ToolStripClock clock = Book(zone, 0).MainMenuStrip.Items.OfType<ToolStripClock>().Single();
					DateTime shown;
					// Before the double click the label text parses as a date and time.
					Assert.True(DateTime.TryParse(clock.Label.Text, out shown));
					// OnDoubleClick is protected, so it is invoked through reflection.
					typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(clock.Label, new object[] { EventArgs.Empty });
					DateTime until = DateTime.Now.AddSeconds(2);
					// Pumps until the label stops parsing as a time, for at most two seconds; it
					// must then hold only digits and commas, such as 123,456.
					while (DateTime.TryParse(clock.Label.Text, out shown) && DateTime.Now < until)
						Application.DoEvents();
					Assert.Matches("^[0-9,]+$", clock.Label.Text);
				}
				finally
				{
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void CloneCopiesCaptionPagesAndTabs()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				IxnelixNotebook clone = null;
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					book.MenuClick("AceButton", "NewPage", "");
					// A non-default orientation, so the clone's value shows it was copied.
					book.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.TopRight;
					clone = book.Clone();
					Assert.Equal(book.Caption, clone.Caption);
					Assert.Equal(2, clone.PageViewCollection.Count);
					// The clone has its own pages, not the original's objects.
					Assert.NotSame(book.PageViewCollection[0].IxnelixPage, clone.PageViewCollection[0].IxnelixPage);
					Assert.Equal(Infragistics.Win.UltraWinTabs.TabOrientation.TopRight, clone.TabOrientation);

					// an orientation loaded before the tab control is made is the one it gets
					IxnelixNotebook made = new IxnelixNotebook();
					made.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.TopRight;
					made.InternalAddPage(null, -1);
					Assert.Equal(Infragistics.Win.UltraWinTabs.TabOrientation.TopRight, Ui.Get<StdTabControl>(made, "m_TabControl").TabOrientation);
					made.Dispose();
				}
				finally
				{
					if (clone != null)
						clone.Dispose();
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TickerIsHostedWhenABarTickerTypeIsRegisteredAndGoesWithTheNotebook()
		{
			F.Run(() =>
			{
				// The description's constructor is not public, so it is created through reflection
				// for BarTicker and added to the available types; the finally block removes it
				// again.
				IxnelixControlDescription description = (IxnelixControlDescription)Activator.CreateInstance(typeof(IxnelixControlDescription),
					BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { typeof(BarTicker) }, null);
				AceControlsManager.Instance.AvailableControlTypes.Add(description);
				IxnelixZone zone = null;
				IxnelixNotebook clone = null;
				try
				{
					zone = ZoneTests.OpenZone(F, 1);
					IxnelixNotebook book = Book(zone, 0);
					// With the type registered, a new notebook hosts a BarTicker in its menu
					// strip.
					BarTicker ticker = (BarTicker)book.MainMenuStrip.Items.OfType<ToolStripControlHost>().Single(h => h.Control is BarTicker).Control;
					ticker.Symbols = "TA35;TA125";

					XmlElement saved = book.GetXmlElement(new XmlDocument());
					// The Saveable Symbols value is written into the notebook's XML under the
					// ticker's type name.
					Assert.Contains("TA35;TA125", saved.SelectSingleNode("Solvelin.Ace.UI.BarTicker").OuterXml);

					book.MenuClick("AceButton", "zone:AddWindow", "");
					// A notebook added from the menu and a clone must each host their own ticker
					// with the same symbols.
					clone = book.Clone();
					foreach (IxnelixNotebook copy in new[] { Book(zone, 1), clone })
					{
						// Each copy is shown before its ticker is read.
						copy.Show();
						BarTicker copied = (BarTicker)copy.MainMenuStrip.Items.OfType<ToolStripControlHost>().Single(h => h.Control is BarTicker).Control;
						Assert.Equal("TA35;TA125", copied.Symbols);
					}
				}
				finally
				{
					AceControlsManager.Instance.AvailableControlTypes.Remove(description);
					if (clone != null)
						clone.Dispose();
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ZoneAndNotebookEventsReachTheControls()
		{
			F.Run(() =>
			{
				IxnelixZone zone = null;
				// The probe is made before the zone opens, so it is notified of the zone's
				// creation and of its removal when CloseZones runs, before the checks.
				using (EventsProbe probe = new EventsProbe())
				{
					try
					{
						zone = ZoneTests.OpenZone(F, 1);
					}
					finally
					{
						ZoneTests.CloseZones(F, zone);
					}
					Assert.Contains(AceApplicationEventType.ZoneCreated, probe.Events);
					Assert.Contains(AceApplicationEventType.SelectedZoneChanged, probe.Events);
					Assert.Contains(AceApplicationEventType.WindowCreated, probe.Events);
					Assert.Contains(AceApplicationEventType.WindowAddedToZone, probe.Events);
					Assert.Contains(AceApplicationEventType.WindowRemovedFromZone, probe.Events);
				}
			});
			Assert.Empty(F.Errors);
		}
	}

	/// <summary>A control that records the application events it is notified of.</summary>
	[IxnelixControl("EventsProbe")]
	public class EventsProbe : IxnelixControlBase
	{
		/// <summary>
		/// Filled in the order notifications arrive; duplicates are kept.
		/// </summary>
		public readonly List<AceApplicationEventType> Events = new List<AceApplicationEventType>();

		public override void NotifyEvent(AceApplicationEventArgs args)
		{
			// Records the type of every event it is notified of, and nothing else.
			Events.Add(args.EventType);
		}
	}
}

namespace Solvelin.Ace.UI
{
	/// <summary>A stand-in for the menu bar ticker that notebooks host when a type of this name is registered.</summary>
	[IxnelixControl("BarTicker")]
	public class BarTicker : IxnelixControlBase
	{
		/// <summary>
		/// Saveable is what puts Symbols into the saved notebook XML and brings it back into added
		/// notebooks and clones.
		/// </summary>
		[Saveable]
		public string Symbols { get; set; }
	}
}
