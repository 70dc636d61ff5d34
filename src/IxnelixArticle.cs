/*
 * Hosts a titled panel that holds one or more hosted controls, each wrapped in an
 * IxnelixControlView, and shows them as tabs of a StdTabControl inside a body panel below an
 * ArticleTitle. The view collection is the shared state that drives everything: its AfterInsert,
 * AfterRemove and SelectedIndexChanged events rebuild tabs, captions, icons and title buttons, and
 * every insert goes through InternalAddIxnelixControlView, which refills the collection and
 * appends the shared new-controls view after the real views. Title buttons, drag and drop,
 * keyboard and right-click menus all act on the currently selected view. Jumpout moves the article
 * between a splitter panel and a floating IxnelixFrameWin, keeping that window's bounds in
 * m_JumpoutRectangle. Saving, loading and templates go through SaveableHelper and XML, giving
 * loaded controls fresh ids so they do not clash with controls already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Solvelin.Ace;
using Solvelin.Ace.UI;
using Solvelin.Ace.Util;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;

using Lanralin;

using Microsoft.Win32;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A docked panel made of a title bar on top and a manually sized body holding the tab control;
	/// it routes title, tab and body mouse input back into itself and reacts to application-wide
	/// events.
	/// </summary>
	[DisplayName("כתבה")]
	[AceObjectImage("Solvelin.Ace.UI.Resources.article.png;Ixnelix")]
	[ToolboxItem(false)]
	public class IxnelixArticle : System.Windows.Forms.Panel, IIxnelixGuiObject, IIxnelixObject, ISaveable, ICloneable
	{
		/// <summary>
		/// The title bar; its height decides where the body starts, and most button, caption, icon
		/// and active state is read from and written to it.
		/// </summary>
		private ArticleTitle m_ArticleTitle;
		/// <summary>
		/// Holds the tab control; it is not docked, so the constructor, HandleResize, ShowTitle and
		/// CaptionHeight each recompute its top and height from the title bar.
		/// </summary>
		private System.Windows.Forms.Panel m_ArticleBody = new System.Windows.Forms.Panel();

		/// <summary>
		/// Created by CreateTabControl when the first view is inserted and set to null by
		/// DestroyTabControl, so many members test it for null before use.
		/// </summary>
		private StdTabControl m_TabControl;

		/// <summary>
		/// Forwards mouse-down on the body to this article; Dispose stops it.
		/// </summary>
		private MouseEventsDispatcher m_ArticleBodyDispatcher;

		/// <summary>
		/// Lets a drag start from the title bar; m_DragSourceHelper_BeforeStartDrag decides whether
		/// it may go ahead and supplies this article as the dragged data.
		/// </summary>
		private DragSourceHelper m_DragSourceHelper;

		/// <summary>
		/// One view shared by the whole article that forms the last tab. It starts out holding a
		/// NewControlsPlaceholderControl, and SetActiveStatus swaps in the static
		/// NewControlsControl on first activation; its tab shows "+" and cannot be moved or
		/// dragged.
		/// </summary>
		private IxnelixControlView m_NewControlView;

		private static List<IxnelixArticle> m_ArticlesToLoad = new List<IxnelixArticle>();

		/// <summary>
		/// Screen bounds of the floating frame window last used for this article; while Empty,
		/// SetFramePosSize computes a centred default instead. It is refreshed whenever the frame
		/// window closes or the article is saved.
		/// </summary>
		private Rectangle m_JumpoutRectangle = Rectangle.Empty;

		/// <summary>
		/// Cached details flag; the IsDetails getter overwrites it from the enclosing frame window,
		/// and SetActiveStatus pushes it back to that window on activation.
		/// </summary>
		private bool m_IsDetails;

		/// <summary>
		/// Requested tab header visibility; once the collection holds more than two views the
		/// header is shown whatever this says.
		/// </summary>
		private bool m_ShowTabs = true;

		public event EventHandler IconChanged;

		private DragSourceHelper m_TabDragSourceHelper;

		private MouseEventsDispatcher m_TabControlDispatcher;

		/// <summary>
		/// Tab under the cursor at the last right-click on the tab control, or null for a click on
		/// the title; MenuClick and SelectedTabText use it to aim commands at that tab's view.
		/// </summary>
		private UltraTab m_MenuTargetTab;

		private TabOrientation m_TabOrientation = TabOrientation.BottomRight;

		/// <summary>
		/// Which menu to show, "Title" or "Tab", set on right-click and read when the deferred
		/// timer opens the menu.
		/// </summary>
		private string m_MenuComponent = "";
		/// <summary>
		/// Built lazily by the Id getter the first time it is read while empty.
		/// </summary>
		private string m_Id;
		public event EventHandler PropertyChanged;
		/// <summary>
		/// One instance shared by every article, created on first access through the
		/// NewControlsControl property.
		/// </summary>
		private static NewControlsControl m_NewControlsControl = null;
		/// <summary>
		/// Every view in the article, including m_NewControlView; the handlers attached to its
		/// events keep tabs and title in step with it.
		/// </summary>
		private IxnelixControlViewCollection m_ControlViewCollection = new IxnelixControlViewCollection();

		public IxnelixArticle()
		{
			// Double-buffered container painting; ResizeRedraw repaints the whole surface on each
			// resize instead of only the newly exposed strip.
			SetStyle(ControlStyles.ContainerControl | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// Application-wide events reach every article through this handler; Dispose removes it
			// again.
			IxnelixGui.Application.AceApplicationEvent += new AceApplicationEventHandler(HandleAceApplicationEvent);

			Dock = DockStyle.Fill;

			m_ArticleTitle = new ArticleTitle();
			m_ArticleTitle.Dock = DockStyle.Top;
			m_ArticleTitle.MouseDown += new MouseEventHandler(HandleTitleMouseDown);
			m_ArticleTitle.MouseUp += new MouseEventHandler(HandleTitleMouseUp);
			m_ArticleTitle.MouseClick += new MouseEventHandler(HandleMouseClick);
			m_ArticleTitle.GotFocus += new System.EventHandler(this.m_ArticleTitle_GotFocus);

			m_DragSourceHelper = new DragSourceHelper(m_ArticleTitle);
			m_DragSourceHelper.BeforeStartDrag += new DragSourceHelperEventHandler(m_DragSourceHelper_BeforeStartDrag);

			// With Dock None these manual bounds are what place the body directly under the title;
			// Resize later also sets its width.
			m_ArticleBody.Top = m_ArticleTitle.Bottom;
			m_ArticleBody.Height = ClientRectangle.Height - m_ArticleTitle.Height;
			m_ArticleBody.Dock = DockStyle.None;
			// Mouse-down on the body is re-raised on this article so a click anywhere inside it
			// can reach the article's own mouse handling.
			m_ArticleBodyDispatcher = new MouseEventsDispatcher(m_ArticleBody, this, MouseEventsDispatcher.Events.Down);

			Controls.AddRange(new Control[] { 
                                                m_ArticleTitle,
                                                 m_ArticleBody
                                            });

            BorderStyle = BorderStyle.None;
            Margin = Padding.Empty;
            
            // The background comes from the current skin's "SplitterPanel" draw style.
            BackColor = IxnelixGui.Application.GetDrawStyle("SplitterPanel").BackColor;

			m_ArticleTitle.CloseButtonClick += new System.EventHandler(this.HandleCloseButtonClick);
			m_ArticleTitle.ToolButtonClick += new System.EventHandler(this.m_ArticleTitle_ToolButtonClick);
			m_ArticleTitle.MaximizeButtonClick += new System.EventHandler(this.m_ArticleTitle_MaximizeButtonClick);
			m_ArticleTitle.DockButtonClick += new System.EventHandler(this.m_ArticleTitle_DockButtonClick);
			m_ArticleTitle.BackButtonClick += new System.EventHandler(this.m_ArticleTitle_BackButtonClick);
			m_ArticleTitle.ForwardButtonClick += new System.EventHandler(this.m_ArticleTitle_ForwardButtonClick);
			m_ArticleTitle.PinButtonClick += new System.EventHandler(this.m_ArticleTitle_PinButtonClick);
			m_ArticleTitle.CaptionClick += new TitleBarCaptionEventHandler(ArticleTitle_InCaptionClick);
			m_ArticleTitle.CaptionBeforeDrag += new TitleBarCaptionEventHandler(ArticleTitle_InCaptionBeforeDrag);

			// The title accepts drops on its own so the selected control gets the first chance at
			// them before the article-level handlers.
			m_ArticleTitle.AllowDrop = true;
			m_ArticleTitle.DragEnter += new System.Windows.Forms.DragEventHandler(ArticleTitle_DragEnter);
			m_ArticleTitle.DragDrop += new DragEventHandler(ArticleTitle_DragDrop);

			m_ArticleTitle.TitleDoubleClick += new System.EventHandler(ArticleTitle_DoubleClick);

			m_ArticleTitle.SmallModeChanged += new System.EventHandler(this.m_ArticleTitle_SmallModeChanged);

            // The new-controls view is added before the collection handlers are attached below, so
            // this first Add raises no HandleAfterInsert and no tab control exists yet.
            m_NewControlView = new IxnelixControlView();
            m_NewControlView.IxnelixControl = AceObjectsCreator.Create("Solvelin.Ace.UI.NewControlsPlaceholderControl") as NewControlsPlaceholderControl;
            m_ControlViewCollection.Add(m_NewControlView);

			m_ControlViewCollection.AfterInsert += new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterInsert);
			m_ControlViewCollection.AfterRemove += new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterRemove);
			m_ControlViewCollection.SelectedIndexChanged +=new EventHandler(m_ControlViewCollection_SelectedIndexChanged);

            this.Resize += new EventHandler(this.HandleResize);

			AllowDrop = true;
			// DragOver shares the DragEnter handler so the drop effect is recomputed as the cursor
			// moves over the article.
			DragEnter += new System.Windows.Forms.DragEventHandler(HandleDragEnter);
			DragOver += new System.Windows.Forms.DragEventHandler(HandleDragEnter);
			DragDrop += new System.Windows.Forms.DragEventHandler(this.HandleDragDrop);

			ArticleIcon = ImageLoader.Load("Solvelin.Ace.UI.Resources.articleicon.png;Ixnelix", false);

			IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(CurrentSkinChanged);

			// Creation is announced only after the title, body, collection and handlers are all
			// set up.
			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ArticleCreated, this);
		}

		private void m_ArticleTitle_SmallModeChanged(object sender, System.EventArgs e)
		{
			// Switching the title between small and full mode needs the caption and icon rendered
			// again.
			this.RefreshText();
		}

        internal void SetJumpoutMode()
        {
            m_ArticleTitle.SetJumpoutMode();
        }

		public Panel ArticleBody
		{
			get { return m_ArticleBody; }
		}

		public static NewControlsControl NewControlsControl
		{
			// Lazily creates the single NewControlsControl shared by every article; later reads
			// return the same instance.
			get
			{
				if (m_NewControlsControl == null)
				{
                    m_NewControlsControl = AceObjectsCreator.Create("Solvelin.Ace.UI.NewControlsControl") as NewControlsControl;
				}

				return m_NewControlsControl;
			}
		}

		/// <summary>
		/// Places a new frame window for a jumpout. Without stored bounds it uses the screen under
		/// the mouse, grows any dimension under half the screen to half, pads by 4 by 24 pixels and
		/// centres. Example: working area 1920x1040 at the origin and an article 600x800 give width
		/// 960 (31.25 percent is under 50) and height 800, size 964x824, position (478, 108).
		/// </summary>
		private void SetFramePosSize(IxnelixMesh mesh, IxnelixFrameWin w)
		{
			if (m_JumpoutRectangle.IsEmpty)
			{
				int id = Window.GetScreenId(Control.MousePosition);

				Rectangle screen = Screen.AllScreens[id].WorkingArea;

				double widthPercent = 100.0 * Width / screen.Width;
				double heightPercent = 100.0 * Height / screen.Height;

				int width = Width;
				if (widthPercent < 50)
				{
					width = screen.Width / 2;
				}

				int height = Height;
				if (heightPercent < 50)
				{
					height = screen.Height / 2;
				}

				Size s = new Size(width, height);
				s.Width += 4;
				s.Height += 24;

				// When the padded size is larger than the screen the centring offset goes
				// negative, and the two checks below pin the window to the screen's top-left
				// corner.
				int x = screen.Left + (screen.Width - s.Width) / 2;
				int y = screen.Top + (screen.Height - s.Height) / 2;

				if (x < screen.Left)
				{
					x = screen.Left;
				}

				if (y < screen.Top)
				{
					y = screen.Top;
				}

				// The frame window is a child of the mesh, so the screen point is converted into
				// mesh client coordinates.
				w.Location = mesh.PointToClient(new Point(x, y));
				w.Size = s;
			}
			else
			{
				// Stored bounds are reused as they stand, so a window reopens where it was last
				// closed or saved.
				w.Location = m_JumpoutRectangle.Location;
				w.Size = m_JumpoutRectangle.Size;
			}
		}

		/// <summary>
		/// Returns the squared distance from the point to the nearest of the rectangle's four
		/// corners; the square root is skipped because callers only compare results. Example: point
		/// (0,0) and a rectangle at (3,4) give 9 + 16 = 25 for the top-left corner.
		/// </summary>
		private double GetShortestDistance(Point pt, Rectangle r)
		{
			double min = double.MaxValue;

			double d1 = (pt.X - r.Left) * (pt.X - r.Left) + (pt.Y - r.Top) * (pt.Y - r.Top);
			if (d1 < min)
			{
				min = d1;
			}

			double d2 = (pt.X - r.Right) * (pt.X - r.Right) + (pt.Y - r.Top) * (pt.Y - r.Top);
			if (d2 < min)
			{
				min = d2;
			}

			double d3 = (pt.X - r.Right) * (pt.X - r.Right) + (pt.Y - r.Bottom) * (pt.Y - r.Bottom);
			if (d3 < min)
			{
				min = d3;
			}

			double d4 = (pt.X - r.Left) * (pt.X - r.Left) + (pt.Y - r.Bottom) * (pt.Y - r.Bottom);
			if (d4 < min)
			{
				min = d4;
			}

			return min;
		}

		/// <summary>
		/// Picks the splitter panel a floating frame window's article should land in when docked
		/// back. It returns null when there is no mesh, root or panel collection, when splitters
		/// are disallowed, or when the root has a single panel while several frame windows exist.
		/// </summary>
		internal IxnelixSplitterPanel GetLandingPanel(IxnelixFrameWin win)
		{
			IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
			if (mesh == null)
			{
				return null;
			}

			MultiSplitter root = mesh.RootPanel;
			if (root == null)
			{
				return null;
			}

			if (root.IxnelixPanelCollection == null)
			{
				return null;
			}

			if (!IxnelixGui.AllowSplitters)
			{
				return null;
			}

			if (root.IxnelixPanelCollection.Count == 1 && mesh.AceFrameWinCollection.Count > 1)
			{
				return null;
			}

			IxnelixSplitterPanel sp = null;

			// The panel the window was jumped out of is preferred, but only while it is still
			// empty.
			if (!string.IsNullOrEmpty(win.SourcePanelId))
			{
				sp = root.GetPanelById(win.SourcePanelId);
			}

			if (sp != null)
			{
				if (sp.Status == IxnelixSplitterPanel.PanelStatus.Empty)
				{
					return sp;
				}
			}

			IxnelixFrameWinCollection cl = mesh.AceFrameWinCollection;

			// Panels recorded as the source of any frame window are skipped below, so two floating
			// articles are not both aimed at the same empty panel.
			Set<string> usedIds = new Set<string>();

			foreach (IxnelixFrameWin w in cl)
			{
				usedIds.Add(w.SourcePanelId);
			}

			Point pt = Cursor.Position;
			double min = double.MaxValue;
			IxnelixSplitterPanel closestPane = null;

			IEnumerator pe = root.GetEmptyPanelsEnumerator();
			while (pe.MoveNext())
			{
				IxnelixSplitterPanel p = pe.Current as IxnelixSplitterPanel;
				if (p.Status == IxnelixSplitterPanel.PanelStatus.Empty)
				{
					if (!usedIds.Contains(p.Id))
					{
						// An empty panel under the cursor wins at once; otherwise the panel with
						// the nearest corner is kept, and null is returned when no empty free
						// panel exists.
						Rectangle r = p.RectangleToScreen(p.DisplayRectangle);
						if (r.Contains(pt))
						{
							return p;
						}

						double d = GetShortestDistance(pt, r);
						if (d < min)
						{
							min = d;
							closestPane = p;
						}
					}
				}
			}

			return closestPane;
		}

		/// <summary>
		/// Toggles the article between docked and floating. With the new-controls tab selected it
		/// does nothing when that tab is the only view, and otherwise selects the first view first.
		/// Controls not allowed in splitters and articles inside a drawn panel never jump out.
		/// </summary>
		private void MakeJumpout(IxnelixControlView aceControlView)
		{
			if (aceControlView.IxnelixControl is NewControlsControl)
			{
				if (ControlViewCollection.Count == 1)
				{
					return;
				}

				m_ControlViewCollection.SelectedIndex = 0;
			}

			if (!aceControlView.IxnelixControl.AllowInSplitter)
			{
				return;
			}

			DrawnPanel drawnPanel = DrawnPanel.GetDrawnPanel(this);
			if (drawnPanel != null)
			{
				return;
			}

			IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
			if (mesh == null)
			{
				return;
			}

			// Already floating: the article moves into the landing panel, the window bounds are
			// kept for the next jumpout, and the frame window closes.
			IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
			if (w != null)
			{
				IxnelixSplitterPanel p = GetLandingPanel(w);
				if (p != null)
				{
					p.MoveArticle(IxnelixSplitterPanel);

					m_JumpoutRectangle.Location = w.Location;
					m_JumpoutRectangle.Size = w.Size;

					w.Close();

					// Landing in a panel other than the source flashes the article when the mesh
					// now has several panels and skips the dock status update; landing back in the
					// source marks it docked.
					if (w.SourcePanelId != p.Id)
					{
						mesh = IxnelixMesh.GetMesh(this);
						if (mesh.RootPanel.IxnelixPanelCollection.Count > 1)
						{
							ControlFlasher.Flash(this);
							return;
						}
					}
					else
					{
						SetDockStatus(true, aceControlView.IxnelixControl);
					}

					return;
				}

				// No landing panel was found, so the article stays floating and only flashes.
				ControlFlasher.Flash(this);

				return;
			}

			// Docked: a new frame window is created only when the mesh has panels and allows frame
			// windows.
			if (mesh.RootPanel.IxnelixPanelCollection.Count < 1)
			{
				return;
			}

			if (!mesh.IsFrameWindowsAllowed)
			{
				return;
			}

			w = new IxnelixFrameWin();

			this.SetFramePosSize(mesh, w);

			mesh.Controls.Add(w);

			// The source panel id is recorded before the article moves so GetLandingPanel can send
			// it back there later.
			w.SourcePanelId = IxnelixSplitterPanel.Id;
			w.IxnelixSplitterPanel.MoveArticle(IxnelixSplitterPanel);
			w.BringToFront();

			// The mesh re-orders its children after the new window is brought to front.
			mesh.AssureZOrder();

			m_JumpoutRectangle.Location = w.Location;
			m_JumpoutRectangle.Size = w.Size;

			SetDockStatus(false, aceControlView.IxnelixControl);
			// Whether maximize is allowed depends on the article's new place in the mesh.
			EnableMaximizeButton(mesh.AllowMaximizeArticle(this));
		}

		private void ArticleTitle_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking the title acts exactly like the maximize button, including its
			// enabled check.
			m_ArticleTitle_MaximizeButtonClick(sender, e);
		}

		public void MakeJumpout()
		{
			// Public entry that jumps out or docks the current view; without a current view
			// nothing happens.
			IxnelixControlView aceControlView = this.CurrentControlView;
			if (aceControlView == null)
			{
				return;
			}

			MakeJumpout(aceControlView);
		}

		void HandleAceApplicationEvent(object sender, AceApplicationEventArgs e)
		{
			// Reacts to application-wide events, most of which carry the article, panel or page
			// they concern in EventData and EventData1.
			switch (e.EventType)
			{
				case AceApplicationEventType.ArticleBecameActive:
                    {
                        // Activating another article on the same page deactivates this one, so
                        // Activate's broadcast clears the active state of its siblings.
                        IxnelixArticle chosenArticle = e.EventData as IxnelixArticle;
                        IxnelixPage page = IxnelixPage.GetPage(chosenArticle);
                        if (chosenArticle != null && chosenArticle != this && page != null
                            && page == IxnelixPage.GetPage(this))
                        {
                            Deactivate();
                        }
                        break;
                    }
                case AceApplicationEventType.DrawnPanelOpened:
                    {
                        if (m_TabControl == null)
                        {
                            break;
                        }

                        // Only the article inside the drawn panel just opened re-evaluates its
                        // tabs: shown with more than two views, meaning more than one real control
                        // beside the new-controls view.
                        DrawnPanel panel = DrawnPanel.GetDrawnPanel(this);
                        if (panel == null)
                        {
                            break;
                        }

                        if (panel != e.EventData)
                        {
                            break;
                        }

                        ShowTabs = m_ControlViewCollection.Count > 2;

                        break;
                    }
				case AceApplicationEventType.ArticleAddedToPage:
					{
						// Only the article that was added reacts; each of its controls is told,
						// globally and directly, that it is now on the page carried in EventData1.
						IxnelixArticle article = e.EventData as IxnelixArticle;
						if (article != this)
						{
							break;
						}

						foreach (IxnelixControlView v in ControlViewCollection)
						{
							IIxnelixControl c = v.IxnelixControl;
							if (c != null)
							{
								IxnelixPage p = e.EventData1 as IxnelixPage;
								IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlAddedToPage, c, p);
								c.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlAddedToPage, c, p));
							}
						}

						IIxnelixControl theSelectedControl = null;

						// The first control reporting ActiveStatus becomes the one told about the
						// dock state; with none it stays null and only the title changes.
						foreach (IxnelixControlView v in ControlViewCollection)
						{
							IIxnelixControl c = v.IxnelixControl;
							if (c != null && c.ActiveStatus)
							{
								theSelectedControl = c;
								break;
							}
						}

						// An article outside any frame window counts as docked.
						SetDockStatus(IxnelixFrameWin.GetAceFrameWin(this) == null, theSelectedControl);

						IxnelixMesh theMesh = IxnelixMesh.GetMesh(this);
						if (theMesh != null)
						{
							EnableMaximizeButton(theMesh.AllowMaximizeArticle(this));
						}

						break;
					}
				case AceApplicationEventType.OptionsPropertyChanged:
					// Option changes are passed on to every hosted control that exists.
					foreach (IxnelixControlView v in ControlViewCollection)
					{
						IIxnelixControl c = v.IxnelixControl;
						if (c != null)
						{
							c.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.OptionsPropertyChanged,
								e.EventData, e.EventData1));
						}
					}
					break;
			}
		}

		void CurrentSkinChanged(object sender, System.EventArgs e)
		{
			// A skin change reapplies the tab control's "Article" draw styles and reloads the icon
			// of the selected control.
			if (m_TabControl != null)
			{
				m_TabControl.SetFromDrawStyles("Article");
			}

			IIxnelixControl c = GetSelectedControl();
			if (c == null)
			{
				return;
			}

			ArticleIcon = IxnelixControlHelper.GetIxnelixControlImage(c);
		}

		/// <summary>
		/// Ignores clicks while the button is disabled. A jumpout placeholder closes the form
		/// holding the jumped-out control; any other control toggles between maximized and
		/// restored.
		/// </summary>
		private void m_ArticleTitle_MaximizeButtonClick(object sender, System.EventArgs e)
		{
			if (!m_ArticleTitle.MaximizeButtonEnabled)
			{
				return;
			}

			IIxnelixControl c = GetSelectedControl();
			if (c == null)
			{
				return;
			}

            if (c is JumpoutPlaceHolderControl)
            {
                this.RestoreJumpout(c as JumpoutPlaceHolderControl);
            }
            else if (IxnelixGui.IsMaximized(c))
			{
				IxnelixGui.RestoreMaximizedIxnelixControl();
			}
			else
			{
				IxnelixGui.MaximizeIxnelixControl(c);
			}
		}

		/// <summary>
		/// The dock button toggles jumpout for the current view, honouring the button's enabled
		/// state.
		/// </summary>
		private void m_ArticleTitle_DockButtonClick(object sender, System.EventArgs e)
		{
			if (!m_ArticleTitle.DockButtonEnabled)
			{
				return;
			}

			IxnelixControlView aceControlView = this.CurrentControlView;
			if (aceControlView == null)
			{
				return;
			}

			MakeJumpout(aceControlView);
		}

        /// <summary>
        /// The drag is announced globally first and then to the current control, which receives the
        /// caption event arguments.
        /// </summary>
        void ArticleTitle_InCaptionBeforeDrag(object sender, TitleBarCaptionEventArgs e)
        {
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.TitleLinkBeforeDrag, e, null);

            IxnelixControlView view = CurrentControlView;
            if (view == null)
            {
                return;
            }

            IIxnelixControl control = view.IxnelixControl;
            if (control == null)
            {
                return;
            }

            AceApplicationEventArgs args = new AceApplicationEventArgs(AceApplicationEventType.TitleLinkBeforeDrag, e);
            control.NotifyEvent(args);
        }

        /// <summary>
        /// Saved with the article so the floating window can reopen at its last bounds.
        /// </summary>
        [Saveable]
		public Rectangle JumpoutRectangle
		{
			get { return m_JumpoutRectangle; }
			set { m_JumpoutRectangle = value; }
		}

        [Saveable]
        public bool MaxFromSplitter { get; set; }

        /// <summary>
        /// Reading this asks the enclosing frame window and caches the answer, so it is false, and
        /// the cache is reset to false, whenever the article is not in a frame window. Setting it
        /// stores the value and passes it to the frame window when there is one.
        /// </summary>
        [Saveable]
        [DefaultValue(false)]
		public bool IsDetails
		{
			get
			{
				IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
				m_IsDetails = ((w != null) && (w.IsDetails));
				return m_IsDetails;
			}

			set
			{
				m_IsDetails = value;

				IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
				if (w != null)
				{
					w.IsDetails = value;
				}
			}
		}

		/// <summary>
		/// Escape closes a floating article only when its frame window has both PlsCloseAll and
		/// AllowAutoClose. With a selected zone and an owning notebook it closes the details view
		/// through the notebook, otherwise it closes this article; returning true stops the key
		/// going further.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
				if (w != null)
				{
					if (w.PlsCloseAll && w.AllowAutoClose)
					{
						IxnelixNotebook notebook = IxnelixNotebook.GetWindow(this);
						IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;

						if (zone != null && notebook != null)
						{
							IxnelixNotebook.CloseDetailsWindowView(zone,
												notebook,
												IxnelixGui.Application.Options.CloseAllDetailsOnEsc,
												true);
						}
						else
						{
							this.Close();
						}

						return true;
					}
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Get/Set to state whether to show tabs or not
		/// </summary>
		[IxnelixProperty]
		[GlobalizedDescription("קובע האם המאמר יציג לשונית או לא.")]
		[Saveable]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("הראה לשונית")]
		[DefaultValue(true)]
		public bool ShowTabs
		{
			get
			{
				return m_ShowTabs;
			}
			set
			{
				if (m_TabControl != null)
				{
					if (m_ControlViewCollection.Count > 2)
					{
						m_TabControl.HideTabHeader(false);
					}
					else
					{
						m_TabControl.HideTabHeader(!value);
					}
				}

				if (m_ShowTabs == value)
				{
					return;
				}

				m_ShowTabs = value;

				if (PropertyChanged != null)
				{
					PropertyChanged(this, System.EventArgs.Empty);
				}
			}
		}

        /// <summary>
        /// Get/Set to state whether to show the title or not
        /// </summary>
        [GlobalizedCategory("Properties")]
		[DefaultValue(true)]
        [IxnelixProperty]
        [GlobalizedDescription("קובע האם המאמר יציג כותרת או לא.")]
        [GlobalizedDisplayName("הראה כותרת")]
        [Saveable]
		public bool ShowTitle
		{
			get
			{
				return m_ArticleTitle.ShowTitle;
			}
			set
			{
				if (m_ArticleTitle.ShowTitle == value)
				{
					return;
				}

				m_ArticleTitle.ShowTitle = value;
				if (value)
				{
					m_ArticleBody.Top = m_ArticleTitle.Bottom;
					m_ArticleBody.Height = ClientRectangle.Height - m_ArticleTitle.Height;
				}
				else
				{
					m_ArticleBody.Top = 0;
					m_ArticleBody.Height = ClientRectangle.Height;
				}

				if (m_TabControl != null)
				{
					m_TabControl.Location = Point.Empty;
					m_TabControl.Size = m_ArticleBody.Size;
					m_TabControl.Refresh();
				}

				if (PropertyChanged != null)
				{
					PropertyChanged(this, System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Caption link clicks are broadcast first and then handed to the current control with the
		/// caption arguments, as with the before-drag event.
		/// </summary>
		void ArticleTitle_InCaptionClick(object sender, TitleBarCaptionEventArgs e)
		{
			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.TitleLinkClicked, e, null);

			IxnelixControlView view = CurrentControlView;
			if (view == null)
			{
				return;
			}

			IIxnelixControl control = view.IxnelixControl;
			if (control == null)
			{
				return;
			}

			AceApplicationEventArgs args = new AceApplicationEventArgs(AceApplicationEventType.TitleLinkClicked, e);
			control.NotifyEvent(args);
		}

		public bool BusyIndicator
		{
			get { return m_ArticleTitle.BusyIndicator; }
			set { m_ArticleTitle.BusyIndicator = value; }
		}

		public bool UseOkBusyIndicator
		{
			get { return m_ArticleTitle.UseOkBusyIndicator; }
			set { m_ArticleTitle.UseOkBusyIndicator = value; }
		}

		public ArticleTitle ArticleTitle
		{
			get { return m_ArticleTitle; }
		}

		internal bool ShowMaximizeButton
		{
			get { return m_ArticleTitle.ShowMaximizeButton; }
			set { m_ArticleTitle.ShowMaximizeButton = value; }
		}

		internal bool ShowDockButton
		{
			get { return m_ArticleTitle.ShowDockButton; }
			set { m_ArticleTitle.ShowDockButton = value; }
		}

		private void AceBridgesManager_Loaded(object sender, System.EventArgs e)
		{
			RefreshNavigationButtons();
		}

		private void AceBridgesManager_PropertyChanged(object sender, System.EventArgs e)
		{
			RefreshNavigationButtons();
		}

		/// <summary>
		/// Treats a SelectedIndex of -1 as 0 and returns null when that index is past the end.
		/// Example: an empty collection gives index 0, Count 0 &lt; 1, so null.
		/// </summary>
		public IIxnelixControl GetSelectedControl()
		{
			int c = this.ControlViewCollection.SelectedIndex;
			if (c == -1)
			{
				c = 0;
			}

			if (this.ControlViewCollection.Count < c + 1)
			{
				return null;
			}

			IxnelixControlView me = m_ControlViewCollection[c];
			return me.IxnelixControl;
		}

		/// <summary>
		/// The selected control gets the first chance to accept a drag over the title; if it
		/// declines, the article's own rules for articles, views and links apply.
		/// </summary>
		private void ArticleTitle_DragEnter(object sender, DragEventArgs e)
		{
			IIxnelixControl c = GetSelectedControl();
			if (c != null)
			{
				if (c.CanAcceptDragDrop(e.Data))
				{
					e.Effect = DragDropEffects.Move;
					return;
				}
			}

			this.HandleDragEnter(sender, e);
		}

		private void ArticleTitle_DragDrop(object sender, DragEventArgs e)
		{
			// Drops the selected control accepts go straight to it; anything else takes the
			// article-level drop path.
			IIxnelixControl c = GetSelectedControl();
			if (c != null)
			{
				if (c.CanAcceptDragDrop(e.Data))
				{
					c.DropTheDrag(sender, e);
					return;
				}
			}

			this.HandleDragDrop(sender, e);
		}

		private void m_ArticleTitle_PinButtonClick(object sender, System.EventArgs e)
		{
			// The title's pin state is copied to the drawn panel holding the article, if there is
			// one.
			DrawnPanel drawnPanel = DrawnPanel.GetDrawnPanel(this);
			if (drawnPanel != null)
			{
				drawnPanel.AutoHide = m_ArticleTitle.AutoHide;
			}
		}

		internal void SetAutoHide(bool autoHide)
		{
			m_ArticleTitle.AutoHide = autoHide;
		}

		internal bool ShowPin
		{
			get { return m_ArticleTitle.ShowPin; }
			set
			{
				if (value == ShowPin)
				{
					return;
				}

				m_ArticleTitle.ShowPin = value;
			}
		}

		/// <summary>
		/// A null image is ignored; otherwise a new Bitmap is built from the given image and handed
		/// to the title, and IconChanged is raised unless the check below matches the current icon.
		/// </summary>
		public Image ArticleIcon
		{
			get { return m_ArticleTitle.Icon; }
			set
			{
				if (value == null)
				{
					return;
				}

				Image i = new Bitmap(value);
				if (i.Equals(this.ArticleIcon))
				{
					return;
				}

				m_ArticleTitle.Icon = i;

				OnIconChanged();
			}
		}

		protected void OnIconChanged()
		{
			if (IconChanged != null)
			{
				IconChanged(this, System.EventArgs.Empty);
			}
		}

		public void RefreshNavigationButtons()
		{
			// Does nothing when called from a thread other than the one that owns the control.
			if (this.InvokeRequired)
			{
				return;
			}

			IIxnelixControl c = GetSelectedControl();
			IxnelixControlView me = this.CurrentControlView;
			if (me == null)
			{
				m_ArticleTitle.BackButtonEnabled = false;
				m_ArticleTitle.ForwardButtonEnabled = false;
			}
			else if (me.IxnelixControl is PlaceHolderControl)
			{
				m_ArticleTitle.BackButtonEnabled = false;
				m_ArticleTitle.ForwardButtonEnabled = false;
				m_ArticleTitle.ToolButtonVisible = false;
			}
			else
			{
				m_ArticleTitle.BackButtonEnabled = me.CanGoBack;
				m_ArticleTitle.ForwardButtonEnabled = me.CanGoForward;
				m_ArticleTitle.ToolButtonVisible = true;
			}
		}

		public void RefreshText()
		{
			// Caption and icon both follow the current view's control; without a current view both
			// are left as they are.
			IxnelixControlView me = this.CurrentControlView;
			if (me == null)
			{
				return;
			}
			this.SetArticleCaption(me.IxnelixControl);
			this.ArticleIcon = IxnelixControlHelper.GetIxnelixControlImage(me.IxnelixControl);
		}

		/// <summary>
		/// Goes back only when the sender is the title, its back button is enabled and the view
		/// still has history, so stale clicks do nothing.
		/// </summary>
		private void m_ArticleTitle_BackButtonClick(object sender, System.EventArgs e)
		{
			IxnelixControlView me = this.CurrentControlView;
			if (me == null)
			{
				return;
			}

			ArticleTitle a = sender as ArticleTitle;
			if (a == null)
			{
				return;
			}

			if (!a.BackButtonEnabled)
			{
				return;
			}

			if (!me.CanGoBack)
			{
				return;
			}

			me.GoBack();
		}

		/// <summary>
		/// Same checks as the back button, for forward navigation.
		/// </summary>
		private void m_ArticleTitle_ForwardButtonClick(object sender, System.EventArgs e)
		{
			IxnelixControlView me = this.CurrentControlView;
			if (me == null)
			{
				return;
			}

			if (!me.CanGoForward)
			{
				return;
			}

			ArticleTitle a = sender as ArticleTitle;
			if (a == null)
			{
				return;
			}

			if (!a.ForwardButtonEnabled)
			{
				return;
			}

			me.GoForward();
		}

		private void AceArticle_MouseDown(object sender, MouseEventArgs e)
		{
			Activate();
		}

		/// <summary>
		/// Toggles the current view's toolbars; when they are turned on, SetGeneralToolBarVisible
		/// makes sure at least one toolbar actually shows.
		/// </summary>
		private void m_ArticleTitle_ToolButtonClick(object sender, System.EventArgs e)
		{
			if (this.CurrentControlView == null)
			{
				return;
			}

			ArticleTitle a = sender as ArticleTitle;
			if (a != null)
			{
				if (!a.ToolButtonEnabled)
				{
					return;
				}
			}

			this.CurrentControlView.ToolsVisible = !this.CurrentControlView.ToolsVisible;
			if (CurrentControlView.ToolsVisible)
			{
				SetGeneralToolBarVisible();
			}
		}

		/// <summary>
		/// Leaves things alone when any toolbar is already visible. Otherwise it shows the toolbar
		/// whose name matches the literal below, or the first toolbar when none matches; with no
		/// toolbars it does nothing.
		/// </summary>
		private void SetGeneralToolBarVisible()
		{
			if (CurrentControlView.ToolBarCollection.Count == 0)
			{
				return;
			}

			foreach (AceToolBar toolBar in CurrentControlView.ToolBarCollection)
			{
				if (toolBar.ToolBarVisible)
				{
					return;
				}
			}

			foreach (AceToolBar toolBar in CurrentControlView.ToolBarCollection)
			{
				if (toolBar.Name == "כללי")
				{
					toolBar.ToolBarVisible = true;
					return;
				}
			}

			CurrentControlView.ToolBarCollection[0].ToolBarVisible = true;
		}

		public int CaptionHeight
		{
			get { return m_ArticleTitle.Height; }
			// Resizes the title and then moves the body below it, shrinking the body by the
			// title's new height.
			set
			{
				m_ArticleTitle.TitleHeight = value;

				m_ArticleBody.Top = m_ArticleTitle.Bottom;
				m_ArticleBody.Height = ClientRectangle.Height - m_ArticleTitle.Height;
			}
		}

		public Font CaptionFont
		{
			get { return m_ArticleTitle.Font; }
			set { m_ArticleTitle.Font = value; }
		}

		public Color CaptionBackColor
		{
			get { return m_ArticleTitle.BackColor; }
			set { m_ArticleTitle.BackColor = value; }
		}

        /// <summary>
        /// Keeps the body filling the client area under the title and the tab control filling the
        /// body.
        /// </summary>
        private void HandleResize(object sender, System.EventArgs e)
        {
			m_ArticleBody.Left = ClientRectangle.Left;
			m_ArticleBody.Top = m_ArticleTitle.Bottom;
			m_ArticleBody.Size = new Size(ClientRectangle.Width, ClientRectangle.Height - m_ArticleTitle.Height);

			if (m_TabControl != null)
			{
				m_TabControl.Location = Point.Empty;
				m_TabControl.Size = m_ArticleBody.Size;
			}
        }

		public override string ToString()
		{
			// The display name comes from the locale table for the given key.
			return Locale.GetString("מאמר");
		}

		/// <summary>
		/// Mouse moves over a floating article are also passed to its frame window, translated into
		/// the window's coordinates.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
			if (w == null)
			{
				return;
			}

			w.FireMouseMove(MouseLocation.Translate(this, w, e));
		}

		/// <summary>
		/// A left button press on the title of a floating article goes to the frame window instead
		/// of the article. Otherwise only an inactive article re-raises it as its own MouseDown, in
		/// article coordinates; an active article ignores it.
		/// </summary>
		private void HandleTitleMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
				if (w != null)
				{
					w.FireMouseDown(MouseLocation.Translate(this.m_ArticleTitle, w, e));
					return;
				}
			}

			if (Active)
			{
				return;
			}

			this.OnMouseDown(MouseLocation.Translate(m_ArticleTitle, this, e));
		}

		/// <summary>
		/// A left button release on a floating article's title goes to both the frame window and
		/// the article; otherwise only an inactive article re-raises it.
		/// </summary>
		private void HandleTitleMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
				if (w != null)
				{
					w.FireMouseUp(MouseLocation.Translate(this.m_ArticleTitle, w, e));
					this.OnMouseUp(MouseLocation.Translate(m_ArticleTitle, this, e));
					return;
				}
			}

			if (Active)
			{
				return;
			}

			this.OnMouseUp(MouseLocation.Translate(m_ArticleTitle, this, e));
		}

		private void m_ArticleTitle_GotFocus(object sender, System.EventArgs e)
		{
			Activate();
		}

		/// <summary>
		/// Does nothing when already active. The broadcast comes first so sibling articles on the
		/// page deactivate, then the title is marked active and the current control takes focus.
		/// </summary>
		internal void Activate()
		{
			if (Active)
			{
				return;
			}

			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ArticleBecameActive, this);

			this.m_ArticleTitle.Active = true;

			if (this.CurrentControlView == null)
			{
				return;
			}

			Control c = this.CurrentControlView.IxnelixControl as Control;
			if (c != null)
			{
				c.Focus();
			}
		}

		/// <summary>
		/// Clears the title's active state. In a docked article whose new-controls tab is selected,
		/// selection moves to the last real view, Count - 2, or to 0. Example: views [A, B, +] with
		/// "+" selected give index 1, view B. Floating articles keep their selection.
		/// </summary>
		internal void Deactivate()
		{
			m_ArticleTitle.Active = false;

			if (CurrentControlView == null)
			{
				return;
			}

			IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
			if (w != null)
			{
				return;
			}

			if (CurrentControlView.IxnelixControl is NewControlsControl)
			{
				int i = ControlViewCollection.Count > 1 ? ControlViewCollection.Count - 2 : 0;
				m_ControlViewCollection.SelectedIndex = i;
			}
		}

		/// <summary>
		/// Handles three payload kinds, checked in order article, control view, link; the first
		/// present wins and anything else is ignored.
		/// </summary>
		private void HandleDragDrop(object sender, DragEventArgs e)
		{
			bool handlesAce = e.Data.GetDataPresent(typeof(IxnelixArticle));
			bool handlesAceControl = e.Data.GetDataPresent(typeof(IxnelixControlView));
			bool handlesLink = e.Data.GetDataPresent(typeof(IxnelixLink));
			if (!handlesAce && !handlesAceControl && !handlesLink)
			{
				return;
			}

			if (handlesAce)
			{
				IxnelixArticle a = e.Data.GetData(typeof(IxnelixArticle)) as IxnelixArticle;
				if (a != null)
				{
					// Dropping an article on itself does nothing; otherwise the dragged article's
					// panel is merged into this article's panel, but only when both articles sit
					// directly in splitter panels.
					if (object.ReferenceEquals(a, this))
					{
						return;
					}

					IxnelixSplitterPanel sp = a.IxnelixSplitterPanel;
					if (sp != null)
					{
						if (this.IxnelixSplitterPanel != null)
						{
							IxnelixSplitterPanel.MoveArticle(sp);
						}
					}
				}
				return;
			}

			if (handlesAceControl)
			{
				IxnelixControlView w = e.Data.GetData(typeof(IxnelixControlView)) as IxnelixControlView;

				IxnelixArticle srcArticle = w.GetCurrentArticle();

				// A view belonging to another article moves as an undoable command. The drop point
				// is in screen coordinates, so it is converted into the tab control's parent to
				// find the tab under it; index -1 means append.
				if (srcArticle != null)
				{
					int index = -1;
					Point pt = new Point(e.X, e.Y);

					if (m_TabControl != null)
					{
						Point p = m_TabControl.Parent.PointToClient(pt);
						UltraTab ut = m_TabControl.TabFromPoint(p);
						if (ut != null)
						{
							index = ut.Index;
						}
					}

					IxnelixSplitterPanel srcPanel = srcArticle.IxnelixSplitterPanel;
					IxnelixSplitterPanel destPanel = this.IxnelixSplitterPanel;

					IxnelixGui.Application.Dirty = true;
					ICommand cmd = new MoveIxnelixControlCommand(w.IxnelixControl, srcPanel, destPanel, index);
					IxnelixGui.Application.AceCommandManager.AddToUndoList(cmd, true);
				}
				else
				{
					// A view with no article is added directly, provided the control is recognized
					// by AceControlsManager.
					IIxnelixControl ctrl = w.IxnelixControl;
					if (!AceControlsManager.IsIxnelixControl(ctrl))
					{
						return;
					}

					AddIxnelixControl(ctrl, -1);
				}

				return;
			}

			if (handlesLink)
			{
				IxnelixLink link = e.Data.GetData(typeof(IxnelixLink)) as IxnelixLink;
				if (link == null)
				{
					return;
				}

				// A link whose parent control already lives in this article is ignored; otherwise
				// a new control is created from the link, appended, and the navigation announced.
				IIxnelixControl parentControl = link.ParentControl;
				if (parentControl != null)
				{
					IxnelixArticle parentArticle = GetArticle(parentControl as Control);
					if (Object.ReferenceEquals(parentArticle, this))
					{
						return;
					}
				}

				IIxnelixControl ctrl = link.CreateControl();
				AddIxnelixControl(ctrl, -1);

				IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.LinkNavigated, link, ctrl);
			}
		}

		/// <summary>
		/// Removes the view and returns the index it had, or -1 when it was null or not in the
		/// collection.
		/// </summary>
		internal int InternalRemove(IxnelixControlView aceControlView)
		{
			if (aceControlView == null)
			{
				return -1;
			}

			int i = ControlViewCollection.IndexOf(aceControlView);
			if (i >= 0)
			{
				this.ControlViewCollection.RemoveAt(i);
			}

			return i;
		}

		/// <summary>
		/// Decides the drop effect. Nothing may be dropped while the notebook's selected page is a
		/// MaxAcePage, and payloads other than article, view or link are refused.
		/// </summary>
		private void HandleDragEnter(object sender, DragEventArgs e)
		{
			bool handlesAce = e.Data.GetDataPresent(typeof(IxnelixArticle));
			bool handlesAceControl = e.Data.GetDataPresent(typeof(IxnelixControlView));
			bool handlesLink = e.Data.GetDataPresent(typeof(IxnelixLink));

			IxnelixNotebook note = this.FindForm() as IxnelixNotebook;
			if (note != null)
			{
				if (
                    note.PageViewCollection != null
                    && note.PageViewCollection.SelectedPageView != null
                    && note.PageViewCollection.SelectedPageView.IxnelixPage is MaxAcePage
					)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
			}

			if (!handlesAce && !handlesAceControl && !handlesLink)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			if (handlesAce)
			{
				// An article may not be dropped on itself; the self check runs only while this
				// article has views, and any other article is accepted as a move.
				if (m_ControlViewCollection.Count > 0)
				{
					IxnelixArticle a = e.Data.GetData(typeof(IxnelixArticle)) as IxnelixArticle;
					if (a != null)
					{
						if (Object.ReferenceEquals(a, this))
						{
							e.Effect = DragDropEffects.None;
							return;
						}
					}
				}

				e.Effect = DragDropEffects.Move;

				return;
			}

			if (handlesAceControl)
			{
				IxnelixControlView w = e.Data.GetData(typeof(IxnelixControlView)) as IxnelixControlView;

				System.Diagnostics.Trace.Assert(w != null);

				// Views and links are accepted only while this article has views; a link from one
				// of this article's own controls leaves the effect as it was.
				if (m_ControlViewCollection.Count > 0)
				{
					e.Effect = DragDropEffects.Move;
				}
			}

			if (handlesLink)
			{
				IxnelixLink link = e.Data.GetData(typeof(IxnelixLink)) as IxnelixLink;

				System.Diagnostics.Trace.Assert(link != null);

				IIxnelixControl parentControl = link.ParentControl;
				if (parentControl != null)
				{
					IxnelixArticle parentArticle = GetArticle(parentControl as Control);
					if (Object.ReferenceEquals(parentArticle, this))
					{
						return;
					}
				}

				if (m_ControlViewCollection.Count > 0)
				{
					e.Effect = DragDropEffects.Move;
				}
			}
		}

		/// <summary>
		/// Allows dragging the article by its title only when the article is outside a pinned drawn
		/// panel, its current control is not maximized, and it is not floating in a frame window.
		/// </summary>
		private void m_DragSourceHelper_BeforeStartDrag(object sender, DragSourceHelperEventArgs e)
		{
			DrawnPanel drawnPanel = DrawnPanel.GetDrawnPanel(this);
			if (drawnPanel != null)
			{
				if (!drawnPanel.AutoHide)
				{
					e.Cancel = true;
					return;
				}
			}

			IxnelixControlView control_view = CurrentControlView;
			if (control_view == null)
			{
				return;
			}

			IIxnelixControl c = control_view.IxnelixControl;
			if (c == null)
			{
				return;
			}

			if (IxnelixGui.IsMaximized(c))
			{
				e.Cancel = true;
				return;
			}

			if (IxnelixFrameWin.GetAceFrameWin(this) != null)
			{
				e.Cancel = true;
				return;
			}

			// The article is both the drag source and the data, which HandleDragEnter and
			// HandleDragDrop recognize by type.
			e.DragSource = this;
			e.Data = this;
		}

		/// <summary>
		/// Tears the article down in order: tab control, splitter panel contents, every control,
		/// frame window, parent link, then disposal.
		/// </summary>
		public void Close()
		{
			IxnelixFrameWin fw = null;

			DestroyTabControl();

			if (Parent != null && Parent.GetType() == typeof(IxnelixSplitterPanel))
			{
				IxnelixSplitterPanel panel = Parent as IxnelixSplitterPanel;
				panel.InternalClearAll();

				// The frame window is found now, while the panel is still reachable through the
				// parent chain.
				if (panel.IsInFrameWin)
				{
					fw = panel.Parent as IxnelixFrameWin;
				}
			}

			// Controls are copied into a list first because each removal changes the collection
			// being enumerated.
			List<IIxnelixControl> forDelete = new List<IIxnelixControl>();

			foreach (IxnelixControlView v in ControlViewCollection)
			{
				IIxnelixControl c = v.IxnelixControl;
				if (c != null)
				{
					forDelete.Add(c);
				}
			}

			foreach (IIxnelixControl c in forDelete)
			{
				InternalRemoveIxnelixControl(c);
			}

			// A floating article's frame window is closed after its bounds are stored for a later
			// jumpout.
			if (fw != null)
			{
				m_JumpoutRectangle.Location = fw.Location;
				m_JumpoutRectangle.Size = fw.Size;

				fw.Close();
			}

			if (Parent != null)
			{
				Parent.Controls.Remove(this);
			}

			// HandleAfterRemove can call Close again when the last real view is removed; this
			// check keeps base.Dispose from running a second time.
			if (!IsDisposed && !Disposing)
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Unhooks the application and skin events, stops the body dispatcher and releases the
		/// title drag helper; the tab control's own helpers are released by DestroyTabControl
		/// during Close.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.AllowDrop = false;

				IxnelixGui.Application.AceApplicationEvent -= new AceApplicationEventHandler(HandleAceApplicationEvent);
				IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler(CurrentSkinChanged);

				if (m_ArticleBodyDispatcher != null)
				{
					m_ArticleBodyDispatcher.StopDispatch();
				}
				m_ArticleBodyDispatcher = null;

				m_DragSourceHelper.BeforeStartDrag -= new DragSourceHelperEventHandler(m_DragSourceHelper_BeforeStartDrag);
				m_DragSourceHelper.Dispose();
				m_DragSourceHelper = null;
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Restores a jumped-out control by closing the form that hosts it; a null placeholder or a
        /// non-Control target is ignored.
        /// </summary>
        public void RestoreJumpout(JumpoutPlaceHolderControl plc)
        {
            if (plc == null)
            {
                return;
            }

            if (plc.JumpoutControl is System.Windows.Forms.Control)
            {
                System.Windows.Forms.Control c = plc.JumpoutControl as System.Windows.Forms.Control;
                System.Windows.Forms.Form f = c.FindForm();
                if (f != null)
                {
                    f.Close();
                }
            }
        }

		/// <summary>
		/// The close button hides a drawn panel instead of closing. A frame window with
		/// PlsCloseAll, or the ButtonClosesAllArticle option, closes the whole article; otherwise
		/// only the selected view is removed.
		/// </summary>
		private void HandleCloseButtonClick(object sender, System.EventArgs e)
		{
			DrawnPanel drawnPanel = DrawnPanel.GetDrawnPanel(this);
			if (drawnPanel != null)
			{
				drawnPanel.Hide();
				return;
			}

			IxnelixFrameWin frameWin = IxnelixFrameWin.GetAceFrameWin(this);
			if (frameWin != null)
			{
				if (frameWin.PlsCloseAll)
				{
					Close();
					return;
				}
			}

			if (IxnelixGui.Application.Options.ButtonClosesAllArticle)
			{
				Close();
			}
			else
			{
				IxnelixControlView v = this.ControlViewCollection.SelectedView;
				if (v != null)
				{
					// Closing the "+" tab while real views exist just selects the view before it;
					// only when it is the sole view is it removed.
					if (v.IxnelixControl is NewControlsControl)
					{
						if (ControlViewCollection.Count > 1)
						{
							m_ControlViewCollection.SelectedIndex = ControlViewCollection.Count - 2;
						}
						else
						{
							InternalRemoveIxnelixControl(v.IxnelixControl);
						}
					}
					else
					{
						InternalRemoveIxnelixControl(v.IxnelixControl);
					}
				}
			}

			// A floating article left with no views closes its frame window, keeping the bounds
			// for the next jumpout.
			if (frameWin != null)
			{
				if (ControlViewCollection.Count == 0)
				{
					m_JumpoutRectangle.Location = frameWin.Location;
					m_JumpoutRectangle.Size = frameWin.Size;

					frameWin.Close();
				}
			}
		}

		/// <summary>
		/// Keeps the tab control on the collection's selected index and updates the title's extra
		/// buttons, navigation controls, tool state, caption and icon for the newly selected view.
		/// The tab index is written only when the two differ, so a change that started in the tab
		/// control does not bounce back.
		/// </summary>
		private void m_ControlViewCollection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_ControlViewCollection.Count > 1 && m_TabControl.SelectedIndex != m_ControlViewCollection.SelectedIndex)
			{
				m_TabControl.SelectedIndex = m_ControlViewCollection.SelectedIndex;
			}

			IxnelixControlView v = m_ControlViewCollection[m_ControlViewCollection.SelectedIndex];
			m_ArticleTitle.SetExtraControls(v.IxnelixControl.GetControlButtons());
			m_ArticleTitle.SetNavigationControls(v.SupportNavigation);
			m_ArticleTitle.ToolsVisible = v.ToolsVisible;
			this.RefreshNavigationButtons();
			this.RefreshText();
			this.ArticleIcon = IxnelixControlHelper.GetIxnelixControlImage(v.IxnelixControl);
		}

		public string Text
		{
			get
			{
				return m_ArticleTitle.Caption ;
			}

			// Raises TextChanged only when the caption actually changes.
			internal set
			{
				if (value == m_ArticleTitle.Caption)
				{
					return;
				}

				m_ArticleTitle.Caption = value;

				this.OnTextChanged(EventArgs.Empty);
			}
		}

        [AceObject]
        [Saveable]
		public IxnelixControlViewCollection ControlViewCollection
		{
			get { return m_ControlViewCollection; }
			// Keeps the existing collection object and refills it, so collection handlers stay
			// attached to one instance. Handlers are detached before Clear so clearing runs none
			// of this article's handlers, then reattached; each incoming view goes through
			// InternalAddIxnelixControlView to rebuild tabs and the new-controls view.
			internal set
			{
				if (m_ControlViewCollection == value)
				{
					return;
				}

				if (m_ControlViewCollection != null)
				{
					m_ControlViewCollection.AfterInsert -= new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterInsert);
					m_ControlViewCollection.AfterRemove -= new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterRemove);
					m_ControlViewCollection.SelectedIndexChanged -= new EventHandler(m_ControlViewCollection_SelectedIndexChanged);
					m_ControlViewCollection.Clear();
				}
				else
				{
					m_ControlViewCollection = new IxnelixControlViewCollection();
				}

				m_ControlViewCollection.AfterInsert += new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterInsert);
				m_ControlViewCollection.AfterRemove += new System.EventHandler<CollectionEventArgs<IxnelixControlView>>(HandleAfterRemove);
				m_ControlViewCollection.SelectedIndexChanged += new EventHandler(m_ControlViewCollection_SelectedIndexChanged);

				if (value == null || value.Count == 0)
				{
					return;
				}

				foreach (IxnelixControlView v in value)
				{
					InternalAddIxnelixControlView(v, -1);
				}
			}
		}

		/// <summary>
		/// Builds a tab whose page hosts the view's control panel. The new-controls tab gets no
		/// text and cannot be moved; other tabs show the view caption. Tag holds the view, which
		/// drag, menu and caption refresh read back.
		/// </summary>
		private UltraTab UltraTabFromControlView(IxnelixControlView aceControlView)
		{
			Infragistics.Win.UltraWinTabControl.UltraTab ut = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTabPageControl up = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			up.Size = aceControlView.IxnelixControlPanel.Size;

			if (aceControlView.IxnelixControl is NewControlsPlaceholderControl
                || aceControlView.IxnelixControl is NewControlsControl)
			{
				ut.AllowMoving = Infragistics.Win.DefaultableBoolean.False;
			}
			else
			{
				ut.Text = aceControlView.Caption;
			}

			Control cpc = aceControlView.IxnelixControlPanel;

			ut.Tag = aceControlView;
			ut.TabPage = up;
			up.Controls.Add(cpc);

			return ut;
		}

		/// <summary>
		/// Forwards mouse-down from the view and routes caption changes of both the view and its
		/// control into one handler; HandleAfterRemove detaches these.
		/// </summary>
		internal void AttachIxnelixControlView(IxnelixControlView aceControlView)
		{
			aceControlView.DispatchTo(this, MouseEventsDispatcher.Events.Down);
			aceControlView.CaptionChanged += new System.EventHandler(this.IxnelixControl_CaptionChanged);
			aceControlView.IxnelixControl.CaptionChanged += new System.EventHandler(this.IxnelixControl_CaptionChanged);
			SetToolsButton(aceControlView.ToolsVisible);
		}

		/// <summary>
		/// Tab text is the view caption, or "+" for the new-controls control, or the control's
		/// registered description name.
		/// </summary>
		private string GetTabText(IxnelixControlView v)
		{
			if (v == null)
			{
				return string.Empty;
			}

			if (!string.IsNullOrEmpty(v.Caption))
			{
				return v.Caption;
			}

			IIxnelixControl c = v.IxnelixControl;
			if (c == null)
			{
				return string.Empty;
			}

			if (c is NewControlsControl)
			{
				return "+";
			}

			IxnelixControlDescription d = AceControlsManager.Instance.GetIxnelixControlDescription(c);
			System.Diagnostics.Trace.Assert(d != null);

			return d.Name;
		}

		/// <summary>
		/// Updates the article caption from the selected view, then every tab's text from the view
		/// held in its Tag.
		/// </summary>
		private void RefreshCaptions()
		{
			IxnelixControlView v = m_ControlViewCollection.SelectedView;
			if (v != null)
			{
				this.SetArticleCaption(v.IxnelixControl);
			}

			if (m_TabControl == null)
			{
				return;
			}

			foreach (UltraTab t in m_TabControl.Tabs)
			{
				if (t.Tag != null)
				{
					IxnelixControlView v2 = t.Tag as IxnelixControlView;
					t.Text = GetTabText(v2);
				}
			}
		}

		/// <summary>
		/// Runs after each insert. Views without a control are logged and skipped. The first view
		/// creates a fresh tab control, and tabs are hidden when its control may not sit in a
		/// splitter; a third view forces tabs on.
		/// </summary>
		private void HandleAfterInsert(object sender, CollectionEventArgs<IxnelixControlView> e)
		{
			if (e.Item.IxnelixControl == null)
			{
				Lanralin.Logger.WriteInfo("e.Item.IxnelixControl is null. Very strange");
				return;
			}
			IxnelixPage page = IxnelixPage.GetPage(this);

			AttachIxnelixControlView(e.Item);

			int cnt = m_ControlViewCollection.Count;

			if (cnt == 1)
			{
				CreateTabControl();
				if (!e.Item.IxnelixControl.AllowInSplitter)
				{
					ShowTabs = false;
				}
			}
			else if (cnt > 2)
			{
				ShowTabs = true;
			}

			UltraTab t = null;
			
			// An index outside the collection is treated as the last position. The tab is always
			// appended, which keeps tab order equal to view order because
			// InternalAddIxnelixControlView re-adds views from first to last.
			int i = e.Index;
			if (i < 0 || i >= cnt)
			{
				i = cnt - 1;
			}

			t = UltraTabFromControlView(m_ControlViewCollection[i]);

			m_TabControl.Tabs.Add(t);
			m_TabControl.Controls.Add(t.TabPage);

			// Each insert selects the inserted view; callers that want a different selection set
			// it afterwards.
			m_ControlViewCollection.SelectedIndex = i;
			m_TabControl.SelectedIndex = m_ControlViewCollection.SelectedIndex;

			this.RefreshText();

			this.RefreshNavigationButtons();

			// Controls inserted while the article is on a page are told so, and every control is
			// told it joined this article, both globally and directly.
			if (page != null)
			{
				IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
				IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlAddedToPage, e.Item.IxnelixControl, page);
				e.Item.IxnelixControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlAddedToPage, e.Item.IxnelixControl, page));
			}

			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlAddedToArticle, e.Item.IxnelixControl, this);
			e.Item.IxnelixControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlAddedToArticle, e.Item.IxnelixControl, this));

			IIxnelixControl opened = m_ControlViewCollection[m_ControlViewCollection.SelectedIndex].IxnelixControl;
			this.ArticleIcon = IxnelixControlHelper.GetIxnelixControlImage(opened);

			RefreshCaptions();
		}

		/// <summary>
		/// The sender may be a control or a view. A view without a control only resets the article
		/// caption; every other case refreshes the article caption and all tab texts.
		/// </summary>
		private void IxnelixControl_CaptionChanged(object sender, System.EventArgs e)
		{
			IxnelixControlView v = m_ControlViewCollection.SelectedView;

			if (v == null)
			{
				return;
			}

			IIxnelixControl c = sender as IIxnelixControl;
			if (c == null)
			{
				IxnelixControlView v2 = sender as IxnelixControlView;

				if (v2 == null || v2.IxnelixControl == null)
				{
					SetArticleCaption(v.IxnelixControl);

					return;
				}

				c = v2.IxnelixControl;
			}

			RefreshCaptions();
		}

		/// <summary>
		/// Runs after each removal: announces it, detaches the handlers set in
		/// AttachIxnelixControlView and decides whether the control is disposed, which happens only
		/// when its panel allows it.
		/// </summary>
		private void HandleAfterRemove(object sender, CollectionEventArgs<IxnelixControlView> e)
		{
			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlRemovedFromArticle, e.Item.IxnelixControl, this);
			e.Item.IxnelixControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlRemovedFromArticle, e.Item.IxnelixControl, this));

			e.Item.StopDispatch();
			e.Item.IxnelixControl.CaptionChanged -= new System.EventHandler(this.IxnelixControl_CaptionChanged);
			e.Item.CaptionChanged -= new EventHandler(this.IxnelixControl_CaptionChanged);

			IxnelixControlPanel panel = e.Item.IxnelixControlPanel;
			System.IDisposable disposable = null;
			if (panel != null && panel.CanDispose)
			{
				disposable = e.Item.IxnelixControl as IDisposable;
			}

			// With nothing left, or only the new-controls view left, the control is disposed and
			// the whole article closes.
			int count = ControlViewCollection.Count;
			if (count == 0)
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}

				Close();
				return;
			}

			if (count == 1 && ControlViewCollection[0].IxnelixControl is NewControlsControl)
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}

				Close();
				return;
			}

			// The tab to drop is found by comparing the control held in each tab page's panel with
			// the removed control.
			if (m_TabControl != null)
			{
				foreach (UltraTab t in m_TabControl.Tabs)
				{
					UltraTabPageControl p = t.TabPage;
					if (p != null)
					{
						if (p.Controls.Count != 0)
						{
							IxnelixControlPanel cp = p.Controls[0] as IxnelixControlPanel;
							if (cp != null)
							{
								IIxnelixControl c = cp.IxnelixControlView.IxnelixControl;
								if (c == e.Item.IxnelixControl)
								{
									m_TabControl.Tabs.Remove(t);
									break;
								}
							}
						}
					}
				}
			}

			if (disposable != null)
			{
				disposable.Dispose();
			}

			if (m_TabControl == null)
			{
				return;
			}

			// Selects the view now at the removed index, clamped to the end, stepping back one if
			// that is the "+" view. Example: removing C at index 2 from [A, B, C, +] leaves [A, B,
			// +]; index 2 is "+", so B at 1 is selected.
			int i = e.Index;
			if (i > ControlViewCollection.Count - 1)
			{
				i = ControlViewCollection.Count - 1;
			}

			if (ControlViewCollection[i].IxnelixControl is NewControlsControl)
			{
				i = i > 0 ? i - 1 : 0;
			}
			m_ControlViewCollection.SelectedIndex = i;
			m_TabControl.SelectedIndex = i;

			IxnelixControlView selectedView = m_ControlViewCollection[i];
			if (selectedView != null && selectedView.IxnelixControl != null)
			{
				selectedView.IxnelixControl.ActiveStatus = true;
			}

			this.RefreshText();
			this.RefreshNavigationButtons();
		}

		/// <summary>
		/// Detaches the tab control's handlers, takes it out of the body and stops its dispatcher;
		/// the control is not disposed here.
		/// </summary>
		private void DestroyTabControl()
		{
			if (m_TabControl != null)
			{
				m_TabControl.SelectedTabChanged -= new SelectedTabChangedEventHandler(m_TabControl_SelectedTabChanged);
				m_TabControl.MouseClick -= new MouseEventHandler(HandleMouseClick);
				m_TabDragSourceHelper.BeforeStartDrag -= new DragSourceHelperEventHandler(m_TabDragSourceHelper_BeforeStartDrag);

				if (m_ArticleBody.Controls.Contains(m_TabControl))
				{
					m_ArticleBody.Controls.Remove(m_TabControl);
				}

				m_TabControlDispatcher.StopDispatch();
				m_TabControlDispatcher = null;

				m_TabControl = null;
			}
		}

		/// <summary>
		/// Always creates a new tab control. An existing one has its dispatcher and drag handler
		/// stopped but stays in the body until InternalAddIxnelixControlView or LoadFromElement
		/// replaces it there.
		/// </summary>
		private void CreateTabControl()
		{
			if (m_TabControl != null)
			{
				m_TabControlDispatcher.StopDispatch();
				m_TabDragSourceHelper.BeforeStartDrag -= new DragSourceHelperEventHandler(m_TabDragSourceHelper_BeforeStartDrag);
			}

			m_TabControl = new StdTabControl();

			m_TabControl.ViewStyle = ViewStyle.Office2007;
			m_TabControl.Style = UltraTabControlStyle.ApplicationMenuRight;
			m_TabControl.Appearance.BorderAlpha = Infragistics.Win.Alpha.Opaque;
			m_TabControl.InterTabSpacing = 1;
			m_TabControl.SetFromDrawStyles("Article");

			m_TabControl.TabOrientation = TabOrientation.BottomRight;
			m_TabControl.Dock = DockStyle.None;
			m_TabControl.Location = new Point(0, 0);
			m_TabControl.Size = m_ArticleBody.Size;

			// Tabs can start drags of single views, and mouse-down on the tab strip is forwarded
			// to the article.
			m_TabDragSourceHelper = new DragSourceHelper(m_TabControl);
			m_TabControlDispatcher = new MouseEventsDispatcher(m_TabControl, this, MouseEventsDispatcher.Events.Down);
			m_TabDragSourceHelper.BeforeStartDrag += new DragSourceHelperEventHandler(m_TabDragSourceHelper_BeforeStartDrag);
			
			m_TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.m_TabControl_SelectedTabChanged);
			m_TabControl.MouseClick += new MouseEventHandler(HandleMouseClick);
		}

		[DefaultValue(TabOrientation.BottomRight)]
		[GlobalizedDisplayName("מיקום הלשוניות")]
		[GlobalizedCategory("Properties")]
		[Saveable]
		public TabOrientation TabOrientation
		{
			// Reads the orientation back from the live tab control so the saved value matches what
			// is shown.
			get
			{
				if (m_TabControl != null)
				{
					m_TabOrientation = m_TabControl.TabOrientation;
				}
				return m_TabOrientation;
			}

			set
			{
				m_TabOrientation = value;

				if (m_TabControl != null)
				{
					m_TabControl.TabOrientation = value;
				}
			}
		}

		/// <summary>
		/// On the first selection, with no previous tab, the header is hidden when the "+" view is
		/// the only one. Later changes copy the tab index into the collection, falling back to the
		/// last view when the tab control reports none.
		/// </summary>
		private void m_TabControl_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			if (e.PreviousSelectedTab == null)
			{
				if (m_ControlViewCollection.Count == 1
					&& m_ControlViewCollection[0].IxnelixControl is NewControlsControl)
				{
					if (m_TabControl == null)
					{
						Lanralin.Logger.WriteError("TabControl.SelectedTabChanged: TabControl is null");
					}
					else
					{
						m_TabControl.HideTabHeader(true);
					}
				}

				SetActiveStatus(true);
				return;
			}

			if (m_TabControl.SelectedIndex >= 0)
			{
				m_ControlViewCollection.SelectedIndex = m_TabControl.SelectedIndex;
			}
			else
			{
				m_ControlViewCollection.SelectedIndex = m_ControlViewCollection.Count - 1;
			}

			IIxnelixControl c = this.GetSelectedControl();
			// Selecting the "+" tab asks its panel to show the new-controls content.
			if (c is NewControlsControl)
			{
				m_NewControlView.IxnelixControlPanel.ShowNewControlsControl();
			}

			SetActiveStatus(true);
		}

		/// <summary>
		/// One-shot timer: it stops and disposes itself, then opens the menu chosen at click time
		/// at the current cursor position.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Timer t = sender as System.Windows.Forms.Timer;
			if (t != null)
			{
				t.Stop();
				t.Dispose();
			}

			this.ShowMenu(m_MenuComponent, this.PointToClient(Cursor.Position));
		}

		/// <summary>
		/// A right-click records which menu to open and, on the tab strip, which tab was hit, then
		/// opens the menu from a 10 millisecond timer so it appears after the click has been
		/// handled.
		/// </summary>
		private void HandleMouseClick(object sender, MouseEventArgs e)
		{
			m_MenuTargetTab = null;

			if (e.Button == MouseButtons.Right)
			{
				m_MenuComponent = "Title";

				if (sender is StdTabControl)
				{
					m_MenuComponent = "Tab";
					m_MenuTargetTab = m_TabControl.TabFromPoint(e.Location);
				}

				System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
				t.Tick += new EventHandler(this.Timer_Tick);
				t.Interval = 10;
				t.Start();
			}
		}

		/// <summary>
		/// A tab drag is cancelled unless the point hits a tab whose Tag is a real view; the "+"
		/// tab is never dragged.
		/// </summary>
		private void m_TabDragSourceHelper_BeforeStartDrag(object sender, DragSourceHelperEventArgs e)
		{
			if (m_ControlViewCollection.Count < 1 || m_TabControl == null)
			{
				e.Cancel = true;
				return;
			}

			UltraTab t = m_TabControl.TabFromPoint(e.Location);
			if (t == null)
			{
				e.Cancel = true;
				return;
			}

			IxnelixControlView v = t.Tag as IxnelixControlView;
			if (v == null)
			{
				e.Cancel = true;
				return;
			}

			if (v.IxnelixControl is NewControlsControl)
			{
				e.Cancel = true;
				return;
			}

			e.Data = (t.Tag as IxnelixControlView);
		}

		public void Remove(IxnelixControlView aceControlView)
		{
			ControlViewCollection.Remove(aceControlView);
		}

		/// <summary>
		/// Removes the first view holding the control; the removal runs HandleAfterRemove, but
		/// unlike InternalRemoveIxnelixControl it does not call the view's HandleRemoved.
		/// </summary>
		public void Remove(IIxnelixControl aceControl)
		{
			foreach (IxnelixControlView v in ControlViewCollection)
			{
				if (v.IxnelixControl == aceControl)
				{
					Remove(v);
					break;
				}
			}
		}

		/// <summary>
		/// Falls back in order: null when empty, the selected view, the only view, then the tab
		/// control's selected index, then null.
		/// </summary>
		public IxnelixControlView CurrentControlView
		{
			get
			{
				if (m_ControlViewCollection.Count == 0)
				{
				    return null;
				}

				if (m_ControlViewCollection.SelectedIndex >= 0)
				{
				    return m_ControlViewCollection.SelectedView;
				}

				if (m_ControlViewCollection.Count == 1)
				{
				    return m_ControlViewCollection[0];
				}

				if (m_TabControl != null && m_TabControl.SelectedIndex >= 0)
				{
				    return m_ControlViewCollection[m_TabControl.SelectedIndex];
				}

				return null;
			}
		}

		public void SetToolsButton(bool toolsOpen)
		{
			m_ArticleTitle.ToolsVisible = toolsOpen;
		}

		/// <summary>
		/// Changes the "Maximize button" icon
		/// </summary>
		/// <param name="bMaximized">Maximized or not</param>
		/// <param name="showTools">Whether the tool bars are shown</param>
		public void SetMaximizeStatus(bool bMaximized, bool showTools)
		{
			m_ArticleTitle.Maximized = bMaximized;
			EnableDockButton(!bMaximized);
			if (CurrentControlView == null)
			{
				return;
			}
			this.SetToolsButton(showTools);
			CurrentControlView.ToolsVisible = showTools;
		}

		/// <summary>
		/// The title always shows the new state; the control, when given, is also told through a
		/// ControlDockChanged event.
		/// </summary>
		public void SetDockStatus(bool docked, IIxnelixControl control = null)
		{
			m_ArticleTitle.Docked = docked;
			if (control != null)
			{
				control.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlDockChanged, docked));
			}
		}

		public void EnableMaximizeButton(bool enable)
		{
			m_ArticleTitle.MaximizeButtonEnabled = enable;
		}

		public void EnableDockButton(bool enable)
		{
			m_ArticleTitle.DockButtonEnabled = enable;
		}

		public bool IsMaximized
		{
			get { return m_ArticleTitle.Maximized; }
		}

		public bool IsDocked
		{
			get { return m_ArticleTitle.Docked; }
		}

		/// <summary>
		/// Only the direct parent counts, so the article must sit straight in a splitter panel for
		/// this to be non-null.
		/// </summary>
		public IxnelixSplitterPanel IxnelixSplitterPanel
		{
			get { return Parent as IxnelixSplitterPanel; }
		}

		public void AddIxnelixControl(IIxnelixControl aceControl, int index)
		{
			InternalAddIxnelixControl(aceControl, index);
		}
	
		internal void InternalAddIxnelixControl(IIxnelixControl aceControl, int index)
		{
			InternalAddIxnelixControl(aceControl, index, true);
		}

		/// <summary>
		/// Ignores objects AceControlsManager does not recognize. The control's current toolbar
		/// collection is captured before re-hosting and reattached to its new panel afterwards, but
		/// only when it has toolbars and the first is not disposed.
		/// </summary>
		public void InternalAddIxnelixControl(IIxnelixControl aceControl, int index, bool change_selected)
		{
			if (!AceControlsManager.IsIxnelixControl(aceControl))
			{
				return;
			}

			IxnelixControlPanel cp = IxnelixControlPanel.GetIxnelixControlPanel(aceControl as Control);
			AceToolBarCollection col = null;
			if (cp != null)
			{
				col = cp.ToolBarCollection;
			}

			IxnelixControlView v = null;
			// The new-controls control reuses the shared view, replacing its placeholder only the
			// first time; any other control gets a fresh view.
			if (aceControl is NewControlsControl)
			{
				v = m_NewControlView;
				if (v.IxnelixControl is NewControlsPlaceholderControl)
				{
					v.IxnelixControl = aceControl;
				}
			}
			else
			{
				v = new IxnelixControlView();
				v.IxnelixControl = aceControl;
			}

			InternalAddIxnelixControlView(v, index, change_selected);

			cp = IxnelixControlPanel.GetIxnelixControlPanel(aceControl as Control);
			if (cp != null && col != null)
			{
				if (col.Count > 0 && !col[0].IsDisposed)
				{
					cp.ToolBarCollection = col;
				}
				cp.LayoutToolbars();
			}
		}
		
		/// <summary>
		/// Returns the position of the first view holding a NewControlsControl, or -1 when none
		/// does.
		/// </summary>
		private int GetNewControlsIndex()
		{
			for (int i = 0; i < m_ControlViewCollection.Count; ++i)
			{
				IxnelixControlView v = m_ControlViewCollection[i];
				if (v.IxnelixControl is NewControlsControl)
				{
					return i;
				}
			}

			return -1;
		}

		internal void InternalAddIxnelixControlView(IxnelixControlView aceControlView, int index)
		{
			InternalAddIxnelixControlView(aceControlView, index, true);
		}

		/// <summary>
		/// Rebuilds the whole collection: real views are kept in order, the collection is cleared,
		/// the new view is inserted at the index and the "+" view appended. Example: [A, B, +] with
		/// C at index 1 becomes [A, C, B, +] with index 1 selected.
		/// </summary>
		internal void InternalAddIxnelixControlView(IxnelixControlView aceControlView, int index, bool change_selected)
		{
			int count = m_ControlViewCollection.Count;

            int selected = m_ControlViewCollection.SelectedIndex;

			List<IxnelixControlView> list = new List<IxnelixControlView>();

			foreach (IxnelixControlView mv in m_ControlViewCollection)
			{
				if (mv == m_NewControlView && mv.IxnelixControl is NewControlsPlaceholderControl)
				{
					continue;
				}

				if (mv.IxnelixControl is NewControlsControl)
				{
					continue;
				}

				list.Add(mv);
			}

			m_ControlViewCollection.Clear();

			// A negative or too-large index appends the view after the existing real views.
			if (index < 0 || index > list.Count)
			{
				index = list.Count;
			}

			int cnt = 0;
			foreach (IxnelixControlView mv in list)
			{
				if (cnt == index)
				{
					m_ControlViewCollection.Add(aceControlView);
					cnt++;
				}

				m_ControlViewCollection.Add(mv);
				++cnt;
			}

			// Covers the case where the index equals the number of kept views, so the loop never
			// reached it.
			if (!m_ControlViewCollection.Contains(aceControlView))
			{
				m_ControlViewCollection.Add(aceControlView);
			}

			// The shared "+" view is appended after real views but not after itself, so adding the
			// new-controls control does not add it twice.
			if (!(aceControlView.IxnelixControl is NewControlsControl))
			{
				m_ControlViewCollection.Add(m_NewControlView);
			}

            // Without change_selected the earlier index number is restored, which may now point at
            // a different view after the insert.
            if (change_selected)
            {
                m_ControlViewCollection.SelectedIndex = index;
            }
            else
            {
                m_ControlViewCollection.SelectedIndex = selected;
            }

			// Re-adding every view re-created the tab control when the first view went in, so the
			// old one still in the body is found, detached and disposed in favour of the new one.
			StdTabControl tmp = null;
			foreach (Control c in m_ArticleBody.Controls)
			{
				if (c is StdTabControl)
				{
					tmp = c as StdTabControl;
					break;
				}
			}
			m_ArticleBody.Controls.Add(m_TabControl);

			if (tmp != null)
			{
				tmp.SelectedTabChanged -= new SelectedTabChangedEventHandler(m_TabControl_SelectedTabChanged);
				tmp.MouseClick -= new MouseEventHandler(HandleMouseClick);
				m_ArticleBody.Controls.Remove(tmp);
				tmp.Dispose();
			}

			// Inserting into an article makes its splitter panel the mesh's active panel.
			IxnelixSplitterPanel parentPanel = IxnelixSplitterPanel;
			if (parentPanel != null)
			{
				IxnelixMesh theMesh = IxnelixMesh.GetMesh(parentPanel);
				if (theMesh != null)
				{
					theMesh.ActivePanel = parentPanel;
				}
			}
		}

		/// <summary>
		/// Removes the first view holding the control, lets the view clean up, and returns its
		/// former index; it returns at once so the changed collection is not enumerated further.
		/// Returns -1 when not found.
		/// </summary>
		private int InternalRemoveIxnelixControl(IIxnelixControl aceControl)
		{
			int i = 0;
			foreach (IxnelixControlView v in this.ControlViewCollection)
			{
				if (v.IxnelixControl == aceControl)
				{
					this.ControlViewCollection.Remove(v);
					v.HandleRemoved();
					return i;
				}

				++i;
			}

			return -1;
		}

		/// <summary>
		/// Returns True if this IxnelixArticle is the Active object
		/// </summary>
		public bool Active
		{
			get { return m_ArticleTitle.Active; }
		}

		/// <summary>
		/// Adds the views that a IxnelixArticle contains into this IxnelixArticle.
		/// Do not call directly as this method does not take into account TabSplitters
		/// </summary>
		/// <param name="aceArticle">The Source</param>
		public void AddArticle(IxnelixArticle aceArticle)
		{
			if (aceArticle == this)
			{
				return;
			}

			bool toolbars = false;
			IIxnelixControl last = null;
			foreach (IxnelixControlView v in aceArticle.ControlViewCollection)
			{
				if (v.IxnelixControl is NewControlsControl)
				{
					continue;
				}

				last = v.IxnelixControl;
				toolbars = v.ToolsVisible;
				AddIxnelixControl(last, -1);
			}

			if (last != null)
			{
				IxnelixControlView x = IxnelixControlView.GetIxnelixControlView(last);
				if (x != null)
				{
					x.ToolsVisible = toolbars;
				}
			}
		}

		/// <summary>
		/// On first activation the placeholder in the shared view is disposed and replaced by the
		/// static NewControlsControl. The selected control gets the given status and every other
		/// control is set inactive.
		/// </summary>
		public void SetActiveStatus(bool status)
		{
			if (m_NewControlView.IxnelixControl is NewControlsPlaceholderControl)
			{
				(m_NewControlView.IxnelixControl as NewControlsPlaceholderControl).Dispose();
				m_NewControlView.IxnelixControl = NewControlsControl;
			}

			IIxnelixControl c =this.GetSelectedControl();
			if (c != null)
			{
				c.ActiveStatus = status;

				if (c is NewControlsControl)
				{
					if (status)
					{
						m_NewControlView.IxnelixControlPanel.ShowNewControlsControl();
					}
				}
			}

			foreach (IxnelixControlView v in this.ControlViewCollection)
			{
				IIxnelixControl d = v.IxnelixControl;
				if (d != null)
				{
					if (d != c)
					{
						d.ActiveStatus = false;
					}
				}
			}

			// Activation pushes the cached details flag back to the frame window.
			if (status)
			{
				IsDetails = m_IsDetails;
			}
		}

		/// <summary>
		/// Classifies a point in article client coordinates: the title first, then the whole body
		/// when no tab control is visible, then a tab, then empty tab strip, otherwise control
		/// body.
		/// </summary>
		public AreaType HitTest(Point pt)
		{
			if (this.m_ArticleTitle.Bounds.Contains(pt))
			{
				return AreaType.ArticleCaption;
			}

			if (m_TabControl == null || !m_TabControl.Visible)
			{
				return AreaType.ControlBody;
			}

			System.Diagnostics.Trace.Assert((m_TabControl.TabCount > 0), "Number of tabs should be greater than 0");

			Point p = MouseLocation.Translate(this, m_TabControl, pt);
			if (m_TabControl.TabFromPoint(p) != null)
			{
				return AreaType.ControlTab;
			}

			Control c = m_TabControl.GetChildAtPoint(p);
			if (c == null)
			{
				return AreaType.TabArea;
			}

			return AreaType.ControlBody;
		}

		public static IxnelixArticle GetArticle(Control c)
		{
			// Returns the nearest enclosing article of the control, found through
			// Window.GetParent.
			return Window.GetParent<IxnelixArticle>(c);
		}

		/// <summary>
		/// Builds the title texts. No control gives a fixed placeholder text; an empty user caption
		/// falls back to the control's description name, and the rx test can replace it and drop
		/// the caption part.
		/// </summary>
		private void SetArticleCaption(IIxnelixControl control)
		{
			if (control == null)
			{
				this.Text = m_ArticleTitle.ShortCaption = "ריק"; ;
				return;
			}

			IxnelixControlDescription des = AceControlsManager.Instance.GetIxnelixControlDescription(control);
			System.Diagnostics.Trace.Assert(des != null);

			string caption = control.Caption;
			string userCaption = control.UserCaption;
			if (string.IsNullOrEmpty(userCaption))
			{
				userCaption = des.Name;
			}
			if (userCaption == (rx)"!$")
			{
				userCaption = rx.Pre;
				caption = "";
			}

			// Without a caption both the full and short text are the user caption; with one, the
			// short text is the caption and the full text joins them. Example: "Orders" and "Q3"
			// give "Orders-Q3".
			if (string.IsNullOrEmpty(caption))
			{
				Text = m_ArticleTitle.ShortCaption = userCaption;
			}
			else
			{
				m_ArticleTitle.ShortCaption = caption;

				StringBuilder sb = new StringBuilder();

				sb.Append(userCaption);
				sb.Append('-');
				sb.Append(caption);

				Text = sb.ToString();
			}
		}

		/// <summary>
		/// Finds the first view whose control has exactly this runtime type, so subclasses do not
		/// match; index gets its position, or -1 when none matches or the type is not a control
		/// type.
		/// </summary>
		public IIxnelixControl GetIxnelixControl(Type type, out int index)
		{
			index = -1;

			if (!typeof(IIxnelixControl).IsAssignableFrom(type))
			{
				return null;
			}

			foreach (IxnelixControlView v in this.ControlViewCollection)
			{
				index++;
				if (v.IxnelixControl.GetType() == type)
				{
					return v.IxnelixControl;
				}
			}

			index = -1;

			return null;
		}

		public string Id
		{
			// Generated once from the type name, hash code and current tick count, then kept until
			// set again.
			get
			{
				if (String.IsNullOrEmpty(m_Id))
				{
					m_Id = string.Format("{0}.{1}.{2}", this.GetType().FullName, this.GetHashCode(), DateTime.Now.Ticks);
				}

				return m_Id;
			}

			protected internal set
			{
				m_Id = value;
			}
		}

		private void ShowHideTitle(bool show)
		{
			ShowTitle = show;
		}

		private void ShowHideTabs(bool show)
		{
			ShowTabs = show;
		}

		public bool ToolsVisible
		{
			get { return m_ArticleTitle.ToolsVisible; }
		}

		/// <summary>
		/// The count includes the "+" view, so this is true only with at least two real controls.
		/// </summary>
		public bool MultiControls
		{
			get { return ControlViewCollection.Count > 2; }
		}

		public bool CanPaste
		{
			get
			{
				return IxnelixControlHelper.CanPaste();
			}
		}

		/// <summary>
		/// Builds the context commands, where the strings name this article's methods to call and
		/// their arguments. Toggles show the opposite of the current title and toolbar state.
		/// </summary>
		public List<ICommand> GetCurrentCommands(object caller)
		{
			List<ICommand> commands = new List<ICommand>();

			IIxnelixControl c = ControlViewCollection.SelectedView.IxnelixControl;
			ICommand changeCaptionCmd = null;
			ICommand showHideTabsCmd = null;
			AceSimpleCommand viewCommands = new AceSimpleCommand("הצג", ImageLoader.Load("Solvelin.Ace.UI.Resources.show.png;Ixnelix"), this, string.Empty);
			AceSimpleCommand toggleMaximize = new AceSimpleCommand("מקסימום", null, this, "MaximizeAceControl", new object[] { c });
			viewCommands.AddSubCommand(toggleMaximize);
			AceSimpleCommand toolsCommand = new AceSimpleCommand("סרגלי כלים", null, this, string.Empty);
			viewCommands.AddSubCommand(toolsCommand);
			AceSimpleCommand allTools;
			if (m_ArticleTitle.ToolsVisible)
			{
				allTools = new AceSimpleCommand("ללא סרגלי כלים", null, this, "ViewToolBars", new object[] { false });
			}
			else
			{
				allTools = new AceSimpleCommand("כל סרגלי הכלים", null, this, "ViewToolBars", new object[] { true });
			}
			toolsCommand.AddSubCommand(allTools);
			if (ShowTitle)
			{
				changeCaptionCmd = new AceSimpleCommand("הסתר כותרת", null, this, "ShowHideTitle", new object[] { false });
			}
			else
			{
				changeCaptionCmd = new AceSimpleCommand("הצג כותרת", null, this, "ShowHideTitle", new object[] { true });
			}
			viewCommands.AddSubCommand(changeCaptionCmd);
			// Hiding tabs is offered only with exactly two views, one real control plus "+",
			// because with more the header is always shown.
			if (m_ControlViewCollection.Count == 2)
			{
				if (ShowTabs)
				{
					showHideTabsCmd = new AceSimpleCommand("הסתר לשונית", null, this, "ShowHideTabs", new object[] { false });
				}
				else
				{
					showHideTabsCmd = new AceSimpleCommand("הצג לשונית", null, this, "ShowHideTabs", new object[] { true });
				}
				viewCommands.AddSubCommand(showHideTabsCmd);
			}
			commands.Add(viewCommands);
			commands.Add(AceSeparatorCommand.Instance);
			AceSimpleCommand copyCommand = new AceSimpleCommand("העתק כתבה", ImageLoader.Load("Solvelin.Ace.UI.Resources.copy.png;Ixnelix"), this, "CopyControl");
			commands.Add(copyCommand);
			// Paste is added only when there is something to paste, and it is added hidden.
			if (IxnelixControlHelper.CanPaste())
			{
				AceSimpleCommand pasteCommand = new AceSimpleCommand("הדבק כתבה", null, this, "PasteControl");
				pasteCommand.Visible = false;
				commands.Add(pasteCommand);
			}

			return commands;
		}

		/// <summary>
		/// Toggles the given control between maximized and restored.
		/// </summary>
		private void MaximizeAceControl(IIxnelixControl control)
		{
			if (IxnelixGui.IsMaximized(control))
			{
				IxnelixGui.RestoreMaximizedIxnelixControl();
			}
			else
			{
				IxnelixGui.MaximizeIxnelixControl(control);
			}
		}

		public void ViewToolBars(bool show)
		{
			CurrentControlView.ToolsVisible = show;
		}

		private void ShowHideToolBar(AceToolBar aceToolBar, bool visible)
		{
			aceToolBar.ToolBarVisible = visible;
		}

		/// <summary>
		/// Serializes the selected control as a template element and puts its XML on the clipboard
		/// as plain text.
		/// </summary>
		private void CopyControl()
		{
			IxnelixObjectTemplate t = new IxnelixObjectTemplate("CopyControl", ControlViewCollection.SelectedView.IxnelixControl as IIxnelixObject, true);
			XmlDocument doc = new XmlDocument();
			XmlElement r = t.GetXmlElement(doc);
			string s1 = r.OuterXml;
			Clipboard.SetData(DataFormats.Text, s1);
		}

		private void PasteControl()
		{
			IxnelixControlHelper.PasteControl(this.IxnelixSplitterPanel);
		}

		public string Caption
		{
			get { return "מאמר"; }
			set { }
		}

		/// <summary>
		/// A single-control article, meaning one view or two where the second is "+", saves only if
		/// that control wants to; any other article always saves.
		/// </summary>
		public bool DoSave
		{
			get
			{
				int c = this.ControlViewCollection.Count;
				bool singleControl = (c == 1) || (c == 2 && (this.ControlViewCollection[1].IxnelixControl is NewControlsControl));
				if (!singleControl)
				{
					return true;
				}

				return ((ISaveable)this.ControlViewCollection[0].IxnelixControl).DoSave;
			}
		}

		/// <summary>
		/// Refreshes the jumpout bounds from a frame window before serializing, adds Id to the
		/// saved properties and raises Serializing before the properties are read. SelectedIndex is
		/// written as an extra attribute only when there is more than one view.
		/// </summary>
		public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
		{
			IxnelixFrameWin w = IxnelixFrameWin.GetAceFrameWin(this);
			if (w != null)
			{
				m_JumpoutRectangle.Location = w.Location;
				m_JumpoutRectangle.Size = w.Size;
			}

			SaveableHelper sh = new SaveableHelper(this);
			sh.WhiteList.Add("Id");

			if (Serializing != null)
			{
				Serializing(this, System.EventArgs.Empty);
			}
			XmlElement xmlSelf = sh.GetXmlElement(doc);

			if (this.ControlViewCollection != null)
			{
				if (this.ControlViewCollection.Count > 1)
				{
					xmlSelf.SetAttribute("SelectedIndex", this.ControlViewCollection.SelectedIndex.ToString());
				}
			}

			return xmlSelf;
		}

		public XmlElement GetXmlElement(XmlDocument doc)
		{
			return GetXmlElement(doc, SaveableOption.SaveAll);
		}

		public event EventHandler Serializing;

		private bool m_IsLoading;
		public bool IsLoading
		{
			get { return m_IsLoading; }
		}

		/// <summary>
		/// Restores saved state with IsLoading set. Loading the properties can refill the
		/// collection through ControlViewCollection's setter; the "+" view is added if still
		/// missing, and a parsable SelectedIndex attribute is applied.
		/// </summary>
		public void LoadFromElement(XmlElement xmlElement)
		{
			m_IsLoading = true;
			m_ControlViewCollection.Clear();

			SaveableHelper sh = new SaveableHelper(this);
			sh.LoadProperties(xmlElement);

			string id = xmlElement.GetAttribute("SelectedIndex");

			if (GetNewControlsIndex() < 0)
			{
				this.ControlViewCollection.Add(this.m_NewControlView);
			}

			if (!string.IsNullOrEmpty(id))
			{
				int i = -1;
				if (int.TryParse(id, out i))
				{
					this.ControlViewCollection.SelectedIndex = i;
				}
			}

			// The current tab control replaces whichever StdTabControl the body holds.
			if (m_TabControl != null)
			{
				foreach (Control c in m_ArticleBody.Controls)
				{
					if (c is StdTabControl)
					{
						m_ArticleBody.Controls.Remove(c);
						break;
					}
				}
				m_ArticleBody.Controls.Add(m_TabControl);
			}

			m_IsLoading = false;
			// Deactivate moves the selection off the "+" tab in docked articles so loading never
			// leaves it selected.
			Deactivate();
		}

		/// <summary>
		/// Draws random numbers in [0, 100000) until prefix plus "_" plus the number is not in the
		/// set, for example "ctrl_4821"; after 10000 tries it logs and throws.
		/// </summary>
		private string GetUniqueId(System.Random rand, string prefix, HashSet<string> allids)
		{
			int iter = 0;
			int id = 0;
			string name = "";
			do
			{
				++iter;
				if (iter > 10000)
				{
					AceLogger.WriteCriticalError("Something very wrong! - Unable to find unique id");
					throw new Lanralin.AceException("Impossible to find unique Id");
				}
				id = (int)(rand.NextDouble() * 100000);
				name = prefix + "_" + id.ToString();
			}
			while (allids.Contains(name));

			return name;
		}

		/// <summary>
		/// Rewrites each saved view's IxnelixControl reference through the old-to-new id map so
		/// views point at the renamed controls; ids not in the map are left as they are.
		/// </summary>
		private void FixupLoadedControls(XmlElement article, Dictionary<string, string> idmap)
		{
			XmlNodeList xml_refs = article.SelectNodes("ControlViewCollection/Solvelin.Ace.UI.IxnelixControlViewCollection/Solvelin.Ace.UI.IxnelixControlView");
			foreach (XmlNode xou in xml_refs)
			{
				XmlElement xe = xou as XmlElement;
				if (xe != null)
				{
					String id = xe.GetAttribute("IxnelixControl");
					if (idmap.ContainsKey(id))
					{
						String newid = idmap[id];
						xe.SetAttribute("IxnelixControl", newid);
					}
				}
			}
		}

        [Saveable]
        public string TemplatePath { get; set; }

		/// <summary>
		/// Template loading looks the file up under the "Templates" directory.
		/// </summary>
		public bool LoadArticleTemplate(string fileName, bool floating)
		{
			return LoadArticleFromFile(fileName, "Templates", floating);
		}

		/// <summary>
		/// With a null directory fileName is used as the path itself; otherwise it is searched for,
		/// and a missing file or unreadable XML returns false after logging.
		/// </summary>
		public bool LoadArticleFromFile(string fileName, string directory, bool floating)
		{
			string path = fileName;

			if (directory != null)
			{
				path = AceFile.Instance.FindFile(null, fileName, directory);
			}

			if (path == null)
			{
				Logger.WriteWarning("IxnelixArticle.LoadArticleTemplate() - Template file {0} is not found", fileName);
				return false;
			}

			XmlDocument doc;

			try
			{
				doc = XmlFileLoader.Load(path);
			}
			catch (System.Exception ex)
			{
				Logger.WriteError("IxnelixArticle.LoadArticleTemplate() - Failed to load file {0}. {1}", path, ex.Message);
				return false;
			}

			// Records where new views will start, stepping back past a trailing "+" view so only
			// newly loaded views get template names.
			int startIndex = ControlViewCollection.Count;
			if (startIndex > 0 && !IsRealControl(ControlViewCollection[ControlViewCollection.Count - 1].IxnelixControl))
			{
				startIndex--;
			}

			if (!LoadArticleFromXml(doc.DocumentElement, floating))
			{
				return false;
			}

            if (directory != null)
            {
                TemplatePath = Path.Combine(directory, fileName);
            }
            else
            {
                TemplatePath = Path.GetFileName(path);
            }

			// Each newly loaded real control gets a numbered template name from 1. Example:
			// "orders.template" gives "orders__1.template", "orders__2.template". Its time is the
			// file's write time, raised to the Upgrade copy's time when that is newer, and names
			// outside the system path get a trailing "!".
			int number = 1;
			for (int i = startIndex; i < ControlViewCollection.Count; ++i)
			{
				IIxnelixControl c = ControlViewCollection[i].IxnelixControl;
				if (IsRealControl(c))
				{
					string name1 = System.IO.Path.GetFileNameWithoutExtension(fileName);
					string name2 = System.IO.Path.GetExtension(fileName);
					c.TemplateFile = name1 + "__" + number.ToString() + name2;
					number++;
					if (System.IO.File.Exists(path))
					{
						c.TemplateTime = System.IO.File.GetLastWriteTime(path);
					}
					string fullName = System.IO.Path.Combine(AceFile.Instance.AceAppData, "Templates", "Upgrade", c.TemplateFile);
					if (System.IO.File.Exists(fullName))
					{
						DateTime ts = System.IO.File.GetLastWriteTime(fullName);
						if (ts > c.TemplateTime)
						{
							c.TemplateTime = ts;
						}
					}

					if (!AceFile.Instance.IsSysPath(path))
					{
						c.TemplateFile = c.TemplateFile + "!";
					}
				}
			}

			return true;
		}

		/// <summary>
		/// True for any non-null control other than the new-controls control and its placeholder.
		/// </summary>
		public static bool IsRealControl(IIxnelixControl control)
		{
			return (control != null) && !(control is NewControlsControl) && !(control is NewControlsPlaceholderControl);
		}

		/// <summary>
		/// Applies non-empty captions to the selected control and view. Data is handed over by
		/// calling the control's non-public OnDragDrop through reflection with a drag at (0,0);
		/// controls without that method ignore it.
		/// </summary>
		public void SetOpenCommandProperties(string userCaption, string tabCaption, IDataObject data)
		{
			IxnelixControlView v = this.ControlViewCollection.SelectedView;
			if (v == null)
			{
				return;
			}

			IIxnelixControl c = v.IxnelixControl;
			if (c == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(userCaption))
			{
				c.UserCaption = userCaption;
			}

			if (!string.IsNullOrEmpty(tabCaption))
			{
				v.Caption = tabCaption;
			}

			if (data != null)
			{
				MethodInfo mi = c.GetType().GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
				if (mi != null)
				{
					DragEventArgs e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
					mi.Invoke(c, new object[] { e });
				}
			}
		}

		/// <summary>
		/// Loads an article template. Every control in LoadedControls gets a fresh id unique among
		/// loaded controls, with the first old id mapped to it, before the controls are loaded.
		/// </summary>
		private bool LoadArticleFromXml(XmlElement root, bool floating)
		{
			if (root == null)
			{
				return false;
			}

			System.Random rnd = new System.Random();

			XmlElement coll = (XmlElement)root.SelectSingleNode("LoadedControls/Solvelin.Ace.UI.IxnelixControlCollection");
			HashSet<string> allids = new HashSet<string>();
			foreach (IIxnelixControl c in AceControlsManager.Instance.LoadedControls)
			{
				allids.Add(c.Id);
			}

			Dictionary<string, string> id_map = new Dictionary<string, string>();
			IxnelixControlCollection mc = new IxnelixControlCollection();
			if (coll != null)
			{
				foreach (XmlNode n in coll.ChildNodes)
				{
					XmlElement xe = n as XmlElement;
					if (xe != null)
					{
						String cid = xe.GetAttribute("Id");
						String id = GetUniqueId(rnd, "ctrl", allids);
						allids.Add(id);

						if (!id_map.ContainsKey(cid))
						{
							id_map.Add(cid, id);
						}

						xe.SetAttribute("Id", id);
					}
				}

				mc.LoadFromElement(coll);
			}

			// The article element is named after this type's full name; without it the load fails
			// after the controls were already loaded.
			XmlElement arti = root.SelectSingleNode(this.GetType().FullName) as XmlElement;
			if (arti == null)
			{
				return false;
			}

			FixupLoadedControls(arti, id_map);

			// Floating loads replace this article's state; otherwise the saved views are appended
			// without changing the selection.
			if (floating)
			{
				LoadFromElement(arti);
			}
			else
			{
				AddControlsFromElement(arti);
			}

			return true;
		}

		/// <summary>
		/// Creates a view from each saved view element and appends it, keeping the current
		/// selection.
		/// </summary>
		private void AddControlsFromElement(XmlElement me)
		{
			XmlNodeList xml_controls = me.SelectNodes("ControlViewCollection/Solvelin.Ace.UI.IxnelixControlViewCollection/Solvelin.Ace.UI.IxnelixControlView");
			foreach (object o in xml_controls)
			{
				XmlElement xe = o as XmlElement;
				IxnelixControlView c = new IxnelixControlView();
				c.LoadFromElement(xe);

				InternalAddIxnelixControlView(c, -1, false);
			}
		}

		/// <summary>
		/// Asks for a template file name. The dialog starts from TemplatePath when set, else from
		/// the selected control's template name with "__n" and a trailing "!" removed, so
		/// "orders__2.template!" becomes "orders.template". Files in the system run directory are
		/// refused.
		/// </summary>
		public bool SaveArticleTemplate()
		{
			string templates_folder = "Templates";
			string details_folder = Path.Combine(templates_folder, "Details");

			AceFile.Instance.CreateUserFolder(null, templates_folder);
			AceFile.Instance.CreateUserFolder(null, details_folder);

            SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Template files (*.template)|*.template|All files (*.*)|*.*";
			dlg.InitialDirectory = Path.Combine(AceFile.Instance.UserAppData, templates_folder);
			dlg.Title = "בחר שם קובץ לתבנית";
			dlg.OverwritePrompt = true;
			dlg.FilterIndex = 0;
			dlg.RestoreDirectory = true;
            if (!string.IsNullOrEmpty(TemplatePath))
            {
                if (!Path.IsPathRooted(TemplatePath)
                    && !string.IsNullOrEmpty(Path.GetDirectoryName(TemplatePath)))
                {
                    dlg.InitialDirectory = Path.Combine(AceFile.Instance.UserAppData, Path.GetDirectoryName(TemplatePath));
                }

                dlg.FileName = Path.GetFileName(TemplatePath);
            }
            else
            {
			    string fn = null;
			    IIxnelixControl control = this.GetSelectedControl();
			    if (control != null)
			    {
				    fn = control.TemplateFile;
			    }
			    if (fn != null)
			    {
				    fn -= (rx)@"^(.*)__\d+(\..*?)$" / "$1$2";
				    fn -= (rx)"!$" / "";
			    }
			    if (fn != null)
			    {
				    dlg.FileName = fn;
			    }
            }

			if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}

			string selected_file = dlg.FileName;
			if (AceFile.Instance.IsSysPath(selected_file))
			{
				string message = "לא ניתן לשמור קבצים למחיצת " + AceFile.Instance.RunDir;
				AceMessageBox.Show(IxnelixGui.Application.Caption, message);
				return false;
			}

			string dir = Path.GetDirectoryName(selected_file);
			// Saving into the Upgrade or Autosave folder writes only the current control, adding
			// "__" and TabIndex + 1 when the name lacks a numbered suffix; any other folder gets
			// the whole article.
			if (String.Compare(dir, Path.Combine(AceFile.Instance.UserAppData, templates_folder, "Upgrade"), StringComparison.InvariantCultureIgnoreCase) == 0 || String.Compare(dir, Path.Combine(AceFile.Instance.UserAppData, "Autosave"), StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				string file_name = Path.GetFileNameWithoutExtension(selected_file);
				if (file_name != (rx)@"__\d+$")
				{
					file_name = file_name + "__" + (TabIndex + 1).ToString();
				}
				file_name = file_name + Path.GetExtension(selected_file);

				AceControlsManager.Instance.SaveAsTemplate(CurrentControlView.IxnelixControl, Path.Combine(dir, file_name), true);
				return true;
			}
			else
			{
				return SaveArticleTemplate(selected_file);
			}
		}

		/// <summary>
		/// Writes the whole article to the given file; serialization and file write failures are
		/// logged and return false.
		/// </summary>
		public bool SaveArticleTemplate(String fileName)
		{
			XmlDocument doc = new XmlDocument();

			try
			{
				WriteArticleToXml(doc);
			}
			catch (System.Exception e)
			{
				Logger.WriteException(e, "failed to write IxnelixArticle to xml");
				return false;
			}

			if (!AceFile.Instance.TryWriteUserXmlFile(null, doc, fileName))
			{
				Logger.WriteError("Failed to write IxnelixArticle xml to file {0}", fileName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes a root element holding this article's element and a LoadedControls list of each
		/// real control's XML. TemplateFile and TemplateTime are stripped because
		/// LoadArticleFromFile assigns them anew on load.
		/// </summary>
		private void WriteArticleToXml(XmlDocument doc)
		{
			XmlElement root = doc.CreateElement("IxnelixArticle");

			XmlElement articleNode = this.GetXmlElement(doc);
			root.AppendChild(articleNode);
			XmlElement loadedNode = doc.CreateElement("LoadedControls");

			XmlElement colNode = doc.CreateElement(AceControlsManager.Instance.LoadedControls.GetType().FullName);
			loadedNode.AppendChild(colNode);

			foreach (IxnelixControlView v in this.ControlViewCollection)
			{
				IIxnelixControl c = v.IxnelixControl;
				if (c == null ||
					c is NewControlsPlaceholderControl ||
					c is NewControlsControl)
				{
					continue;
				}

				XmlElement ctrl = ((ISaveable)c).GetXmlElement(doc);
				ctrl.RemoveAttribute("TemplateFile");
				ctrl.RemoveAttribute("TemplateTime");
				colNode.AppendChild(ctrl);
			}

			root.AppendChild(loadedNode);
			doc.AppendChild(root);
		}

		/// <summary>
		/// Creates a new article with the same title settings and clones of every real view
		/// inserted in order, so the clone builds its own "+" view; the selected index number is
		/// copied as is.
		/// </summary>
		public IxnelixArticle Clone()
		{
			IxnelixArticle clone = new IxnelixArticle();

			clone.ShowTitle = this.ShowTitle;
			clone.Text = this.Text;

			int i = 0;
			foreach (IxnelixControlView v in this.ControlViewCollection)
			{
				if (v == null ||
					v.IxnelixControl is NewControlsPlaceholderControl ||
					v.IxnelixControl is NewControlsControl)
				{
					continue;
				}

                IxnelixControlView v2 = v.Clone();

				clone.InternalAddIxnelixControlView(v2, i++);
			}

			clone.ControlViewCollection.SelectedIndex = this.ControlViewCollection.SelectedIndex;

			return clone;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Results of HitTest.
		/// </summary>
		public enum AreaType : int
		{
			ArticleCaption = 0,
			ControlBody = 1,
			ControlTab = 2,
			TabArea = 3,
		}

		/// <summary>
		/// Menu text for the right-clicked tab, taken as inner text of the tab's markup, or a fixed
		/// default when the click was on the title.
		/// </summary>
		private string SelectedTabText
		{
			get
			{
				string text = "הכתבה";

				if (m_MenuTargetTab != null)
				{
					text = MLRenderer.GetInnerText(m_MenuTargetTab.Text);
				}

				return text;
			}
		}

		/// <summary>
		/// The "+" tab can never be removed, whether it was right-clicked or is the selected tab.
		/// </summary>
		private bool CanRemoveSelectedTab
		{
			get
			{
				if (this.m_MenuTargetTab != null)
				{
					return ((m_MenuTargetTab.Text != "+"));
				}

				if (m_TabControl != null)
				{
					return (m_TabControl.SelectedTab.Text != "+");
				}

				return false;
			}
		}

		/// <summary>
		/// Runs a menu command against the right-clicked tab's view, falling back to the selected
		/// view for commands that need one. Commands not handled here go to the splitter panel
		/// holding the article.
		/// </summary>
		public void MenuClick(string component, string cmd, string parm)
		{
			IxnelixControlView v = null;
			if (m_MenuTargetTab != null)
			{
				if (m_MenuTargetTab.Tag != null)
				{
					v = m_MenuTargetTab.Tag as IxnelixControlView;
				}
			}

			switch (cmd)
			{
				case "RenameTab":
				case "RenameTemplate":
					if (v == null)
					{
						v = ControlViewCollection.SelectedView;
					}

					if (v == null)
					{
						return;
					}
					string newName = IxnelixGui.RenameDialogBox("שנה שם", this.SelectedTabText);

					if (!System.String.IsNullOrEmpty(newName))
					{
						v.Caption = newName;
					}
					break;

				case "RemoveTab":
				case "RemoveTemplate":
					if (v == null)
					{
						v = ControlViewCollection.SelectedView;
					}

					if (v == null)
					{
						return;
					}

					// Removing through the collection runs HandleAfterRemove, which can close the
					// article when no real view remains.
					ControlViewCollection.Remove(v);

					break;

				case "Properties":
					if (v != null)
					{
						IxnelixGui.Application.ShowPropertiesForObject(v);
					}
					else
					{
						IxnelixGui.Application.ShowPropertiesForObject(this);
					}
					break;

				case "ViewMaximize":
					IIxnelixControl control = this.ControlViewCollection.SelectedView.IxnelixControl;
					if (control != null)
					{
						MaximizeAceControl(control);
					}
					break;

				case "ViewToolBars":
					ViewToolBars(!ToolsVisible);
					break;

				case "ViewTitle":
					ShowHideTitle(!this.ShowTitle);
					break;

				case "ViewTabs":
					ShowHideTabs(!this.ShowTabs);
					break;

				case ("CopyControl"):
					CopyControl();
					break;

				case ("ChangeTitle"):
					IIxnelixControl c = this.ControlViewCollection.SelectedView.IxnelixControl;
					if (c != null)
					{
						c.UserCaption = IxnelixGui.ChangeTitleDialog("שנה כותרת חלון", c.UserCaption);
					}
					break;

				case ("PasteControl"):
					PasteControl();
					break;

				case ("SaveAsTemplate"):
					string templateFile = parm;
					if (!String.IsNullOrEmpty(templateFile))
					{
						SaveArticleTemplate(templateFile);
					}
					else
					{
						SaveArticleTemplate();
					}
					break;

				case "Style":
					IxnelixGui.Application.ShowStyleDialog(this);
					break;

				case "StyleCR":
					IxnelixGui.Application.ShowColorRefDialog(this);
					break;

				// Printing and image export are passed on to the view's control when it handles
				// menus itself.
				case "Print":
				case "CopyAsImage":
				case "SaveAsImage":
					if (v == null)
					{
						v = ControlViewCollection.SelectedView;
					}

					if (v == null)
					{
						return;
					}

					IIxnelixGuiObject treeObj = v.IxnelixControl as IIxnelixGuiObject;
					if (treeObj == null)
					{
						return;
					}

					treeObj.MenuClick(component, cmd, parm);
					break;

				default:
					IxnelixSplitterPanel p = this.IxnelixSplitterPanel;
					if (p != null)
					{
						p.MenuClick(component, cmd, parm);
					}

					break;
			}
		}

		public void ShowMenu(string component, Point at)
		{
			// Shows the named menu for this article, sending the chosen command back to MenuClick.
			LanralinMenuManager.Instance.ShowMenu(this, component, at, new LanralinMenuManager.MenuClickDelegate(this.MenuClick));
		}

		public void ShowMenu(Control c, object obj, string component, Point at)
		{
			LanralinMenuManager.Instance.ShowMenu(c, obj, component, at, new LanralinMenuManager.MenuClickDelegate(MenuClick));
		}

	}//IxnelixArticle
}
