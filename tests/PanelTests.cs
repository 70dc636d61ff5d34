/*
 * Tests for the panels, splitter bars and floating frames of a page, run through the application
 * held by the fixture. Each test makes a page with NewPage, acts on it in one of three ways,
 * checks bounds, panel counts, modes and the undo list, and then closes the page in a finally
 * block. The three ways are menu commands, protected On... event methods raised through
 * reflection, and one-move drags built by the Mouse, Click and Drag helpers. Panels and At find
 * panels by snapshot or by point. Tests that change an option or a static flag set it back in
 * their finally block. F.Errors is checked only after the page is closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Panels, splitter bars and floating frames of a page (C1-C17, K3).
	/// </summary>
	[Collection("Program")]
	public class PanelTests
	{
		/// <summary>
		/// Holds the fixture given to the constructor. Every test reaches the application, Run,
		/// RunAnswering, Pump and the error list through it.
		/// </summary>
		private readonly AppFixture F;

		public PanelTests(AppFixture fixture)
		{
			F = fixture;
		}

		private IxnelixNotebook Notebook
		{
			// This is read anew on each get, so it always gives the first window of whichever zone
			// is selected at that moment.
			get { return F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook; }
		}

		/// <summary>A new page (four empty panels) through the notebook's "NewPage", shown on the screen.</summary>
		private IxnelixPageView NewPage()
		{
			// The view returned is the selected page view right after "NewPage", so this relies on
			// that command selecting the page it makes.
			IxnelixPageView view = F.Run(() =>
			{
				Notebook.MenuClick(null, "NewPage", null);
				return Notebook.PageViewCollection.SelectedPageView;
			});
			// The pump comes after the page is made and before any caller reads panel bounds.
			F.Pump(200);
			return view;
		}

		private void Close(IxnelixPageView view)
		{
			F.Run(() =>
			{
				// Close runs in finally blocks, so it must also cope with a view that is no longer
				// in a notebook. The null check makes it do nothing in that case.
				if (view.IxnelixNotebook != null)
					view.PerformRemove();
			});
		}

		/// <summary>Raises a protected On... event method of a control, as the UI does.</summary>
		private static void Raise(Control c, string method, EventArgs e)
		{
			// The lookup uses the exact runtime type of the arguments; for example, a
			// LinkLabelLinkClickedEventArgs finds OnLinkClicked. Inherited protected methods are
			// found too. If no method matches, GetMethod gives null and the call throws
			// NullReferenceException, which fails the test.
			c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		private static MouseEventArgs Mouse(Point p, MouseButtons button = MouseButtons.Left)
		{
			// The click count is one and the wheel delta is zero. The coordinates are in the
			// client space of the control that gets the event.
			return new MouseEventArgs(button, 1, p.X, p.Y, 0);
		}

		/// <summary>A left click at a point of a control: the mouse pointer goes there and the control gets the mouse down.</summary>
		private static void Click(Control c, Point p)
		{
			// The real pointer is moved to the same point first, so the screen position and the
			// event coordinates agree.
			Cursor.Position = c.PointToScreen(p);
			Raise(c, "OnMouseDown", Mouse(p));
			Raise(c, "OnMouseUp", Mouse(p));
		}

		/// <summary>A drag on the splitter's surface (its bars and outer edge), in its coordinates.</summary>
		private static void Drag(MultiSplitter root, Point from, Point to, MouseButtons button = MouseButtons.Left)
		{
			// There is exactly one move between down and up, so the code sees one jump from "from"
			// to "to". The same button goes with all three events, which is how right drags differ
			// from left ones.
			Raise(root, "OnMouseDown", Mouse(from, button));
			Raise(root, "OnMouseMove", Mouse(to, button));
			Raise(root, "OnMouseUp", Mouse(to, button));
		}

		private static List<IxnelixSplitterPanel> Panels(IxnelixMesh mesh)
		{
			// Returns a snapshot list. Tests keep one from before an action and use Except on a
			// later one to find the single panel it added.
			return mesh.RootPanel.IxnelixPanelCollection.ToList();
		}

		private static IxnelixSplitterPanel At(MultiSplitter root, int x, int y)
		{
			// Single throws when no panel, or more than one, holds the point. Callers must
			// therefore pick points inside a panel, not on a bar.
			return root.IxnelixPanelCollection.Single(p => p.Bounds.Contains(x, y));
		}

		private static ICommand LastUndo(AppFixture f)
		{
			// Entry 0 of the undo list is taken to be the command just done. Tests check its type
			// after each undoable action.
			return f.App.AceCommandManager.GetUndoList()[0];
		}

		[Fact]
		public void SplitCommandThenAClickCutsThePanelAtThePoint()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					MultiSplitter root = mesh.RootPanel;
					// The tallest panel is the one cut, which gives each half the most height.
					IxnelixSplitterPanel panel = Panels(mesh).OrderByDescending(p => p.Height).First();
					int count = Panels(mesh).Count;
					Rectangle before = panel.Bounds;

					panel.MenuClick("Main", "SplitHorizontal", null);
					Assert.Equal(IxnelixMesh.MeshMode.SplittingHorizontally, mesh.Mode);
					Assert.Same(IxnelixMesh.GetCursor(true), mesh.Cursor);
					Click(panel, new Point(before.Width / 2, before.Height / 2));
					Assert.Equal(count + 1, Panels(mesh).Count);
					// The panel's new bottom must lie within one bar width of its old middle. For
					// example, with Top 0, Height 400 and BarWidth 5, Bottom must be in 195..205.
					Assert.InRange(panel.Bottom, before.Top + before.Height / 2 - root.BarWidth, before.Top + before.Height / 2 + root.BarWidth);
					// The added panel is found one pixel past the bar, below the shortened panel.
					// It must keep the old bottom edge.
					IxnelixSplitterPanel cut = At(root, before.Left + before.Width / 2, panel.Bottom + root.BarWidth + 1);
					Assert.Equal(before.Bottom, cut.Bottom);
					Assert.IsType<SplitAtPointCommand>(LastUndo(F));
					// One click ends the split mode and gives back the default cursor.
					Assert.Equal(IxnelixMesh.MeshMode.Normal, mesh.Mode);
					Assert.Equal(Cursors.Default, mesh.Cursor);
					// undo merges the added panel back, redo cuts it again
					F.App.AceCommandManager.Undo();
					// After undo, the panel has exactly its bounds from before the cut.
					Assert.Equal(count, Panels(mesh).Count);
					Assert.Equal(before, panel.Bounds);
					F.App.AceCommandManager.Redo();
					Assert.Equal(count + 1, Panels(mesh).Count);

					// After the cut the bars drag again instead of cutting.
					int bar = panel.Bottom + root.BarWidth / 2, x = panel.Left + panel.Width / 2;
					// The point is the middle of the bar; for example, with Bottom 200 and
					// BarWidth 5 it is at 202. The panel count stays at count + 1, which shows the
					// drag moved the bar instead of cutting again.
					Drag(root, new Point(x, bar), new Point(x, bar - 40));
					Assert.Equal(count + 1, Panels(mesh).Count);
					Assert.InRange(panel.Bottom, bar - 40 - root.BarWidth, bar - 40 + root.BarWidth);

					// The notebook's "mesh:" command and the page's command bar start a vertical cut; a part
					// under 50 pixels is refused.
					Notebook.MenuClick("AceButton", "mesh:SplitVertical", null);
					// The notebook's command is routed to this page's mesh, so the page enters the
					// vertical cut mode.
					Assert.Equal(IxnelixMesh.MeshMode.SplittingVertically, mesh.Mode);
					// A click at x 20 would leave a left part of 20 pixels. No panel is added, yet
					// the mode still goes back to Normal.
					Click(panel, new Point(20, panel.Height / 2));
					Assert.Equal(count + 1, Panels(mesh).Count);
					Assert.Equal(IxnelixMesh.MeshMode.Normal, mesh.Mode);
					// The button is found by its text. Its cut, made at a third of the width, adds
					// the second panel, giving count + 2.
					view.IxnelixPage.FindToolStripButton("חתוך אנכית").PerformClick();
					Click(panel, new Point(panel.Width / 3, panel.Height / 2));
					Assert.Equal(count + 2, Panels(mesh).Count);
				});
			}
			finally
			{
				Close(view);
			}
			// Errors are checked after the page is closed, so any error raised while the page is
			// removed also fails the test.
			Assert.Empty(F.Errors);
		}

		/// <summary>
		/// Gives null for an empty panel, whose Control is not an article, and for an article whose
		/// first control is not a test control.
		/// </summary>
		private static DummyIxnelixControl Control(IxnelixSplitterPanel panel)
		{
			IxnelixArticle article = panel.Control as IxnelixArticle;
			return article == null ? null : article.ControlViewCollection[0].IxnelixControl as DummyIxnelixControl;
		}

		[Fact]
		public void SplitsByCodeGiveNewPanelsAndSplitAtCenterDropsTheArticleInTheNewHalf()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					MultiSplitter root = mesh.RootPanel;
					List<IxnelixSplitterPanel> panels = Panels(mesh);
					IxnelixSplitterPanel a = panels[0];
					Rectangle before = a.Bounds;

					// TopLevelSplit: a new panel of a third, at the left.
					a.TopLevelSplit(IxnelixSplitterPanel.TopLevelSplitDirection.Left);
					// Except against the snapshot taken before the split isolates the one new
					// panel. With a width of 600 its width must be within one bar width of 200.
					IxnelixSplitterPanel third = Panels(mesh).Except(panels).Single();
					Assert.Equal(before.Left, third.Left);
					Assert.InRange(third.Width, before.Width / 3 - root.BarWidth, before.Width / 3 + root.BarWidth);
					Assert.Equal(before.Right, a.Right);

					// SplitAtPoint with an edge: returns the new panel, through the undo list.
					panels = Panels(mesh);
					// b is the first panel that is neither a nor the new third.
					IxnelixSplitterPanel b = panels.Except(new[] { a, third }).First();
					DummyIxnelixControl inB = new DummyIxnelixControl();
					b.AddControl(inB);
					Rectangle whole = b.Bounds;
					// Cutting with a given edge gives back the new, empty panel. The undo entry is
					// a TopLevelSplitCommand here, not the SplitAtPointCommand that a click cut
					// leaves.
					IxnelixSplitterPanel made = b.SplitAtPoint(new Point(b.Width / 2, b.Height / 2), Orientation.Horizontal, IxnelixSplitterPanel.TopLevelSplitDirection.Bottom);
					Assert.Equal(Panels(mesh).Except(panels).Single(), made);
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, made.Status);
					Assert.IsType<TopLevelSplitCommand>(LastUndo(F));
					// undo takes the added panel away and the cut one keeps its content; redo cuts again
					F.App.AceCommandManager.Undo();
					// Undo removes the added panel and gives b back its whole bounds.
					Assert.Equal(panels.Count, Panels(mesh).Count);
					Assert.Equal(whole, b.Bounds);
					// b keeps its own test control through both undo and redo.
					Assert.Same(inB, Control(b));
					F.App.AceCommandManager.Redo();
					Assert.Equal(panels.Count + 1, Panels(mesh).Count);
					Assert.Same(inB, Control(b));

					// SplitAtCenter: a panel with content is cut and the article dropped on it goes to the new half.
					DummyIxnelixControl kept = new DummyIxnelixControl();
					// moved sits in third's article. That article is then dropped on a, at a
					// quarter of a's height, given as a screen point.
					DummyIxnelixControl moved = new DummyIxnelixControl();
					a.AddControl(kept);
					third.AddControl(moved);
					IxnelixArticle article = (IxnelixArticle)third.Control;
					panels = Panels(mesh);
					// a keeps its control and the article goes into the new half. third ends up
					// Empty because its article moved out.
					a.SplitAtCenter(a.PointToScreen(new Point(a.Width / 2, a.Height / 4)), article, Orientation.Horizontal);
					IxnelixSplitterPanel half = Panels(mesh).Except(panels).Single();
					Assert.Same(moved, Control(half));
					Assert.Same(kept, Control(a));
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, third.Status);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DraggingABarResizesItsPanelsRightDragTheWholeLineAndATinyEmptyPanelGoes()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					MultiSplitter root = mesh.RootPanel;
					// The panels are found 20 pixels in from the corners. right is the
					// bottom-right panel of the starting page.
					IxnelixSplitterPanel top = At(root, 20, 20);
					IxnelixSplitterPanel bottom = At(root, 20, root.Height - 20);
					IxnelixSplitterPanel right = At(root, root.Width - 20, root.Height - 20);
					Rectangle rightBefore = right.Bounds;
					int x = top.Left + top.Width / 2;
					int bar = top.Bottom + root.BarWidth / 2;
					int topHeight = top.Height;

					// A 30-pixel drag down adds 30 to the top panel's height. The bottom panel
					// then starts one bar width below it.
					Drag(root, new Point(x, bar), new Point(x, bar + 30));
					Assert.Equal(topHeight + 30, top.Height);
					// the page's menu commands still reach a panel after a drag
					int frames = mesh.AceFrameWinCollection.Count;
					// The "Mesh" menu command still opens one frame after the drag.
					mesh.MenuClick("Mesh", "OpenFrameWindow", "");
					Assert.Equal(frames + 1, mesh.AceFrameWinCollection.Count);
					Assert.Equal(top.Bottom + root.BarWidth, bottom.Top);
					// The right panel is untouched, so a drag on the left column's bar does not
					// move the right column's bars.
					Assert.Equal(rightBefore, right.Bounds);

					// The bottom right panel cut on the same line: a right drag moves all of the line, a left drag
					// only its left part.
					bar += 30;
					// The point is turned into right's own coordinates (bar - right.Top), so the
					// new bar lies on the same line as the left bar.
					right.SplitAtPoint(new Point(right.Width / 2, bar - right.Top), Orientation.Horizontal);
					IxnelixSplitterPanel rightTop = At(root, root.Width - 20, bar - 10);
					Assert.Equal(top.Bottom, rightTop.Bottom);
					// A right drag of 20 moves both parts of the line. top grows to topHeight + 50
					// (30 + 20), and rightTop stays level with it.
					Drag(root, new Point(x, bar), new Point(x, bar + 20), MouseButtons.Right);
					Assert.Equal(topHeight + 50, top.Height);
					Assert.Equal(top.Bottom, rightTop.Bottom);
					// A left drag of 20 more moves only the left part. top reaches topHeight + 70
					// and rightTop stays 20 higher.
					Drag(root, new Point(x, bar + 20), new Point(x, bar + 40));
					Assert.Equal(topHeight + 70, top.Height);
					Assert.Equal(top.Bottom - 20, rightTop.Bottom);

					// Dragged under the minimum, the empty top panel is removed and the bottom one takes its place.
					int topTop = top.Top;
					// The drag leaves the top panel 20 pixels high, below the minimum. Since it is
					// empty it is removed, and the bottom panel grows up to the old top.
					Drag(root, new Point(x, top.Bottom + root.BarWidth / 2), new Point(x, topTop + 20));
					Assert.DoesNotContain(top, Panels(mesh));
					Assert.Equal(topTop, bottom.Top);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void PullingFromTheOuterEdgeAddsAPanelThere()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					MultiSplitter root = mesh.RootPanel;
					IxnelixSplitterPanel top = At(root, 20, 20);
					int y = top.Top + top.Height / 2;
					List<IxnelixSplitterPanel> panels = Panels(mesh);

					// x 1 lies on the outer edge, left of the first panel. Pulling to 150 adds a
					// panel that starts at BarWidth, ends near 150, and has the same top and
					// height as the row's panel.
					Drag(root, new Point(1, y), new Point(150, y));
					IxnelixSplitterPanel added = Panels(mesh).Except(panels).Single();
					Assert.Equal(top.Top, added.Top);
					Assert.Equal(top.Height, added.Height);
					Assert.Equal(root.BarWidth, added.Left);
					Assert.InRange(added.Right, 150 - root.BarWidth, 150 + root.BarWidth);

					// Pulled with the right button, the new panel runs along the whole edge.
					panels = Panels(mesh);
					// A right-button pull makes a panel from BarWidth to Height - BarWidth. All
					// earlier panels then lie wholly to its right.
					Drag(root, new Point(1, y), new Point(120, y), MouseButtons.Right);
					added = Panels(mesh).Except(panels).Single();
					Assert.Equal(root.BarWidth, added.Left);
					Assert.Equal(root.BarWidth, added.Top);
					Assert.Equal(root.Height - root.BarWidth, added.Bottom);
					Assert.All(panels, p => Assert.True(p.Left > added.Right));
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RemovingAPanelMergesItIntoItsNeighbour()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					MultiSplitter root = mesh.RootPanel;
					IxnelixSplitterPanel top = At(root, 20, 20);
					IxnelixSplitterPanel bottom = At(root, 20, root.Height - 20);
					Rectangle topBounds = top.Bounds;
					int bottomEdge = bottom.Bottom;

					// SetRemoveMode toggles. The first call sets the hand cursor and the second
					// sets the default cursor back. RemoveChild below therefore works by point
					// with the mode off.
					root.SetRemoveMode();
					Assert.Equal(Cursors.Hand, root.Cursor);
					root.SetRemoveMode();
					Assert.Equal(Cursors.Default, root.Cursor);

					// The point lies in the top panel. The bottom panel takes over its top while
					// keeping its own bottom edge and width.
					root.RemoveChild(new Point(20, 20));
					Assert.DoesNotContain(top, Panels(mesh));
					Assert.Equal(topBounds.Top, bottom.Top);
					Assert.Equal(bottomEdge, bottom.Bottom);
					Assert.Equal(topBounds.Width, bottom.Width);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ClearAllEmptiesAPanelOrThePageWhenConfirmed()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixSplitterPanel panel = null;
				DummyIxnelixControl control = null;
				// The closures hand the panel and control out of Run, for the calls made later
				// with answers.
				F.Run(() =>
				{
					control = new DummyIxnelixControl();
					panel = Panels(view.IxnelixMesh)[0];
					panel.AddControl(control);
				});
				// RunAnswering answers the question raised during the call. With this answer the
				// control stays, as the next line checks.
				Assert.Equal(0, F.RunAnswering(() => panel.ClearAll(), "לא"));
				Assert.Same(control, F.Run(() => Control(panel)));
				// With this answer the panel is emptied, leaving a ClearAllCommand. Undo then
				// brings back the same control instance.
				Assert.Equal(0, F.RunAnswering(() => panel.ClearAll(), "כן"));
				F.Run(() =>
				{
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panel.Status);
					Assert.IsType<ClearAllCommand>(LastUndo(F));
					F.App.AceCommandManager.Undo();
					Assert.Same(control, Control(panel));
				});

				// The whole page: its panels and its floating frames go, and the link to open a frame shows.
				IxnelixMesh mesh = view.IxnelixMesh;
				// A frame is opened first, so the check below shows that clearing the page removes
				// frames as well as panels.
				F.Run(() => mesh.OpenNewFrameWindow());
				Assert.Equal(0, F.RunAnswering(() => mesh.ClearAll(), "כן"));
				F.Run(() =>
				{
					// After the page is cleared, the root's panel collection is null, not empty.
					Assert.Null(mesh.RootPanel.IxnelixPanelCollection);
					Assert.Equal(0, mesh.AceFrameWinCollection.Count);
					LinkLabel link = mesh.Controls.OfType<LinkLabel>().Single();
					// Clicking the link opens exactly one frame and removes the link.
					Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
					Assert.Equal(1, mesh.AceFrameWinCollection.Count);
					Assert.Empty(mesh.Controls.OfType<LinkLabel>());
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void OpenFrameWindowCascadesChooserFramesUpToTheLimit()
		{
			IxnelixPageView view = NewPage();
			// The limit is read before the test changes it and is set back in finally, because the
			// option outlives this test.
			int max = F.Run(() => F.App.Options.MaxFrameWindows);
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				F.Run(() =>
				{
					// The panel menu, the notebook's "mesh:" command and the toolbar button each
					// open one frame, for three in all.
					Panels(mesh)[0].MenuClick("Main", "OpenFrameWindow", null);
					Notebook.MenuClick("AceButton", "mesh:OpenFrameWindow", null);
					view.IxnelixPage.FindToolStripButton("הוסף חלון צף").PerformClick();
					List<IxnelixFrameWin> frames = mesh.AceFrameWinCollection.OrderBy(f => f.Top).ToList();
					Assert.Equal(3, frames.Count);
					// The frames cascade by 48 in both x and y: 350, 398, 446 and 30, 78, 126.
					Assert.Equal(new Point(350, 30), frames[0].Location);
					Assert.Equal(new Point(398, 78), frames[1].Location);
					Assert.Equal(new Point(446, 126), frames[2].Location);
					// Each new frame shows the shared NewControlsControl as its first control.
					Assert.All(frames, f => Assert.Same(IxnelixArticle.NewControlsControl,
						((IxnelixArticle)f.IxnelixSplitterPanel.Control).ControlViewCollection[0].IxnelixControl));
					// With the limit equal to the number of open frames, and then with a limit of
					// 0, both attempts end with the count still at 3.
					F.App.Options.MaxFrameWindows = 3;
				});
				Assert.Equal(0, F.RunAnswering(() => mesh.MenuClick("Main", "OpenFrameWindow", null), "אשר"));
				F.Run(() => F.App.Options.MaxFrameWindows = 0);
				Assert.Equal(0, F.RunAnswering(() => mesh.MenuClick("Main", "OpenFrameWindow", null), "אשר"));
				Assert.Equal(3, F.Run(() => mesh.AceFrameWinCollection.Count));
			}
			finally
			{
				F.Run(() => F.App.Options.MaxFrameWindows = max);
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		/// <summary>A page left with no control shows the link in its middle; a click on it opens a chooser frame.</summary>
		[Fact]
		public void AnEmptyPageShowsTheLinkThatOpensAFrame()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				// The toolbar button turns the page into frames. With no controls this leaves no
				// frame, so the link shows.
				F.Run(() => view.IxnelixPage.FindToolStripButton("הפוך לחלונות צפים").PerformClick());
				F.Pump(200);
				F.Run(() =>
				{
					// The link is found as a direct child of the mesh. Its text equals the text of
					// the toolbar button used in the frame-limit test.
					LinkLabel link = AppFixture.Find<LinkLabel>(mesh, l => l.Parent == mesh);
					Assert.Equal("הוסף חלון צף", link.Text);
					Click(link, new Point(link.Width / 2, link.Height / 2));
					IxnelixFrameWin frame = mesh.AceFrameWinCollection.Single();
					// The single frame opened by the click shows the shared NewControlsControl.
					Assert.Same(IxnelixArticle.NewControlsControl, ((IxnelixArticle)frame.IxnelixSplitterPanel.Control).ControlViewCollection[0].IxnelixControl);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ArrangeCascadesTheFramesAndTileAsksThenTilesThem()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				IxnelixSplitterPanel panel = null;
				F.Run(() =>
				{
					panel = Panels(mesh)[0];
					// Three frames are opened and then arranged from a panel's menu.
					for (int i = 0; i < 3; i++)
						mesh.OpenNewFrameWindow();
					panel.MenuClick("Main", "ArrangeFrameWindow", null);
					List<IxnelixFrameWin> frames = mesh.AceFrameWinCollection.OrderBy(f => f.Top).ToList();
					// The cascade puts the tops at 50, 100 and 150. Each right edge is 50 pixels
					// left of the one before.
					Assert.Equal(new[] { 50, 100, 150 }, frames.Select(f => f.Top));
					Assert.Equal(frames[0].Right - 50, frames[1].Right);
					Assert.Equal(frames[1].Right - 50, frames[2].Right);
					// The third frame is closed so that two remain to be tiled.
					frames[2].Close();
				});
				List<Rectangle> before = F.Run(() => mesh.AceFrameWinCollection.Select(f => f.Bounds).ToList());
				// With this answer tiling is declined and all bounds stay as they were.
				Assert.Equal(0, F.RunAnswering(() => panel.MenuClick("Main", "TileFrameWindows", "Vertical"), "לא"));
				Assert.Equal(before, F.Run(() => mesh.AceFrameWinCollection.Select(f => f.Bounds).ToList()));

				// With a details frame, which keeps its size inset on top of the others.
				IxnelixFrameWin details = F.Run(() =>
				{
					// Whichever frame is at index 0 of the collection becomes the details frame.
					mesh.OpenNewFrameWindow();
					IxnelixFrameWin frame = mesh.AceFrameWinCollection[0];
					frame.IsDetails = true;
					return frame;
				});
				// Its size is taken before tiling, so it can be compared afterwards.
				Size size = F.Run(() => details.Size);
				Assert.Equal(0, F.RunAnswering(() => panel.MenuClick("Main", "TileFrameWindows", "Vertical"), "כן"));
				F.Run(() =>
				{
					Rectangle client = mesh.ClientRectangle;
					List<Rectangle> tiles = mesh.AceFrameWinCollection.Where(f => f != details).Select(f => f.Bounds).OrderBy(r => r.Left).ToList();
					// Vertical tiling gives the two other frames half the client width each and
					// the full height. For example, a 1000 by 600 client gives (0,0,500,600) and
					// (500,0,500,600).
					Assert.Equal(new Rectangle(0, 0, client.Width / 2, client.Height), tiles[0]);
					Assert.Equal(new Rectangle(client.Width / 2, 0, client.Width / 2, client.Height), tiles[1]);
					// The details frame moves to 80,80 and keeps the size it had.
					Assert.Equal(new Rectangle(new Point(80, 80), size), details.Bounds);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		/// <summary>A frame holding a test control, as a floating control is opened.</summary>
		private static IxnelixFrameWin Floating(IxnelixMesh mesh, out DummyIxnelixControl control)
		{
			// The test control is added at index 0 of a new article, and the frame is opened
			// through the notebook's static method. The control is handed out so tests can find it
			// later.
			IxnelixArticle article = new IxnelixArticle();
			control = new DummyIxnelixControl();
			article.AddIxnelixControl(control, 0);
			return IxnelixNotebook.OpenFloatingArticle(mesh, article);
		}

		/// <summary>Drags a frame by its article's title, with the mouse pointer ending at a screen point.</summary>
		private void DragFrame(IxnelixFrameWin frame, Point by, Point pointer)
		{
			F.Run(() =>
			{
				// The pointer is placed at the target screen point before the events. Down and
				// move are given at 100,10 on the title, with the move shifted by "by".
				Cursor.Position = pointer;
				frame.FireMouseDown(Mouse(new Point(100, 10)));
				frame.FireMouseMove(Mouse(new Point(100 + by.X, 10 + by.Y)));
			});
			// No mouse up is sent here. Callers send it after this pump, so they can check state
			// during the drag.
			F.Pump(150);
		}

		[Fact]
		public void FramesMoveResizeAndComeToTheFrontInsideTheMesh()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				IxnelixFrameWin first = null, second = null;
				Point pointer = Point.Empty;
				F.Run(() =>
				{
					DummyIxnelixControl c;
					first = Floating(mesh, out c);
					second = Floating(mesh, out c);
					first.Location = new Point(100, 100);
					// A lower child index is nearer the front, so the frame opened last starts in
					// front.
					Assert.True(mesh.Controls.GetChildIndex(second) < mesh.Controls.GetChildIndex(first));
					// A mouse down on first's panel brings first in front of second.
					Raise(first.IxnelixSplitterPanel, "OnMouseDown", Mouse(new Point(50, 50)));
					Assert.True(mesh.Controls.GetChildIndex(first) < mesh.Controls.GetChildIndex(second));
					IxnelixSplitterPanel panel = At(mesh.RootPanel, 20, mesh.RootPanel.Height - 20);
					// The pointer ends low in the bottom-left panel, not near its top as in the
					// docking test, so the drop only moves the frame.
					pointer = panel.PointToScreen(new Point(panel.Width / 2, panel.Height - 20));
				});

				DragFrame(first, new Point(60, 40), pointer);
				F.Run(() =>
				{
					first.FireMouseUp(Mouse(new Point(160, 50)));
					// The frame moves by the drag offset: (100,100) + (60,40) gives (160,140).
					Assert.Equal(new Point(160, 140), first.Location);
				});

				// Resized from its right edge.
				int width = F.Run(() => first.Width);
				F.Run(() =>
				{
					// The press is 2 pixels inside the right edge and the move is 50 to the right.
					// Width grows by 50 and the location stays.
					Raise(first, "OnMouseDown", Mouse(new Point(width - 2, first.Height / 2)));
					Raise(first, "OnMouseMove", Mouse(new Point(width + 48, first.Height / 2)));
				});
				F.Pump(150);
				F.Run(() =>
				{
					Raise(first, "OnMouseUp", Mouse(new Point(width + 48, first.Height / 2)));
					Assert.Equal(width + 50, first.Width);
					Assert.Equal(new Point(160, 140), first.Location);
				});

				// Resized from its left and then its top edge, the opposite edge staying where it was.
				Rectangle before = F.Run(() => first.Bounds);
				// The left edge is pulled from x 1 to -29, which is 30 pixels, and the top edge
				// from y 1 to -19, which is 20 pixels. The right and bottom edges stay put.
				foreach (Point[] drag in new[] { new[] { new Point(1, before.Height / 2), new Point(-29, before.Height / 2) }, new[] { new Point(before.Width / 2, 1), new Point(before.Width / 2, -19) } })
				{
					F.Run(() =>
					{
						Raise(first, "OnMouseDown", Mouse(drag[0]));
						Raise(first, "OnMouseMove", Mouse(drag[1]));
					});
					F.Pump(150);
					F.Run(() => Raise(first, "OnMouseUp", Mouse(drag[1])));
				}
				F.Run(() => Assert.Equal(Rectangle.FromLTRB(before.Left - 30, before.Top - 20, before.Right, before.Bottom), first.Bounds));

				// It stays inside the mesh.
				DragFrame(first, new Point(5000, 5000), pointer);
				// After a 5000-pixel drag, the frame's right and bottom edges end equal to the
				// mesh's Right and Bottom.
				F.Run(() =>
				{
					first.FireMouseUp(Mouse(new Point(100, 10)));
					Assert.Equal(mesh.Right, first.Right);
					Assert.Equal(mesh.Bottom, first.Bottom);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AFrameDraggedOntoTheTopOfAnEmptyPanelDocksThere()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				IxnelixFrameWin frame = null;
				IxnelixSplitterPanel panel = null;
				DummyIxnelixControl control = null;
				Point pointer = Point.Empty;
				F.Run(() =>
				{
					frame = Floating(mesh, out control);
					panel = At(mesh.RootPanel, mesh.RootPanel.Width - 20, mesh.RootPanel.Height - 20);
					// The pointer ends 15 pixels below the top of the empty bottom-right panel.
					pointer = panel.PointToScreen(new Point(panel.Width / 2, 15));
				});
				Color normal = F.Run(() => panel.BackColor);
				DragFrame(frame, new Point(30, 30), pointer);
				F.Run(() =>
				{
					// During the drag the panel shows the highlight colour. The drop then docks
					// the control there, restores the colour, removes the frame and leaves a
					// MoveArticleCommand.
					Assert.Equal(SystemColors.ControlLightLight, panel.BackColor);
					frame.FireMouseUp(Mouse(new Point(130, 40)));
					Assert.Same(control, Control(panel));
					Assert.Equal(normal, panel.BackColor);
					Assert.Equal(0, mesh.AceFrameWinCollection.Count);
					Assert.IsType<MoveArticleCommand>(LastUndo(F));
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void AFrameDraggedOntoAnotherNotebookMovesThere()
		{
			IxnelixZone zone = null;
			try
			{
				IxnelixMesh mesh = null, other = null;
				IxnelixFrameWin frame = null;
				F.Run(() =>
				{
					// A new zone is made and given two windows. They are set side by side, 600
					// wide with a 20-pixel gap, so the drop point falls in one notebook only.
					Notebook.MenuClick("AceButton", "NewZone", "");
					zone = F.App.ZoneCollection.SelectedZone;
					zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					zone.MenuClick("CurrentZone", "AddWindow", "BottomLeft");
					IxnelixNotebook one = zone.WindowViewCollection[0].IxnelixNotebook;
					IxnelixNotebook two = zone.WindowViewCollection[1].IxnelixNotebook;
					one.Bounds = new Rectangle(0, 0, 600, 600);
					two.Bounds = new Rectangle(620, 0, 600, 600);
					mesh = one.PageViewCollection.SelectedPageView.IxnelixMesh;
					other = two.PageViewCollection.SelectedPageView.IxnelixMesh;
				});
				F.Pump(300);
				F.Run(() =>
				{
					DummyIxnelixControl control;
					frame = Floating(mesh, out control);
					// The frame starts at the origin of the first mesh and is dropped 30 pixels
					// above the bottom of the other mesh.
					frame.Location = Point.Empty;
				});
				DragFrame(frame, new Point(200, 200), F.Run(() => other.PointToScreen(new Point(other.Width / 2, other.Height - 30))));
				F.Run(() =>
				{
					frame.FireMouseUp(Mouse(new Point(100, 10)));
					// The frame is moved under the other mesh and changes collection with it.
					Assert.Same(other, frame.Parent);
					Assert.Equal(0, mesh.AceFrameWinCollection.Count);
					Assert.Equal(1, other.AceFrameWinCollection.Count);
				});
			}
			finally
			{
				F.Run(() =>
				{
					if (zone != null)
					{
						// The zone is removed and the first zone selected again, because Notebook
						// reads whichever zone is selected.
						zone.Remove(true);
						F.App.ZoneCollection[0].SwitchTo();
					}
				});
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TransformButtonTurnsDockedArticlesIntoFrames()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					List<IxnelixSplitterPanel> panels = Panels(mesh);
					DummyIxnelixControl one = new DummyIxnelixControl(), two = new DummyIxnelixControl();
					panels[0].AddControl(one);
					panels[1].AddControl(two);
					Rectangle bounds = panels[0].Bounds;
					// After the button the root panel is null. Only the two panels with controls
					// become frames.
					view.IxnelixPage.FindToolStripButton("הפוך לחלונות צפים").PerformClick();
					Assert.Null(mesh.RootPanel);
					List<IxnelixFrameWin> frames = mesh.AceFrameWinCollection.ToList();
					Assert.Equal(2, frames.Count);
					IxnelixFrameWin frame = frames.Single(f => Control(f.IxnelixSplitterPanel) == one);
					Assert.Contains(frames, f => Control(f.IxnelixSplitterPanel) == two);
					// Each frame is the panel's size plus 5 in each direction; for example, 300 by
					// 200 becomes 305 by 205.
					Assert.Equal(bounds.Size + new Size(5, 5), frame.Size);
					// the page's menu commands still run on a page of frames alone
					mesh.MenuClick("Mesh", "OpenFrameWindow", "");
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		private static IxnelixFrameWin Details(IxnelixMesh mesh, Rectangle bounds)
		{
			// The frame is added straight to the mesh with no control in it, unlike frames from
			// Floating. It is brought to the front and marked as details before its bounds are
			// set.
			IxnelixFrameWin frame = new IxnelixFrameWin();
			mesh.Controls.Add(frame);
			frame.BringToFront();
			frame.IsDetails = true;
			frame.Bounds = bounds;
			return frame;
		}

		[Fact]
		public void HiddenDetailsFramesCloseOnTheirOwn()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixMesh mesh = view.IxnelixMesh;
				IxnelixFrameWin covered = null, shown = null, kept = null, cover = null;
				F.Run(() =>
				{
					// covered lies wholly inside cover, which spans 50..450 by 50..350. shown lies
					// outside it, starting at x 600.
					covered = Details(mesh, new Rectangle(100, 100, 200, 150));
					shown = Details(mesh, new Rectangle(600, 100, 200, 150));
					// A control that does not allow it keeps its frame.
					DummyIxnelixControl c;
					// kept lies inside cover too but holds a test control, and it stays open.
					kept = Floating(mesh, out c);
					kept.IsDetails = true;
					kept.Bounds = new Rectangle(120, 120, 200, 150);
					cover = Floating(mesh, out c);
					cover.Bounds = new Rectangle(50, 50, 400, 300);
					// Switched on in the options grid while frames are open.
					System.ComponentModel.TypeDescriptor.GetProperties(F.App.Options)["CloseHiddenDetails"].SetValue(F.App.Options, true);
					// The option is set through its property descriptor, as the options grid would
					// set it. The cover is then brought to the front.
					cover.BringToFrontGently();
				});
				// The closing is checked only after both pumps.
				F.Pump(1600);
				F.Pump(200);
				F.Run(() =>
				{
					Assert.DoesNotContain(covered, mesh.AceFrameWinCollection);
					Assert.Contains(shown, mesh.AceFrameWinCollection);
					Assert.Contains(kept, mesh.AceFrameWinCollection);
					Assert.Contains(cover, mesh.AceFrameWinCollection);
				});
			}
			finally
			{
				// The option is switched off again for the tests that follow.
				F.Run(() => F.App.Options.CloseHiddenDetails = false);
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void HoveringAnEmptyPanelShowsTheChooserThere()
		{
			IxnelixPageView view = NewPage();
			// The flag is static and so outlives the page. It is saved here and restored in
			// finally.
			bool clues = IxnelixSplitterPanel.CluesInEmptyPanels;
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					List<IxnelixSplitterPanel> panels = Panels(mesh);
					// A hover moves the one shared NewControlsPanel into the hovered panel. That
					// panel's status stays Empty.
					Raise(panels[1], "OnMouseHover", EventArgs.Empty);
					Assert.Same(panels[1], IxnelixSplitterPanel.NewControlsPanel.Parent);
					Raise(panels[2], "OnMouseHover", EventArgs.Empty);
					Assert.Same(panels[2], IxnelixSplitterPanel.NewControlsPanel.Parent);
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[2].Status);

					// Not while cutting, not when switched off, not on a page of one panel.
					mesh.StartHorizontalSplitting();
					// During a horizontal cut a hover does not move the chooser. The mode is then
					// set back directly.
					Raise(panels[3], "OnMouseHover", EventArgs.Empty);
					Assert.NotSame(panels[3], IxnelixSplitterPanel.NewControlsPanel.Parent);
					mesh.Mode = IxnelixMesh.MeshMode.Normal;
					IxnelixSplitterPanel.CluesInEmptyPanels = false;
					Raise(panels[3], "OnMouseHover", EventArgs.Empty);
					Assert.NotSame(panels[3], IxnelixSplitterPanel.NewControlsPanel.Parent);
					IxnelixSplitterPanel.CluesInEmptyPanels = true;
					// Panels are removed by a point 10 pixels inside the first one until only one
					// is left.
					while (Panels(mesh).Count > 1)
						mesh.RootPanel.RemoveChild(Panels(mesh)[0].Location + new Size(10, 10));
					IxnelixSplitterPanel last = Panels(mesh)[0];
					Raise(last, "OnMouseHover", EventArgs.Empty);
					Assert.NotSame(last, IxnelixSplitterPanel.NewControlsPanel.Parent);
				});
			}
			finally
			{
				IxnelixSplitterPanel.CluesInEmptyPanels = clues;
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RightClickOnAnEmptyPanelShowsItsMenu()
		{
			IxnelixPageView view = NewPage();
			try
			{
				IxnelixSplitterPanel panel = F.Run(() => Panels(view.IxnelixMesh)[0]);
				// The right click is sent without moving the pointer. The pump lets the menu open
				// before it is checked.
				F.Run(() => Raise(panel, "OnMouseClick", Mouse(new Point(20, 20), MouseButtons.Right)));
				F.Pump(200);
				F.Run(() =>
				{
					// The menu is read by reflection from the private m_ContextMenu field of the
					// menu manager's single instance.
					ContextMenuStrip menu = (ContextMenuStrip)typeof(Solvelin.Ace.LanralinMenuManager).GetField("m_ContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Solvelin.Ace.LanralinMenuManager.Instance);
					Assert.True(menu.Visible);
					List<string> texts = menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToList();
					// The whole list is compared in order, so an added, missing or moved item
					// fails the test.
					Assert.Equal(new[] { "חדש", "תבניות", "בחר תבנית מקובץ...", "הדבק כתבה", "חתוך אופקית", "חתוך אנכית", "הוסף חלון צף",
						"מדרג חלונות צפים", "סדר חלונות צפים", "סגנון", "מאפיינים" }, texts);
					// The menu is closed first. Its properties item then puts the panel in the
					// object browser's grid, and the browser's form is hidden afterwards.
					menu.Close();
					menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "מאפיינים").PerformClick();
					Assert.Same(panel, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
					F.App.ObjectBrowser.FindForm().Hide();
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ClickingAPanelMakesItTheActiveOne()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					List<IxnelixSplitterPanel> panels = Panels(mesh);
					panels[0].AddControl(new DummyIxnelixControl());
					panels[1].AddControl(new DummyIxnelixControl());
					IxnelixArticle first = (IxnelixArticle)panels[0].Control, second = (IxnelixArticle)panels[1].Control;
					// Clicks go 10 pixels above the bottom of each panel. Only the last clicked
					// panel and its article are active.
					Click(panels[0], new Point(panels[0].Width / 2, panels[0].Height - 10));
					Assert.Same(panels[0], mesh.ActivePanel);
					Click(panels[1], new Point(panels[1].Width / 2, panels[1].Height - 10));
					Assert.Same(panels[1], mesh.ActivePanel);
					Assert.True(panels[1].Active);
					Assert.False(panels[0].Active);
					Assert.True(second.Active);
					Assert.False(first.Active);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SplitterBarWidthOptionResizesTheBars()
		{
			// a page of floating frames alone, before this one, has no bars to resize
			IxnelixPageView frames = NewPage();
			// A page is made before the page being measured and is turned into frames, so it has a
			// null root panel when the option changes.
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					frames.IxnelixPage.FindToolStripButton("הפוך לחלונות צפים").PerformClick();
					Assert.Null(frames.IxnelixMesh.RootPanel);
					MultiSplitter root = view.IxnelixMesh.RootPanel;
					IxnelixSplitterPanel top = At(root, 20, 20);
					IxnelixSplitterPanel bottom = At(root, 20, root.Height - 20);
					System.ComponentModel.PropertyDescriptor option = System.ComponentModel.TypeDescriptor.GetProperties(F.App.Options)["SplitterBarWidth"];
					// The option set through its descriptor resizes the bars at once: Thin gives 3
					// and Thick gives 5. The size shows as the gap between the stacked panels and
					// as the left offset of the leftmost panel.
					option.SetValue(F.App.Options, SplitterBarWidth.Thin);
					Assert.Equal(3, root.BarWidth);
					Assert.Equal(3, bottom.Top - top.Bottom);
					Assert.Equal(3, top.Left);
					option.SetValue(F.App.Options, SplitterBarWidth.Thick);
					Assert.Equal(5, root.BarWidth);
					Assert.Equal(5, bottom.Top - top.Bottom);
					Assert.Equal(5, top.Left);
				});
			}
			finally
			{
				// The option is set to Thick afterwards, and both pages are closed.
				F.Run(() => F.App.Options.SplitterBarWidth = SplitterBarWidth.Thick);
				Close(view);
				Close(frames);
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void EscapeEndsSplitMode()
		{
			IxnelixPageView view = NewPage();
			try
			{
				F.Run(() =>
				{
					IxnelixMesh mesh = view.IxnelixMesh;
					mesh.MenuClick("Main", "SplitVertical", null);
					Assert.Equal(IxnelixMesh.MeshMode.SplittingVertically, mesh.Mode);
					// The Esc key press as the message loop filters it.
					Message esc = Message.Create(view.IxnelixNotebook.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
					// Application.FilterMessage passes the key-down message through the message
					// filters added on this thread. The mode ends there with no key event sent to
					// a control.
					System.Windows.Forms.Application.FilterMessage(ref esc);
					Assert.Equal(IxnelixMesh.MeshMode.Normal, mesh.Mode);
					int count = Panels(mesh).Count;
					IxnelixSplitterPanel panel = Panels(mesh)[0];
					// A later click adds no panel, which shows the cut mode is really off.
					Click(panel, new Point(panel.Width / 2, panel.Height / 2));
					Assert.Equal(count, Panels(mesh).Count);
				});
			}
			finally
			{
				Close(view);
			}
			Assert.Empty(F.Errors);
		}
	}
}
