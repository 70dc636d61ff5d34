/*
 * Drives zone commands as a user would: through MenuClick on the home notebook, on a zone, or on a
 * notebook in a zone. Most commands are issued twice, once from the zone's own menu and once in
 * their "zone:" form from a notebook's menu. Tests that need zones build them with OpenZone or the
 * NewZone command and pass them to CloseZones in a finally block. CloseZones removes them and
 * switches back to the first zone, so Home is shown again for the next test. Bounds are checked
 * against the union of all screens, and MoveOff parks notebooks beyond that union to stand for
 * windows lying off screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Solvelin.Ace;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Zones (A1-A21): each test opens a zone of its own through the menu and removes it after.
	/// </summary>
	[Collection("Program")]
	public class ZoneTests
	{
		private readonly AppFixture F;

		public ZoneTests(AppFixture fixture)
		{
			F = fixture;
		}

		private IxnelixZoneCollection Zones
		{
			// Only read inside F.Run bodies.
			get { return F.App.ZoneCollection; }
		}

		/// <summary>The notebook the program started with: its menu reaches the application commands.</summary>
		private IxnelixNotebook Home
		{
			get { return F.App.WindowCollection[0]; }
		}

		/// <summary>A new zone from the menu "NewZone", with notebooks added by its menu "AddWindow".</summary>
		internal static IxnelixZone OpenZone(AppFixture f, int notebooks)
		{
			// NewZone selects the zone it creates, which is why the next line can take it from
			// SelectedZone; each loop pass adds one notebook with the BottomLeft argument, and a
			// count of 0 leaves the zone empty.
			f.App.WindowCollection[0].MenuClick("AceButton", "NewZone", "");
			IxnelixZone zone = f.App.ZoneCollection.SelectedZone;
			for (int i = 0; i < notebooks; i++)
				zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
			return zone;
		}

		/// <summary>Removes the zones a test opened and goes back to the first zone.</summary>
		internal static void CloseZones(AppFixture f, params IxnelixZone[] zones)
		{
			foreach (IxnelixZone zone in zones)
			{
				// Only zones still in the collection are removed, so a zone the test already
				// removed itself is skipped.
				if (f.App.ZoneCollection.Contains(zone))
					zone.Remove(true);
			}
			// Switching to the first zone is what makes Home visible again; the first test checks
			// this after its cleanup.
			f.App.ZoneCollection[0].SwitchTo();
		}

		private IxnelixNotebook Book(IxnelixZone zone, int i)
		{
			return zone.WindowViewCollection[i].IxnelixNotebook;
		}

		[Fact]
		public void NewZoneMenuAddsAnEmptySelectedZoneAndRefusesPastTheLimit()
		{
			F.Run(() =>
			{
				List<IxnelixZone> opened = new List<IxnelixZone>();
				try
				{
					int count = Zones.Count;
					Home.MenuClick("AceButton", "NewZone", "");
					IxnelixZone zone = Zones.SelectedZone;
					opened.Add(zone);
					Assert.Equal(count + 1, Zones.Count);
					Assert.Matches("^אזור \\d+$", zone.Caption);
					Assert.Empty(zone.WindowViewCollection);
					// Selecting the new, empty zone hides Home, which belongs to another zone.
					Assert.False(Home.Visible);

					// Every zone opened up to MaxAllowedZones is recorded, so the finally block
					// can remove all of them even when an assertion fails midway.
					while (Zones.Count < F.App.MaxAllowedZones)
					{
						Home.MenuClick("AceButton", "NewZone", "");
						opened.Add(Zones.SelectedZone);
					}
					// At the limit, one more NewZone is answered through RunAnswering, and it must
					// leave both the zone count and the selection unchanged.
					Assert.Equal(0, F.RunAnswering(() => Home.MenuClick("AceButton", "NewZone", ""), "אשר"));
					Assert.Equal(F.App.MaxAllowedZones, Zones.Count);
					Assert.Same(opened.Last(), Zones.SelectedZone);
					// a notebook's "new zone with this notebook" is refused the same way and adds no notebook
					Zones.SelectedZone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					IxnelixNotebook book = Book(Zones.SelectedZone, 0);
					Assert.Equal(0, F.RunAnswering(() => book.MenuClick("AceButton", "zone:NewZone", ""), "אשר"));
					Assert.Same(opened.Last(), Zones.SelectedZone);
					// Still a single notebook, so the refused command added none.
					Assert.Single(Zones.SelectedZone.WindowViewCollection);
				}
				finally
				{
					CloseZones(F, opened.ToArray());
				}
				Assert.True(Home.Visible);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void NewZoneHoldingThisNotebookCopiesTheSkeletonOfItsPage()
		{
			F.Run(() =>
			{
				IxnelixZone source = OpenZone(F, 1);
				IxnelixZone zone = null;
				try
				{
					IxnelixNotebook book = Book(source, 0);
					book.MenuClick("AceButton", "zone:NewZone", "");
					zone = Zones.SelectedZone;
					Assert.NotSame(source, zone);
					Assert.Single(zone.WindowViewCollection);
					IxnelixNotebook copy = Book(zone, 0);
					Assert.NotSame(book, copy);
					Assert.True(copy.Visible);
					Assert.False(book.Visible);
					MultiSplitter from = book.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					MultiSplitter to = copy.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					// The page skeleton is compared by the number of panels in the root splitter;
					// the copy is a different notebook, and the source notebook is hidden once the
					// new zone is selected.
					Assert.Equal(from.IxnelixPanelCollection.Count, to.IxnelixPanelCollection.Count);
				}
				finally
				{
					CloseZones(F, zone, source);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void GetZoneAndSwitchToShowTheChosenZonesNotebooksOnly()
		{
			F.Run(() =>
			{
				IxnelixZone a = OpenZone(F, 1);
				IxnelixZone b = OpenZone(F, 1);
				try
				{
					int ia = Zones.IndexOf(a);
					// The getzone argument is the target zone's index, written as a string; the
					// command is issued from a notebook of the other zone.
					Book(b, 0).MenuClick("AceButton", "getzone", ia.ToString());
					Assert.Same(a, Zones.SelectedZone);
					Assert.True(Book(a, 0).Visible);
					Assert.False(Book(b, 0).Visible);
					// The title is built from the application caption, a fixed word with the
					// zone's caption, and the notebook's caption, separated by " - ".
					Assert.Equal(F.App.Caption + " - אזור " + a.Caption + " - " + Book(a, 0).Caption, Book(a, 0).Text);

					b.MenuClick("OtherZone", "SwitchTo", "");
					Assert.Same(b, Zones.SelectedZone);
					Assert.True(Book(b, 0).Visible);
					Assert.False(Book(a, 0).Visible);
					Assert.Equal(F.App.Caption + " - אזור " + b.Caption + " - " + Book(b, 0).Caption, Book(b, 0).Text);
				}
				finally
				{
					CloseZones(F, a, b);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RenameZoneTakesTheTypedNameAndCancelKeepsIt()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					// Each answer gives the text typed into the rename prompt before "=>" and the
					// button pressed after it: a confirm changes the caption, while the cancel two
					// lines below leaves "מסחר" in place.
					F.RunAnswering(() => zone.MenuClick("CurrentZone", "RenameZone", ""), "מסחר=>אישור");
					Assert.Equal("מסחר", zone.Caption);
					F.RunAnswering(() => Book(zone, 0).MenuClick("AceButton", "zone:RenameZone", ""), "אחר=>ביטול");
					Assert.Equal("מסחר", zone.Caption);
					F.RunAnswering(() => Book(zone, 0).MenuClick("AceButton", "zone:RenameZone", ""), "ניירות=>אישור");
					Assert.Equal("ניירות", zone.Caption);
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void CopyZoneInsertsASelectedCopyWithClonedNotebooksAfterTheOriginal()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 2);
				IxnelixZone copy = null, second = null;
				try
				{
					zone.Caption = "מקור";
					zone.MenuClick("CurrentZone", "CopyZone", "");
					copy = Zones.SelectedZone;
					// The copy is inserted directly after the original and becomes the selected
					// zone.
					Assert.Equal(Zones.IndexOf(zone) + 1, Zones.IndexOf(copy));
					Assert.Equal("עותק של  מקור", copy.Caption);
					Assert.Equal(2, copy.WindowViewCollection.Count);
					Assert.NotSame(Book(zone, 0), Book(copy, 0));
					// The notebooks are cloned, not shared: they are different objects that keep
					// the same captions.
					Assert.Equal(Book(zone, 1).Caption, Book(copy, 1).Caption);
					Assert.True(Book(copy, 0).Visible);
					Assert.False(Book(zone, 0).Visible);

					// Copying the same zone again, this time through the OtherZone menu, must give
					// a second copy whose caption differs from the first copy's.
					zone.MenuClick("OtherZone", "CopyZone", "");
					second = Zones.SelectedZone;
					Assert.NotEqual(copy.Caption, second.Caption);
				}
				finally
				{
					CloseZones(F, second, copy, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RemoveZoneAsksFirstAndTheLastZoneIsRefused()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 1);
				IxnelixNotebook book = Book(zone, 0);
				try
				{
					// Declining the question keeps the zone; the next line accepts it, after which
					// the zone is gone, the first zone is selected, and the zone's notebook is
					// disposed.
					F.RunAnswering(() => book.MenuClick("AceButton", "zone:Remove", ""), "לא");
					Assert.Contains(zone, Zones);

					F.RunAnswering(() => zone.MenuClick("CurrentZone", "Remove", ""), "כן");
					Assert.DoesNotContain(zone, Zones);
					Assert.Same(Zones[0], Zones.SelectedZone);
					Assert.True(book.IsDisposed);

					// the last zone: the others are taken out for the moment
					List<IxnelixZone> others = Zones.Where(z => z != Zones.SelectedZone).ToList();
					foreach (IxnelixZone other in others)
						Zones.Remove(other);
					try
					{
						IxnelixZone last = Zones[0];
						// The only zone left refuses Remove, both from its own menu and through
						// the "zone:Remove" form from its notebook.
						Assert.Equal(0, F.RunAnswering(() => last.MenuClick("CurrentZone", "Remove", ""), "אשר"));
						Assert.Single(Zones);
						last.WindowViewCollection[0].IxnelixNotebook.MenuClick("AceButton", "zone:Remove", "");
						Assert.Single(Zones);
					}
					finally
					{
						foreach (IxnelixZone other in others)
							Zones.Add(other);
					}
				}
				finally
				{
					// The zone was already removed above, so here CloseZones only switches back to
					// the first zone.
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void BringToFrontPullsNotebooksLyingOffScreenBack()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 2);
				try
				{
					Rectangle screens = AllScreens();
					MoveOff(Book(zone, 0), Book(zone, 1));
					zone.MenuClick("CurrentZone", "BringToFront", "");
					// BringToFront from the zone's menu must pull both parked notebooks back
					// inside the screens; the notebook-menu form is then tried with only the
					// second notebook parked.
					Assert.True(screens.Contains(Book(zone, 0).Bounds));
					Assert.True(screens.Contains(Book(zone, 1).Bounds));

					MoveOff(Book(zone, 1));
					Book(zone, 0).MenuClick("AceButton", "zone:BringToFront", "");
					Assert.True(screens.Contains(Book(zone, 1).Bounds));
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		private static Rectangle AllScreens()
		{
			// The seed is Rectangle.Empty, and the first screen replaces it instead of being
			// united with it; a union with the empty rectangle would stretch the area to the
			// origin, so a single screen at (1920, 0, 1920, 1080) would become (0, 0, 3840, 1080).
			return Screen.AllScreens.Aggregate(Rectangle.Empty, (r, s) => r.IsEmpty ? s.Bounds : Rectangle.Union(r, s.Bounds));
		}

		/// <summary>Puts the notebooks beyond the screens' bottom right corner (Xvfb has no window manager to minimise them).</summary>
		private static void MoveOff(params IxnelixNotebook[] books)
		{
			Rectangle screens = AllScreens();
			foreach (IxnelixNotebook book in books)
				book.Location = new Point(screens.Right + 500, screens.Bottom + 500);
		}

		[Fact]
		public void GetWindowsBringsTheChosenNotebookOnly()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 2);
				try
				{
					Rectangle screens = AllScreens();
					MoveOff(Book(zone, 0), Book(zone, 1));
					// The argument is a notebook index: "1" brings only the second notebook back,
					// leaving the first notebook still off screen.
					zone.MenuClick("CurrentZone", "GetWindows", "1");
					Assert.False(screens.IntersectsWith(Book(zone, 0).Bounds));
					Assert.True(screens.Contains(Book(zone, 1).Bounds));
					Book(zone, 1).MenuClick("AceButton", "zone:GetWindows", "0");
					Assert.True(screens.Contains(Book(zone, 0).Bounds));
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AddWindowOpensASplitNotebookUpToTheLimit()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 0);
				try
				{
					// The argument becomes the new notebook's tab orientation.
					zone.MenuClick("CurrentZone", "AddWindow", "TopRight");
					IxnelixNotebook book = Book(zone, 0);
					Assert.True(book.Visible);
					Assert.Equal(Infragistics.Win.UltraWinTabs.TabOrientation.TopRight, book.TabOrientation);
					Assert.True(book.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel.IxnelixPanelCollection.Count >= 3);

					// CanAddNotebook turns false at MaxAllowedNotebooks; one more AddWindow after
					// that must not change the count.
					while (zone.CanAddNotebook)
						zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					Assert.Equal(F.App.MaxAllowedNotebooks, zone.WindowViewCollection.Count);
					zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					Assert.Equal(F.App.MaxAllowedNotebooks, zone.WindowViewCollection.Count);
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SiblingNotebookHasTheSameBoundsMenuAndEmptyPanels()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					book.MenuClick("AceButton", "HorizontalMenu", "");
					// The first notebook is switched to HorizontalMenu before the sibling is made,
					// and the sibling must not take that setting over, though it shares bounds and
					// tab orientation.
					book.MenuClick("AceButton", "zone:AddWindow", "");
					Assert.Equal(2, zone.WindowViewCollection.Count);
					IxnelixNotebook sibling = Book(zone, 1);
					Assert.True(sibling.Visible);
					Assert.Equal(book.Bounds, sibling.Bounds);
					Assert.Equal(book.TabOrientation, sibling.TabOrientation);
					Assert.False(sibling.HasHorizontalMenu);
					MultiSplitter from = book.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					MultiSplitter to = sibling.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					Assert.Equal(from.IxnelixPanelCollection.Count, to.IxnelixPanelCollection.Count);
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TileStacksOrPlacesNotebooksSideBySideAndUndoPutsThemBack()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 2);
				try
				{
					Rectangle area = Screen.PrimaryScreen.WorkingArea;
					Rectangle[] before = { Book(zone, 0).Bounds, Book(zone, 1).Bounds };
					zone.MenuClick("CurrentZone", "TileVertically", "");
					// The two notebooks are stacked in halves of the primary working area; for an
					// area of (0, 0, 1024, 768), that gives (0, 0, 1024, 384) and (0, 384, 1024,
					// 384).
					Assert.Equal(new Rectangle(area.Left, area.Top, area.Width, area.Height / 2), Book(zone, 0).Bounds);
					Assert.Equal(new Rectangle(area.Left, area.Top + area.Height / 2, area.Width, area.Height / 2), Book(zone, 1).Bounds);

					Book(zone, 0).MenuClick("AceButton", "zone:TileHorizontally", "");
					// After tiling side by side, the second notebook takes the right half, (512,
					// 0, 512, 768) in the same example.
					Assert.Equal(new Rectangle(area.Left + area.Width / 2, area.Top, area.Width / 2, area.Height), Book(zone, 1).Bounds);

					// Two undos reverse the two tilings in turn, back to the bounds recorded
					// before either of them.
					F.App.AceCommandManager.Undo();
					F.App.AceCommandManager.Undo();
					Assert.Equal(before[0], Book(zone, 0).Bounds);
					Assert.Equal(before[1], Book(zone, 1).Bounds);
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SwitchScreensWithOneScreenMovesNothing()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					// The test relies on exactly one screen, where swapping screens has nowhere to
					// move a notebook.
					Assert.Single(Screen.AllScreens);
					Rectangle before = Book(zone, 0).Bounds;
					zone.MenuClick("CurrentZone", "SwitchScreens", "");
					Book(zone, 0).MenuClick("AceButton", "zone:SwitchScreens", "");
					Assert.Equal(before, Book(zone, 0).Bounds);
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ZonePropertiesShowTheZoneInThePropertyGrid()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					zone.MenuClick("CurrentZone", "Properties", "");
					Assert.Same(zone, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					Book(zone, 0).MenuClick("AceButton", "zone:Properties", "");
					Assert.Same(zone, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					// Hides the object browser's form so it does not stay open for later tests.
					F.App.ObjectBrowser.FindForm().Hide();
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AddToZoneSharesTheNotebookAndSwitchesToTheTargetZone()
		{
			F.Run(() =>
			{
				IxnelixZone target = OpenZone(F, 0);
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					IxnelixNotebook book = Book(zone, 0);
					ContextMenuStrip menu = Solvelin.Ace.AocMenuManager.Instance.GetObjectMenus(book, "IxnelixNotebook", "Main");
					ToolStripMenuItem add = menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "הוסף לאזור");
					ToolStripItem item = add.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == target.Caption);

					// The item's Tag holds a command written as Name(argument); it is split at the
					// first '('. For "Cmd(2)", open is 3, giving the name "Cmd" and Substring(4, 6
					// - 3 - 2) = "2".
					string command = (string)item.Tag;
					int open = command.IndexOf('(');
					book.MenuClick("Main", command.Substring(0, open), command.Substring(open + 1, command.Length - open - 2));
					Assert.Same(target, Zones.SelectedZone);
					Assert.True(IxnelixNotebook.IsInZone(book, zone));
					Assert.True(IxnelixNotebook.IsInZone(book, target));
					Assert.True(book.Visible);
					// The notebook is now shared rather than moved: it belongs to both zones and
					// stays visible in the target zone, which is now selected.
					Assert.Equal(2, book.Zones.Count);
				}
				finally
				{
					CloseZones(F, target, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RelocateZoneMovesItAndKeepsTheSelection()
		{
			F.Run(() =>
			{
				IxnelixZone a = OpenZone(F, 0);
				IxnelixZone b = OpenZone(F, 0);
				try
				{
					int ia = Zones.IndexOf(a);
					Zones.RelocateZone(b, ia);
					Assert.Equal(ia, Zones.IndexOf(b));
					Assert.Equal(ia + 1, Zones.IndexOf(a));
					Assert.Same(b, Zones.SelectedZone);
					Zones.RelocateZone(b, ia + 2);
					// Moving b from ia to ia + 2 lands it at ia + 1, right after a, so the target
					// index counts positions with b still in the list.
					Assert.Equal(ia + 1, Zones.IndexOf(b));
				}
				finally
				{
					CloseZones(F, a, b);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SelectNextWindowRaisesTheNextNotebook()
		{
			F.Run(() =>
			{
				IxnelixZone zone = OpenZone(F, 2);
				try
				{
					Rectangle screens = AllScreens();
					MoveOff(Book(zone, 0), Book(zone, 1));
					// With both notebooks parked, SelectNextWindow must bring only the first one
					// back.
					zone.SelectNextWindow();
					Assert.True(screens.Contains(Book(zone, 0).Bounds));
					Assert.False(screens.IntersectsWith(Book(zone, 1).Bounds));
				}
				finally
				{
					CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ContainingZonesAreTheZonesOfTheControlsNotebook()
		{
			F.Run(() =>
			{
				IxnelixZone a = OpenZone(F, 1);
				IxnelixZone b = OpenZone(F, 0);
				try
				{
					IxnelixNotebook book = Book(a, 0);
					Control panel = book.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel.IxnelixPanelCollection[0];
					// The zones are found from a panel deep inside the notebook, not from the
					// notebook itself; after AddToZone they come back in the order a, b, and an
					// argument that is not a control gives none.
					Assert.Equal(new[] { a }, Zones.GetContainingZones(panel));
					book.AddToZone(b);
					Assert.Equal(new[] { a, b }, Zones.GetContainingZones(panel));
					Assert.Empty(Zones.GetContainingZones("not a control"));
				}
				finally
				{
					CloseZones(F, a, b);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RightClickOnAZoneInTheZonesListShowsThatZonesMenu()
		{
			F.Run(() =>
			{
				IxnelixZone other = OpenZone(F, 0);
				IxnelixZone zone = OpenZone(F, 1);
				try
				{
					ToolStripMenuItem appMenu = (ToolStripMenuItem)Book(zone, 0).MainMenuStrip.Items[0];
					appMenu.ShowDropDown();
					ToolStripMenuItem zones = Item(appMenu, "אזורים");
					zones.ShowDropDown();
					ToolStripMenuItem list = Item(zones, "עבור לאזור");
					// Opens the menus level by level down to the zone list, so the list items
					// exist and are shown when they are right-clicked.
					list.ShowDropDown();
					ContextMenuStrip menu = null;
					try
					{
						RightClick(Item(list, other.Caption));
						// The context menu lives in the private field m_ContextMenu of the
						// LanralinMenuManager instance and is read through reflection.
						menu = (ContextMenuStrip)typeof(LanralinMenuManager).GetField("m_ContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LanralinMenuManager.Instance);
						Assert.True(menu.Visible);
						Assert.Contains("עבור לאזור זה", menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
						// Renames the other zone through its context menu, answering with a new
						// name and the confirm button.
						F.RunAnswering(() => menu.Items.Cast<ToolStripItem>().First(i => i.Text == "שנה שם אזור").PerformClick(), "אחר=>אישור");
						Assert.Equal("אחר", other.Caption);
						menu.Close();

						RightClick(Item(list, zone.Caption));
						Assert.True(menu.Visible);
						Assert.Contains("דפדפות", menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
						// Right-clicking the selected zone's entry shows a different menu, and it
						// must not change which zone is selected.
						Assert.Same(zone, Zones.SelectedZone);
					}
					finally
					{
						// Both the context menu and the application menu are closed, so no open
						// menu is left for later tests.
						if (menu != null)
							menu.Close();
						appMenu.HideDropDown();
					}
				}
				finally
				{
					CloseZones(F, other, zone);
				}
			});
			Assert.Empty(F.Errors);
		}

		private static ToolStripMenuItem Item(ToolStripMenuItem menu, string text)
		{
			return menu.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == text);
		}

		private static void RightClick(ToolStripItem item)
		{
			// OnMouseUp is protected on ToolStripItem, so reflection raises a single right-button
			// release at (5, 5) on the item.
			typeof(ToolStripItem).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
		}

		[Fact]
		public void ExitIsCancelledByBeforeExitFromTheMenu()
		{
			int asked = 0;
			// Counts each BeforeExit call and cancels it, so the exit command must stop at the
			// event.
			CancelEventHandler cancel = (s, e) => { asked++; e.Cancel = true; };
			F.Run(() =>
			{
				F.App.BeforeExit += cancel;
				try
				{
					Home.MenuClick("AceButton", "Exit", "");
				}
				finally
				{
					// Unsubscribed even when the click throws, so a later exit is not cancelled by
					// this handler.
					F.App.BeforeExit -= cancel;
				}
			});
			F.Pump();
			// After the pump, the handler must have run exactly once, and the bar and Home must
			// still be there.
			Assert.Equal(1, asked);
			Assert.False(F.App.AceBar.IsDisposed);
			Assert.True(F.Run(() => Home.Visible || Home.Zones.Count > 0));
		}
	}
}
