/*
 * Implements a top-level notebook window that shows pages as tabs and keeps its tab strip and its
 * page view collection selecting the same page. It moves pages between notebooks by drag and drop.
 * MakeAppMenu builds the menu strip from the shared object menus: a vertical drop-down, a
 * horizontal row, then a bar ticker, a polled status item and a clock, with submenus filled in
 * only when they open. Saved state may arrive as XML that stays unread until a property getter or
 * the first show calls InternalLoadProperties, and XML that is still unread is written back
 * unchanged. The window joins zones through notebook views and routes menu commands to itself, the
 * selected zone or the selected page's mesh. It also closes details windows and panes on Escape.
 */
namespace Solvelin.Ace.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.ObjectModel;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinTabControl;
    using Infragistics.Win.UltraWinTabs;
    using Aoc;
    using Solvelin.Ace;
    using Solvelin.Ace.Util;

    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Xml;
    using Infragistics.Win;

    using System.IO;
    using System.Text;
    using Control = System.Windows.Forms.Control;
    using Message = System.Windows.Forms.Message;

    /// <summary>
    /// Pages are held in m_AcePageViewCollection. Each page appears as an UltraTab whose TabPage is
    /// an IxnelixPageTabPage pointing back at its view, and the handlers below keep both sides
    /// selecting the same page.
    /// </summary>
    [TypeConverter(typeof(IxnelixNotebookTypeConverter))]
    [System.ComponentModel.DisplayName("דפדפת")]
    [AceObjectImage("Solvelin.Ace.UI.Resources.window.png;Ixnelix")]
    public class IxnelixNotebook : XIxnelixBar, IIxnelixObject, ISaveable, ICloneable
    {
        /// <summary>
        /// Pixels the pointer must travel on either axis from the press point before
        /// HandleMouseMove starts a tab drag.
        /// </summary>
        private const int MinimalDragStartInterval = 2;

        /// <summary>
        /// Standard Win32 message and AppendMenu flag values, used to add and recognise the
        /// Properties entry in the window's system menu. SYSMENU_PROPERTIES_ID is the command ID
        /// given to that entry and matched against WParam in WndProc.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x112;
        private const int MF_STRING = 0x0;
        private const int MF_SEPARATOR = 0x800;
        private const int SYSMENU_PROPERTIES_ID = 1;

        /// <summary>
        /// MenuDisplayKind
        /// </summary>
        [Flags]
        enum MenuDisplayKind
        {
            /// <summary>
            /// Marker items in the object menus switch the current kind. CheckToolStripMenuItem
            /// maps "~" to Horizontal, ":" to Vertical and "^" to HorizontalAlways, and the items
            /// after a marker go only to the menus that kind allows. Both and All are combinations
            /// that the marker mapping never sets, since it assigns single bits.
            /// </summary>
            None = 0,
            Horizontal = 0x1,
            Vertical = 0x2,
            HorizontalAlways = 0x4,

            Both = Horizontal | Vertical,
            All = Horizontal | Vertical | HorizontalAlways,
        }

        enum Status
        {
            /// <summary>
            /// Lazy-load state. It stays Created until LoadFromElement stores XML (XmlAssigned),
            /// and InternalLoadProperties then moves it through XmlLoading to XmlLoaded. Only
            /// XmlAssigned triggers a load, so nested property reads during loading do not start it
            /// again.
            /// </summary>
            Created,
            XmlAssigned,
            XmlLoading,
            XmlLoaded,
        }

        /// <summary>
        /// Shared default placement, computed once by the static constructor.
        /// </summary>
        static System.Drawing.Size DefaultWindowSize;
        static System.Drawing.Point DefaultWindowLocation;
        /// <summary>
        /// Incremented by each constructor and used only for the default caption number. The shown
        /// code never decreases it, so closed notebooks leave gaps in the numbering.
        /// </summary>
        static int IxnelixNotebookCount = 0;
        private StdTabControl m_TabControl;
        private Panel m_TabSpacePanel;
        private MenuStrip m_MenuStrip;
        private StatusToolStripItem m_StatusMenuItem;
        private ToolStripClock m_ClockMenuItem;

        /// <summary>
        /// Menu colours and fonts read by SetMenuDrawStyles. MakeAppMenu and CloneToolStripMenuItem
        /// dereference m_MenuDs, so SetMenuDrawStyles must run before the first menu build.
        /// </summary>
        private DrawStyle m_MenuDs;
        private DrawStyle m_MenuCheckedDs;
        private DrawStyle m_MenuSelectedDs;
        private DrawStyle m_MenuBorderDs;
        private Status m_Status;
        /// <summary>
        /// Press location in form client coordinates, or Point.Empty when no press is armed for
        /// dragging. A press exactly at (0,0) therefore never starts a drag.
        /// </summary>
        private Point m_DragPoint = Point.Empty;
        private IxnelixPageViewCollection m_AcePageViewCollection = new IxnelixPageViewCollection();
        /// <summary>
        /// Bounds of the window in its normal state. It is updated on resize and move only while
        /// the window is neither minimized nor maximized, so it keeps the restore size that gets
        /// saved.
        /// </summary>
        private Rectangle m_LastKnownBounds;
        /// <summary>
        /// Polls the application bar's status every 200 ms, once MakeAppMenu has started it.
        /// </summary>
        System.Windows.Forms.Timer m_StatusTimer = new System.Windows.Forms.Timer();
        private TabOrientation m_TabOrientation = TabOrientation.BottomLeft;
        private bool m_HasHorizontalMenu = true;
        private string m_Caption;
        /// <summary>
        /// XML from LoadFromElement, held until InternalLoadProperties applies it. MakeAppMenu also
        /// reads the bar ticker child from it.
        /// </summary>
        private XmlElement m_AssignedXml;

        /// <summary>
        /// Cache behind the static Application property.
        /// </summary>
        static IApplication m_Application = null;
        /// <summary>
        /// Menu strip host for the bar ticker control. Each MakeAppMenu call recreates it and
        /// carries over the previous ticker's XML.
        /// </summary>
        ToolStripControlHost m_BarStripHost = null;
        ToolStripMenuItem m_VerticalMenu = null;
        /// <summary>
        /// Last status seen by the timer, reused when MakeAppMenu rebuilds the status item.
        /// </summary>
        string m_CurrentStatusIcon = null;
        string m_CurrentStatusText = null;
        /// <summary>
        /// Places new windows a tenth of the primary screen's working area in from the top-left, at
        /// four fifths of its size. For a 1920x1040 working area that gives location (192,104) and
        /// size (1536,832).
        /// </summary>
        static IxnelixNotebook()
        {
            System.Drawing.Size screenSize = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size;
            DefaultWindowLocation = new Point(screenSize.Width / 10, screenSize.Height / 10);
            DefaultWindowSize = new System.Drawing.Size((screenSize.Width * 4) / 5, (screenSize.Height * 4) / 5);
        }

        /// <summary>
        /// The window starts hidden. Menus, tab control and saved properties are set up in
        /// HandleVisibleChanged when it is shown, not here. The page collection events drive the
        /// tab control, and the status timer is only configured here, not started.
        /// </summary>
        public IxnelixNotebook()
        {
            IxnelixNotebookCount++;
            Visible = false;
            MaximizeBox = true;
            MinimizeBox = true;
            AllowDrop = true;
            StartPosition = FormStartPosition.Manual;
            SetIcon(IxnelixGui.Application.Icon);
            Size = DefaultWindowSize;
            Location = DefaultWindowLocation;
            // With two notebooks already created, the third gets the localized word followed by 3.
            Caption = String.Format("{0} {1}", Locale.GetString("דפדפת"), IxnelixNotebookCount);
            ShowInTaskbar = true;
            RightToLeft = RightToLeft.Yes;
            Size mws = IxnelixGui.Application.Options.MinimalWindowSize;
            MinimumSize = mws;
            m_LastKnownBounds = new Rectangle(Location, Size);
            m_AcePageViewCollection.AfterInsert += HandlePageViewInsert;
            m_AcePageViewCollection.AfterRemove += HandlePageViewRemove;
            m_AcePageViewCollection.SelectedPageViewChanged += m_AcePageViewCollection_SelectedPageViewChanged;
            VisibleChanged += HandleVisibleChanged;
            Resize += HandleResizeAndMove;
            Move += HandleResizeAndMove;
            MouseDown += HandleMouseDown;
            MouseUp += HandleMouseUp;
            MouseMove += HandleMouseMove;
            DragOver += HandleDragOver;
            DragDrop += HandleDragDrop;
            MouseClick += new MouseEventHandler(HandleMouseClick);
            IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(HandleCurrentSkinChanged);
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.WindowCreated, this);

            m_StatusTimer.Interval = 200;
            m_StatusTimer.Tick += new EventHandler(M_StatusTimer_Tick);
        }

        /// <summary>
        /// Returns the control itself when it is a notebook, otherwise searches its parent chain. A
        /// null control gives null.
        /// </summary>
        public static IxnelixNotebook GetWindow(Control c)
        {
            if (c == null)
            {
                return null;
            }
            IxnelixNotebook window = c as IxnelixNotebook;
            if (window != null)
            {
                return window;
            }
            return Solvelin.Ace.Util.Window.GetParent<IxnelixNotebook>(c);
        }

        /// <summary>
        /// Reapplies tab, menu and renderer styles after a skin change. The whole application menu
        /// is rebuilt only when the change includes fonts, and only after MakeAppMenu has produced
        /// a bar ticker host.
        /// </summary>
        private void HandleCurrentSkinChanged(Object sender, SkinEventArgs e)
        {
            SetTabsStyle();
            SetMenuDrawStyles();
            if (m_MenuStrip != null)
            {
                m_MenuStrip.Renderer = new MenuToolStripRenderer(m_MenuCheckedDs, m_MenuSelectedDs, m_MenuDs, m_MenuBorderDs);
                m_MenuStrip.BackColor = m_MenuDs.BackColor;
            }

            if (m_BarStripHost != null && (e.ChangeType & SkinEventType.Fonts) != 0)
            {
                MakeAppMenu();
            }
        }

        /// <summary>
        /// Applies the Clock draw style and fixes both the item and label width to the current text
        /// width plus 5 pixels, with autosizing off. For text measuring 60 pixels both become 65.
        /// Does nothing until MakeAppMenu has created the clock.
        /// </summary>
        void SetClockStyle()
        {
            if (m_ClockMenuItem == null)
            {
                return;
            }
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle("Clock");
            m_ClockMenuItem.BackColor = ds.BackColor;
            m_ClockMenuItem.ForeColor = ds.ForeColor;
            m_ClockMenuItem.Font = ds.Font;

            Size size = TextRenderer.MeasureText(m_ClockMenuItem.Label.Text, m_ClockMenuItem.Font);

            m_ClockMenuItem.AutoSize = m_ClockMenuItem.Label.AutoSize = false;
            m_ClockMenuItem.Width = m_ClockMenuItem.Label.Width = size.Width + 5;

            m_ClockMenuItem.Label.TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// Styles the tab control from the Notebook draw styles and the spacer panel from this
        /// window's own style. Does nothing before EnsureTabControlCreated.
        /// </summary>
        void SetTabsStyle()
        {
            if (m_TabControl == null)
            {
                return;
            }
            m_TabControl.SetFromDrawStyles("Notebook");
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle(this);
            m_TabSpacePanel.BackColor = ds.BackColor;
            SetTabPagesPanel();
        }
        /// <summary>
        /// Hands the tab control to each IxnelixPageTabPage among its child controls, so every page
        /// is given the current tab control after style or orientation changes.
        /// </summary>
        void SetTabPagesPanel()
        {
            foreach (Control ctl in m_TabControl.Controls)
            {
                IxnelixPageTabPage ptp = ctl as IxnelixPageTabPage;
                if (ptp != null)
                {
                    ptp.SetTabPanel(m_TabControl);
                }
            }
        }
        /// <summary>
        /// Reloads the four Main menu styles. It is called on show, on a skin change, and from
        /// CopyBarTicker before MakeAppMenu.
        /// </summary>
        void SetMenuDrawStyles()
        {
            m_MenuDs = IxnelixGui.Application.GetMenuDrawStyle("Main/");
            m_MenuCheckedDs = IxnelixGui.Application.GetMenuDrawStyle("Main/Checked");
            m_MenuSelectedDs = IxnelixGui.Application.GetMenuDrawStyle("Main/Selected");
            m_MenuBorderDs = IxnelixGui.Application.GetMenuDrawStyle("Main/Border");
        }

        /// <summary>
        /// Saved bounds. Loading it through the private setter also moves the window, whereas
        /// resizing only updates the field.
        /// </summary>
        [Saveable]
        public Rectangle LastKnownBounds
        {
            get { return m_LastKnownBounds; }
            private set
            {
                m_LastKnownBounds = value;
                Bounds = value;
            }
        }

        /// <summary>
        /// Exposes WindowState under a saveable name, so the layout keeps the minimized or
        /// maximized state.
        /// </summary>
        [Saveable]
        public FormWindowState WindowStateForLayout
        {
            get
            {
                return WindowState;
            }
            set
            {
                WindowState = value;
            }
        }

        /// <summary>
        /// Keeps m_LastKnownBounds at the normal-state bounds. Then, while a control is maximized
        /// inside its parent, it resizes that control's frame to the size of its mesh so the frame
        /// keeps filling it. A missing frame or mesh, or a size that already matches, ends the
        /// handler.
        /// </summary>
        void HandleResizeAndMove(System.Object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                return;
            }

            if (WindowState != FormWindowState.Maximized)
            {
                m_LastKnownBounds = Bounds;
            }

            if (IxnelixGui.MaximizedControl == null || IxnelixGui.MaximizeMode != MaximizeType.InsideParent)
            {
                return;
            }
            IxnelixFrameWin pane = IxnelixFrameWin.GetAceFrameWin(IxnelixGui.MaximizedControl as Control);
            if (pane == null)
            {
                return;
            }
            IxnelixMesh mesh = IxnelixMesh.GetMesh(pane);
            if (mesh == null)
            {
                return;
            }
            if (pane.Width == mesh.Width && pane.Height == mesh.Height)
            {
                return;
            }
            pane.Size = new Size(mesh.Width, mesh.Height);
        }

        /// <summary>
        /// Mirrors a selection in the page view collection into the tab control. A control
        /// maximized in another notebook is restored first. A null selection clears the tab
        /// selection with index -1; otherwise the tab whose page points to the selected view is
        /// selected, and a view with no tab leaves the selection unchanged.
        /// </summary>
        private void m_AcePageViewCollection_SelectedPageViewChanged(System.Object sender, EventArgs e)
        {
            EnsureTabControlCreated();
            if (IxnelixGui.MaxView != null && IxnelixGui.MaxView.IxnelixNotebook != this)
            {
                IxnelixGui.RestoreMaximizedIxnelixControl();
            }
            IxnelixPageView page = m_AcePageViewCollection.SelectedPageView;
            if (page == null)
            {
                m_TabControl.SelectedIndex = -1;
                return;
            }
            foreach (Infragistics.Win.UltraWinTabControl.UltraTab tab in m_TabControl.Tabs)
            {
                IxnelixPageTabPage tabPage = tab.TabPage as IxnelixPageTabPage;
                if (tabPage == null)
                {
                    continue;
                }
                if (tabPage.AcePageView == page)
                {
                    m_TabControl.SelectedTab = tab;
                    break;
                }
            }
        }

        /// <summary>
        /// Handles a page view dropped on the form or the tab control; DragEventArgs coordinates
        /// are in screen space and are converted to client space for AcePageViewFromPoint. Dropping
        /// onto the dragged page's own tab does nothing, and an empty notebook receives the page
        /// without it being removed from its source. Dropping beside the tabs moves the page to the
        /// end unless it is already last. Dropping on a tab moves it to that tab's index.
        /// </summary>
        void HandleDragDrop(System.Object sender, DragEventArgs e)
        {
            bool apaf = e.Data.GetDataPresent(typeof(IxnelixPageView));
            if (apaf == false)
            {
                return;
            }
            IxnelixPageView pageView = e.Data.GetData(typeof(IxnelixPageView)) as IxnelixPageView;
            if (pageView == null)
            {
                return;
            }
            Point dragPoint = new Point(e.X, e.Y);
            dragPoint = PointToClient(dragPoint);
            IxnelixPageView targetPageView = AcePageViewFromPoint(dragPoint);
            if (targetPageView == pageView)
            {
                return;
            }
            if (PageViewCollection.Count == 0)
            {
                // copy page to empty notebook
                this.AddPage(pageView.IxnelixPage, -1);
                return;
            }
            int index;
            IxnelixPage page;
            if (targetPageView == null)
            {
                // copy page to end
                if (PageViewCollection[PageViewCollection.Count - 1] == pageView)
                {
                    return;
                }
                page = pageView.IxnelixPage;
                // Cleared before the source view is removed, because the removal handler calls
                // Dispose on the removed view's page and this same page is added again right
                // after.
                page.CanDispose = false;
                pageView.Remove();
                this.AddPage(page, -1);
                return;
            }
            // find location of target
            for (index = 0; index < PageViewCollection.Count; index++)
            {
                if (PageViewCollection[index] == targetPageView)
                {
                    break;
                }
            }
            // If the target view is not found, the loop leaves index equal to Count, which is the
            // append position.
            page = pageView.IxnelixPage;
            page.CanDispose = false;
            pageView.Remove();
            this.AddPage(page, index);
        }

        /// <summary>
        /// Allows a Move only for page view data, and other data gets no effect. Article data is
        /// the exception: the handler returns without touching the effect, leaving it as it was.
        /// </summary>
        void HandleDragOver(System.Object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(IxnelixArticle)))
            {
                return;
            }
            bool apaf = e.Data.GetDataPresent(typeof(IxnelixPageView));
            if (apaf == false)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            IxnelixPageView pageView = e.Data.GetData(typeof(IxnelixPageView)) as IxnelixPageView;
            if (pageView == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Starts dragging the page whose tab was pressed once the pointer has moved
        /// MinimalDragStartInterval pixels on either axis. A press at (100,10) followed by a move
        /// to (101,11) keeps waiting, while (102,10) starts the drag. The press point is cleared
        /// before DoDragDrop so the same press cannot start a second drag, and a press off any tab
        /// stays armed until mouse up.
        /// </summary>
        void HandleMouseMove(System.Object sender, MouseEventArgs e)
        {
            Point pt = e.Location;

            if (m_DragPoint == System.Drawing.Point.Empty)
            {
                return;
            }
            if (Math.Abs(pt.X - m_DragPoint.X) < MinimalDragStartInterval &&
                Math.Abs(pt.Y - m_DragPoint.Y) < MinimalDragStartInterval)
            {
                return;
            }
            IxnelixPageView pageView = AcePageViewFromPoint(m_DragPoint);
            if (pageView != null)
            {
                m_DragPoint = System.Drawing.Point.Empty;
                DoDragDrop(pageView, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Disarms drag detection when the button is released.
        /// </summary>
        void HandleMouseUp(System.Object sender, MouseEventArgs e)
        {
            m_DragPoint = System.Drawing.Point.Empty;
        }

        /// <summary>
        /// Creates the tab for an inserted page view, appending when the index is at or past the
        /// last tab and inserting otherwise. It then adds the tab page control and takes the
        /// caption and image from the page. Finally it selects the new view and raises
        /// PageAddedToWindow.
        /// </summary>
        void HandlePageViewInsert(System.Object sender, CollectionEventArgs<IxnelixPageView> e)
        {
            EnsureTabControlCreated();
            InternalLoadProperties();
            IxnelixPageView AcePageView = e.Item;
            if (AcePageView == null)
            {
                return;
            }
            IxnelixPageTabPage pageTabPage = new IxnelixPageTabPage(AcePageView, m_TabControl);
            UltraTab tab = new UltraTab();
            if (e.Index >= m_TabControl.Tabs.Count)
            {
                tab.Text = pageTabPage.Text;
                tab.TabPage = pageTabPage;
                m_TabControl.Tabs.Add(tab);
            }
            else
            {
                tab = m_TabControl.Tabs.Insert(e.Index, "", pageTabPage.Text);
                tab.TabPage = pageTabPage;
            }
            m_TabControl.Controls.Add(pageTabPage);
            tab.Text = AcePageView.IxnelixPage.Caption;
            tab.Appearance.Image = AcePageView.IxnelixPage.ImageIndex;
            m_AcePageViewCollection.SelectedPageView = e.Item;
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.PageAddedToWindow, e.Item.IxnelixPage, this);
        }

        /// <summary>
        /// Removes the tab of a removed page view, disposes its page and raises
        /// PageRemovedFromWindow. It then selects the last remaining view, or none when the
        /// collection is empty. Nothing happens before the tab control exists or when no tab
        /// matches.
        /// </summary>
        void HandlePageViewRemove(System.Object sender, CollectionEventArgs<IxnelixPageView> e)
        {
            InternalLoadProperties();
            if (m_TabControl == null)
            {
                return;
            }
            foreach (UltraTab tab in m_TabControl.Tabs)
            {
                IxnelixPageTabPage tabPage = tab.TabPage as IxnelixPageTabPage;
                if (tabPage == null)
                {
                    continue;
                }
                if (tabPage.AcePageView == e.Item)
                {
                    m_TabControl.Tabs.Remove(tab);
                    if (e.Item.IxnelixPage != null)
                    {
                        e.Item.IxnelixPage.Dispose();
                    }
                    IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.PageRemovedFromWindow, e.Item.IxnelixPage, this);
                    if (m_AcePageViewCollection.Count > 0)
                    {
                        m_AcePageViewCollection.SelectedPageView = this.m_AcePageViewCollection[m_AcePageViewCollection.Count - 1];
                    }
                    else
                    {
                        m_AcePageViewCollection.SelectedPageView = null;
                    }
                    break;
                }
            }
        }



        /// <summary>
        /// Maps a point in this form's client coordinates to the page view of the tab under it,
        /// converting through screen coordinates into the tab control's client space. Returns null
        /// off the tabs or before the tab control exists.
        /// </summary>
        IxnelixPageView AcePageViewFromPoint(Point pt)
        {
            InternalLoadProperties();
            if (m_TabControl == null)
            {
                return null;
            }
            Point pos = PointToScreen(pt);
            pt = m_TabControl.PointToClient(pos);
            UltraTab tab = m_TabControl.TabFromPoint(pt);
            if (tab == null)
            {
                return null;
            }
            IxnelixPageTabPage page = tab.TabPage as IxnelixPageTabPage;
            if (page == null)
            {
                return null;
            }
            return page.AcePageView;
        }

        /// <summary>
        /// Arms drag detection by recording the press point. Callers coming from the tab control
        /// pass points already translated into form coordinates.
        /// </summary>
        internal void HandleMouseDown(System.Object sender, MouseEventArgs e)
        {
            Point pt = e.Location;
            m_DragPoint = pt;
            IxnelixPageView pageView = AcePageViewFromPoint(pt);
            if (pageView == null)
            {
                pageView = PageViewCollection.SelectedPageView;
                int index = m_TabControl.SelectedIndex;
                if (pageView != null && pageView.IxnelixNotebook == null)
                {
                    pageView = null;
                }
            }
        }

        /// <summary>
        /// Runs once per right click. The timer stops and disposes itself, then a context menu
        /// opens at the current cursor position: the tab's page view menu over a tab, or the Main
        /// menu elsewhere. No menu opens while the selected page is a MaxAcePage.
        /// </summary>
        void Timer_Tick(System.Object sender, EventArgs e)
        {
            System.Windows.Forms.Timer c = sender as System.Windows.Forms.Timer;
            if (c != null)
            {
                c.Stop();
                c.Dispose();
            }
            InternalLoadProperties();
            if (this.PageViewCollection != null && this.PageViewCollection.SelectedPageView != null && this.PageViewCollection.SelectedPageView.IxnelixPage is MaxAcePage)
            {
                return;
            }
            Point at = this.PointToClient(Cursor.Position);
            IxnelixPageView pageView = AcePageViewFromPoint(at);
            if (pageView != null)
            {
                pageView.ShowMenu(this, at);
            }
            else
            {
                ShowMenu("Main", at);
            }
        }
        /// <summary>
        /// A right click schedules the menu through a fresh 10 ms timer, so the menu opens after
        /// the click event has returned. Timer_Tick disposes that timer.
        /// </summary>
        void HandleMouseClick(System.Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                System.Windows.Forms.Timer m_MenuTimer = new System.Windows.Forms.Timer();
                m_MenuTimer.Tick += Timer_Tick;
                m_MenuTimer.Interval = 10;
                m_MenuTimer.Start();
            }
        }
        /// <summary>
        /// Reads IxnelixGui.Application on first use and keeps it in the static field, shared by
        /// all notebooks.
        /// </summary>
        static IApplication Application
        {
            get
            {
                if (m_Application == null)
                {
                    m_Application = IxnelixGui.Application;
                }
                return m_Application;
            }
        }

        /// <summary>
        /// Builds a restyled copy of a menu item for the strip. With dummySons set, an item that
        /// has children gets a single placeholder child and nothing else, so it shows a drop-down
        /// arrow and DropDownOpening fills it later. Otherwise children are cloned recursively,
        /// with marker items deciding which ones appear. An item left with no children becomes
        /// clickable through OnStartMenuClick and OnStartMenuMouseUp.
        /// </summary>
        ToolStripMenuItem CloneToolStripMenuItem(ToolStripMenuItem it, bool isVert, bool dummySons = false)
        {
            ToolStripMenuItem nit = new ToolStripMenuItem();
            nit.Text = it.Text;
            nit.Available = it.Available;
            nit.AutoSize = true;
            nit.Enabled = it.Enabled;
            nit.Checked = it.Checked;
            nit.CheckOnClick = it.CheckOnClick;
            nit.ImageScaling = ToolStripItemImageScaling.None;
            nit.Image = it.Image;
            nit.Tag = it.Tag;
            nit.RightToLeft = RightToLeft.Yes;
            nit.BackColor = m_MenuDs.BackColor;
            nit.ForeColor = m_MenuDs.ForeColor;
            nit.Font = m_MenuDs.Font;

            if (dummySons && it.DropDownItems.Count > 0)
            {
                nit.DropDownItems.Add(new ToolStripMenuItem("dummy"));
                return nit;
            }
            bool showSons = true;
            // Marker children update disp, each following real child recomputes showSons from it,
            // and separators reuse the last value. In a vertical clone of [A, "~", B, separator,
            // ":", C], A is shown, B and the separator are hidden, and C is shown again.
            // HorizontalAlways counts as hidden in both orientations here, because only the
            // Horizontal or Vertical bit is tested.
            MenuDisplayKind disp = isVert ? MenuDisplayKind.Vertical : MenuDisplayKind.Horizontal;
            for (int i = 0; i < it.DropDownItems.Count; ++i)
            {
                if (it.DropDownItems[i] is ToolStripSeparator)
                {
                    if (showSons)
                    {
                        var sourceSeparator = it.DropDownItems[i] as ToolStripSeparator;
                        var separator = new ToolStripSeparator();
                        separator.Available = sourceSeparator.Available;
                        nit.DropDownItems.Add(separator);
                    }
                    continue;
                }
                ToolStripMenuItem mi = it.DropDownItems[i] as ToolStripMenuItem;
                if (!CheckToolStripMenuItem(mi, ref disp))
                {
                    if (isVert)
                    {
                        showSons = ((disp & MenuDisplayKind.Vertical) != 0);
                    }
                    else
                    {
                        showSons = ((disp & MenuDisplayKind.Horizontal) != 0);
                    }
                    if (showSons)
                    {
                        var clonedItem = CloneToolStripMenuItem(mi, isVert, dummySons);
                        nit.DropDownItems.Add(clonedItem);
                    }
                }
            }
            if (nit.DropDownItems.Count == 0)
            {
                // StartMenu events added later
                nit.Click += OnStartMenuClick;
                nit.MouseUp += OnStartMenuMouseUp;
            }
            return nit;
        }

        // a right click on a zone of the zones list shows that zone's menu
        void OnStartMenuMouseUp(System.Object sender, MouseEventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (e.Button != MouseButtons.Right || mi.Tag == null || mi.Tag.ToString() != (rx)@"^getzone\((\d+)\)$")
            {
                return;
            }
            IxnelixGui.Application.ZoneCollection[int.Parse(rx.D1)].ShowMenu(this, PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Rebuilds the whole menu strip: a vertical drop-down holding object menu entries, the
        /// horizontal entries, a bar ticker, the status item and the clock. Details windows and the
        /// notebook hosting the maximized view get no menu. Top-level clones carry only placeholder
        /// children and are filled in by DropDownOpening. After the first call the strip is reused,
        /// with its old handlers freed first.
        /// </summary>
        void MakeAppMenu()
        {
            DetailsWindowType dwt = DetailsType;
            if (dwt != DetailsWindowType.None)
            {
                return;
            }

            if (IxnelixGui.MaxView != null && IxnelixGui.MaxView.IxnelixNotebook == this)
            {
                return;
            }
            // The status timer is paused while the status item is replaced and restarted once the
            // new one exists.
            m_StatusTimer.Stop();
            if (m_MenuStrip == null)
            {
                // create main menu strip
                m_MenuStrip = new MenuStrip();
                m_MenuStrip.RightToLeft = RightToLeft.Yes;
                m_MenuStrip.Stretch = true;
                m_MenuStrip.Padding = Padding.Empty;
                m_MenuStrip.Renderer = new MenuToolStripRenderer(m_MenuCheckedDs, m_MenuSelectedDs, m_MenuDs, m_MenuBorderDs);
                m_MenuStrip.BackColor = m_MenuDs.BackColor;
            }
            else
            {
                // free events
                FreeMenusEvents();
            }

            // Removing before adding keeps exactly one MouseEnter subscription across rebuilds.
            m_MenuStrip.MouseEnter -= new EventHandler(m_MenuStrip_MouseEnter);
            m_MenuStrip.MouseEnter += new EventHandler(m_MenuStrip_MouseEnter);
            ContextMenuStrip cms = AocMenuManager.Instance.GetObjectMenus(this, "IxnelixBar", "AceButton");

            m_MenuStrip.Items.Clear();
            if (m_VerticalMenu != null)
            {
                m_VerticalMenu.DropDownItems.Clear();
            }
            m_VerticalMenu = new ToolStripMenuItem();
            m_VerticalMenu.Available = true;
            m_VerticalMenu.Enabled = true;
            m_VerticalMenu.Image = ImageLoader.Load("_appmenu.png");
            m_VerticalMenu.ImageScaling = ToolStripItemImageScaling.None;
            m_VerticalMenu.RightToLeft = RightToLeft.Yes;
            m_VerticalMenu.BackColor = m_MenuDs.BackColor;
            m_VerticalMenu.ForeColor = m_MenuDs.ForeColor;
            // The first pass fills the vertical drop-down. Items show before any marker and after
            // ":", while a "~" or "^" marker hides what follows until the next ":". Unavailable
            // items, markers included, are skipped before the marker check.
            MenuDisplayKind disp = MenuDisplayKind.Vertical;
            bool showSons = true;
            for (int i = 0; i < cms.Items.Count; ++i)
            {
                var menuItem = cms.Items[i] as ToolStripMenuItem;
                if (menuItem == null)
                {
                    if (showSons)
                    {
                        m_VerticalMenu.DropDownItems.Add(new ToolStripSeparator());
                    }
                    continue;
                }
                if (!menuItem.Available)
                {
                    continue;
                }
                if (CheckToolStripMenuItem(menuItem, ref disp))
                {
                    showSons = (disp & MenuDisplayKind.Vertical) != 0;
                }
                else if (showSons)
                {
                    ToolStripMenuItem mi = CloneToolStripMenuItem(menuItem, true, true);
                    m_VerticalMenu.DropDownItems.Add(mi);
                    if (mi.HasDropDownItems)
                    {
                        // A true Tag tells DropDownOpening to clone this item's children in
                        // vertical mode. Horizontal items have no Tag and are cloned in horizontal
                        // mode.
                        mi.Tag = true;
                        mi.DropDownOpening += DropDownOpening;
                    }
                }
            }
            m_MenuStrip.Items.Add(m_VerticalMenu);

            // The second pass fills the strip itself. Items before any marker or after "~" show
            // only while HasHorizontalMenu is on, items after "^" always show, and items after ":"
            // never do. With HasHorizontalMenu off and items [A, "~", B, "^", C, ":", D], the
            // vertical menu gets A and D and the strip gets only C.
            disp = m_HasHorizontalMenu ? MenuDisplayKind.Horizontal : MenuDisplayKind.None;
            showSons = m_HasHorizontalMenu;
            for (int i = 0; i < cms.Items.Count; ++i)
            {
                var menuItem = cms.Items[i] as ToolStripMenuItem;
                if (menuItem == null)
                {
                    if (showSons)
                    {
                        m_MenuStrip.Items.Add(new ToolStripSeparator());
                    }
                    continue;
                }
                if (!menuItem.Available)
                {
                    continue;
                }
                if (CheckToolStripMenuItem(menuItem, ref disp))
                {
                    showSons = (((disp & MenuDisplayKind.Horizontal) != 0) && m_HasHorizontalMenu) || ((disp & MenuDisplayKind.HorizontalAlways) != 0);
                }
                else if (showSons)
                {
                    var mi = CloneToolStripMenuItem(menuItem, false, true);
                    m_MenuStrip.Items.Add(mi);
                    if (mi.HasDropDownItems)
                    {
                        mi.DropDownOpening += DropDownOpening;
                    }
                }
            }
            m_MenuStrip.Items.Add(new ToolStripSeparator());
            // Add clock and tickers

            IxnelixControlDescription cd = AceControlsManager.Instance.GetIxnelixControlDescription("Solvelin.Ace.UI.BarTicker");
            if (cd != null)
            {
                // The ticker is recreated on every rebuild. Its state comes first from the
                // previous ticker serialized to XML. Failing that, when saved XML was assigned, it
                // comes from that XML's Solvelin.Ace.UI.BarTicker child, or else from the
                // application's BarTickerXml. With none of these the ticker keeps its default
                // state.
                XmlElement barTickerXml = null;
                IIxnelixControl mzit = null;
                if (m_BarStripHost != null)
                {
                    mzit = (m_BarStripHost.Control as IIxnelixControl);
                    if (mzit != null)
                    {
                        barTickerXml = mzit.GetXmlElement(new XmlDocument());
                    }
                }
                mzit = cd.CreateControl() as IIxnelixControl;
                if (barTickerXml == null && m_AssignedXml != null)
                {
                    XmlElement xmlManaera = m_AssignedXml.SelectSingleNode("Solvelin.Ace.UI.BarTicker") as XmlElement;
                    if (xmlManaera == null)
                    {
                        xmlManaera = IxnelixGui.Application.BarTickerXml;
                    }
                    if (xmlManaera != null)
                    {
                        barTickerXml = xmlManaera;
                    }
                }
                if (barTickerXml != null)
                {
                    mzit.LoadFromElement(barTickerXml);
                }
                Control ctl = mzit as Control;
                ctl.Dock = DockStyle.Fill;
                ctl.MinimumSize = new Size(50, 20);
                m_BarStripHost = new ToolStripStretchHost(ctl, "BarTickerHost");
                m_BarStripHost.Margin = Padding.Empty;
                m_BarStripHost.Padding = Padding.Empty;
                mzit.ActiveStatus = true;
            }
            if (m_BarStripHost != null)
            {
                m_MenuStrip.Items.Add(m_BarStripHost);
            }

            m_MenuStrip.AutoSize = true;
            m_MenuStrip.ShowItemToolTips = true;
            m_MenuStrip.Items.Add(new ToolStripSeparator());

            // disconnect menu first
            if (m_StatusMenuItem != null)
            {
                m_StatusMenuItem.Click -= new EventHandler(M_StatusMenuItem_Click);
            }
            m_StatusMenuItem = new StatusToolStripItem(m_MenuDs);
            m_StatusMenuItem.Click += new EventHandler(M_StatusMenuItem_Click);
            // Restores the last polled status on the new item. Before the first poll, the fixed
            // disconnect1.ico icon and text are shown.
            if (m_CurrentStatusIcon != null && m_CurrentStatusText != null)
            {
                m_StatusMenuItem.SetStatus(m_CurrentStatusIcon, m_CurrentStatusText);
            }
            else
            {
                m_StatusMenuItem.SetStatus("disconnect1.ico", "איתחול");
            }
            m_StatusTimer.Start();
            m_MenuStrip.Items.Add(m_StatusMenuItem);
            // clock menu
            if (m_ClockMenuItem != null)
            {
                m_ClockMenuItem.Dispose();
            }
            m_ClockMenuItem = new ToolStripClock();
            SetClockStyle();
            m_MenuStrip.Items.Add(m_ClockMenuItem);

            // The strip is added to Controls and made MainMenuStrip only on the first build; later
            // builds reuse it in place.
            if (!Controls.Contains(m_MenuStrip))
            {
                Controls.Add(m_MenuStrip);
                MainMenuStrip = m_MenuStrip;
            }
        }

        /// <summary>
        /// Detaches DropDownOpening, and recursively OnStartMenuClick, from every menu item on the
        /// strip and in the vertical drop-down before they are cleared, so discarded items keep no
        /// handlers pointing at this window. The status item is skipped.
        /// </summary>
        void FreeMenusEvents()
        {
            if (m_MenuStrip != null)
            {
                for (int i = 0; i < m_MenuStrip.Items.Count; ++i)
                {
                    ToolStripMenuItem mi = m_MenuStrip.Items[i] as ToolStripMenuItem;
                    if (mi == null || mi == m_StatusMenuItem)
                    {
                        continue;
                    }
                    mi.DropDownOpening -= DropDownOpening;
                    FreeMenusClickEvents(mi);
                }
            }
            if (m_VerticalMenu != null)
            {
                for (int i = 0; i < m_VerticalMenu.DropDownItems.Count; ++i)
                {
                    ToolStripMenuItem mi = m_VerticalMenu.DropDownItems[i] as ToolStripMenuItem;
                    if (mi == null)
                    {
                        continue;
                    }
                    mi.DropDownOpening -= DropDownOpening;
                    FreeMenusClickEvents(mi);
                }
            }
        }

        /// <summary>
        /// Recurses through all drop-down levels. Non-menu items such as separators arrive as null
        /// and end that branch.
        /// </summary>
        void FreeMenusClickEvents(ToolStripMenuItem mi)
        {
            if (mi == null)
            {
                return;
            }
            mi.Click -= OnStartMenuClick;
            for (int i = 0; i < mi.DropDownItems.Count; ++i)
            {
                FreeMenusClickEvents(mi.DropDownItems[i] as ToolStripMenuItem);
            }
        }
        /// <summary>
        /// Clicking the status item opens the application's About form.
        /// </summary>
        private void M_StatusMenuItem_Click(System.Object sender, EventArgs e)
        {
            IxnelixGui.Application.ShowAboutForm();
        }

        /// <summary>
        /// Returns true for the three one-character marker texts and sets disp to the kind each
        /// selects. Any other text leaves disp unchanged and returns false. Markers are matched on
        /// the exact Text only.
        /// </summary>
        static bool CheckToolStripMenuItem(ToolStripMenuItem item, ref MenuDisplayKind disp)
        {
            switch (item.Text)
            {
                case "~":
                    disp = MenuDisplayKind.Horizontal;
                    return true;
                case ":":
                    disp = MenuDisplayKind.Vertical;
                    return true;
                case "^":
                    disp = MenuDisplayKind.HorizontalAlways;
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Toggles HasHorizontalMenu, whose setter rebuilds the menu.
        /// </summary>
        void OnHasHorizontalMenuClick(System.Object sender, EventArgs e)
        {
            HasHorizontalMenu = !HasHorizontalMenu;
        }

        /// <summary>
        /// Focus-follows-mouse for the menu strip, active only when the NoteBookFocusOnMouseEnter
        /// option is on.
        /// </summary>
        void m_MenuStrip_MouseEnter(System.Object sender, EventArgs e)
        {
            if (IxnelixGui.Application.Options.NoteBookFocusOnMouseEnter)
            {
                m_MenuStrip.Focus();
            }
        }
        /// <summary>
        /// Fills a top-level clone's drop-down when it opens, replacing the placeholder. It fetches
        /// the object menus again, takes the first top-level item with the same Text, and clears
        /// the clone's children after detaching their click handlers. It then adds full clones of
        /// the available children, vertical or horizontal according to the Tag set by MakeAppMenu.
        /// Since the children are cleared each time, the drop-down is rebuilt on every opening.
        /// </summary>
        void DropDownOpening(System.Object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi == null)
            {
                return;
            }
            bool isVert = false;
            if (mi.Tag != null && mi.Tag is bool)
            {
                isVert = (bool)(mi.Tag);
            }

            ContextMenuStrip cms = AocMenuManager.Instance.GetObjectMenus(this, "IxnelixBar", "AceButton");
            foreach (var m_i in cms.Items)
            {
                var mi_i = m_i as ToolStripMenuItem;
                if (mi_i == null || mi_i.Text != mi.Text)
                {
                    continue;
                }
                ToolStripItemCollection dditems = mi_i.DropDownItems;
                if (dditems == null)
                {
                    return;
                }
                // do it once
                FreeMenusClickEvents(mi);
                mi.DropDownItems.Clear();
                for (int i = 0; i < dditems.Count; ++i)
                {
                    if (!dditems[i].Available)
                    {
                        continue;
                    }
                    var ref_ddi = dditems[i] as ToolStripMenuItem;
                    if (ref_ddi != null)
                    {
                        var cpy_ddi = CloneToolStripMenuItem(ref_ddi, isVert);
                        // Removing first leaves a single click subscription, because
                        // CloneToolStripMenuItem already attaches OnStartMenuClick to childless
                        // clones. Clones that have children get it here as well.
                        cpy_ddi.Click -= OnStartMenuClick;
                        cpy_ddi.Click += OnStartMenuClick;
                        mi.DropDownItems.Add(cpy_ddi);
                    }
                    else
                    {
                        mi.DropDownItems.Add(new ToolStripSeparator());
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Copies the bar's status icon and text into the status item, calling SetStatus only when
        /// either one changed. The cached pair also lets MakeAppMenu restore the status on a
        /// rebuilt item.
        /// </summary>
        void M_StatusTimer_Tick(System.Object sender, EventArgs e)
        {
            if (m_StatusMenuItem == null)
            {
                return;
            }
            string iconName = IxnelixGui.Application.AceBar.StatusIconName;
            string statusText = IxnelixGui.Application.AceBar.StatusText;
            if (iconName != m_CurrentStatusIcon || statusText != m_CurrentStatusText)
            {
                m_StatusMenuItem.SetStatus(iconName, statusText);
            }
            m_CurrentStatusIcon = iconName;
            m_CurrentStatusText = statusText;
        }

        /// <summary>
        /// A null name gives false. Otherwise the result is true only when GetAppProperty returns a
        /// boolean true for the extracted name; names that fail the check, or non-boolean values,
        /// give false.
        /// </summary>
        bool GetProperty(string p)
        {
            if (p == null)
            {
                return false;
            }
            if (p == (rx)(rx_i)@"^app:(.+)$")
            {
                p = rx.D1;
                object tp = GetAppProperty(p);
                return tp is bool && (bool)tp;
            }
            return false;
        }
        /// <summary>
        /// Runs on every show and hide. On show, draw styles are loaded before MakeAppMenu because
        /// the menu build reads them. EnsureLocationInScreen then pulls back a window that lies off
        /// every screen, and the selected page is activated. Hiding deactivates it.
        /// </summary>
        void HandleVisibleChanged(System.Object sender, System.EventArgs e)
        {
            if (Visible)
            {
                // a first show loads the saved properties; the bounds the view gave stay
                Rectangle bounds = Bounds;
                SetText(Caption);
                SetMenuDrawStyles();
                EnsureTabControlCreated();
                MakeAppMenu();
                InternalLoadProperties();
                if (WindowState == FormWindowState.Normal)
                    Bounds = bounds;
                EnsureLocationInScreen();
                SetActiveStatus(true);
            }
            else
            {
                SetActiveStatus(false);
            }
        }

        /// <summary>
        /// Moves the window to (0,0) when its rectangle intersects no screen's bounds; for example,
        /// a window at (5000,0) on a single 1920-wide screen ends up at (0,0). An empty rectangle
        /// is left alone.
        /// </summary>
        void EnsureLocationInScreen()
        {
            Rectangle rect = new Rectangle(Location, Size);
            if (rect.IsEmpty)
            {
                return;
            }
            foreach (var screen in Screen.AllScreens)
            {
                if (screen.Bounds.IntersectsWith(rect))
                {
                    return;
                }
            }
            Location = new Point(0, 0);
        }

        /// <summary>
        /// Creates the tab control and the 5-pixel spacer panel once, and wires the tab control's
        /// mouse and drag events to the form's handlers. Tab headers are hidden for details
        /// windows, covering a DetailsType set before the control existed.
        /// </summary>
        void EnsureTabControlCreated()
        {
            if (m_TabControl == null)
            {
                m_TabControl = new StdTabControl();
                m_TabSpacePanel = new Panel();
                m_TabControl.ViewStyle = ViewStyle.Office2007;
                m_TabControl.Style = UltraTabControlStyle.Window;
                m_TabControl.Appearance.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
                m_TabControl.ImageList = IxnelixPage.ImageList;
                m_TabControl.TabPadding = new Size(2, 3);
                m_TabControl.InterTabSpacing = 3;
                m_TabControl.TabOrientation = m_TabOrientation;
                m_TabControl.Dock = DockStyle.Fill;
                m_TabControl.MouseDown += HandleTabControlMouseDown;
                m_TabControl.MouseMove += HandleTabControlMouseMove;
                m_TabControl.MouseUp += HandleTabControlMouseUp;
                m_TabControl.MouseClick += new MouseEventHandler(HandleTabControlMouseClick);
                m_TabControl.AllowDrop = true;
                m_TabControl.DragOver += HandleDragOver;
                m_TabControl.DragDrop += m_TabControl_DragDrop;
                m_TabControl.SelectedTabChanged += m_TabControl_SelectedTabChanged;
                m_TabSpacePanel.Dock = DockStyle.Top;
                m_TabSpacePanel.Height = 5;
                SetTabsStyle();

                Controls.Add(m_TabControl);
                Controls.Add(m_TabSpacePanel);
                if (IsDetailsWindow)
                    m_TabControl.HideTabHeader(true);
            }
        }

        /// <summary>
        /// Mirrors a user tab change into the page view collection. The first selection, which has
        /// no previous tab, is ignored. A tab without a page tab page, or a negative index, clears
        /// the selected view.
        /// </summary>
        void m_TabControl_SelectedTabChanged(System.Object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == null)
            {
                return;
            }
            UltraTab tab = m_TabControl.SelectedTab;
            if (tab == null)
            {
                return;
            }

            IxnelixPageTabPage tabPage = tab.TabPage as IxnelixPageTabPage;
            if (tabPage == null || m_TabControl.SelectedIndex < 0)
            {
                m_AcePageViewCollection.SelectedPageView = null;
                return;
            }

            m_AcePageViewCollection.SelectedPageView = tabPage.AcePageView;
        }

        /// <summary>
        /// Drops on the tab control are handled as drops on the form; drag coordinates are
        /// screen-based in both cases, so no translation is needed.
        /// </summary>
        void m_TabControl_DragDrop(System.Object sender, DragEventArgs e)
        {
            HandleDragDrop(sender, e);
        }

        /// <summary>
        /// Tab control mouse events are translated into form coordinates, so the form handlers and
        /// AcePageViewFromPoint work in a single coordinate space.
        /// </summary>
        void HandleTabControlMouseDown(System.Object sender, MouseEventArgs e)
        {
            HandleMouseDown(this, MouseLocation.Translate(m_TabControl, this, e));
        }

        void HandleTabControlMouseUp(System.Object sender, MouseEventArgs e)
        {
            HandleMouseUp(sender, MouseLocation.Translate(m_TabControl, this, e));
        }

        void HandleTabControlMouseMove(System.Object sender, MouseEventArgs e)
        {
            HandleMouseMove(this, MouseLocation.Translate(m_TabControl, this, e));
        }

        void HandleTabControlMouseClick(System.Object sender, MouseEventArgs e)
        {
            HandleMouseClick(sender, MouseLocation.Translate(m_TabControl, this, e));
        }

        /// <summary>
        /// Reading or setting it first applies any pending saved XML. Setting updates the tab
        /// control when present and shows the spacer panel only for the two top orientations.
        /// </summary>
        [Saveable]
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("מיקום הלשוניות")]
        [DefaultValue(TabOrientation.BottomLeft)]
        public TabOrientation TabOrientation
        {
            get
            {
                InternalLoadProperties();
                return m_TabOrientation;
            }
            set
            {
                InternalLoadProperties();
                m_TabOrientation = value;
                if (m_TabControl != null)
                {
                    m_TabControl.TabOrientation = value;
                    m_TabSpacePanel.Visible = (value == TabOrientation.TopRight || value == TabOrientation.TopLeft);
                    SetTabPagesPanel();
                }
            }
        }

        /// <summary>
        /// Adds a page through a NewPageCommand put on the undo list, so the addition is recorded
        /// for undo. InternalAddPage adds without recording.
        /// </summary>
        public void AddPage(IxnelixPage page, int index)
        {
            NewPageCommand cmd = new NewPageCommand(this, page, index);
            Application.AceCommandManager.AddToUndoList(cmd, true);
        }

        /// <summary>
        /// Adds a page and returns its view. A null page creates a new page, which is split unless
        /// the application is loading. A page already shown in this notebook returns its existing
        /// view instead of a second one. The page joins the application's page collection if
        /// missing. An index below 0 or at or past Count appends, so -1 or 7 in a 3-page notebook
        /// both insert at 3.
        /// </summary>
        public IxnelixPageView InternalAddPage(IxnelixPage page, int index)
        {
            if (page == null)
            {
                page = new IxnelixPage();
                if (!IxnelixGui.Application.IsLoading)
                {
                    page.SplitNewPage();
                }
            }
            InternalLoadProperties();
            foreach (var apv in PageViewCollection)
            {
                if (apv.IxnelixPage != null && apv.IxnelixPage == page)
                {
                    return apv;
                }
            }
            var acePageView = new IxnelixPageView();
            acePageView.IxnelixPage = page;
            if (!Application.PageCollection.Contains(page))
            {
                Application.PageCollection.Add(page);
            }
            if (index < 0 || index >= PageViewCollection.Count)
            {
                index = PageViewCollection.Count;
            }
            EnsureTabControlCreated();
            PageViewCollection.Insert(index, acePageView);
            m_TabControl.SelectedIndex = index;
            return acePageView;
        }

        /// <summary>
        /// When disposing, the skin handler is detached first. If the notebook still belongs to any
        /// zone, disposal stops there without calling base.Dispose. Otherwise base disposal runs,
        /// then menu, status item and timer handlers are detached and the window leaves the
        /// application's window collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            if (disposing)
            {
                IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler(HandleCurrentSkinChanged);
                if (Zones != null && Zones.Count > 0)
                {
                    return;
                }
            }
            base.Dispose(disposing);
            if (disposing)
            {
                m_AssignedXml = null;
                if (m_StatusMenuItem != null)
                {
                    m_StatusMenuItem.Click -= new EventHandler(M_StatusMenuItem_Click);
                }
                m_StatusMenuItem = null;
                m_ClockMenuItem = null;
                if (m_MenuStrip != null)
                {
                    FreeMenusEvents();
                    m_MenuStrip.Items.Clear();
                    m_MenuStrip.MouseEnter -= new EventHandler(m_MenuStrip_MouseEnter);
                    m_MenuStrip.Renderer = null;
                    m_MenuStrip = null;
                }
                if (m_StatusTimer != null)
                {
                    m_StatusTimer.Stop();
                    m_StatusTimer.Tick -= new EventHandler(M_StatusTimer_Tick);
                    m_StatusTimer = null;
                }
                Application.WindowCollection.Remove(this);
            }
        }


        #region Ace Events

        public event EventHandler PropertyChanged;

        /// <summary>
        /// Raised after the title text or the icon is set.
        /// </summary>
        protected void OnPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, EventArgs.Empty);
            }
        }

        #endregion Ace Events

        #region Ace Members

        /// <summary>
        /// True when some zone does not yet contain this notebook. Reading it also rebuilds the
        /// list behind the AddToZone menu.
        /// </summary>
        bool AnyOtherZone
        {
            get
            {
                AocAttribsList mc = GetOtherZonesMenu();
                return mc.Count > 0;
            }
        }

        /// <summary>
        /// Zones backing the AddToZone menu entries, refilled by each GetOtherZonesMenu call.
        /// </summary>
        List<IxnelixZone> m_OtherZonesForMenu = null;
        /// <summary>
        /// Lists the zones this notebook is not in and keeps them in m_OtherZonesForMenu, so an
        /// AddToZone(n) index points into this filtered list, not into ZoneCollection. With zones
        /// Z0, Z1 and Z2 and the notebook in Z1, the entries are AddToZone(0) for Z0 and
        /// AddToZone(1) for Z2. When the notebook is already in every zone, the list stays empty.
        /// </summary>
        AocAttribsList GetOtherZonesMenu()
        {
            AocAttribsList list = new AocAttribsList();
            if (m_OtherZonesForMenu == null)
            {
                m_OtherZonesForMenu = new List<IxnelixZone>();
            }
            m_OtherZonesForMenu.Clear();
            IApplication app = IxnelixGui.Application;
            if (Zones.Count < app.ZoneCollection.Count)
            {
                foreach (var z in app.ZoneCollection)
                {
                    if (IsInZone(this, z))
                    {
                        continue;
                    }
                    m_OtherZonesForMenu.Add(z);
                    int index = m_OtherZonesForMenu.Count - 1;
                    var dsoz = new Dictionary<string, object>();
                    dsoz.Add("name", string.Format("AddToZone{0}", index));
                    dsoz.Add("command", string.Format("AddToZone({0})", index));
                    dsoz.Add("text", z.Caption);
                    dsoz.Add("image", z.Image);
                    list.Add(dsoz);
                }
            }
            return list;
        }

        /// <summary>
        /// One entry per application zone, indexed by position in ZoneCollection, with a check
        /// image on the selected zone and an empty image on the others.
        /// </summary>
        AocAttribsList GetCurrentZonesMenu()
        {
            AocAttribsList list = new AocAttribsList();
            IApplication app = IxnelixGui.Application;
            for (int i = 0; i < app.ZoneCollection.Count; ++i)
            {
                var z = app.ZoneCollection[i];
                var ds = new Dictionary<string, object>();
                ds.Add("name", string.Format("getzone{0}", i));
                ds.Add("command", string.Format("getzone({0})", i));
                ds.Add("text", z.Caption);
                string iname = (z == app.ZoneCollection.SelectedZone) ? "check.png" : "empty.png";
                ds.Add("image", ImageLoader.Load(iname, true));
                list.Add(ds);
            }
            return list;
        }

        bool AnyZone
        {
            get
            {
                return IxnelixGui.Application.ZoneCollection.Count > 0;
            }
        }

        /// <summary>
        /// Supplies no commands; the returned list is always empty.
        /// </summary>
        public List<ICommand> GetCurrentCommands(Object caller)
        {
            List<ICommand> currentCommands = new List<ICommand>();
            return currentCommands;
        }

        /// <summary>
        /// ShowProperties
        /// </summary>
        public void ShowProperties()
        {
            Application.ShowPropertiesForObject(this);
        }
        #endregion Ace Members

        /// <summary>
        /// Returns the window title after applying any pending saved XML.
        /// </summary>
        public override String ToString()
        {
            InternalLoadProperties();
            return Text;
        }

        /// <summary>
        /// Reads the stored caption, or the window text when none was set. Setting a new value
        /// rebuilds the title through SetText; setting the same value does nothing.
        /// </summary>
        [GlobalizedDisplayName("כותרת")]
        [GlobalizedCategory("Properties")]
        public string Caption
        {
            get
            {
                InternalLoadProperties();
                return m_Caption ?? base.Text;
            }
            set
            {
                if (m_Caption == value)
                {
                    return;
                }
                m_Caption = value;
                SetText(m_Caption);
            }
        }


        delegate void VoidDelegateString(string s);
        /// <summary>
        /// Builds the title from the application caption, then the fixed zone label and the
        /// selected zone's caption when a zone is selected, then the text, joined by " - ". For
        /// application caption A, zone Z and text N that is "A - &lt;label&gt; Z - N". Calls from
        /// other threads are marshalled with Invoke. Null or empty text is ignored, and
        /// PropertyChanged is raised only when the title actually changes.
        /// </summary>
        void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (InvokeRequired == true)
            {
                VoidDelegateString voidDel = SetText;
                Invoke(voidDel, new object[] { text });
                return;
            }

            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            string caption = ((IIxnelixObject)IxnelixGui.Application).Caption + " - ";
            if (zone != null)
            {
                caption += "אזור " + zone.Caption + " - ";
            }
            caption += text;
            text = caption;
            InternalLoadProperties();
            if (base.Text == text)
            {
                return;
            }
            base.Text = text;

            OnPropertyChanged();
        }

        /// <summary>
        /// Sets the icon unless it is null, and raises PropertyChanged either way.
        /// </summary>
        void SetIcon(System.Drawing.Icon icon)
        {
            InternalLoadProperties();
            if (icon != null)
            {
                Icon = icon;
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Setting a different value rebuilds the menu only once MakeAppMenu has created the strip.
        /// Before that, the value is just stored for the first build.
        /// </summary>
        [DefaultValue(true)]
        [Saveable()]
        public bool HasHorizontalMenu
        {
            get
            {
                return m_HasHorizontalMenu;
            }
            set
            {
                if (m_HasHorizontalMenu == value)
                {
                    return;
                }
                m_HasHorizontalMenu = value;
                if (m_MenuStrip == null)
                {
                    return;
                }
                MakeAppMenu();
            }
        }

        /// <summary>
        /// Collects each zone that has a view of this notebook, once per zone and in ZoneCollection
        /// order, as a fresh read-only snapshot.
        /// </summary>
        public ReadOnlyCollection<IxnelixZone> Zones
        {
            get
            {
                IApplication app = IxnelixGui.Application;
                Collection<IxnelixZone> zlist = new Collection<IxnelixZone>();
                foreach (var z in app.ZoneCollection)
                {
                    foreach (var zw in z.WindowViewCollection)
                    {
                        if (zw.IxnelixNotebook == this)
                        {
                            zlist.Add(z);
                            break;
                        }
                    }
                }
                return new ReadOnlyCollection<IxnelixZone>(zlist);
            }
        }

        /// <summary>
        /// Zone captions each followed by a semicolon, so zones A and B give "A;B;". With no zone
        /// it returns a fixed localized message.
        /// </summary>
        [GlobalizedDisplayName("אזורים")]
        [GlobalizedCategory("Properties")]
        public string ZoneNames
        {
            get
            {
                InternalLoadProperties();
                ReadOnlyCollection<IxnelixZone> zones = Zones;
                if (zones.Count == 0)
                {
                    return Locale.GetString("לא שייך לאף אזור");
                }
                StringBuilder sb = new StringBuilder();
                foreach (var z in zones)
                {
                    sb.Append(z.Caption);
                    sb.Append(';');
                }
                return sb.ToString();
            }
        }

        public static bool IsInZone(IxnelixNotebook window, IxnelixZone zone)
        {
            return GetViewForZone(window, zone) != null;
        }

        /// <summary>
        /// Finds the window's view in a zone's WindowViewCollection. Returns null for a null zone
        /// or when the window has no view there.
        /// </summary>
        static IxnelixNotebookView GetViewForZone(IxnelixNotebook window, IxnelixZone zone)
        {
            if (zone == null)
            {
                return null;
            }
            IxnelixNotebookViewCollection viewCollection = zone.WindowViewCollection;
            foreach (var view in viewCollection)
            {
                if (view.IxnelixNotebook == window)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Reading the collection applies pending saved XML first, so any access to the pages
        /// triggers the lazy load.
        /// </summary>
        [AceObject()]
        [Saveable()]
        [GlobalizedDisplayName("דפים")]
        public IxnelixPageViewCollection PageViewCollection
        {
            get
            {
                InternalLoadProperties();
                return m_AcePageViewCollection;
            }
        }
        /// <summary>
        /// Mirrors the tab control's index, and is -1 before the control exists. Setting a new
        /// value creates the tab control if needed, selects the tab, and points the page view
        /// collection at that tab's view. An index with no tab stops after the tab control update.
        /// </summary>
        [Saveable]
        public int SelectedIndex
        {
            get
            {
                if (m_TabControl == null)
                {
                    return -1;
                }
                return m_TabControl.SelectedIndex;
            }
            set
            {
                if (SelectedIndex == value)
                {
                    return;
                }
                EnsureTabControlCreated();
                m_TabControl.SelectedIndex = value;
                UltraTab tab = m_TabControl.SelectedTab;
                if (tab == null)
                {
                    return;
                }
                IxnelixPageTabPage page = tab.TabPage as IxnelixPageTabPage;
                if (page == null)
                {
                    return;
                }
                m_AcePageViewCollection.SelectedPageView = page.AcePageView;
            }
        }


        /// <summary>
        /// Returns the existing view when the notebook is already in the zone. Otherwise it returns
        /// null once the zone holds IxnelixGui.MaxAllowedNotebooks views or more. Failing both, a
        /// new view is added and the zone becomes the selected one.
        /// </summary>
        public IxnelixNotebookView AddToZone(IxnelixZone zone)
        {
            IxnelixNotebookView window = null;
            InternalLoadProperties();
            window = GetViewForZone(this, zone);

            if (window != null)
            {
                return window;
            }
            if (zone.WindowViewCollection.Count >= IxnelixGui.MaxAllowedNotebooks)
            {
                return null;
            }
            window = new IxnelixNotebookView();
            window.IxnelixNotebook = this;
            zone.WindowViewCollection.Add(window);
            IApplication app = IxnelixGui.Application;
            app.ZoneCollection.SelectedZone = zone;
            return window;
        }

        public event EventHandler CaptionChanged;

        /// <summary>
        /// Intercepts the system menu command for the Properties entry added in OnHandleCreated,
        /// then passes the message on to the base handler in every case.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SYSCOMMAND)
            {
                Int32 wParam = m.WParam.ToInt32();
                if (wParam == SYSMENU_PROPERTIES_ID)
                {
                    ShowProperties();
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Appends a separator and a Properties entry to the window's system menu each time a
        /// handle is created. GetSystemMenu with false returns the menu in a form that can be
        /// modified.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            IntPtr hMenu = GetSystemMenu(this.Handle, false);

            AppendMenu(hMenu, MF_SEPARATOR, 0, string.Empty);
            AppendMenu(hMenu, MF_STRING, SYSMENU_PROPERTIES_ID, "מאפיינים");
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool InsertMenu(IntPtr hMenu, int uPosition, int uFlags, int uIDNewItem, string lpNewItem);

        /// <summary>
        /// Whether the notebook's pages are active; switched on show and hide.
        /// </summary>
        bool m_ActiveStatus = false;
        public bool ActiveStatus
        {
            get
            {
                return m_ActiveStatus;
            }
        }

        /// <summary>
        /// Records the new state and forwards it to the selected page only. Repeating the current
        /// state does nothing, and the flag still changes when no page is selected.
        /// </summary>
        public void SetActiveStatus(bool status)
        {
            if (m_ActiveStatus == status)
            {
                return;
            }
            m_ActiveStatus = status;
            IxnelixPageView pageView = PageViewCollection.SelectedPageView;
            if (pageView == null)
            {
                return;
            }
            IxnelixPage page = pageView.IxnelixPage;
            if (page == null)
            {
                return;
            }
            page.SetActiveStatus(status);
        }

        /// <summary>
        /// Like SetActiveStatus, but forwards the state to every page. It shares the same flag, so
        /// after SetActiveStatus(true) a call with true does nothing.
        /// </summary>
        public void SetActiveStatusAllPages(bool status)
        {
            if (m_ActiveStatus == status)
            {
                return;
            }
            m_ActiveStatus = status;
            foreach (var pageView in PageViewCollection)
            {
                if (pageView == null)
                {
                    continue;
                }
                IxnelixPage page = pageView.IxnelixPage;
                if (page == null)
                {
                    continue;
                }
                page.SetActiveStatus(status);
            }
        }

        /// <summary>
        /// Maximizes the notebook's view in the selected zone. Nothing happens when the notebook
        /// has no view there.
        /// </summary>
        public void MaximizeInScreen()
        {
            IxnelixNotebookView window = GetViewForZone(this, Application.ZoneCollection.SelectedZone);
            if (window == null)
            {
                return;
            }
            window.MaximizeInScreen();
        }

        /// <summary>
        /// F1 asks the application for help, and the application's key handler may consume other
        /// keys. With a selected page, Escape closes details windows or panes in the selected zone,
        /// closing all of them when CloseAllDetailsOnEsc is on. Escape and every other unhandled
        /// key still return false, so normal processing continues.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                IxnelixGui.Application.ProvideHelp();
                return true;
            }
            if (IxnelixGui.Application.ProcessIxnelixKey(this, ref msg, keyData))
            {
                return true;
            }
            IxnelixPageView pageView = PageViewCollection.SelectedPageView;
            if (pageView == null)
            {
                return false;
            }
            IxnelixPage page = pageView.IxnelixPage;
            if (page == null)
            {
                return false;
            }
            XIxnelixBar bar = IxnelixGui.Application.AceBar;
            if (keyData == Keys.Escape)
            {
                IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
                CloseDetailsWindowView(zone, this, IxnelixGui.Application.Options.CloseAllDetailsOnEsc, false);
            }
            return false;
        }

        /// <summary>
        /// Public entry to the same key handling, for use by other components.
        /// </summary>
        public bool ProcessKey(ref Message msg, Keys keyData)
        {
            return ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The application may consume the wheel event; otherwise the default handling runs.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (IxnelixGui.Application.ProcessMouseWheel(this, e))
            {
                return;
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Closes details content in a zone in two stages. Views are copied to an array first
        /// because removing a view changes the collection. With all set, every details window view
        /// is removed; otherwise only the last one found is removed, and the method returns. When
        /// no details window view was found and a book is given, the panes of the book's selected
        /// page mesh are handled instead, and the book is then activated and focused.
        /// </summary>
        public static void CloseDetailsWindowView(IxnelixZone zone, IxnelixNotebook book, bool all, bool forceClose = false)
        {
            IxnelixNotebookView[] views = new IxnelixNotebookView[zone.WindowViewCollection.Count];
            zone.WindowViewCollection.CopyTo(views, 0);
            IxnelixNotebookView lastDetailsView = null;
            foreach (var view in views)
            {
                IxnelixNotebook mvBook = view.IxnelixNotebook;
                if (mvBook == null)
                {
                    continue;
                }
                if (!mvBook.IsDetailsWindow)
                {
                    continue;
                }
                if (all)
                {
                    view.InternalRemoveWindowView();
                    continue;
                }
                lastDetailsView = view;
            }
            if (lastDetailsView != null && !all)
            {
                lastDetailsView.InternalRemoveWindowView();
                return;
            }
            // With all set, lastDetailsView is never assigned, so after the views are removed the
            // pane stage still runs for the given book.
            if (lastDetailsView != null || book == null)
            {
                return;
            }
            IxnelixFrameWin lastDetailsPane = null;
            IxnelixFrameWin lastActivePane = null;
            IxnelixPage page = book.PageViewCollection.SelectedPageView.IxnelixPage;
            IxnelixMesh mesh = page.IxnelixMesh;
            if (mesh == null)
            {
                return;
            }
            // Panes are scanned from the end. Details panes that allow auto-close, or any details
            // pane when forceClose is set, are all closed when all is set. Otherwise the candidate
            // nearest the start closes and the previous candidate comes to front. For panes [P0
            // details, P1 normal, P2 details], P2 is taken, P1 becomes active, then P0 is taken
            // and P2 becomes active, so P0 closes and P2 comes forward.
            for (int i = mesh.AceFrameWinCollection.Count - 1; i >= 0; --i)
            {
                IxnelixFrameWin pane = mesh.AceFrameWinCollection[i];
                if (!pane.IsDetails || (!forceClose && !pane.AllowAutoClose))
                {
                    lastActivePane = pane;
                    continue;
                }
                if (all)
                {
                    pane.Close();
                    continue;
                }

                if (lastDetailsPane != null)
                {
                    lastActivePane = lastDetailsPane;
                }
                lastDetailsPane = pane;
            }
            if (lastDetailsPane != null && !all)
            {
                lastDetailsPane.Close();
            }
            if (lastActivePane != null)
            {
                lastActivePane.BringToFrontGently();
            }
            book.Activate();
            book.Focus();
        }

        DetailsWindowType m_DetailsWindowType = DetailsWindowType.None;
        /// <summary>
        /// Setting a type other than None hides the tab headers at once if the tab control exists.
        /// It also makes MakeAppMenu skip building the menu.
        /// </summary>
        [Saveable]
        [GlobalizedDisplayName("חלון פרטים")]
        [DefaultValue(DetailsWindowType.None)]
        public DetailsWindowType DetailsType
        {
            get
            {
                return m_DetailsWindowType;
            }
            set
            {
                m_DetailsWindowType = value;
                if (value != DetailsWindowType.None && m_TabControl != null)
                {
                    m_TabControl.HideTabHeader(true);
                }
            }
        }

        public bool IsDetailsWindow
        {
            get
            {
                return !(m_DetailsWindowType == DetailsWindowType.None);
            }
        }

        string m_DetailsValue = "";
        [Saveable]
        public string DetailsValue
        {
            get
            {
                return m_DetailsValue;
            }
            set
            {
                m_DetailsValue = value;
            }
        }

        object m_Item = null;
        /// <summary>
        /// Returns the stored object only for details windows. For other windows it reads as null
        /// even after being set.
        /// </summary>
        public object Item
        {
            get
            {
                if (!this.IsDetailsWindow)
                {
                    return null;
                }
                return m_Item;
            }
            set
            {
                m_Item = value;
            }
        }

        internal static void ShowProtectedMessgae()
        {
            AceMessageBox.Show("מצב נעול", "כדי לשחרר את הנעילה יש לגשת לתפריט החלון הנמצא למעלה בצד שמאל");
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Creates a new notebook with the same caption, bounds, details settings, cloned pages,
        /// tab orientation, selected index, horizontal-menu flag and bar ticker state. Pages are
        /// added before SelectedIndex is set, so the index refers to an existing tab. The flag is
        /// copied into the field, so no menu rebuild happens here. The new notebook still
        /// increments the instance counter, but the copied caption replaces its numbered default.
        /// </summary>
        public IxnelixNotebook Clone()
        {
            IxnelixNotebook clone = new IxnelixNotebook();
            clone.Caption = Caption;
            clone.Bounds = Bounds;
            clone.m_DetailsWindowType = DetailsType;
            clone.m_DetailsValue = DetailsValue;

            foreach (IxnelixPageView pageView in m_AcePageViewCollection)
            {
                IxnelixPageView newPageView = pageView.Clone();
                clone.InternalAddPage(newPageView.IxnelixPage, -1);
            }
            clone.TabOrientation = TabOrientation;
            clone.SelectedIndex = SelectedIndex;

            clone.m_HasHorizontalMenu = HasHorizontalMenu;
            CopyBarTicker(this, clone);

            return clone;
        }

        /// <summary>
        /// Copies the source ticker's state into the destination through XML. If the destination
        /// has no ticker yet, its menu is built first, with draw styles loaded beforehand because
        /// MakeAppMenu reads m_MenuDs. For a details window destination, MakeAppMenu returns early
        /// and nothing is copied.
        /// </summary>
        internal static void CopyBarTicker(IxnelixNotebook src, IxnelixNotebook dest)
        {
            if (src.m_BarStripHost != null)
            {
                if (dest.m_BarStripHost == null)
                {
                    dest.SetMenuDrawStyles();
                    dest.MakeAppMenu();
                }
                if (dest.m_BarStripHost != null)
                {
                    XmlDocument doc = new XmlDocument();
                    IIxnelixControl srct = src.m_BarStripHost.Control as IIxnelixControl;
                    IIxnelixControl destt = dest.m_BarStripHost.Control as IIxnelixControl;
                    if (srct != null && destt != null)
                    {
                        destt.LoadFromElement(srct.GetXmlElement(doc));
                    }
                }
            }
        }

        /// <summary>
        /// Always reports that the notebook is to be saved.
        /// </summary>
        public bool DoSave
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// While the saved XML is still unapplied, returns a copy of it in the target document
        /// (element name, attributes and inner XML) without loading it. Otherwise it serializes the
        /// saveable properties plus Id, raising Serializing just before. It then appends the bar
        /// ticker's element, which MakeAppMenu later looks for as a Solvelin.Ace.UI.BarTicker child
        /// when the XML is assigned again.
        /// </summary>
        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            if (m_Status == Status.XmlAssigned)
            {
                XmlElement returnValue = doc.CreateElement(m_AssignedXml.Name);
                foreach (XmlAttribute attr in m_AssignedXml.Attributes)
                {
                    returnValue.SetAttribute(attr.Name, attr.Value);
                }
                returnValue.InnerXml = m_AssignedXml.InnerXml;
                return returnValue;
            }
            SaveableHelper helper = new SaveableHelper(this);
            helper.WhiteList.Add("Id");
            if (Serializing != null)
            {
                Serializing(this, EventArgs.Empty);
            }
            XmlElement retval = helper.GetXmlElement(doc);

            if (m_BarStripHost != null)
            {
                if (m_BarStripHost.Control != null)
                {
                    IIxnelixControl mzit = m_BarStripHost.Control as IIxnelixControl;
                    if (mzit != null)
                    {
                        XmlElement xmlTick = mzit.GetXmlElement(doc);
                        retval.AppendChild(xmlTick);
                    }
                }
            }
            return retval;
        }

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None);
        }

        /// <summary>
        /// Raised just before properties are serialized, but not when the unapplied XML is copied
        /// unchanged.
        /// </summary>
        public event EventHandler Serializing;

        /// <summary>
        /// Stores the element and marks it assigned. Visible windows, and applications without lazy
        /// loading, apply it at once. Otherwise only the Id attribute is read now, and the rest
        /// waits for the first getter or show that calls InternalLoadProperties.
        /// </summary>
        public override void LoadFromElement(XmlElement xmlElement)
        {
            m_AssignedXml = xmlElement;
            m_Status = Status.XmlAssigned;
            if (Visible || !Application.LazyLoading)
            {
                InternalLoadProperties();
                return;
            }
            m_Id = xmlElement.GetAttribute("Id");
        }

        /// <summary>
        /// Applies the assigned XML once. The status moves to XmlLoading before the helper sets
        /// properties, so getters and setters that call back here return at once instead of loading
        /// again. Afterwards, XmlLoaded turns every later call into a no-op.
        /// </summary>
        private void InternalLoadProperties()
        {
            if (m_Status != Status.XmlAssigned)
            {
                return;
            }
            if (m_AssignedXml == null)
            {
                return;
            }
            SaveableHelper helper = new SaveableHelper(this);
            m_Status = Status.XmlLoading;
            helper.LoadProperties(m_AssignedXml);
            m_Status = Status.XmlLoaded;
        }

        string m_Id = null;
        /// <summary>
        /// When no Id was set or loaded, one is built from the type's full name plus the hash code,
        /// such as Solvelin.Ace.UI.IxnelixNotebook.46104728, and kept from then on.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                {
                    m_Id = string.Format("{0}.{1}", GetType().FullName, GetHashCode());
                }
                return m_Id;
            }
            protected internal set
            {
                m_Id = value;
            }
        }

        internal void AdjustText()
        {
            IxnelixNotebookView view = GetViewForZone(this, IxnelixGui.Application.ZoneCollection.SelectedZone);
        }

        #region Menues
        AocAttribsList GetUserTemplateMenus()
        {
            return IxnelixSplitterPanel.GetUserTemplateMenus();
        }

        /// <summary>
        /// Dispatches menu commands. The four open commands map to flags as follows: OpenTemplate
        /// is template only, NewControl neither, OpenFloatingTemplate both, and NewFloatingControl
        /// floating only. AddToZone takes an index into the list last built by GetOtherZonesMenu
        /// and throws AceException for a non-number, a missing list, or an index past its end. The
        /// zone and mesh branches go to MenuClickZone and MenuClickMesh, and anything else goes to
        /// the base class.
        /// </summary>
        public override void MenuClick(string component, string cmd, string parm)
        {
            switch (cmd)
            {
                case "OpenTemplate":
                case "NewControl":
                case "OpenFloatingTemplate":
                case "NewFloatingControl":
                    bool tp = cmd == "OpenTemplate" || cmd == "OpenFloatingTemplate";
                    bool fw = cmd == "OpenFloatingTemplate" || cmd == "NewFloatingControl";
                    OpenArticleFromFile(parm, tp, fw);
                    break;
                case "BrowseTemplate":
                    BrowseForTemplate();
                    break;
                case "AddToZone":
                    int index = 0;
                    if (!int.TryParse(parm, out index) || m_OtherZonesForMenu == null || index >= m_OtherZonesForMenu.Count)
                    {
                        throw new AceException("IxnelixNotebook: invalid menu for Zone");
                    }
                    IxnelixZone zone = m_OtherZonesForMenu[index];
                    AddToZone(zone);
                    break;
                case "Rename":
                    {
                        string s = IxnelixGui.RenameDialogBox("שנה שם דפדפת", Caption);
                        if (!string.IsNullOrEmpty(s))
                        {
                            Caption = s;
                        }
                    }
                    break;
                case "HorizontalMenu":
                    HasHorizontalMenu = !HasHorizontalMenu;
                    break;
                // Adds the page directly, bypassing the undo list that AddPage uses, and marks the
                // application dirty. When new pages get a floating window, one is opened, and the
                // page's new-frame-window button is flashed with a duration argument of 1500.
                case "NewPage":
                    {
                        IxnelixPageView view = InternalAddPage(null, -1);
                        Application.Dirty = true;
                        IxnelixPage ap;
                        CommandToolStripButton bt;
                        if (view == null || view.IxnelixMesh == null)
                        {
                            break;
                        }
                        if (IxnelixGui.NewPageWithFloatingWindow)
                        {
                            view.IxnelixMesh.OpenNewFrameWindow();
                        }
                        ap = IxnelixPage.GetPage(view.IxnelixMesh);
                        if (ap != null)
                        {
                            bt = ap.FindToolStripButton(IxnelixMesh.NewFrameWindowCaption);
                            if (bt != null)
                            {
                                ap.FlashToolStripButtonAndText(bt, 1500);
                            }
                        }
                    }
                    break;
                // Needs a selected page, and an empty parameter returns. The class name may be
                // given the Solvelin.Ace.UI. prefix before its control description is looked up
                // and opened on the page.
                case "OpenTool":
                    IxnelixPage apage = PageViewCollection.SelectedPageView == null ? null : PageViewCollection.SelectedPageView.IxnelixPage;
                    if (apage == null)
                    {
                        break;
                    }
                    string pcls = parm;
                    if (string.IsNullOrEmpty(pcls))
                    {
                        return;
                    }
                    if (pcls != (rx)@"^\.")
                    {
                        pcls = "Solvelin.Ace.UI." + pcls;
                    }
                    apage.OpenTool(IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(pcls));
                    break;
                case "Style":
                    IxnelixGui.Application.ShowStyleDialog(this);
                    break;
                case "Properties":
                    IxnelixGui.Application.ShowPropertiesForObject(this);
                    break;
                default:
                    if (cmd != null && cmd == (rx)@"^zone:")
                    {
                        MenuClickZone(component, rx.Post, parm);
                        break;
                    }
                    if (cmd != null && cmd == (rx)@"^mesh:")
                    {
                        MenuClickMesh(component, rx.Post, parm);
                        break;
                    }
                    base.MenuClick(component, cmd, parm);
                    break;
            }
        }

        /// <summary>
        /// Opens a template or control for the selected page's mesh, after splitting the parameter
        /// into template name, property name, control key and data. When a template was requested
        /// and loads, the article opens in a new floating frame and receives the open-command
        /// properties. Otherwise the article is closed and a new control opens in the mesh's active
        /// panel, or with no panel when floating.
        /// </summary>
        private void OpenArticleFromFile(string parm, bool template, bool floating)
        {
            IxnelixPage page = PageViewCollection.SelectedPageView == null ? null : PageViewCollection.SelectedPageView.IxnelixPage;
            if (page == null)
            {
                return;
            }
            IxnelixMesh mesh = page.IxnelixMesh;
            if (mesh == null)
            {
                return;
            }
            string tpname;
            string propertyName;
            string controlKey;
            IDataObject parms = null;
            IxnelixSplitterPanel.ParseOpenCommandParameters(parm, out tpname, out propertyName, out controlKey, ref parms);
            IxnelixArticle tp = new IxnelixArticle();
            if (template && tp.LoadArticleTemplate(tpname, true))
            {
                IxnelixFrameWin pane = OpenFloatingArticle(mesh, tp);
                tp.SetOpenCommandProperties(propertyName, controlKey, parms);
            }
            else
            {
                tp.Close();
                IxnelixSplitterPanel.OpenNewControlFromMenu(floating ? null : mesh.ActivePanel, parm, null, template, floating);
            }
        }

        /// <summary>
        /// Adds a frame to the mesh and places the article in it. A saved jumpout rectangle gives
        /// the client size, so the frame grows by its border: a 300x200 frame with a 292x170 client
        /// area gives deltas 8 and 30, and a 400x300 rectangle then yields a 408x330 frame at the
        /// rectangle's location. Without a rectangle, a default floating location is used. With
        /// show set, the frame is brought to front and the mesh z-order is adjusted.
        /// </summary>
        public static IxnelixFrameWin OpenFloatingArticle(IxnelixMesh mesh, IxnelixArticle a, bool show = true)
        {
            IxnelixFrameWin pane = new IxnelixFrameWin();
            mesh.Controls.Add(pane);
            if (!a.JumpoutRectangle.IsEmpty)
            {
                var deltaX = pane.Width - pane.ClientRectangle.Width;
                var deltaY = pane.Height - pane.ClientRectangle.Height;
                pane.Size = new System.Drawing.Size(a.JumpoutRectangle.Width + deltaX, a.JumpoutRectangle.Height + deltaY);
                pane.Location = a.JumpoutRectangle.Location;
            }
            else
            {
                pane.Location = IxnelixControlHelper.GetFloatingDefaultLocation(mesh, pane.Width, pane.Height);
            }
            pane.IxnelixSplitterPanel.InternalAddArticle(a);
            if (show)
            {
                pane.BringToFront();
                mesh.AssureZOrder();
            }
            return pane;
        }

        /// <summary>
        /// Lets the user pick a file starting in the user's Templates folder, after creating it and
        /// its Details subfolder. The file is first tried as an article and opened floating on the
        /// selected page's mesh. Failing that, it is loaded as an object template; a load failure
        /// or exception is logged and reported in a message box. Cancelling the dialog, or having
        /// no selected page or mesh, ends without action.
        /// </summary>
        public void BrowseForTemplate()
        {
            string tbase = "Templates";
            string tdirName = Path.Combine(tbase, "Details");
            AceFile.Instance.CreateUserFolder(null, tbase);
            AceFile.Instance.CreateUserFolder(null, tdirName);

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Template files (*.template)|*.template|All files (*.*)|*.*";
            ofd.InitialDirectory = Path.Combine(AceFile.Instance.UserAppData, tbase);
            ofd.Title = "בחר קובץ";
            ofd.FilterIndex = 0;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string filePath = ofd.FileName;

            IxnelixPage apage = PageViewCollection.SelectedPageView == null ? null : PageViewCollection.SelectedPageView.IxnelixPage;
            if (apage == null)
            {
                return;
            }
            IxnelixMesh mesh = apage.IxnelixMesh;
            if (mesh == null)
            {
                return;
            }
            IxnelixArticle a = new IxnelixArticle();
            if (a.LoadArticleFromFile(filePath, null, true))
            {
                IxnelixNotebook.OpenFloatingArticle(mesh, a);
            }
            else
            {
                a.Close();
                IxnelixObjectTemplate template = null;
                bool templateLoaded = true;
                try
                {
                    template = IxnelixObjectTemplate.Load(filePath);
                    templateLoaded = (template != null);
                }
                catch (Exception e)
                {
                    templateLoaded = false;
                    Logger.WriteInfo("Failed to load template from {0}. {1}", filePath, e.Message);
                }

                if (templateLoaded == false)
                {
                    AceMessageBox.Show("שגיאה", "לא ניתן לפתוח את הקובץ {0}", filePath);
                    return;
                }

                IxnelixSplitterPanel.OpenNewTemplate(null, template, null, null, false);
            }
        }

        /// <summary>
        /// Forwards a mesh command to the selected page's mesh. With no selected page or mesh, the
        /// command is dropped.
        /// </summary>
        void MenuClickMesh(string component, string cmd, string parm)
        {
            IxnelixPage page = PageViewCollection.SelectedPageView == null ? null : PageViewCollection.SelectedPageView.IxnelixPage;
            if (page == null)
            {
                return;
            }
            IxnelixMesh mesh = page.IxnelixMesh;
            if (mesh == null)
            {
                return;
            }
            mesh.MenuClick(component, cmd, parm);
        }

        /// <summary>
        /// Runs zone commands against the selected zone and does nothing when no zone is selected.
        /// GetWindows brings the view at the parsed index to front. NewZone creates a zone and adds
        /// this notebook to it when the selection moved to a different zone. Remove works only
        /// while more than one zone exists. Unknown commands go to the zone's own MenuClick.
        /// </summary>
        void MenuClickZone(string component, string cmd, string parm)
        {
            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            if (zone == null)
            {
                return;
            }

            switch (cmd)
            {
                case "BringToFront":
                    zone.BringToFront(true);
                    break;
                case "GetWindows":
                    {
                        int index = 0;
                        if (int.TryParse(parm, out index))
                        {
                            zone.BringWindowToFront(zone.WindowViewCollection[index], true);
                        }
                        break;
                    }
                case "AddWindow":
                    zone.AddWindow(this);
                    break;
                case "TileVertically":
                    zone.TileVertically();
                    break;
                case "TileHorizontally":
                    zone.TileHorizontally();
                    break;
                case "SwitchScreens":
                    zone.SwitchScreens();
                    break;
                case "SwitchTo":
                    zone.SwitchTo();
                    break;
                case "NewZone":
                    IxnelixZone current = zone;
                    IxnelixGui.Application.NewZone();
                    zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
                    if (zone != null && zone != current)
                    {
                        zone.AddWindow(this);
                    }
                    break;
                case "RenameZone":
                    zone.Caption = IxnelixGui.RenameDialogBox("שנה שם אזור", zone.Caption);
                    break;
                case "Remove":
                    if (IxnelixGui.Application.ZoneCollection.Count > 1)
                    {
                        zone.Remove(false);
                    }
                    break;
                default:
                    zone.MenuClick(component, cmd, parm);
                    break;
            }
        }

        #endregion Menues
        /// <summary>
        /// Shows the named object menu at a point in this form's coordinates, with MenuClick
        /// handling the chosen command.
        /// </summary>
        public void ShowMenu(string component, Point at)
        {
            AocMenuManager.Instance.ShowMenu(this, component, at, MenuClick);
        }

        /// <summary>
        /// Same as the previous overload, for a given control and object.
        /// </summary>
        public void ShowMenu(Control c, object obj, string component, Point at)
        {
            AocMenuManager.Instance.ShowMenu(c, obj, component, at, MenuClick);
        }

        /// <summary>
        /// One entry per notebook view in the selected zone. Each GetWindows command's index is the
        /// view's position in WindowViewCollection, the same index MenuClickZone parses for
        /// GetWindows.
        /// </summary>
        AocAttribsList GetZoneNotebooks()
        {
            AocAttribsList list = new AocAttribsList();

            IxnelixNotebookViewCollection notebookCollection = IxnelixGui.Application.ZoneCollection.SelectedZone.WindowViewCollection;
            for (int i = 0; i < notebookCollection.Count; ++i)
            {
                var n = notebookCollection[i];
                var ds = new Dictionary<string, object>();
                string name = string.Format("GetWindows{0}", i);
                string cmd = string.Format("zone:GetWindows({0})", i);
                ds.Add("name", name);
                ds.Add("command", cmd);
                ds.Add("text", n.Caption);
                list.Add(ds);
            }
            return list;
        }
    }
}
