/*
 * Exercises notebook pages through the running application held by the shared fixture. Each test
 * adds pages with the notebook's "NewPage" command, then drives page-tab menu commands,
 * command-bar buttons, property edits, drag-drop and undo/redo. It checks tabs, meshes, toolbars
 * and the application's page collection. UI work runs inside F.Run, and F.Pump is called outside
 * it to let queued messages and timers run between steps. Every test removes the pages, zones and
 * global flags it created in finally blocks, leaving the shared state as found, and ends by
 * asserting F.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Pages of a notebook (B10-B20) and the page command bar (G-1).
	/// </summary>
	[Collection("Program")]
	public class PageTests
	{
		/// <summary>
		/// Shared fixture: gives the application (F.App), Run, Pump, RunAnswering and the error
		/// list each test asserts empty at its end.
		/// </summary>
		private readonly AppFixture F;

		public PageTests(AppFixture fixture)
		{
			F = fixture;
		}

		/// <summary>
		/// Read again on each use, so after a zone switch it follows whichever zone is then
		/// selected.
		/// </summary>
		private IxnelixNotebook Notebook
		{
			get { return F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook; }
		}

		private static UltraTabControl Tabs(IxnelixNotebook notebook)
		{
			// The predicate accepts any control, so whichever UltraTabControl Find reaches first
			// inside the notebook is taken.
			return AppFixture.Find<UltraTabControl>(notebook, t => true);
		}

		/// <summary>Adds a page through the notebook's "NewPage" menu command; the new page is selected.</summary>
		private static IxnelixPageView NewPage(IxnelixNotebook notebook)
		{
			notebook.MenuClick(null, "NewPage", null);
			return notebook.PageViewCollection.SelectedPageView;
		}

		private static void ClosePages(params IxnelixPageView[] views)
		{
			// Null views and views no longer in a notebook are skipped, so finally blocks can pass
			// views that were never created or are already gone.
			foreach (IxnelixPageView view in views)
				if (view != null && view.IxnelixNotebook != null)
					view.PerformRemove();
		}

		private static AceToolBar CommandBar(IxnelixPage page)
		{
			// First() throws if the page has no ToolStripContainer; the bar lookup returns null
			// when the bar is not on the top panel, as when it is put on the left edge.
			ToolStripContainer container = page.Controls.OfType<ToolStripContainer>().First();
			return container.TopToolStripPanel.Controls.OfType<AceToolBar>().FirstOrDefault();
		}

		[Fact]
		public void NewPageMenuAddsASelectedTabWithFourEmptyPanelsAndItsCommandBar()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				// Counted first so the test can check one page added, then two, then none after
				// cleanup.
				int before = notebook.PageViewCollection.Count;
				IxnelixPageView view = NewPage(notebook);
				// Stays null if an assert fails before the second page, and ClosePages then skips
				// it.
				IxnelixPageView added = null;
				try
				{
					Assert.Equal(before + 1, notebook.PageViewCollection.Count);
					IxnelixPage page = view.IxnelixPage;
					// The default caption is a fixed word, one space and a number.
					Assert.Matches("^דף \\d+$", page.Caption);
					UltraTabControl tabs = Tabs(notebook);
					Assert.Equal(page.Caption, tabs.SelectedTab.Text);
					Assert.Equal(4, page.IxnelixMesh.RootPanel.IxnelixPanelCollection.Count);
					Assert.All(page.IxnelixMesh.RootPanel.IxnelixPanelCollection, p => Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, p.Status));

					// G-1: the page command bar is on the page, with its split, frame, cascade, print and properties buttons.
					AceToolBar bar = CommandBar(page);
					Assert.NotNull(bar);
					Assert.True(bar.Visible);
					// Only CommandToolStripButton items are compared, in order, so the bar's other
					// items are left out here.
					Assert.Equal(new[] { "חתוך אפקית", "חתוך אנכית", "הוסף חלון צף", "הפוך לחלונות צפים", "מדרג חלונות צפים", "הדפס", "מאפיינים" },
						bar.Items.OfType<CommandToolStripButton>().Select(b => b.Text).ToArray());

					// The page tab's "Add" adds one more.
					view.MenuClick("Main", "Add", null);
					added = notebook.PageViewCollection.SelectedPageView;
					Assert.Equal(before + 2, notebook.PageViewCollection.Count);
					Assert.NotSame(view, added);
				}
				finally
				{
					ClosePages(view, added);
				}
				// Back to the starting count proves both closes removed their pages.
				Assert.Equal(before, notebook.PageViewCollection.Count);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void NewPageMenuShowsTheWholeCommandBarWithNothingInTheOverflow()
		{
			// The page is made in one Run and the UI is pumped for 300 ms before checking, since
			// ToolStrip item placement is decided during layout.
			IxnelixPageView view = F.Run(() => NewPage(Notebook));
			F.Pump(300);
			F.Run(() =>
			{
				try
				{
					AceToolBar bar = CommandBar(view.IxnelixPage);
					// Nine items: the seven buttons of the previous test plus two more; every one
					// must be on the bar itself, none in the overflow or hidden.
					Assert.Equal(9, bar.Items.Count);
					Assert.All(bar.Items.Cast<ToolStripItem>(), i => Assert.Equal(ToolStripItemPlacement.Main, i.Placement));
				}
				finally
				{
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void NewPageWithFloatingWindowOpensAFrameAndFlashesItsButton()
		{
			IxnelixPageView view = null;
			ToolStripButton button = null;
			Image normal = null;
			F.Run(() =>
			{
				// Global flag, on only around NewPage and reset in finally so later pages open
				// without a floating window.
				IxnelixGui.NewPageWithFloatingWindow = true;
				try
				{
					view = NewPage(Notebook);
				}
				finally
				{
					IxnelixGui.NewPageWithFloatingWindow = false;
				}
				IxnelixMesh mesh = view.IxnelixMesh;
				Assert.Equal(1, mesh.AceFrameWinCollection.Count);
				// The only frame's panel holds an article whose first control is the shared
				// NewControlsControl.
				IxnelixArticle article = (IxnelixArticle)mesh.AceFrameWinCollection[0].IxnelixSplitterPanel.Control;
				Assert.Same(IxnelixArticle.NewControlsControl, article.ControlViewCollection[0].IxnelixControl);
				button = view.IxnelixPage.FindToolStripButton("הוסף חלון צף");
				// The image before any flash, compared against below.
				normal = button.Image;
			});
			try
			{
				bool flashed = false;
				// Polls up to 20 times with 50 ms of pumping each (about one second), outside Run
				// so the flash timer can tick, and stops at the first changed image.
				for (int i = 0; i < 20 && !flashed; i++)
				{
					F.Pump(50);
					flashed = F.Run(() => button.Image != normal);
				}
				Assert.True(flashed);
			}
			finally
			{
				F.Run(() => ClosePages(view));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RemoveClosesTheTabAndDisposesThePage()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				int before = notebook.PageViewCollection.Count;
				IxnelixPageView view = NewPage(notebook);
				IxnelixPage page = view.IxnelixPage;
				string caption = page.Caption;
				// the focus inside the last page, as after a click in it
				page.IxnelixMesh.RootPanel.Select();
				view.MenuClick("Main", "Remove", null);
				Assert.Equal(before, notebook.PageViewCollection.Count);
				Assert.DoesNotContain(Tabs(notebook).Tabs.Cast<UltraTab>(), t => t.Text == caption);
				Assert.True(page.IsDisposed);
				// The removed page is gone from the tab strip, disposed and dropped from the
				// application's page collection.
				Assert.DoesNotContain(page, F.App.PageCollection);
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RenameTakesTheTypedCaptionAndCancelKeepsIt()
		{
			IxnelixPageView view = F.Run(() => NewPage(Notebook));
			try
			{
				// The answer string is a typed text and a button, split by "=>"; this one types
				// the new caption and confirms.
				Assert.Equal(0, F.RunAnswering(() => view.MenuClick("Main", "Rename", null), "דף הבדיקה=>אישור"));
				F.Run(() =>
				{
					Assert.Equal("דף הבדיקה", view.IxnelixPage.Caption);
					Assert.Equal("דף הבדיקה", Tabs(Notebook).SelectedTab.Text);
				});
				// This rename types another text and cancels, so the caption from the first rename
				// must remain.
				Assert.Equal(0, F.RunAnswering(() => view.MenuClick("Main", "Rename", null), "אחר=>ביטול"));
				Assert.Equal("דף הבדיקה", F.Run(() => Tabs(Notebook).SelectedTab.Text));
			}
			finally
			{
				F.Run(() => ClosePages(view));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DuplicateAppendsACopyWithTheSameSplitsAndArticles()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				IxnelixPageView view = NewPage(notebook);
				List<IxnelixPageView> copies = new List<IxnelixPageView>();
				try
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					// A control in panel 0 gives the copies an article to compare.
					mesh.RootPanel.IxnelixPanelCollection[0].AddControl(new DummyIxnelixControl());
					view.MenuClick("Main", "Duplicate", null);
					// Copies are appended, so the last view after each command is the new copy.
					copies.Add(notebook.PageViewCollection[notebook.PageViewCollection.Count - 1]);
					view.MenuClick("Main", "Copy", null);
					copies.Add(notebook.PageViewCollection[notebook.PageViewCollection.Count - 1]);

					Assert.Same(copies[1], notebook.PageViewCollection.SelectedPageView);
					// Both captions are built around the original caption, the second copy
					// carrying the number 2; the pattern allows any run of spaces between words.
					Assert.Matches("^עותק +של +" + view.Caption + "$", copies[0].Caption);
					Assert.Matches("^עותק +2 +של +" + view.Caption + "$", copies[1].Caption);
					Assert.Equal(copies[1].Caption, Tabs(notebook).SelectedTab.Text);
					IxnelixMesh copy = copies[0].IxnelixMesh;
					Assert.NotSame(mesh, copy);
					// Equal bounds of every root panel, in order, mean the copy has the same
					// splits.
					Assert.Equal(mesh.RootPanel.IxnelixPanelCollection.Select(p => p.Bounds), copy.RootPanel.IxnelixPanelCollection.Select(p => p.Bounds));
					IxnelixArticle article = (IxnelixArticle)copy.RootPanel.IxnelixPanelCollection[0].Control;
					Assert.IsType<DummyIxnelixControl>(article.ControlViewCollection[0].IxnelixControl);
					// The copy's article is a different instance holding a control of the same
					// type.
					Assert.NotSame(mesh.RootPanel.IxnelixPanelCollection[0].Control, article);
				}
				finally
				{
					// Copies are closed before the page they were made from.
					ClosePages(copies.ToArray());
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TabPositionCommandsMoveTheTabStripToEachEdge()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				IxnelixPageView view = notebook.PageViewCollection.SelectedPageView;
				TabOrientation original = notebook.TabOrientation;
				UltraTabControl tabs = Tabs(notebook);
				try
				{
					// Each of the eight orientations is issued as the menu command named by its
					// enum value.
					foreach (TabOrientation orientation in new[] { TabOrientation.BottomRight, TabOrientation.BottomLeft,
						TabOrientation.LeftBottom, TabOrientation.LeftTop, TabOrientation.RightBottom, TabOrientation.RightTop,
						TabOrientation.TopLeft, TabOrientation.TopRight })
					{
						view.MenuClick("Main", orientation.ToString(), null);
						Assert.Equal(orientation, notebook.TabOrientation);
						// The edge is the name's first word: LeftBottom gives "Left", while
						// TopLeft and TopRight fall through to "Top"; it must match the tab
						// control's Alignment name.
						string edge = orientation.ToString().StartsWith("Bottom") ? "Bottom" : orientation.ToString().StartsWith("Left") ? "Left" :
							orientation.ToString().StartsWith("Right") ? "Right" : "Top";
						Assert.Equal(edge, tabs.Alignment.ToString());
					}
				}
				finally
				{
					// Restored through the property so later tests see the starting orientation.
					notebook.TabOrientation = original;
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ChangedImageIsShownOnItsTabAndIsSaved()
		{
			F.Run(() =>
			{
				IxnelixPageView view = NewPage(Notebook);
				try
				{
					IxnelixPage page = view.IxnelixPage;
					// The page's saved Image attribute before the change.
					string before = page.GetXmlElement(new System.Xml.XmlDocument()).GetAttribute("Image");
					// A solid red 16x16 image, so any inner pixel identifies it.
					Bitmap image = new Bitmap(16, 16);
					using (Graphics g = Graphics.FromImage(image))
						g.Clear(Color.Red);
					// What the page tab's "ChangeImage" does with the file the user picked.
					view.Image = image;
					Assert.Same(image, page.Image);
					Assert.Same(image, view.Image);
					// The tab draws it.
					UltraTab tab = Tabs(Notebook).Tabs.Cast<UltraTab>().Single(t => t.TabPage.Contains(page));
					// Pixel (8,8), the middle of the 16x16 image, in the tab control's ImageList
					// at the tab page's ImageIndex must be red.
					Assert.Equal(Color.Red.ToArgb(), ((Bitmap)Tabs(Notebook).ImageList.Images[tab.TabPage.ImageIndex]).GetPixel(8, 8).ToArgb());
					string after = page.GetXmlElement(new System.Xml.XmlDocument()).GetAttribute("Image");
					// A changed, non-empty attribute shows the new image is written when the page
					// is saved.
					Assert.NotEqual(before, after);
					Assert.NotEmpty(after);
				}
				finally
				{
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		/// <summary>Runs action and closes the modal windows it opens; returns their titles.</summary>
		private List<string> RunClosingModals(Action action)
		{
			return F.Run(() =>
			{
				List<string> titles = new List<string>();
				// A Forms timer ticks on the UI message loop, so it also fires while a modal
				// dialog opened by action runs its own loop; each 100 ms tick closes every visible
				// modal form and records its title.
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					// Snapshot with ToList, since closing forms changes OpenForms during the loop.
					foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
					{
						if (form.Modal && form.Visible)
						{
							titles.Add(form.Text);
							form.Close();
						}
					}
				};
				timer.Start();
				try
				{
					action();
				}
				finally
				{
					// Disposed even when action throws, so no tick runs after the call ends.
					timer.Dispose();
				}
				return titles;
			});
		}

		[Fact]
		public void StyleCommandsOpenTheStyleOfThePageAndOfTheNotebook()
		{
			IxnelixPageView view = F.Run(() => Notebook.PageViewCollection.SelectedPageView);
			List<string> titles = RunClosingModals(() => view.MenuClick("Main", "StyleBorder", null));
			// Exactly one modal opens, titled with the page caption; the tab style uses the
			// notebook's ToString instead.
			Assert.Equal(new[] { "סגנון - " + view.Caption }, titles);
			titles = RunClosingModals(() => view.MenuClick("Main", "StyleTab", null));
			Assert.Equal(new[] { "סגנון - " + F.Run(() => Notebook.ToString()) }, titles);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void PropertiesShowThePageAndItsEditsApply()
		{
			F.Run(() =>
			{
				IxnelixPageView view = NewPage(Notebook);
				try
				{
					view.MenuClick("Main", "Properties", null);
					// The Properties command puts the view in the object browser's grid and shows
					// its form.
					Assert.Same(view, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					Assert.True(F.App.ObjectBrowser.FindForm().Visible);

					// Edited the way the property grid edits them.
					System.ComponentModel.TypeDescriptor.GetProperties(view)["Caption"].SetValue(view, "דף מאפיינים");
					Assert.Equal("דף מאפיינים", Tabs(Notebook).SelectedTab.Text);

					IxnelixPage page = view.IxnelixPage;
					ToolStripContainer container = page.Controls.OfType<ToolStripContainer>().First();
					// Turning ShowCommands off on the view hides the top and left strips; turning
					// it on through the page's own descriptor brings back the top strip and the
					// bar.
					System.ComponentModel.TypeDescriptor.GetProperties(view)["ShowCommands"].SetValue(view, false);
					Assert.False(container.TopToolStripPanelVisible);
					Assert.False(container.LeftToolStripPanelVisible);
					System.ComponentModel.TypeDescriptor.GetProperties(page)["ShowCommands"].SetValue(page, true);
					Assert.True(container.TopToolStripPanelVisible);
					Assert.True(CommandBar(page).Visible);

					// The drawn-panels strip moves to the container panel for the chosen edge.
					System.ComponentModel.TypeDescriptor.GetProperties(page)["DrawnPanelEdge"].SetValue(page, Edge.Right);
					Assert.Same(container.RightToolStripPanel, page.DrawnPanelsToolStrip.Parent);
					System.ComponentModel.TypeDescriptor.GetProperties(page)["DrawnPanelEdge"].SetValue(page, Edge.Bottom);
					Assert.Same(container.BottomToolStripPanel, page.DrawnPanelsToolStrip.Parent);
				}
				finally
				{
					// The object browser is hidden so the next test starts without it showing.
					F.App.ObjectBrowser.FindForm().Hide();
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ClickingATabSelectsItsPageAndDroppingATabMovesThePage()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				IxnelixPageView first = notebook.PageViewCollection.SelectedPageView;
				IxnelixPageView view = NewPage(notebook);
				IxnelixZone zone = null;
				try
				{
					UltraTabControl tabs = Tabs(notebook);
					// A click on a tab selects it.
					tabs.SelectedTab = tabs.Tabs[notebook.PageViewCollection.IndexOf(first)];
					Assert.Same(first, notebook.PageViewCollection.SelectedPageView);
					Assert.True(first.IxnelixPage.ActiveStatus);
					Assert.False(view.IxnelixPage.ActiveStatus);

					// Dropped on the first tab, the page goes before it.
					IxnelixPage page = view.IxnelixPage;
					// Dropped at the centre of tab 0's rectangle, converted to screen coordinates
					// as drag events carry.
					DropPage(tabs, view, tabs.PointToScreen(Center(tabs.GetTabRect(0))));
					Assert.Same(page, notebook.PageViewCollection[0].IxnelixPage);
					Assert.Equal(page.Caption, tabs.Tabs[0].Text);
					Assert.False(page.IsDisposed);
					// Re-read so later steps and cleanup use the view that now holds the page.
					view = notebook.PageViewCollection[0];

					// Dropped on another notebook, away from its tabs, the page moves to its end.
					notebook.MenuClick("AceButton", "NewZone", "");
					zone = F.App.ZoneCollection.SelectedZone;
					zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					IxnelixNotebook other = zone.WindowViewCollection[0].IxnelixNotebook;
					UltraTabControl otherTabs = Tabs(other);
					int count = other.PageViewCollection.Count;
					// The centre of the other tab control, away from its tabs.
					DropPage(otherTabs, view, otherTabs.PointToScreen(new Point(otherTabs.Width / 2, otherTabs.Height / 2)));
					Assert.Null(notebook.PageViewCollection.GetAcePageView(page));
					Assert.Equal(count + 1, other.PageViewCollection.Count);
					Assert.Same(page, other.PageViewCollection[count].IxnelixPage);
					Assert.Same(page, other.PageViewCollection.SelectedPageView.IxnelixPage);
					// After the move the page belongs to the other notebook only.
					Assert.Same(other, page.Windows.Single());
					Assert.False(page.IsDisposed);
					view = other.PageViewCollection[count];
				}
				finally
				{
					ClosePages(view);
					if (zone != null)
					{
						// Removing the extra zone and switching to the first zone makes Notebook
						// point at the original notebook again.
						zone.Remove(true);
						F.App.ZoneCollection[0].SwitchTo();
					}
				}
			});
			Assert.Empty(F.Errors);
		}

		private static Point Center(Rectangle r)
		{
			// Integer division: Rectangle(10, 20, 31, 11) gives (25, 25).
			return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
		}

		/// <summary>Raises the drop of a dragged page tab on a notebook's tab strip at a screen point.</summary>
		private static void DropPage(UltraTabControl tabs, IxnelixPageView view, Point screen)
		{
			// The dragged data is the view itself; key state 0 and Move as both allowed and chosen
			// effect.
			DragEventArgs e = new DragEventArgs(new DataObject(view), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move);
			// OnDragDrop is protected, so it is invoked by reflection to run the tab control's
			// drop handling without a real drag.
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tabs, new object[] { e });
		}

		/// <summary>
		/// Closes the print preview dialog as soon as it is there, before it renders (Mono finds no printer here),
		/// and keeps it.
		/// </summary>
		private class PreviewCatcher : IMessageFilter
		{
			/// <summary>
			/// The first PrintPreviewDialog seen open; null until then.
			/// </summary>
			public PrintPreviewDialog Preview;
			/// <summary>
			/// Size of the area the page is drawn into, set by the test.
			/// </summary>
			public Size Margins;
			/// <summary>
			/// The drawn page, owned by the test after the preview closes.
			/// </summary>
			public Bitmap Paper;

			/// <summary>
			/// Called for every message while installed; only the first time a preview is found
			/// does it draw and close it. Returning false lets every message through.
			/// </summary>
			public bool PreFilterMessage(ref Message m)
			{
				if (Preview == null)
				{
					Preview = System.Windows.Forms.Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault();
					if (Preview != null)
					{
						// The page is drawn while the preview is open, on black paper with a 10 pixel edge.
						Paper = new Bitmap(Margins.Width + 20, Margins.Height + 20);
						using (Graphics g = Graphics.FromImage(Paper))
						{
							g.Clear(Color.Black);
							PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(new Point(10, 10), Margins), new Rectangle(Point.Empty, Paper.Size), null);
							// OnPrintPage is protected; invoking it runs the preview document's
							// PrintPage handlers into this bitmap.
							typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Preview.Document, new object[] { e });
						}
						// Setting DialogResult on the modal dialog closes it.
						Preview.DialogResult = DialogResult.Cancel;
					}
				}
				return false;
			}
		}

		[Fact]
		public void PrintButtonPreviewsASnapshotOfTheMesh()
		{
			IxnelixPageView view = F.Run(() => NewPage(Notebook));
			F.Pump(300);
			F.Run(() =>
			{
				MultiSplitter root = view.IxnelixMesh.RootPanel;
				// The mesh size as margins maps the snapshot one to one, offset by 10.
				PreviewCatcher catcher = new PreviewCatcher { Margins = root.Size };
				System.Windows.Forms.Application.AddMessageFilter(catcher);
				try
				{
					view.IxnelixPage.FindToolStripButton("הדפס").PerformClick();
					Assert.NotNull(catcher.Preview);
					// The dialog was closed by the catcher before the click returned.
					Assert.False(catcher.Preview.Visible);

					// The previewed document draws the snapshot of the mesh's panels and bars.
					using (Bitmap paper = catcher.Paper)
					{
						IxnelixSplitterPanel panel = root.IxnelixPanelCollection[0];
						// The centre of panel 0, shifted by the 10 pixel edge, has the panel's
						// colour; two pixels left of its edge has the root's colour.
						Assert.Equal(panel.BackColor.ToArgb(), paper.GetPixel(10 + panel.Left + panel.Width / 2, 10 + panel.Top + panel.Height / 2).ToArgb());
						Assert.Equal(root.BackColor.ToArgb(), paper.GetPixel(10 + panel.Left - 2, 10 + panel.Top + panel.Height / 2).ToArgb());
					}
				}
				finally
				{
					System.Windows.Forms.Application.RemoveMessageFilter(catcher);
					// The catcher kept the dialog, so it is disposed here.
					if (catcher.Preview != null)
						catcher.Preview.Dispose();
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void PropertiesButtonShowsTheActiveControlOrElseThePage()
		{
			F.Run(() =>
			{
				IxnelixPageView view = NewPage(Notebook);
				try
				{
					IxnelixPage page = view.IxnelixPage;
					// With nothing else to show, the button selects the page itself.
					page.FindToolStripButton("מאפיינים").PerformClick();
					Assert.Same(page, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					Assert.True(F.App.ObjectBrowser.FindForm().Visible);

					DummyIxnelixControl control = new DummyIxnelixControl();
					// After a control is added to panel 1, the same button selects that control.
					view.IxnelixMesh.RootPanel.IxnelixPanelCollection[1].AddControl(control);
					page.FindToolStripButton("מאפיינים").PerformClick();
					Assert.Same(control, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
				}
				finally
				{
					F.App.ObjectBrowser.FindForm().Hide();
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void CommandBarGoesToTheLeftEdgeWhenAskedTo()
		{
			F.Run(() =>
			{
				// Global flag, set before the page is made and reset in finally.
				IxnelixGui.PageLeftEdgeToolbars = true;
				IxnelixPageView view = null;
				try
				{
					view = NewPage(Notebook);
					ToolStripContainer container = view.IxnelixPage.Controls.OfType<ToolStripContainer>().First();
					Assert.Null(CommandBar(view.IxnelixPage));
					// The left panel also holds the drawn-panels strip, which is excluded to find
					// the single command bar.
					AceToolBar bar = container.LeftToolStripPanel.Controls.OfType<AceToolBar>().Single(t => !(t is DrawnPanelsToolStrip));
					Assert.True(bar.Visible);
					Assert.Contains(bar.Items.Cast<ToolStripItem>(), i => i.Text == "הדפס");
				}
				finally
				{
					IxnelixGui.PageLeftEdgeToolbars = false;
					ClosePages(view);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AddPageIsUndone()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				int before = notebook.PageViewCollection.Count;
				IxnelixPage page = new IxnelixPage();
				// Added directly at index 0 rather than through a menu; the undo below must remove
				// it.
				notebook.AddPage(page, 0);
				try
				{
					Assert.Same(page, notebook.PageViewCollection[0].IxnelixPage);
					Assert.Same(page, notebook.PageViewCollection.SelectedPageView.IxnelixPage);
					F.App.AceCommandManager.Undo();
					Assert.Equal(before, notebook.PageViewCollection.Count);
					Assert.Null(notebook.PageViewCollection.GetAcePageView(page));
					// Redo puts the page back at index 0, not disposed.
					F.App.AceCommandManager.Redo();
					Assert.False(notebook.PageViewCollection[0].IxnelixPage.IsDisposed);
				}
				finally
				{
					// After Redo index 0 holds the added page.
					ClosePages(notebook.PageViewCollection[0]);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RemovedPageComesBackWithItsArticleOnUndo()
		{
			F.Run(() =>
			{
				IxnelixNotebook notebook = Notebook;
				IxnelixPageView view = NewPage(notebook);
				// Recorded so the restored page is looked up at the same place.
				int index = notebook.PageViewCollection.IndexOf(view);
				view.IxnelixMesh.RootPanel.IxnelixPanelCollection[0].AddControl(new DummyIxnelixControl());
				view.MenuClick("Main", "Remove", null);
				F.App.AceCommandManager.Undo();
				IxnelixPageView back = notebook.PageViewCollection[index];
				try
				{
					Assert.False(back.IxnelixPage.IsDisposed);
					// The removed view still reports the caption the restored page must have.
					Assert.Equal(view.Caption, back.Caption);
					IxnelixArticle article = (IxnelixArticle)back.IxnelixMesh.RootPanel.IxnelixPanelCollection[0].Control;
					Assert.IsType<DummyIxnelixControl>(article.ControlViewCollection[0].IxnelixControl);
					F.App.AceCommandManager.Redo();
					Assert.DoesNotContain(back, notebook.PageViewCollection);
				}
				finally
				{
					// ClosePages skips the view if Redo left it out of any notebook.
					ClosePages(back);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void PageOfFloatingWindowsClosesAndComesBackAndAnEmptyNotebookIgnoresPageCommands()
		{
			F.Run(() =>
			{
				IxnelixZone zone = ZoneTests.OpenZone(F, 1);
				try
				{
					IxnelixNotebook notebook = zone.WindowViewCollection[0].IxnelixNotebook;
					IxnelixPageView view = notebook.PageViewCollection[0];
					DummyIxnelixControl control = new DummyIxnelixControl();
					view.IxnelixMesh.RootPanel.IxnelixPanelCollection[0].AddControl(control);
					// Turns the mesh into floating windows, as the frame check after undo relies
					// on.
					view.IxnelixMesh.TransformSplitters();
					notebook.ActiveControl = control;
					view.MenuClick("Main", "Remove", null);
					// The only page is removed, leaving no pages and no selection.
					Assert.Empty(notebook.PageViewCollection);
					Assert.Null(notebook.PageViewCollection.SelectedPageView);
					// Three notebook commands with no page; the test expects no errors from them.
					notebook.MenuClick("AceButton", "mesh:SplitHorizontal", null);
					notebook.MenuClick("AceButton", "OpenTool", "SysStatistic");
					notebook.MenuClick("AceButton", "NewControl", typeof(DummyIxnelixControl).FullName);

					// This Undo restores the removed page only if the three commands recorded
					// nothing; its single frame must hold the dummy control alone.
					F.App.AceCommandManager.Undo();
					IxnelixFrameWin frame = notebook.PageViewCollection[0].IxnelixMesh.AceFrameWinCollection.Cast<IxnelixFrameWin>().Single();
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(frame.IxnelixSplitterPanel)).Single());
				}
				finally
				{
					// The zone is closed even when an assert fails.
					ZoneTests.CloseZones(F, zone);
				}
			});
			Assert.Empty(F.Errors);
		}
	}
}
