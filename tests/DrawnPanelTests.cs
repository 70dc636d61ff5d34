/*
 * Tests a page's drawn side panels on a fresh page that WithPage makes for each test and removes
 * afterwards, then checks that no errors were reported. The tool controls declared here are opened
 * as tools through the notebook's OpenTool command, and the NeededTool attributes on
 * NeedyTestControl name one tool that exists and one that does not. Events reach the strip, the
 * grip, the mesh and the page through Ui.Call, which is given a handler name and synthetic mouse
 * or drag arguments. Cursor.Position is set before some presses, alongside those arguments.
 * Options that a test changes are saved first and restored in finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>A tool that the drawn-panel tests open in a drawn panel.</summary>
	[IxnelixControl("כלי בדיקה", "Test tool", "", IxnelixControlUsage.All)]
	public class TestToolControl : DummyIxnelixControl
	{
		// a tool has no caption of its own: its panel and strip button show its name
		public override string Caption { get { return ""; } }
	}

	/// <summary>Another tool, needed by nobody unless a test says so.</summary>
	[IxnelixControl("כלי בדיקה שני", "Second test tool", "", IxnelixControlUsage.All)]
	public class OtherTestToolControl : DummyIxnelixControl
	{
		/// <summary>
		/// The same empty caption as the first tool, so this panel's button also shows the tool's
		/// name.
		/// </summary>
		public override string Caption { get { return ""; } }
	}

	/// <summary>A control that needs the test tool, and one that names a tool that is not here.</summary>
	[IxnelixControl("צריך כלי", "Needs a tool", "", IxnelixControlUsage.All)]
	[NeededTool("Solvelin.Ace.UI.Tests.TestToolControl")]
	[NeededTool("Solvelin.Ace.UI.NoSuchChooser")]
	public class NeedyTestControl : DummyIxnelixControl
	{
	}

	/// <summary>A control that is told of its needed tool through AddNeededTool.</summary>
	[IxnelixControl("יצטרך כלי", "Needs a tool later", "", IxnelixControlUsage.All)]
	public class LaterNeedyTestControl : DummyIxnelixControl
	{
	}

	/// <summary>
	/// The drawn side panels of a page (E2-E8): the buttons on its DrawnPanelsToolStrip, the pin, the
	/// grip, the strip's edge, deleting, creating, and the tools that controls need.
	/// </summary>
	[Collection("Program")]
	public class DrawnPanelTests
	{
		/// <summary>
		/// The collection fixture shared by the Program collection's tests.
		/// </summary>
		private readonly AppFixture F;

		public DrawnPanelTests(AppFixture fixture)
		{
			F = fixture;
			// Runs for every test, since xUnit builds a new instance of the class for each one.
			F.Run(() => Ui.Register());
		}

		/// <summary>Opens a tool in a drawn panel of the selected page through the notebook's "OpenTool" command.</summary>
		private DrawnPanel OpenTool(IxnelixPageView view, string cls)
		{
			// The command goes to the fixture's notebook, while the panel is then looked for on
			// the given view's page.
			Ui.Notebook(F).MenuClick("Main", "OpenTool", cls);
			DrawnPanelCollection panels = view.IxnelixPage.DrawnPanelCollection;
			// Substring(6) drops the leading "Tests.", so "Tests.TestToolControl" matches the type
			// name TestToolControl; First takes the first panel whose current control is of that
			// type.
			return panels.Cast<DrawnPanel>().First(p => p.AceArticle.CurrentControlView.IxnelixControl.GetType().Name == cls.Substring(6));
		}

		private static DrawnPanelToolStripItem Button(DrawnPanel panel)
		{
			IxnelixPage page = IxnelixPage.GetPage(panel);
			// Null once the panel's button is gone, which the delete and undo tests rely on.
			return page.DrawnPanelsToolStrip.Items.OfType<DrawnPanelToolStripItem>().FirstOrDefault(i => i.DrawnPanel == panel);
		}

		private static MouseEventArgs Mouse(Point p)
		{
			// A single left click at p, with no wheel movement.
			return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
		}

		/// <summary>A mouse press on the page's mesh, far from the drawn panels.</summary>
		private static void ClickElsewhere(IxnelixPage page)
		{
			IxnelixMesh mesh = page.IxnelixMesh;
			// Ten pixels in from the mesh's bottom-right client corner.
			Point p = new Point(mesh.ClientSize.Width - 10, mesh.ClientSize.Height - 10);
			// The pointer is moved to the same point on screen as the event's coordinates.
			Cursor.Position = mesh.PointToScreen(p);
			Ui.Call(mesh, "OnMouseDown", Mouse(p));
		}

		private void WithPage(Action<IxnelixPageView> test)
		{
			IxnelixPageView view = F.Run(() => Ui.NewPage(F));
			try
			{
				test(view);
			}
			finally
			{
				// The page is removed even when the test fails.
				F.Run(() => Ui.RemovePage(view));
			}
			// Reached only when the test passed, and fails it if errors were reported along the
			// way.
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void StripButtonShowsItsPanelAndClosesTheOpenOnesAnimatedWhenTheOptionSaysSo()
		{
			// Saved so that the finally block can put the option back.
			bool animate = F.Run(() => F.App.Options.AnimateDrawnPanelOpening);
			WithPage(view =>
			{
				DrawnPanel first = null, second = null;
				try
				{
					F.Run(() =>
					{
						first = OpenTool(view, "Tests.TestToolControl");
						second = OpenTool(view, "Tests.OtherTestToolControl");
						// Opening the second tool left the first one closed.
						Assert.Equal(DrawnPanelStatus.Closed, first.Status);
						Assert.Equal(DrawnPanelStatus.Open, second.Status);
						Assert.True(Button(second).Checked);

						F.App.Options.AnimateDrawnPanelOpening = true;
						// With animation on, the first panel starts Opening, partly off to the
						// left, and the open one hides at once with its button unchecked.
						Button(first).PerformClick();
						Assert.Equal(DrawnPanelStatus.Opening, first.Status);
						Assert.True(first.Visible);
						Assert.True(first.Left < 0);
						Assert.False(second.Visible);
						Assert.False(Button(second).Checked);
					});
					// After the pause the opening has finished:
					F.Pump(400);
					F.Run(() =>
					{
						Assert.Equal(DrawnPanelStatus.Open, first.Status);
						Assert.Equal(0, first.Left);
						// Open, the panel is docked left at its parent's full height.
						Assert.Equal(DockStyle.Left, first.Dock);
						Assert.Equal(first.Parent.Height, first.Height);
						Assert.True(Button(first).Checked);
						Assert.Same(first, view.IxnelixPage.DrawnPanelCollection.SelectedPanel);

						// a press and a click on the open panel's own button close it
						Ui.Call(view.IxnelixPage.DrawnPanelsToolStrip, "OnMouseDown", Mouse(Button(first).Bounds.Location + new Size(2, 2)));
						Button(first).PerformClick();
						Assert.Equal(DrawnPanelStatus.Closed, first.Status);
						Assert.False(Button(first).Checked);
					});
				}
				finally
				{
					// Restores the animation option even when the test fails.
					F.Run(() => F.App.Options.AnimateDrawnPanelOpening = animate);
				}
			});
		}

		[Fact]
		public void PinnedPanelSqueezesTheMeshAndStaysOpenUntilItsButtonClosesIt()
		{
			WithPage(view => F.Run(() =>
			{
				IxnelixPage page = view.IxnelixPage;
				DrawnPanel panel = OpenTool(view, "Tests.TestToolControl");
				ArticleTitle title = AppFixture.Find<ArticleTitle>(panel, t => true);
				MultiSplitter root = page.IxnelixMesh.RootPanel;

				// Pinning through the title's handler turns AutoHide off and docks the mesh's root
				// right, narrowed by the panel: a mesh 800 wide with a panel 200 wide leaves the
				// root 600.
				Ui.Call(title, "HandlePinButtonClick", title, EventArgs.Empty);
				Assert.False(panel.AutoHide);
				Assert.Equal(DockStyle.Right, root.Dock);
				Assert.Equal(page.IxnelixMesh.ClientSize.Width - panel.Width, root.Width);
				// A pinned panel stays open after a press elsewhere.
				ClickElsewhere(page);
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);

				// the button of a pinned panel closes it, and unpins it
				Button(panel).PerformClick();
				Assert.Equal(DrawnPanelStatus.Closed, panel.Status);
				Assert.False(panel.Visible);
				Assert.True(panel.AutoHide);
				Assert.Equal(DockStyle.Fill, root.Dock);

				// an unpinned panel closes on a click elsewhere
				Button(panel).PerformClick();
				// Reopened unpinned, it opens again.
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
				ClickElsewhere(page);
				Assert.Equal(DrawnPanelStatus.Closed, panel.Status);
				Assert.False(Button(panel).Checked);
			}));
		}

		[Fact]
		public void GripDragResizesTheOpenPanelUnlessItIsPinned()
		{
			WithPage(view => F.Run(() =>
			{
				DrawnPanel panel = OpenTool(view, "Tests.TestToolControl");
				// The grip is found by its type name; the press point is the centre of its first
				// child.
				Control grip = panel.Controls.Cast<Control>().First(c => c.GetType().Name == "GripPanel");
				Control picture = grip.Controls[0];
				Point p = new Point(picture.Left + picture.Width / 2, picture.Top + picture.Height / 2);
				Action drag = () =>
				{
					// the press lands inside the open panel, so the page does not take it for a click elsewhere
					Cursor.Position = panel.PointToScreen(new Point(panel.ClientSize.Width / 2, p.Y));
					Ui.Call(grip, "OnMouseDown", Mouse(p));
					Ui.Call(grip, "OnMouseMove", Mouse(new Point(p.X + 20, p.Y)));
					Ui.Call(grip, "OnMouseUp", Mouse(new Point(p.X + 40, p.Y)));
				};

				// A release 40 pixels right of the press widens the open panel by 40, for example
				// from 200 to 240, and PanelWidth follows.
				int width = panel.Width;
				drag();
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
				Assert.Equal(width + 40, panel.Width);
				Assert.Equal(width + 40, panel.PanelWidth);

				ArticleTitle title = AppFixture.Find<ArticleTitle>(panel, t => true);
				// Once pinned, the same drag leaves the width where it was.
				Ui.Call(title, "HandlePinButtonClick", title, EventArgs.Empty);
				drag();
				Assert.Equal(width + 40, panel.Width);
			}));
		}

		[Fact]
		public void StripMovedToAnotherEdgeTakesItsPanelsThere()
		{
			WithPage(view => F.Run(() =>
			{
				IxnelixPage page = view.IxnelixPage;
				DrawnPanelsToolStrip strip = page.DrawnPanelsToolStrip;
				DrawnPanel panel = OpenTool(view, "Tests.TestToolControl");

				// the page's property
				F.App.Dirty = false;
				page.DrawnPanelEdge = Edge.Top;
				Assert.True(F.App.Dirty);
				Assert.Equal(Edge.Top, strip.Edge);
				Assert.Equal(Edge.Top, panel.Edge);
				// On the top edge the button's text runs horizontally.
				Assert.Equal(ToolStripTextDirection.Horizontal, Button(panel).TextDirection);
				Button(panel).PerformClick();
				// Clicked twice, the panel ends open, docked at the top and as wide as its parent.
				Button(panel).PerformClick();
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
				Assert.Equal(DockStyle.Top, panel.Dock);
				Assert.Equal(panel.Parent.Width, panel.Width);

				// a drag of the strip: it closes the panels, and the drop edge becomes theirs
				Ui.Call(strip, "OnBeginDrag", EventArgs.Empty);
				// The panel hides as the drag begins.
				Assert.False(panel.Visible);
				// The strip's grandparent is its ToolStripContainer; joining the right panel
				// between the begin and end calls moves the strip there as a drop would.
				ToolStripContainer container = (ToolStripContainer)strip.Parent.Parent;
				container.RightToolStripPanel.Join(strip);
				Ui.Call(strip, "OnEndDrag", EventArgs.Empty);
				Assert.Equal(Edge.Right, panel.Edge);
				// On the right edge the button's text turns vertical.
				Assert.Equal(ToolStripTextDirection.Vertical90, Button(panel).TextDirection);
				Button(panel).PerformClick();
				Assert.Equal(DockStyle.Right, panel.Dock);

				// a press inside the open panel, away from the mesh's origin, is on its content and keeps it open
				Point inside = new Point(panel.Left + 5, panel.Top + 5);
				// The mesh's lookup at that point must find the panel's own content panel, read by
				// field name.
				Assert.Same(Ui.Get<IxnelixSplitterPanel>(panel, "m_ContentPanel"), page.IxnelixMesh.IxnelixSplitterPanelAtPoint(inside));
				Cursor.Position = page.IxnelixMesh.PointToScreen(inside);
				// The handler gets the panel as sender and a point relative to it, while the
				// cursor sits at the matching place on screen.
				Ui.Call(page, "HandleMouseDown", panel, Mouse(new Point(5, 5)));
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
			}));
		}

		[Fact]
		public void DeleteIsOfferedOnAButtonOnlyWhenTheOptionAllowsIt()
		{
			// Saved so that the finally block can restore the option.
			bool allow = F.Run(() => F.App.Options.AllowDeleteDrawnPanel);
			WithPage(view => F.Run(() =>
			{
				IxnelixPage page = view.IxnelixPage;
				DrawnPanel panel = OpenTool(view, "Tests.TestToolControl");
				DrawnPanelToolStripItem button = Button(panel);
				ContextMenuStrip menu = page.DrawnPanelsToolStrip.ContextMenuStrip;
				try
				{
					F.App.Options.AllowDeleteDrawnPanel = false;
					// After a press on the button, the strip's context menu has no delete item
					// while the option is off.
					Ui.Call(button, "OnMouseDown", Mouse(Point.Empty));
					Assert.DoesNotContain(menu.Items.Cast<ToolStripItem>(), i => i.Text == "מחק מאמר נשלף");

					F.App.Options.AllowDeleteDrawnPanel = true;
					Ui.Call(button, "OnMouseDown", Mouse(Point.Empty));
					// Deleting the only panel empties the collection and removes its button.
					menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "מחק מאמר נשלף").PerformClick();
					Assert.Empty(page.DrawnPanelCollection);
					Assert.Null(Button(panel));
					Assert.False(panel.Visible);

					// Deleting a panel before the open one keeps the open one selected.
					panel = OpenTool(view, "Tests.TestToolControl");
					// The New item adds a second panel, which is the one read at index 1 below.
					menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "חדש").PerformClick();
					DrawnPanel open = page.DrawnPanelCollection[1];
					Button(open).PerformClick();
					// The tool at index 0 comes before the open panel, and deleting it must not
					// move the selection off that panel.
					Ui.Call(Button(panel), "OnMouseDown", Mouse(Point.Empty));
					menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "מחק מאמר נשלף").PerformClick();
					Assert.Same(open, page.DrawnPanelCollection.SelectedPanel);
				}
				finally
				{
					// Restores the option even when the test fails.
					F.App.Options.AllowDeleteDrawnPanel = allow;
				}
			}));
		}

		[Fact]
		public void NewCommandOfTheStripAddsAnEmptyPanelThatUndoRemoves()
		{
			WithPage(view => F.Run(() =>
			{
				IxnelixPage page = view.IxnelixPage;
				DrawnPanelsToolStrip strip = page.DrawnPanelsToolStrip;
				// New adds a panel with no article, whose button shows the empty-article text.
				strip.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "חדש").PerformClick();
				DrawnPanel panel = page.DrawnPanelCollection.Single();
				Assert.Null(panel.AceArticle);
				Assert.Equal("מאמר ריק", Button(panel).Text);
				Assert.True(Button(panel).Visible);

				Button(panel).PerformClick();
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);

				// Undoing New removes the panel and its button.
				F.App.AceCommandManager.Undo();
				Assert.Empty(page.DrawnPanelCollection);
				Assert.Null(Button(panel));
			}));
		}

		[Fact]
		public void ArticleDroppedOnTheStripMovesIntoANewOpenPanel()
		{
			WithPage(view => F.Run(() =>
			{
				IxnelixPage page = view.IxnelixPage;
				DrawnPanelsToolStrip strip = page.DrawnPanelsToolStrip;
				// The first empty splitter panel gets a control, whose article is then dragged.
				IxnelixSplitterPanel source = Ui.EmptyPanels(view)[0];
				source.MenuClick("Controls", "NewControl", "Solvelin.Ace.UI.DummyIxnelixControl");
				IxnelixArticle article = Ui.Article(source);

				// Entering with an article offers Move, while plain text offers None.
				DragEventArgs enter = Ui.Drop(article);
				Ui.Call(strip, "OnDragEnter", enter);
				Assert.Equal(DragDropEffects.Move, enter.Effect);
				DragEventArgs text = Ui.Drop("text");
				Ui.Call(strip, "OnDragEnter", text);
				Assert.Equal(DragDropEffects.None, text.Effect);

				// The drop moves the article: its source becomes Empty and the new drawn panel
				// opens with its button checked.
				Ui.Call(strip, "OnDragDrop", Ui.Drop(article));
				DrawnPanel panel = page.DrawnPanelCollection.Single();
				Assert.Same(article, panel.AceArticle);
				Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, source.Status);
				Assert.Equal(DrawnPanelStatus.Open, panel.Status);
				Assert.True(Button(panel).Checked);
			}));
		}

		[Fact]
		public void ActiveControlGetsTheToolsItNeedsAndTheStripShowsOnlyThose()
		{
			WithPage(view =>
			{
				DrawnPanel other = null;
				F.Run(() =>
				{
					IxnelixPage page = view.IxnelixPage;
					// The other tool is opened first so that the strip can be seen hiding its
					// button once the needy control arrives.
					other = OpenTool(view, "Tests.OtherTestToolControl");
					// Adding NeedyTestControl opens a panel for the tool that exists; WithPage's
					// final check shows that the missing name reported no error.
					Ui.EmptyPanels(view)[0].MenuClick("Controls", "NewControl", "Solvelin.Ace.UI.Tests.NeedyTestControl");

					// The tool panel is whichever panel is not other.
					DrawnPanel tool = page.DrawnPanelCollection.Cast<DrawnPanel>().Single(p => p != other);
					Assert.IsType<TestToolControl>(tool.AceArticle.CurrentControlView.IxnelixControl);
					Assert.True(Button(tool).Visible);
					// Only the tools the control needs keep visible buttons.
					Assert.False(Button(other).Visible);

					// a needed tool named later, through the API; a name that is no control type is refused
					IxnelixSplitterPanel panel = Ui.EmptyPanels(view)[0];
					panel.MenuClick("Controls", "NewControl", "Solvelin.Ace.UI.Tests.LaterNeedyTestControl");
					IIxnelixControl later = Ui.Article(panel).CurrentControlView.IxnelixControl;
					// LaterNeedyTestControl names no tool through attributes, and once it is added
					// the test tool's button hides.
					Assert.False(Button(tool).Visible);
					Assert.Throws<Aoc.AceException>(() => NeededToolAttribute.AddNeededTool(later, "Solvelin.Ace.UI.NoSuchChooser"));
					NeededToolAttribute.AddNeededTool(later, "Solvelin.Ace.UI.Tests.OtherTestToolControl");
				});
				// The other tool's button is visible only after the pause.
				F.Pump(300);
				F.Run(() => Assert.True(Button(other).Visible));
			});
		}
	}
}
