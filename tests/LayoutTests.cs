/*
 * Tests that save, load and edit layouts, single zones and layout options, working through the
 * shared application the fixture keeps. Most tests build state with menu commands, save it under
 * the user folder, sometimes rewrite the saved XML, load it again and compare what comes back.
 * NewZoneWithControl, Frames and Dummy find the dummy control a zone holds, and its fill colour
 * marks it after a load. Two tests start a second program in an AppDomain of their own and read
 * back one result string through SetData and GetData. Tests remove the zones they add and put
 * changed options back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Lanralin;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Layouts, zones and options on disk: every file goes to the test's user folder, and a test
	/// that loads a layout loads one saved from the current state.
	/// </summary>
	[Collection("Program")]
	public class LayoutTests
	{
		/// <summary>
		/// Shared by every class in the Program collection, so xUnit never runs these tests in
		/// parallel with one another.
		/// </summary>
		private readonly AppFixture F;

		public LayoutTests(AppFixture fixture)
		{
			F = fixture;
		}

		private static string LayoutPath
		{
			// Same file name that SaveLayoutFromTheMenuAndLoadItBringsEveryPartBack builds by hand
			// for the file the SaveLayout menu command writes.
			get { return UserFile("layout.ace"); }
		}

		private static string UserFile(string name)
		{
			// Every file name the tests use resolves under AceFile.Instance.UserAppData.
			return Path.Combine(AceFile.Instance.UserAppData, name);
		}

		/// <summary>A new selected zone with one notebook; its page shows a floating dummy control.</summary>
		private IxnelixNotebook NewZoneWithControl(Color fill)
		{
			// NewZone makes the new zone the selected one, so the next line reads the zone just
			// added.
			F.App.NewZone();
			IxnelixZone zone = F.App.ZoneCollection.SelectedZone;
			zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
			// AddWindow leaves one notebook, so index 0 is the one just added.
			IxnelixNotebook notebook = zone.WindowViewCollection[0].IxnelixNotebook;
			notebook.MenuClick("AceButton", "NewFloatingControl", "Solvelin.Ace.UI.DummyIxnelixControl");
			// The fill colour is the only mark that tells this control apart after a load has
			// rebuilt it.
			Dummy(notebook).FillColor = fill;
			return notebook;
		}

		private static IEnumerable<IxnelixFrameWin> Frames(IxnelixNotebook notebook)
		{
			// Only the selected page's frames are searched, so a caller must select the page that
			// holds the control first.
			return notebook.PageViewCollection.SelectedPageView.IxnelixMesh.AceFrameWinCollection.Cast<IxnelixFrameWin>();
		}

		private static DummyIxnelixControl Dummy(IxnelixNotebook notebook)
		{
			// Returns the first frame whose article shows a DummyIxnelixControl, or null when none
			// does; callers dereference the result, so a missing control fails as a
			// NullReferenceException.
			foreach (IxnelixFrameWin frame in Frames(notebook))
			{
				IxnelixArticle article = frame.IxnelixSplitterPanel.Control as IxnelixArticle;
				if (article != null && article.GetSelectedControl() is DummyIxnelixControl)
					return (DummyIxnelixControl)article.GetSelectedControl();
			}
			return null;
		}

		private void RemoveZone(IxnelixZone zone)
		{
			zone.Remove(true);
		}

		[Fact]
		public void SaveLayoutFromTheMenuAndLoadItBringsEveryPartBack()
		{
			string path = UserFile("layout.ace");
			F.Run(() =>
			{
				IxnelixNotebook notebook = NewZoneWithControl(Color.Green);
				// Taken before the save so the loaded frame can be compared with it.
				Rectangle frame = Frames(notebook).First().Bounds;
				// The new page becomes the selected one, which is why page 0 is selected again
				// before the dummy is looked up.
				notebook.MenuClick("AceButton", "NewPage", "");
				notebook.Caption = "שמורה";
				int zones = F.App.ZoneCollection.Count;

				notebook.MenuClick("AceButton", "SaveLayout", "");
				// The load replaces the running notebooks rather than adding to them: the zone
				// count is unchanged and the old notebook is disposed.
				Assert.True(F.App.LoadLayout(path));

				Assert.Equal(zones, F.App.ZoneCollection.Count);
				IxnelixZone zone = F.App.ZoneCollection.SelectedZone;
				// The zone that was selected when saved, the last one added, is selected again
				// after the load.
				Assert.Same(F.App.ZoneCollection[zones - 1], zone);
				IxnelixNotebook loaded = zone.WindowViewCollection[0].IxnelixNotebook;
				Assert.NotSame(notebook, loaded);
				Assert.True(notebook.IsDisposed);
				Assert.True(loaded.Visible);
				Assert.Equal("שמורה", loaded.Caption);
				Assert.Equal(2, loaded.PageViewCollection.Count);
				loaded.PageViewCollection.SelectedPageView = loaded.PageViewCollection[0];
				Assert.Equal(Color.Green, Dummy(loaded).FillColor);
				IxnelixFrameWin loadedFrame = Frames(loaded).First();
				Assert.Equal(frame, loadedFrame.Bounds);
				// The splitter panel sits 5 pixels inside its frame on each side: a 300 x 200
				// frame gives a panel at (5, 5) sized 290 x 190.
				Assert.Equal(new Rectangle(5, 5, frame.Width - 10, frame.Height - 10), loadedFrame.IxnelixSplitterPanel.Bounds);
				RemoveZone(zone);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ADrawnPanelComesBackWithItsToolOnItsPagesStrip()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = NewZoneWithControl(Color.Green);
				// The tool opens as a drawn panel on the selected page, not as a frame.
				notebook.MenuClick("Main", "OpenTool", "SysStatistic");
				notebook.MenuClick("AceButton", "SaveLayout", "");
				Assert.True(F.App.LoadLayout(UserFile("layout.ace")));

				IxnelixZone zone = F.App.ZoneCollection.SelectedZone;
				IxnelixPage page = zone.WindowViewCollection[0].IxnelixNotebook.PageViewCollection.SelectedPageView.IxnelixPage;
				DrawnPanel panel = page.DrawnPanelCollection.Cast<DrawnPanel>().Single();
				Assert.IsType<SysStatistic>(panel.AceArticle.GetSelectedControl());
				// its button on the strip at the left edge stands upright
				ToolStripItem button = page.DrawnPanelsToolStrip.Items.OfType<DrawnPanelToolStripItem>().Single();
				// A button taller than wide is how the test checks that it stands upright.
				Assert.True(button.Width < button.Height);
				button.PerformClick();
				// Clicking the strip button is what opens the panel that came back from the file.
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
				RemoveZone(zone);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SaveZoneWritesTheZoneAndLoadSingleZoneAddsItAsANewZone()
		{
			string path = UserFile("zone-test.zone");
			F.Run(() =>
			{
				IxnelixNotebook notebook = NewZoneWithControl(Color.Red);
				IxnelixZone zone = F.App.ZoneCollection.SelectedZone;
				zone.Caption = "אזור שמור";
				// The zone goes to its own file before it is removed, so the only copy left is on
				// disk.
				F.App.SaveZone(zone, path);
				RemoveZone(zone);
				// A save with true drops the controls no page shows, as
				// SaveLayoutWithCleanOrphansDropsTheControlsNoPageShows checks, so the red control
				// found later must come from the zone file.
				F.App.SaveLayout(true, null);
				int zones = F.App.ZoneCollection.Count;

				F.App.LoadSingleZone(path);

				// LoadSingleZone adds a zone rather than replacing the layout: one more than
				// before, and it becomes the selected zone.
				Assert.Equal(zones + 1, F.App.ZoneCollection.Count);
				IxnelixZone loaded = F.App.ZoneCollection.SelectedZone;
				Assert.Equal("אזור שמור", loaded.Caption);
				IxnelixNotebook book = loaded.WindowViewCollection[0].IxnelixNotebook;
				Assert.True(book.Visible);
				Assert.NotEmpty(Frames(book));
				Assert.Equal(Color.Red, Dummy(book).FillColor);
				RemoveZone(loaded);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void LoadingShowsTheProgressWindowAndLoadsAgainWithoutLazyLoading()
		{
			F.Run(() =>
			{
				bool shown = false;
				AceApplicationEventHandler loading = delegate(object sender, AceApplicationEventArgs e)
				{
					// Visibility is read during the LoadingLayout event, while the load is under
					// way; after the load the window must be hidden again.
					if (e.EventType == AceApplicationEventType.LoadingLayout)
						shown = ProgressWin.Instance.Visible;
				};
				NewZoneWithControl(Color.Blue);
				F.App.SaveLayout(false, LayoutPath);
				F.App.AceApplicationEvent += loading;
				try
				{
					Assert.True(F.App.LoadLayout(LayoutPath));
					Assert.True(shown);
					Assert.False(ProgressWin.Instance.Visible);
					shown = false;
					// The second load runs without lazy loading; the finally block turns it back
					// on and removes the handler, even when an assert fails.
					F.App.LazyLoading = false;
					Assert.True(F.App.LoadLayout(LayoutPath));
					Assert.True(shown);
				}
				finally
				{
					F.App.LazyLoading = true;
					F.App.AceApplicationEvent -= loading;
				}
				IxnelixZone zone = F.App.ZoneCollection.SelectedZone;
				Assert.Equal(Color.Blue, Dummy(zone.WindowViewCollection[0].IxnelixNotebook).FillColor);
				// Neither load may leave a disposed notebook in the application's window list.
				Assert.All(F.App.WindowCollection, notebook => Assert.False(notebook.IsDisposed));
				zone.Remove(true);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void LoadEmptyLayoutLeavesOneZoneWithOneNotebook()
		{
			F.Run(() =>
			{
				// Saved first so the last line can bring the current layout back after the empty
				// one.
				F.App.SaveLayout(false, LayoutPath);
				IxnelixNotebook notebook = F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook;
				// LoadEmptyLayout disposes every running notebook and leaves a single zone,
				// selected, with one visible notebook holding one page and one tray form.
				notebook.MenuClick("AceButton", "LoadEmptyLayout", "");
				Assert.True(notebook.IsDisposed);
				IxnelixZone zone = Assert.Single(F.App.ZoneCollection);
				Assert.Same(zone, F.App.ZoneCollection.SelectedZone);
				IxnelixNotebook empty = Assert.Single(zone.WindowViewCollection).IxnelixNotebook;
				Assert.True(empty.Visible);
				Assert.Single(empty.PageViewCollection);
				Assert.Single(empty.OwnedForms.OfType<IxnelixTrayForm>());
				Assert.True(F.App.LoadLayout(LayoutPath));
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SendLayoutSavesTheLayoutAndHandsItToTheDesktop()
		{
			F.Run(() => F.App.SaveLayout(false, LayoutPath));
			// The file is deleted so that finding it again proves SendLayout saved the layout
			// itself.
			File.Delete(LayoutPath);
			try
			{
				string line = F.Run(() =>
				{
					F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook.MenuClick("AceButton", "SendLayout", "");
					// The predicate accepts any list box, so the first one in the error console is
					// read and its last line is the newest message.
					ListBox list = AppFixture.Find<ListBox>(F.App.ErrorConsole, l => true);
					return (string)list.Items[list.Items.Count - 1];
				});
				Assert.True(File.Exists(LayoutPath));
				// no mail program here: the hand-off to the desktop is reported
				Assert.Contains("mailto:?subject=Ixnelix&attachment=" + Uri.EscapeDataString(LayoutPath), line);
			}
			finally
			{
				// Messages are pumped for a second before the console's message is cleared and the
				// console is closed, so the next test starts with no console open.
				F.Pump(1000);
				F.Run(() =>
				{
					F.App.ErrorMessage(null);
					F.App.ErrorConsole.Close();
				});
			}
		}

		[Fact]
		public void AdjustLayoutToScreenFitsNotebooksSavedOnOtherScreensToTheCurrentOnes()
		{
			F.Run(() =>
			{
				NewZoneWithControl(Color.Blue);
				F.App.SaveLayout(false, LayoutPath);
				XmlDocument doc = new XmlDocument();
				doc.Load(LayoutPath);
				foreach (XmlElement screen in doc.SelectNodes("//Solvelin.Ace.UI.AceScreen"))
				{
					// Every saved screen is rewritten as one 4000 x 3000 screen, so the file
					// describes a screen setup different from the current one.
					screen.SetAttribute("Bounds", "0, 0, 4000, 3000");
					screen.SetAttribute("WorkingArea", "0, 0, 4000, 3000");
				}
				XmlNodeList views = doc.SelectNodes("//Solvelin.Ace.UI.IxnelixNotebookView");
				((XmlElement)views[views.Count - 1]).SetAttribute("Bounds", "0, 0, 2000, 3000");
				// a notebook of the first zone was saved on a second screen, which is not here now
				XmlElement second = (XmlElement)doc.SelectSingleNode("//Solvelin.Ace.UI.AceScreen").CloneNode(true);
				// The copy lies right of the first one, from x 4000, where the first zone's
				// notebook is placed next.
				second.SetAttribute("Bounds", "4000, 0, 4000, 3000");
				second.SetAttribute("WorkingArea", "4000, 0, 4000, 3000");
				doc.SelectSingleNode("//Solvelin.Ace.UI.AceScreen").ParentNode.AppendChild(second);
				((XmlElement)views[0]).SetAttribute("Bounds", "4000, 0, 2000, 3000");
				string edited = UserFile("screens.ace");
				doc.Save(edited);
				// The edited copy is loaded so the file in LayoutPath stays as saved.
				Assert.True(F.App.LoadLayout(edited));

				IxnelixNotebookView view = F.App.ZoneCollection.SelectedZone.WindowViewCollection[0];
				// Loading alone keeps the saved bounds; only the menu command fits them.
				Assert.Equal(new Rectangle(0, 0, 2000, 3000), view.Bounds);
				view.IxnelixNotebook.MenuClick("AceButton", "AdjustLayoutToScreen", "");
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				// The notebook covered half of its saved screen, so it gets half of the current
				// working area: a 1920-pixel wide area gives a width of 960.
				Rectangle half = new Rectangle(area.X, area.Y, (int)Math.Round(0.5 * area.Width), area.Height);
				Assert.Equal(half, view.Bounds);
				Assert.Equal(half, view.IxnelixNotebook.Bounds);
				// The first zone's notebook, saved on the screen at x 4000, is fitted to the same
				// half of the primary screen.
				Assert.Equal(half, F.App.ZoneCollection[0].WindowViewCollection[0].Bounds);
				// the layout now fits these screens: adjusting again changes nothing
				view.IxnelixNotebook.MenuClick("AceButton", "AdjustLayoutToScreen", "");
				Assert.Equal(half, view.Bounds);

				// Loads the layout saved before the edits, then removes the zone
				// NewZoneWithControl added.
				Assert.True(F.App.LoadLayout(LayoutPath));
				F.App.ZoneCollection.SelectedZone.Remove(true);
			});
			Assert.Empty(F.Errors);
		}

		/// <summary>
		/// A layout saved with a notebook in each of two zones on a second screen that is not here now,
		/// started in a program of its own: the notebook of the selected zone at start, and the other
		/// on a switch to its zone, stand where the menu command that fits the layout would put them.
		/// </summary>
		[Fact]
		public void StartFitsALayoutSavedOnMoreScreensToTheCurrentOnes()
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// A screen right of the primary one and twice its size, which the running machine is
			// taken not to have.
			Rectangle far = new Rectangle(area.Right, 0, 2 * area.Width, 2 * area.Height);
			// The notebook sits 200 pixels in from that screen's corner and is half the primary
			// area in size, which is a quarter of the far screen.
			Rectangle saved = new Rectangle(far.X + 200, 200, area.Width / 2, area.Height / 2);
			F.Run(() =>
			{
				IxnelixZone shown = ZoneTests.OpenZone(F, 1);
				IxnelixZone other = ZoneTests.OpenZone(F, 1);
				// The first zone is switched back to, so it is the selected zone in the saved
				// file.
				shown.SwitchTo();
				F.App.SaveLayout(false, LayoutPath);
				ZoneTests.CloseZones(F, shown, other);
				XmlDocument doc = new XmlDocument();
				doc.Load(LayoutPath);
				foreach (XmlElement zone in doc.SelectNodes("//Solvelin.Ace.UI.IxnelixZone"))
				{
					// Every zone but the two opened here is removed from the file, so the started
					// program has exactly these two zones, at index 0 and 1.
					if (zone.GetAttribute("Id") != shown.Id && zone.GetAttribute("Id") != other.Id)
						zone.ParentNode.RemoveChild(zone);
				}
				XmlElement screen = (XmlElement)doc.SelectSingleNode("//Solvelin.Ace.UI.AceScreen");
				XmlElement second = (XmlElement)screen.ParentNode.AppendChild(screen.CloneNode(true));
				// RectangleConverter writes the rectangle in the invariant form the layout file
				// uses.
				second.SetAttribute("Bounds", new RectangleConverter().ConvertToInvariantString(far));
				second.SetAttribute("WorkingArea", new RectangleConverter().ConvertToInvariantString(far));
				foreach (XmlElement view in doc.SelectNodes("//Solvelin.Ace.UI.IxnelixNotebookView"))
				{
					// The view names its notebook by Id, and the notebook element with that Id
					// carries the LastKnownBounds.
					XmlElement notebook = (XmlElement)doc.SelectSingleNode("//Solvelin.Ace.UI.IxnelixNotebook[@Id='" + view.GetAttribute("IxnelixNotebook") + "']");
					view.SetAttribute("Bounds", new RectangleConverter().ConvertToInvariantString(saved));
					notebook.SetAttribute("LastKnownBounds", new RectangleConverter().ConvertToInvariantString(saved));
					// no caption to set: the notebook loads its saved properties when first shown
					view.RemoveAttribute("Caption");
				}
				doc.Save(LayoutPath);
			});
			// The new domain takes the current setup information, so the fixture created in it
			// starts a program of its own that reads the edited file.
			AppDomain domain = AppDomain.CreateDomain("Screens", null, AppDomain.CurrentDomain.SetupInformation);
			domain.DoCallBack(StartAndSwitchZones);
			File.Delete(LayoutPath);
			// The layout is scaled from the far screen onto the primary area: with an area of 1920
			// x 1040 at (0, 0), saved is (2120, 200, 960, 520) and fitted is (200, 200, 480, 260).
			Rectangle fitted = new Rectangle(area.X + 200, area.Y + 200, (int)Math.Round(area.Width / 4.0), (int)Math.Round(area.Height / 4.0));
			// Both notebooks are expected at the same fitted bounds, and the started program must
			// report no errors.
			Assert.Equal(string.Format("{0} {0} 0 errors", fitted), domain.GetData("result"));
		}

		private static void StartAndSwitchZones()
		{
			AppFixture f = new AppFixture();
			string result = f.Run(() =>
			{
				// Zone 0 is the zone selected at start; zone 1 is only reached by the switch
				// below.
				IxnelixNotebook shown = f.App.ZoneCollection[0].WindowViewCollection[0].IxnelixNotebook;
				IxnelixNotebook other = f.App.ZoneCollection[1].WindowViewCollection[0].IxnelixNotebook;
				// Read before the switch, as the notebook stood when the program came up.
				string atStart = shown.Bounds.ToString();
				// The getzone command with argument "1" switches to the second zone, which is when
				// its notebook gets its place.
				shown.MenuClick("AceButton", "getzone", "1");
				return atStart + " " + other.Bounds;
			});
			// Domain data is the only way the result leaves this AppDomain; the test in the first
			// domain reads it with GetData.
			AppDomain.CurrentDomain.SetData("result", string.Format("{0} {1} errors", result, f.Errors.Count));
			f.Dispose();
		}

		[Fact]
		public void SaveLayoutWithCleanOrphansDropsTheControlsNoPageShows()
		{
			F.Run(() =>
			{
				DummyIxnelixControl orphan = new DummyIxnelixControl();
				// Added to the loaded controls without being put on any page, so no page shows it.
				AceControlsManager.Instance.LoadedControls.Add(orphan);
				IxnelixNotebook notebook = NewZoneWithControl(Color.Blue);
				F.App.SaveLayout(false, LayoutPath);
				// A save with false still writes the orphan.
				Assert.Contains(orphan.Id, File.ReadAllText(LayoutPath));

				// A save with true leaves the orphan out of the file, takes it off LoadedControls
				// and disposes it, while the control shown on a page stays in the file.
				F.App.SaveLayout(true, LayoutPath);
				string xml = File.ReadAllText(LayoutPath);
				Assert.DoesNotContain(orphan.Id, xml);
				Assert.Contains(Dummy(notebook).Id, xml);
				Assert.DoesNotContain(orphan, AceControlsManager.Instance.LoadedControls);
				Assert.True(orphan.IsDisposed);
				F.App.ZoneCollection.SelectedZone.Remove(true);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ExtraWindowsComeBackWhereTheyWereLeft()
		{
			ExtraWindow window = null, back = null;
			F.Run(() =>
			{
				window = new ExtraWindow();
				// Ready status and Show come before the bounds and the add, so the collection
				// holds a shown window at known bounds.
				window.WindowStatus = ExtraWindow.Status.Ready;
				window.Show();
				window.Bounds = new Rectangle(120, 140, 320, 210);
				F.App.ExtraWindowCollection.Add(window);
			});
			// the windows are mapped before they are closed again, and the layout settles
			F.Pump(1200);
			F.Run(() =>
			{
				F.App.SaveLayout(false, LayoutPath);
				// The load replaces the window with a new one, so the old object ends disposed and
				// ShowWindows shows the loaded one.
				Assert.True(F.App.LoadLayout(LayoutPath));
				F.App.ExtraWindowCollection.ShowWindows();
			});
			F.Pump(1200);
			F.Run(() =>
			{
				Assert.True(window.IsDisposed);
				back = Assert.Single(F.App.ExtraWindowCollection);
				Assert.True(back.Visible);
				// The loaded window comes back at the bounds it was saved with.
				Assert.Equal(new Rectangle(120, 140, 320, 210), back.Bounds);
				F.App.ExtraWindowCollection.CloseAndClearAll();
				Assert.True(back.IsDisposed);
				// Saved again with no extra window, so later loads in other tests do not bring it
				// back.
				F.App.SaveLayout(false, LayoutPath);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ExitAsksToSaveAChangedLayoutAndCancelKeepsTheProgramRunning()
		{
			F.Run(() => F.App.SaveLayout(false, LayoutPath));
			// The write time shows whether the exit wrote the layout.
			DateTime saved = File.GetLastWriteTimeUtc(LayoutPath);
			F.Run(() =>
			{
				// The test needs SaveOnExit at Prompt, the setting that asks before saving; Dirty
				// marks the layout as changed so the exit asks.
				Assert.Equal(SaveOnExit.Prompt, F.App.Options.LayoutOptions.SaveOnExit);
				F.App.Dirty = true;
			});
			// The cancel answer is given to the exit prompt; RunAnswering must return 0.
			Assert.Equal(0, F.RunAnswering(() => F.App.AceBar.MenuClick("AceButton", "Exit", ""), "בטל"));
			F.Pump();
			// The program keeps running and the layout file is not written.
			Assert.False(F.Run(() => F.App.AceBar.IsDisposed));
			Assert.Equal(saved, File.GetLastWriteTimeUtc(LayoutPath));
		}

		/// <summary>
		/// Exit from the menu, in the program started again in a domain of its own: a page and then a
		/// notebook added from the menu after a save each bring the save prompt, and with two
		/// notebooks in the zone the message loop ends with no error and the notebooks disposed.
		/// </summary>
		[Fact]
		public void ExitAsksAfterANewPageOrNotebookAndEndsTheProgramWithTwoNotebooks()
		{
			// Exit ends the program's message loop, so it runs in a program started in a new
			// AppDomain and reports one result string.
			AppDomain domain = AppDomain.CreateDomain("Exit", null, AppDomain.CurrentDomain.SetupInformation);
			domain.DoCallBack(ExitWithTwoNotebooks);
			Assert.Equal("0 unanswered, ended, 0 errors, 2 notebooks disposed", domain.GetData("result"));
		}

		private static void ExitWithTwoNotebooks()
		{
			AppFixture f = new AppFixture();
			// A temporary file, so the saves here leave the user folder's layout alone.
			string saved = Path.Combine(Path.GetTempPath(), "exit-test.ace");
			// The notebook is read once and used for both exits, since the first exit is cancelled
			// and leaves it open.
			IxnelixNotebook book = f.Run(() => f.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook);
			// a page added from the menu after a save brings the prompt; cancelled, the program goes on
			f.Run(() =>
			{
				f.App.SaveLayout(false, saved);
				book.MenuClick("AceButton", "NewPage", "");
			});
			// The count RunAnswering returns is summed into unanswered, which the outer test
			// expects to be 0.
			int unanswered = f.RunAnswering(() => book.MenuClick("AceButton", "Exit", ""), "בטל");
			// so does a notebook; answered "no", the program ends
			List<IxnelixNotebook> notebooks = f.Run(() =>
			{
				f.App.SaveLayout(false, saved);
				// The save comes before the new notebook, so the added notebook is the change the
				// prompt is about.
				book.MenuClick("AceButton", "zone:AddWindow", "");
				// Both notebooks are listed now, so their disposal can be counted after the exit.
				return f.App.ZoneCollection.SelectedZone.WindowViewCollection.Cast<IxnelixNotebookView>().Select(v => v.IxnelixNotebook).ToList();
			});
			// This answer declines saving, and the exit goes on to end the program.
			unanswered += f.RunAnswering(() => book.MenuClick("AceButton", "Exit", ""), "לא");
			File.Delete(saved);
			// Ended waits up to 10000 ms for the message loop to end; the string must match the
			// one the outer test expects.
			AppDomain.CurrentDomain.SetData("result", string.Format("{0} unanswered, {1}, {2} errors, {3} notebooks disposed", unanswered,
				f.Ended(10000) ? "ended" : "running", f.Errors.Count, notebooks.Count(n => n.IsDisposed)));
		}

		[Fact]
		public void SavingWithBackupsKeepsThePreviousLayoutsUpToMaxNumOfFilesOldestOutFirst()
		{
			string folder = UserFile("Backup");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			// 100 files with last-write times one minute apart, so old0 is the oldest and old99
			// the newest.
			for (int i = 0; i < 100; i++)
			{
				string file = Path.Combine(folder, "old" + i + ".ace");
				File.WriteAllText(file, "");
				File.SetLastWriteTime(file, new DateTime(2020, 1, 1).AddMinutes(i));
			}
			F.Run(() =>
			{
				LayoutOptions options = F.App.Options.LayoutOptions;
				// Saved before backups are turned on, so a previous layout exists when the
				// backed-up saves run.
				F.App.SaveLayout(false, LayoutPath);
				options.SaveLayoutBackups = true;
				options.MaxNumOfFiles = 5;
				try
				{
					F.App.SaveLayout(false, LayoutPath);
					F.App.SaveLayout(false, LayoutPath);
				}
				finally
				{
					options.SaveLayoutBackups = false;
					// Backups are turned off again in finally, and one more save leaves a layout
					// written without them.
					F.App.SaveLayout(false, LayoutPath);
				}
			});
			string[] files = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
			Directory.Delete(folder, true);
			// 100 old files, less old0 and old1, plus the two layout_ backups written by the two
			// backed-up saves, give 100.
			Assert.Equal(100, files.Length);
			Assert.DoesNotContain("old0.ace", files);
			Assert.DoesNotContain("old1.ace", files);
			Assert.Contains("old2.ace", files);
			Assert.Equal(2, files.Count(f => f.StartsWith("layout_") && f.EndsWith(".ace")));
		}

		[Fact]
		public void TheToolbarOrderFileArrangesTheItemsOfAControlsToolbar()
		{
			// The toolbar order file is read from the run folder, not from the user folder.
			Assert.Equal(Path.Combine(AceFile.Instance.RunDir, "toolbars.layout.ace"), ToolBarsManager.ToolbarsLayoutFilename);
			XmlDocument order = new XmlDocument();
			// The order is keyed by the control's type name, then the toolbar name, then the item
			// text.
			order.LoadXml("<ToolBars><Solvelin.Ace.UI.DummyIxnelixControl><AceToolBar name=\"כללי\"><ToolStripItem>\"Locked\"</ToolStripItem></AceToolBar></Solvelin.Ace.UI.DummyIxnelixControl></ToolBars>");
			// The manager's document is swapped for this one and put back in finally, so other
			// tests see the usual order.
			XmlDocument old = ToolBarsManager.XmlDocument;
			ToolBarsManager.XmlDocument = order;
			try
			{
				IxnelixNotebook notebook = F.Run(() => NewZoneWithControl(Color.Blue));
				// Pumped between the two runs so the control's toolbars exist before they are
				// arranged.
				F.Pump();
				F.Run(() =>
				{
					IxnelixArticle article = (IxnelixArticle)Frames(notebook).First().IxnelixSplitterPanel.Control;
					AceToolBar bar = article.CurrentControlView.ToolBarCollection["כללי"];
					IxnelixControlPanel.GetIxnelixControlPanel((Control)article.GetSelectedControl()).LayoutToolbars();
					// After LayoutToolbars the named item comes first, then one item with empty
					// text.
					Assert.Equal(new[] { "Locked", "" }, bar.Items.Cast<ToolStripItem>().Select(i => i.Text));
				});
			}
			finally
			{
				ToolBarsManager.XmlDocument = old;
				F.Run(() => F.App.ZoneCollection.SelectedZone.Remove(true));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AControlThatCanNoLongerBeBuiltLoadsAsAPlaceholderAndIsSavedBackUnchanged()
		{
			F.Run(() =>
			{
				string id = Dummy(NewZoneWithControl(Color.Blue)).Id;
				F.App.SaveLayout(false, LayoutPath);
				XmlDocument doc = new XmlDocument();
				doc.Load(LayoutPath);
				// Selects the saved element of the control with this Id under LoadedControls,
				// whatever its type element is called.
				string xpath = "//LoadedControls/*/*[@Id='" + id + "']";
				XmlElement saved = (XmlElement)doc.SelectSingleNode(xpath);
				// A type name that no code builds, carrying every attribute of the saved control
				// and one Locked child.
				XmlElement gone = doc.CreateElement("Solvelin.Ace.UI.RemovedControl");
				foreach (XmlAttribute attribute in saved.Attributes)
					gone.SetAttribute(attribute.Name, attribute.Value);
				gone.InnerXml = "<Locked Value=\"True\" />";
				saved.ParentNode.ReplaceChild(gone, saved);
				string edited = UserFile("removed.ace");
				doc.Save(edited);
				Assert.True(F.App.LoadLayout(edited));

				IxnelixNotebook notebook = F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook;
				IxnelixArticle article = (IxnelixArticle)Frames(notebook).First().IxnelixSplitterPanel.Control;
				// An IxnelixErrorControl takes the control's place in its article and keeps the
				// name of the type it could not build.
				IxnelixErrorControl placeholder = Assert.IsType<IxnelixErrorControl>(article.GetSelectedControl());
				Assert.Equal("Solvelin.Ace.UI.RemovedControl", placeholder.FailedControlName);
				Assert.StartsWith("This control is here in place of Solvelin.Ace.UI.RemovedControl.", AppFixture.Find<Label>(placeholder, l => true).Text);
				F.App.SaveLayout(false, edited);
				doc.Load(edited);
				// Saving the placeholder writes back the element it was loaded from, attribute for
				// attribute and child for child.
				Assert.Equal(gone.OuterXml, doc.SelectSingleNode(xpath).OuterXml);

				// The layout saved before the edit is loaded again and the zone removed.
				Assert.True(F.App.LoadLayout(LayoutPath));
				F.App.ZoneCollection.SelectedZone.Remove(true);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ANewerTemplateInTemplatesUpgradeUpgradesTheSavedControlOnLoad()
		{
			string template = UserFile(Path.Combine("Templates", "upgrade-test.template"));
			// The upgrade copy sits in Templates/Upgrade under the template's name with __1 added.
			string upgrade = UserFile(Path.Combine("Templates", "Upgrade", "upgrade-test__1.template"));
			F.Run(() =>
			{
				IxnelixNotebook notebook = NewZoneWithControl(Color.Yellow);
				// The template records the control while it is yellow.
				AceControlsManager.Instance.SaveAsTemplate(Dummy(notebook), "upgrade-test.template", true);
				notebook.MenuClick("AceButton", "OpenFloatingTemplate", "upgrade-test.template");
			});
			try
			{
				F.Run(() =>
				{
					IxnelixNotebook notebook = F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook;
					// The control opened from the template is the one whose TemplateFile is set;
					// the dummy made by NewZoneWithControl has none.
					DummyIxnelixControl opened = Frames(notebook).Select(f => ((IxnelixArticle)f.IxnelixSplitterPanel.Control).GetSelectedControl()).OfType<DummyIxnelixControl>().Single(c => c.TemplateFile != null);
					// The blue saved in the layout differs from the template's yellow, so the load
					// must take its values from the upgrade template.
					opened.FillColor = Color.Blue;
					F.App.SaveLayout(false, LayoutPath);
					Directory.CreateDirectory(Path.GetDirectoryName(upgrade));
					File.Copy(template, upgrade, true);
					// The copy gets a last-write time one minute ahead of now, so it counts as
					// newer than the template.
					File.SetLastWriteTime(upgrade, DateTime.Now.AddMinutes(1));
					string id = opened.Id;
					Assert.True(F.App.LoadLayout(LayoutPath));

					// The upgraded control keeps the Id it was saved with.
					DummyIxnelixControl upgraded = (DummyIxnelixControl)AceControlsManager.Instance.LoadedControls.Single(c => c.Id == id);
					Assert.Equal(Color.Yellow, upgraded.FillColor);
					Assert.Equal("upgrade-test__1.template", upgraded.TemplateFile);
				});
			}
			finally
			{
				// Both template files are deleted, the zone removed and the layout saved with true
				// even when an assert fails, so no template control stays for later tests.
				File.Delete(upgrade);
				File.Delete(template);
				F.Run(() =>
				{
					F.App.ZoneCollection.SelectedZone.Remove(true);
					F.App.SaveLayout(true, LayoutPath);
				});
			}
			Assert.Empty(F.Errors);
		}
	}
}

