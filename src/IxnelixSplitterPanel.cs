/*
 * Implements one cell of a page's split layout, which is in one of three states: empty, holding a
 * single article as its first child, or split (the MultiSplitter subclass, whose children are
 * further panels). User actions such as drops, menu picks, splits and clears are wrapped in
 * command objects and pushed to the application's undo list. The Internal* methods change the
 * child controls directly. Empty panels share one static NewControlsPanel clue, which moves from
 * panel to panel on hover. Static helpers build template menus from the user's Templates folders
 * and open controls or templates, either docked in a panel or floating. Layout is saved through
 * SaveableHelper.
 */
using System;
using Solvelin.Ace;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Solvelin.Ace.UI.HtmlParsing.ParserObjects;
using System.IO;
using System.Xml;
using Solvelin.Ace.Util;
using Aoc;
using GlobalizedDisplayNameAttribute = Solvelin.Ace.GlobalizedDisplayNameAttribute;
using AceObjectImageAttribute = Solvelin.Ace.AceObjectImageAttribute;
using System.Reflection;

namespace Solvelin.Ace.UI {
    #region Class IxnelixSplitterPanel
    /// <summary>
    /// The NewControlsPanel and its dispatcher are static, so at most one empty panel shows the
    /// new-controls clue at a time. The panel that currently parents the clue owns the dispatcher
    /// until the clue is removed.
    /// </summary>
    [ToolboxItem(false)]
    [SaveAsElement]
    [AceObjectImage("Solvelin.Ace.UI.Resources.panel.png;Ixnelix")]
    [DisplayName("פנל לכתבה")]
    public class IxnelixSplitterPanel : Panel, IIxnelixGuiObject, IIxnelixObject, ISaveable, ICloneable {
        /// <summary>
        /// Forwards mouse events from the shared clue panel to the mesh. It is replaced each time
        /// ShowNewControlsPanel runs, and stopped when the clue is hidden or when any panel is
        /// disposed.
        /// </summary>
        private static MouseEventsDispatcher m_NewControlsPanelDispatcher;

        /// <summary>
        /// DrawnPanel forces Active to true and uses the light system background, while Standard
        /// uses the skin's SplitterPanel colour.
        /// </summary>
        internal enum PanelMode {Standard, DrawnPanel}

        private PanelMode m_Mode = PanelMode.Standard;
        internal PanelMode Mode {
            get { return m_Mode; }
            // Active is set before the colour is applied, and the Active setter also forces true
            // in DrawnPanel mode, so a drawn panel cannot end up inactive.
            set {
                m_Mode = value;
                if (value == PanelMode.DrawnPanel) { Active = true; }
                SetBackColor();
            }
        }

        private static NewControlsPanel m_NewControlsPanel;
        private bool m_Active;
        private string m_Id;
        private bool m_DisplayBackText;
        
        /// <summary>
        /// This static switch is shared by every panel. When it is false, hovering over an empty
        /// panel no longer brings up the new-controls clue.
        /// </summary>
        public static bool CluesInEmptyPanels {
            get { return m_CluesInEmptyPanels; }
            set { m_CluesInEmptyPanels = value; }
        }
        static bool m_CluesInEmptyPanels = true;


        /// <summary>
        /// ApplySkin and then Mode = Standard each set BackColor from the skin. The subscription to
        /// the application's skin event is removed in Dispose, so IxnelixGui.Application must exist
        /// before a panel is constructed.
        /// </summary>
        public IxnelixSplitterPanel() {
            // With UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer, drawing is done in
            // OnPaint on a double buffer. ResizeRedraw repaints the whole panel on every resize.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            ApplySkin();

            IxnelixGui.Application.CurrentSkinChanged += HandleCurrentSkinChanged;

            AllowDrop = true;
            MouseDown += HandleMouseDown;
            MouseClick += HandleMouseClick;

            DragEnter += HandleDragEnter;
            DragLeave += HandleDragLeave;
            DragDrop += HandleDragDrop;
            Resize += HandleResize;
            Mode = PanelMode.Standard;
            MouseHover += HandleMouseHover;
        }

        void HandleCurrentSkinChanged(object sender, EventArgs e) {
            ApplySkin();
        }

        /// <summary>
        /// The MultiSplitter subclass is skipped, so a split container keeps whatever background it
        /// sets itself.
        /// </summary>
        void ApplySkin() {
            if(this is MultiSplitter) return;
            DrawStyle d = IxnelixGui.Application.GetDrawStyle("SplitterPanel");
            BackColor = d.BackColor;
            Refresh();
        }

        /// <summary>
        /// Unhooks the application-level skin handler so the application stops referencing this
        /// panel. It also detaches the click handler from the shared clue when this panel holds
        /// it, and stops the shared dispatcher.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
                if (m_NewControlsPanel != null && m_NewControlsPanel.Parent == this)
                    m_NewControlsPanel.NewControlClick -= m_NewControlsPanel_NewControlClick;
                if (m_NewControlsPanelDispatcher!=null)
                    m_NewControlsPanelDispatcher.StopDispatch();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Also called from HandleDragEnter with null arguments. The clue appears only for a
        /// standard-mode, empty panel while the static clue switch is on.
        /// </summary>
        private void HandleMouseHover(object sender, EventArgs e) {
            if(m_Mode == PanelMode.DrawnPanel) return;
            if(!m_CluesInEmptyPanels) return;
            if(Status != PanelStatus.Empty) return;
            ShowNewControlsPanel();
        }

        /// <summary>
        /// Lazily creates the shared clue, and creates it again if it was disposed, for example
        /// together with a parent panel, since disposing a WinForms control disposes its children.
        /// The click handler is attached once per new instance.
        /// </summary>
        public static NewControlsPanel NewControlsPanel {
            get {
                if(m_NewControlsPanel == null || m_NewControlsPanel.IsDisposed) {
                    m_NewControlsPanel = new NewControlsPanel();
                    m_NewControlsPanel.Dock = DockStyle.Fill;
                    m_NewControlsPanel.NewControlClick += m_NewControlsPanel_NewControlClick;
                }
                return m_NewControlsPanel;
            }
        }

        /// <summary>
        /// A page whose splitter holds just one panel gets no clue. Otherwise the clue is first
        /// taken away from its previous owner and that owner's dispatcher is stopped. If the mesh
        /// is in a non-Normal mode the method returns at that point, so the clue is removed
        /// everywhere and shown nowhere.
        /// </summary>
        internal void ShowNewControlsPanel() {
            MultiSplitter ms = Parent as MultiSplitter;
            if (ms != null && ms.IxnelixPanelCollection.Count == 1) {
                HideNewControlsPanel();
                return;
            }
            if(NewControlsPanel.Parent != null) {
                if(m_NewControlsPanelDispatcher != null) {
                    m_NewControlsPanelDispatcher.StopDispatch();
                }
                m_NewControlsPanelDispatcher = null;
                NewControlsPanel.Parent.Controls.Remove(NewControlsPanel);
            }
            IxnelixMesh ixnelixMesh = IxnelixMesh.GetMesh(this);
            if (ixnelixMesh != null) {
                if (ixnelixMesh.Mode != IxnelixMesh.MeshMode.Normal) {
                    return;
                }
                m_NewControlsPanelDispatcher = new MouseEventsDispatcher(NewControlsPanel, ixnelixMesh,
                                                                        MouseEventsDispatcher.Events.All);
            }
            // Status counts a panel whose first child is the clue as empty. BringToFront puts the
            // clue at index 0 of Controls, which keeps that check true.
            Controls.Add(NewControlsPanel);
            NewControlsPanel.BringToFront();
        }

        /// <summary>
        /// The owning panel is found through the clue's Parent. The clue is hidden before the
        /// command runs so it is not a child when the new content is added, and the resulting
        /// article is then activated.
        /// </summary>
        static void m_NewControlsPanel_NewControlClick(object sender, NewControlClickEventArgs e) {
            NewControlsPanel ncp = sender as NewControlsPanel;
            if(ncp == null) return;
            IxnelixSplitterPanel msp = ncp.Parent as IxnelixSplitterPanel;
            if(msp == null) return;
            msp.HideNewControlsPanel();
            msp.AddNewControl(e.IxnelixControlDescription);
            IxnelixArticle ma = msp.Control as IxnelixArticle;
            if (ma != null) ma.Activate();
        }

        /// <summary>
        /// A link dropped on the panel opens its control here.
        /// </summary>
        public void NavigateTo(IxnelixLink aceLink) {
            IIxnelixControl c = aceLink.CreateControl();
            AddControl(c);
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.LinkNavigated, aceLink, c);
        }

        /// <summary>
        /// Removes the clue only if this panel owns it, so a call from any other panel leaves the
        /// clue where it is. Reading the NewControlsPanel property here can create a fresh
        /// instance.
        /// </summary>
        internal void HideNewControlsPanel() {
            if(NewControlsPanel == null) return;
            if(NewControlsPanel.Parent == this) {
                if(m_NewControlsPanelDispatcher != null) {
                    m_NewControlsPanelDispatcher.StopDispatch();
                }
                m_NewControlsPanelDispatcher = null;
                NewControlsPanel.Parent.Controls.Remove(NewControlsPanel);
            }
        }

        /// <summary>
        /// Only an empty, active panel is invalidated here; other states rely on ResizeRedraw.
        /// </summary>
        void HandleResize(object sender, EventArgs e) {
            if(Status == PanelStatus.Empty && Active) Invalidate();
        }

        /// <summary>
        /// Restores the normal background after the drag highlight set in HandleDragEnter. In
        /// DrawnPanel mode the normal colour is already ControlLightLight, so the highlight shows
        /// no change.
        /// </summary>
        private void SetBackColor() {
            BackColor = m_Mode == PanelMode.Standard ? 
                IxnelixGui.Application.GetDrawStyle("SplitterPanel").BackColor 
                : SystemColors.ControlLightLight;
        }
        /// <summary>
        /// True only when the direct parent is a IxnelixMesh, not a nested splitter.
        /// </summary>
        bool IsRootPanel() {
            if(Parent == null) return false;
            return (Parent as IxnelixMesh) != null;
        }
        /// <summary>
        /// Handles the three payload kinds in order: an article, a control view, then a link. The
        /// background reset comes first so the highlight from drag-enter is cleared even when the
        /// payload is rejected. SplitAtCenter also calls this directly with a DataObject it builds
        /// itself.
        /// </summary>
        internal void HandleDragDrop(object sender, DragEventArgs e) {
            SetBackColor();
            IDataObject ido = e.Data;
            bool isArticle = ido.GetDataPresent(typeof (IxnelixArticle));
            bool isView = ido.GetDataPresent(typeof (IxnelixControlView));
            bool isLink = ido.GetDataPresent(typeof (IxnelixLink));
            if(!isArticle & !isView & !isLink) return;

            // An article is moved from the panel it currently sits in, through the undoable
            // MoveArticle. An article with no panel is ignored.
            IxnelixArticle a = ido.GetData(typeof(IxnelixArticle)) as IxnelixArticle;
            if(a != null) {
                IxnelixSplitterPanel sp = a.IxnelixSplitterPanel;
                if (sp != null) MoveArticle(sp);
                return;
            }
            // A control view is moved from the panel of its current article to this panel by a
            // MoveIxnelixControlCommand pushed to the undo list.
            IxnelixControlView icv = ido.GetData(typeof(IxnelixControlView)) as IxnelixControlView;
            if (icv != null) {
                IxnelixArticle ca = icv.GetCurrentArticle();
                IApplication app = IxnelixGui.Application;
                IxnelixSplitterPanel oldPanel = ca.IxnelixSplitterPanel;
                MoveIxnelixControlCommand c = new MoveIxnelixControlCommand(icv.IxnelixControl, oldPanel, this);
                app.AceCommandManager.AddToUndoList(c, true);
            }
            // After the view branch, control falls through to the link check, so one payload that
            // carries both a view and a link is handled both ways.
            IxnelixLink link = ido.GetData(typeof(IxnelixLink)) as IxnelixLink;
            if(link == null) return;
            NavigateTo(link);
        }

        internal void HandleDragLeave(object sender, EventArgs e) {
            SetBackColor();
        }

        /// <summary>
        /// Decides the drag effect, and only an accepted drag gets the Move effect and the
        /// highlight. Any drag that is not an article runs the hover logic, so an empty panel can
        /// show its clue during the drag.
        /// </summary>
        internal void HandleDragEnter(object sender, DragEventArgs e) {
            IDataObject ido = e.Data;
			bool isArticle = ido.GetDataPresent(typeof (IxnelixArticle));
			bool isView = ido.GetDataPresent(typeof (IxnelixControlView));
			bool isLink = ido.GetDataPresent(typeof (IxnelixLink));
            if(!isArticle) HandleMouseHover(null, null);
            if(!isArticle & !isView & !isLink) {
                e.Effect = DragDropEffects.None;
                return;
            }
            // A drop is refused when the nearest MultiSplitter ancestor holds only one panel,
            // matching the single-panel rule in ShowNewControlsPanel.
            MultiSplitter ms = Window.GetParent<MultiSplitter>(this);
            if(ms != null && ms.IxnelixPanelCollection.Count == 1) {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Controls whose AllowInSplitter is false are refused here, before the highlight is
            // applied.
            IxnelixControlView icv = ido.GetData(typeof(IxnelixControlView)) as IxnelixControlView;
            if(icv != null && icv.IxnelixControl != null && !icv.IxnelixControl.AllowInSplitter) {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
            BackColor = SystemColors.ControlLightLight;
        }

        /// <summary>
        /// The dialog defaults to No. Only a Yes answer marks the application dirty and pushes a
        /// ClearAllCommand for this panel to the undo list instead of clearing directly.
        /// </summary>
        public void ClearAll() {
            string msg = "האם אתה בטוח שברצונך למחוק את כל התוכן של עמוד זה?";
            AceMessageBoxResult dialogResult = AceMessageBox.Show(this, AceMessageBoxButtons.YesNo, AceMessageBoxResult.No,
                                               "אישור", msg);
            if (dialogResult == AceMessageBoxResult.No) return;
            ClearAllCommand c = new ClearAllCommand(this);
            IApplication app = IxnelixGui.Application;
            app.Dirty = true;
            app.AceCommandManager.AddToUndoList(c, true);
        }

        /// <summary>
        /// The article's mouse handler is unhooked even when there are no children. An already
        /// empty panel returns without raising events; otherwise this panel becomes the mesh's
        /// active panel, and PropertyChanged and then StatusChanged are raised.
        /// </summary>
        internal void InternalClearAll() {
            IxnelixArticle article = Control as IxnelixArticle;
            if (article != null)
                article.MouseDown -= aceArticle_MouseDown;
            if(Controls.Count <= 0) return;
            // Controls.Clear detaches the children without disposing them. InternalMoveArticle
            // depends on this when it clears the source panel and then re-adds the same article
            // here.
            Controls.Clear();
            IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
            if (mesh != null) {
                mesh.ActivePanel = this;
            }
            OnPropertyChanged();
            OnStatusChanged();
        }

        /// <summary>
        /// Each status maps to a fixed string passed through Locale.GetString; a value that matches
        /// none of the cases gets the generic label.
        /// </summary>
        public override string ToString() {
            switch(Status) {
                case PanelStatus.Empty:
                    return Locale.GetString("פאנל ריק");
                case PanelStatus.ContainsControl:
                    return Locale.GetString("פאנל מלא");
                case PanelStatus.Splitted:
                    return Locale.GetString("פאנל מפוצל");
                default:
                    return Locale.GetString("פאנל");
            }
        }

        /// <summary>
        /// Names the edge that the split distance is measured from.
        /// </summary>
        public enum TopLevelSplitDirection{Top, Bottom, Left, Right}

        /// <summary>
        /// Splits at one third of the relevant size. For example, with Height 600 and Top, the
        /// distance is 200, which gives a horizontal split at y = 200.
        /// </summary>
        public void TopLevelSplit(TopLevelSplitDirection direction) {
            int distance = 0;
            if(direction == TopLevelSplitDirection.Top || direction == TopLevelSplitDirection.Bottom) {
                distance = Height / 3;
            } else {
                distance = Width / 3;
            }
            InternalTopLevelSplit(direction, distance);
        }

        /// <summary>
        /// Converts an edge and a distance into a point in this panel's coordinates. Top and Left
        /// measure from their own edge, while Bottom and Right measure from the opposite one. For
        /// example, Bottom with Height 600 and distance 150 gives the point (1, 450). StatusChanged
        /// is raised even when no panel was created.
        /// </summary>
        internal IxnelixSplitterPanel InternalTopLevelSplit(TopLevelSplitDirection direction, int distance) {
            Point p;
            IxnelixSplitterPanel newPanel = null;
            switch(direction) {
                case TopLevelSplitDirection.Top:
                    // The fixed coordinate of 1 keeps the point just inside the panel along the
                    // axis that does not matter for this split.
                    p = new Point(1, distance);
                    newPanel = InternalSplitAtPoint(p, Orientation.Horizontal);
                    break;
                case TopLevelSplitDirection.Bottom:
                    p = new Point(1, Height - distance);
                    newPanel = InternalSplitAtPoint(p, Orientation.Horizontal);
                    break;
                case TopLevelSplitDirection.Left:
                    p = new Point(distance, 1);
                    newPanel = InternalSplitAtPoint(p, Orientation.Vertical);
                    break;
                case TopLevelSplitDirection.Right:
                    p = new Point(Width - distance, 1);
                    newPanel = InternalSplitAtPoint(p, Orientation.Vertical);
                    break;
            }
            OnStatusChanged();
            return newPanel;
        }

        /// <summary>
        /// The default distance is one quarter of the size. For example, Right with Width 800 gives
        /// 200 and the point (600, 1).
        /// </summary>
        internal IxnelixSplitterPanel InternalTopLevelSplit(TopLevelSplitDirection direction) {
            int distance = 0;
            switch(direction) {
                case TopLevelSplitDirection.Top:
                case TopLevelSplitDirection.Bottom:
                    distance = Height / 4;
                    break;
                case TopLevelSplitDirection.Left:
                case TopLevelSplitDirection.Right:
                    distance = Width / 4;
                    break;
            }
            return InternalTopLevelSplit(direction, distance);
        }

        /// <summary>
        /// The MultiSplitter that holds this panel, or the panel itself if it is a MultiSplitter
        /// </summary>
        public MultiSplitter ParentSplitter {
            // Returns null when the parent is not a MultiSplitter. InternalSplitAtPoint
            // dereferences the result, so a panel must sit inside a splitter before it can split.
            get {
                if(this is MultiSplitter) {
                    return this as MultiSplitter;
                }
                return Parent as MultiSplitter;
            }
        }

        public enum PanelStatus {Empty, Splitted, ContainsControl}

        [GlobalizedDisplayName("מצב")]
        public PanelStatus Status {
            // A MultiSplitter always reports Splitted. Any other first child except the clue
            // counts as ContainsControl, whatever its type.
            get {
                if(this is MultiSplitter) {
                    return PanelStatus.Splitted;
                }
                if(Controls.Count == 0 || Controls[0] is NewControlsPanel) {
                    return PanelStatus.Empty;
                }
                return PanelStatus.ContainsControl;
            }
        }

        /// <summary>
        /// Raised through OnStatusChanged after content is set, cleared, moved or split.
        /// </summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// The control inside the SplitterPanel. Can be IxnelixSplitterPanel or IxnelixArticle
        /// </summary>
        [AceObject, GlobalizedCategory("Properties"), GlobalizedDisplayName("תוכן")]
        [Saveable, SaveAsElement]
        public IIxnelixObject Control {
            // Reads the first child. It returns null for an empty panel or a splitter, and also
            // when the first child does not implement IIxnelixObject.
            get {
                if(this is MultiSplitter || Status == PanelStatus.Empty) return null;
                return Controls[0] as IIxnelixObject;
            }
            // The old article's mouse forwarding is removed before anything else. A value that is
            // null or not a Control clears every child without raising events, while an object
            // that is neither a panel nor an article is logged and ignored, leaving the current
            // content in place.
            internal set {
                IxnelixArticle oldArticle = Control as IxnelixArticle;
                if (oldArticle != null) oldArticle.MouseDown -= aceArticle_MouseDown;
                Control ch = value as Control;
                if(ch == null) {
                    Controls.Clear();
                    return;
                }
                IxnelixSplitterPanel sp = value as IxnelixSplitterPanel;
                IxnelixArticle a = value as IxnelixArticle;
                if(sp == null && a == null) {
                    Logger.WriteInfo("Only IxnelixSplitter or AceArticle can be a Control");
                    return;
                }
                if(sp == null && a == null)
                    return;
                // A new child always replaces all existing children, the clue included, before the
                // ArticleAddedToPage event and StatusChanged are raised.
                Controls.Clear();
                Controls.Add(ch);
                // notify app event
                IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ArticleAddedToPage, ch, IxnelixPage.GetPage(ch));
                OnStatusChanged();
                // Only an article gets mouse forwarding. It is also docked unless the panel sits
                // directly in a frame window, and its maximize button follows the mesh's rule.
                if (a != null) {
                    a.MouseDown += aceArticle_MouseDown;
                    a.SetDockStatus(!IsInFrameWin, ch as IIxnelixControl);
                    IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
                    if (mesh != null) { a.EnableMaximizeButton(mesh.AllowMaximizeArticle(a)); }
                }
            }
        }

        /// <summary>
        /// Re-raises the article's mouse-down as this panel's MouseDown, in panel coordinates. That
        /// triggers HandleMouseDown, which passes the event on to the mesh. Drawn panels do not
        /// forward.
        /// </summary>
        void aceArticle_MouseDown(object sender, MouseEventArgs e) {
            if(Mode == PanelMode.DrawnPanel) return;
            OnMouseDown(MouseLocation.Translate(sender as Control, this, e));
        }

        /// <summary>
        /// Only the direct parent is checked, so a panel nested deeper inside a frame window
        /// reports false.
        /// </summary>
        public bool IsInFrameWin {
            get { return Parent is IxnelixFrameWin; }
        }

        /// <summary>
        /// One-shot tick: it stops and disposes its timer, then shows the Main menu at the cursor
        /// position converted to client coordinates.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e) {
            Timer timer = sender as Timer;
            if (timer != null) {
                timer.Stop();
                timer.Dispose();
            }
            ShowMenu(this, PointToClient(Cursor.Position));
        }
       
        /// <summary>
        /// A right-click on an empty panel opens the menu from a 10 ms timer instead of inside the
        /// click handler, so it appears after the click event has returned.
        /// </summary>
        private void HandleMouseClick(object sender, MouseEventArgs e) {
            if(e.Button == MouseButtons.Right && Status == PanelStatus.Empty) {
                Timer timer = new Timer();
                timer.Tick += Timer_Tick;
                timer.Interval = 10;
                timer.Start();
            }
        }

        /// <summary>
        /// Does nothing when there is no mesh. A hit on a frame window returns the mesh to Normal
        /// mode and refreshes the cursor without forwarding. Otherwise the event is translated into
        /// mesh coordinates and fired on the mesh.
        /// </summary>
        private void HandleMouseDown(object sender, MouseEventArgs e) {
            IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
            if(mesh == null)
                return;
            Control c = mesh.GetChildAtPoint(mesh.PointToClient(PointToScreen(e.Location)));
            if(c is IxnelixFrameWin) {
                mesh.Mode = IxnelixMesh.MeshMode.Normal;
                mesh.RefreshCursor();
                return;
            }
            mesh.RefreshCursor();
            MouseEventArgs ea = MouseLocation.Translate(sender as Control, mesh, e);
            mesh.FireMouseDown(ea);
        }

        /// <summary>
        /// The point must be in this panel's own coordinates, and a point outside the panel gives
        /// null. A panel that is not split returns itself. A splitter returns only its direct child
        /// at the point, with no further recursion, and a child that is not a panel gives null.
        /// </summary>
        internal IxnelixSplitterPanel IxnelixSplitterPanelAtPoint(Point pt) {
            Rectangle r = new Rectangle(Point.Empty, new Size(Width, Height));
            if(!r.Contains(pt)) return null;
            if(Status != PanelStatus.Splitted) return this;
            MultiSplitter ms = this as MultiSplitter;
            if(ms != null) {
                Control c = ms.GetChildAtPoint(pt);
                return c as IxnelixSplitterPanel;
            }
            return null;
        }

        /// <summary>
        /// Splitting the IxnelixSplitterPanel in the direction of the orientation at given point. If the IxnelixSplitterPanel is itself a MultiSplitter, this is a no op.
        /// </summary>
        /// <param name="pt">The Point in which to split from</param>
        /// <param name="orientation">The split orienatation - either Horizontal or Vertical</param>
        public void SplitAtPoint(Point pt, Orientation orientation) {
            // The point must lie inside the client area, and a split panel is left untouched. An
            // empty panel gets a SplitAtPointCommand, while a panel with content gets a
            // TopLevelSplitCommand measured from the bottom or the left.
            Rectangle r = ClientRectangle;
            if(!r.Contains(pt)) return;
            if(Status == PanelStatus.Splitted) {
                Logger.WriteInfo("SplitAtPoint: Status is Splitted. Doing nothing");
                return;
            }
            if(Status == PanelStatus.Empty) {
                SplitAtPointCommand c = new SplitAtPointCommand(this, pt, orientation);
                IxnelixGui.Application.AceCommandManager.AddToUndoList(c, true);
                return;
            }
            if(Status == PanelStatus.ContainsControl) {
                TopLevelSplitDirection direction;
                int distance;
                // For example, a horizontal split with height 600 at pt.Y 400 gives Bottom with
                // distance 200. InternalTopLevelSplit turns that back into y = Height - 200, which
                // is the same line.
                if(orientation == Orientation.Horizontal) {
                    direction = TopLevelSplitDirection.Bottom;
                    distance = ClientRectangle.Height - pt.Y;
                } else {
                    direction = TopLevelSplitDirection.Left;
                    distance = pt.X;
                }
                TopLevelSplitCommand c = new TopLevelSplitCommand(this, direction, distance);
                IxnelixGui.Application.AceCommandManager.AddToUndoList(c, true);
            }
        }

        /// <summary>
        /// Splitting the IxnelixSplitterPanel in the direction of the orientation at given point. If the IxnelixSplitterPanel is itself a MultiSplitter, this is a no op.
        /// </summary>
        /// <param name="pt">The Point in which to split from</param>
        /// <param name="orientation">The split orienatation - either Horizontal or Vertical</param>
        /// <param name="direction">The split direction - either Top, Bottom, Right or Left</param>
        public IxnelixSplitterPanel SplitAtPoint(Point pt, Orientation orientation, TopLevelSplitDirection direction) {
            // Like the other overload, but the caller chooses the edge, and this one does not
            // check Status. The new panel is read from the command's NewPanel once the command has
            // been added to the undo list, and a point outside the panel returns null.
            Rectangle r = ClientRectangle;
            if(!r.Contains(pt))
                return null;
            int distance;
            // For a horizontal split, any direction except Top measures from the bottom; for a
            // vertical split, any direction except Right measures from the left. For example,
            // Right with Width 800 and pt.X 500 gives a distance of 300.
            if(orientation == Orientation.Horizontal) {
                if(direction == TopLevelSplitDirection.Top) {
                    distance = pt.Y;
                } else {
                    distance = ClientRectangle.Height - pt.Y;
                }
            } else {
                if(direction == TopLevelSplitDirection.Right) {
                    distance = Width - pt.X;
                } else {
                    distance = pt.X;
                }
            }
            TopLevelSplitCommand c = new TopLevelSplitCommand(this, direction, distance);
            IxnelixGui.Application.AceCommandManager.AddToUndoList(c, true);
            return c.NewPanel;
        }

        /// <summary>
        /// Returns null for a MultiSplitter or when splitters are turned off globally. The point
        /// goes through screen coordinates into the parent splitter's client space, which requires
        /// a parent MultiSplitter, and the splitter then splits this child there.
        /// </summary>
        internal IxnelixSplitterPanel InternalSplitAtPoint(Point pt, Orientation orientation) {
            if(this is MultiSplitter) return null;
			if (!IxnelixGui.AllowSplitters) return null;
            MultiSplitter ms = ParentSplitter;
            Point p = PointToScreen(pt);
            Point x = ms.PointToClient(p);
            bool horiz = true;
            if(orientation == Orientation.Vertical) {
                horiz = false;
            }
            return ms.SplitChild(x, horiz) as IxnelixSplitterPanel;
        }

        /// <summary>
        /// mousePoint is in screen coordinates, and an empty panel is not split. The point is moved
        /// by half the panel's size toward whichever side keeps it inside. After the split, the
        /// article is dropped into the new panel through HandleDragDrop, which makes the move
        /// undoable.
        /// </summary>
        public void SplitAtCenter(Point mousePoint, IxnelixArticle article, Orientation orientation) {
            if (Status == PanelStatus.Empty) return;
            Point atPoint = PointToClient(mousePoint);
            Rectangle r = ClientRectangle;
            if(!r.Contains(atPoint)) return;
            TopLevelSplitDirection direction;
            int offset;
            // For example, with height 400 and the mouse at y 100: 100 + 200 = 300 is inside, so
            // the direction is Top and the split line is at 300. With the mouse at y 300, 500
            // falls outside, so y becomes 100 with Bottom, and the distance 400 - 100 = 300 again
            // gives a split at 100.
            if(orientation == Orientation.Horizontal) {
                offset = Size.Height/2;
                if(ClientRectangle.Contains(atPoint.X, atPoint.Y + offset)) {
                    atPoint.Y = atPoint.Y + offset;
                    direction = TopLevelSplitDirection.Top;
                } else {
                    atPoint.Y = atPoint.Y - offset;
                    direction = TopLevelSplitDirection.Bottom;
                }
            } else {
                offset = Size.Width/2;
                if(ClientRectangle.Contains(atPoint.X + offset, atPoint.Y)) {
                    atPoint.X = atPoint.X + offset;
                    direction = TopLevelSplitDirection.Left;
                } else {
                    atPoint.X = atPoint.X - offset;
                    direction = TopLevelSplitDirection.Right;
                }
            }
            IxnelixSplitterPanel newPanel = SplitAtPoint(atPoint, orientation, direction);
            // The DataObject carries the article, so HandleDragDrop takes its article branch. The
            // mouse point is added under the Point type.
            DataObject d = new DataObject(article);
            d.SetData(typeof(Point), mousePoint);
            if(newPanel != null) newPanel.HandleDragDrop(this, new DragEventArgs(d, 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
        }

        protected void OnPropertyChanged() {
            if (PropertyChanged != null) PropertyChanged(this, EventArgs.Empty);
        }
        protected void OnStatusChanged() {
            if(StatusChanged != null) StatusChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether the IxnelixSplitterPanel is active. Setting it also activates or deactivates the contained IxnelixArticle.
        /// </summary>
        public bool Active {
            get { return m_Active; }
            // Invalidates first so the new state is painted. The contained article is activated or
            // deactivated before m_Active changes, so during that call Active still returns the
            // old value. A panel with content is expected to hold an article, which the Assert
            // checks.
            internal set {
                if(m_Mode == PanelMode.DrawnPanel) value = true;
                Invalidate();
                if(Status == PanelStatus.ContainsControl) {
                    IxnelixArticle a = Control as IxnelixArticle;
                    Trace.Assert(a != null);
                    if(value) {
                        a.Activate();
                    } else {
                        a.Deactivate();
                    }
                }
                m_Active = value;
            }
        }

        [GlobalizedDisplayName("ניתן למחיקה"), GlobalizedCategory("Properties")]
        public bool CanDelete {
            // Only an empty panel, including one that shows just the clue, can be deleted.
            get { return Status == PanelStatus.Empty; }
        }

        /// <summary>
        /// Looks up the nearest IxnelixSplitterPanel in the parent chain through Window.GetParent.
        /// </summary>
        public static IxnelixSplitterPanel GetIxnelixSplitterPanel(Control c) {
            return Window.GetParent<IxnelixSplitterPanel>(c);
        }


        #region IIxnelixGuiObject Members
        /// <summary>
        /// Built on first read from the type's full name and the hash code, then kept. Loading from
        /// XML can overwrite it through the setter, because Id is on the save whitelist.
        /// </summary>
        public string Id {
            get {
                if(string.IsNullOrEmpty(m_Id)) {
                    m_Id = GetType().FullName + "." + GetHashCode();
                }
                return m_Id;
            }
            protected internal set {
                m_Id = value;
            }
        }
        public event EventHandler PropertyChanged;
        /// <summary>
        /// Returns a new, empty list on every call.
        /// </summary>
        public List<ICommand> GetCurrentCommands(object caller) {
            List<ICommand> list = new List<ICommand>();
            return list;
        }
        /// <summary>
        /// Fixed caption; values assigned to it are discarded.
        /// </summary>
        public string Caption { get { return "פאנל מתפצל"; } set { } }
        #endregion

        #region IIxnelixObject Members

        public bool DoSave {
            get { return true; }
        }

        /// <summary>
        /// Only Id, Location and Size are whitelisted for SaveableHelper. Serializing is raised
        /// before the element is built, so handlers can update state that should be written.
        /// </summary>
        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption) {
            SaveableHelper helper = new SaveableHelper(this);
            helper.WhiteList.Add("Id");
            helper.WhiteList.Add("Location");
            helper.WhiteList.Add("Size");
            if(Serializing != null)
                Serializing(this, EventArgs.Empty);
            return helper.GetXmlElement(doc);
        }

        public XmlElement GetXmlElement(XmlDocument doc) {
            return GetXmlElement(doc, SaveableOption.Normal);
        }

        public event EventHandler Serializing;

        /// <summary>
        /// Reads properties back through SaveableHelper. The Control property carries Saveable and
        /// SaveAsElement attributes.
        /// </summary>
        public void LoadFromElement(XmlElement xmlElement) {
            SaveableHelper helper = new SaveableHelper(this);
            helper.LoadProperties(xmlElement);
        }

        /// <summary>
        /// Create a new IxnelixSplitterPanel with cloned controls, by calling the Clone method on them
        /// </summary>
        /// <returns>The new IxnelixSplitterPanel</returns>
        public IxnelixSplitterPanel Clone() {
            // The copy is not attached to any parent. It gets the same bounds and mode (DrawnPanel
            // also makes it active), and only article content is copied, by cloning the article
            // and adding it through InternalAddArticle. Any other content is not copied.
            IxnelixSplitterPanel sp = new IxnelixSplitterPanel();
            sp.Bounds = Bounds;
            sp.Mode = Mode;
            if(Control != null) {
                IxnelixArticle a = Control as IxnelixArticle;
                if(a != null) {
                    IxnelixArticle newArticle = a.Clone();
                    sp.InternalAddArticle(newArticle);
                }
            }
            return sp;
        }

        object ICloneable.Clone() {
            return Clone();
        }
        #endregion


        /// <summary>
        /// Adds content only through an undoable NewControlCommand built from the description.
        /// </summary>
        internal void AddNewControl(IxnelixControlDescription aceControlDescription) {
                NewControlCommand c = new NewControlCommand(this, aceControlDescription);
                IxnelixGui.Application.AceCommandManager.AddToUndoList(c, true);
        }



        /// <summary>
        /// Same as AddNewControl, but the command is built from a saved template.
        /// </summary>
        public void AddNewControlFromTemplate(IxnelixObjectTemplate template) {
                NewControlCommand c = new NewControlCommand(this, template);
                IxnelixGui.Application.AceCommandManager.AddToUndoList(c, true);
        }

        /// <summary>
        /// Unlike AddNewControl, this adds the control directly, with no undo command.
        /// </summary>
        public void AddControl(IIxnelixControl c) {
            InternalAddControl(c);
        }

        public void InternalAddControl(IIxnelixControl c) {
            InternalAddControl(c, -1);
        }

        /// <summary>
        /// A split panel ignores the call. An empty panel gets a new article installed through the
        /// Control setter, which raises the events and hooks mouse forwarding, and the control is
        /// appended there whatever index was asked for. Otherwise the control goes into the
        /// existing article at the given index, with -1 appending. In both cases this panel becomes
        /// the mesh's active panel.
        /// </summary>
        public void InternalAddControl(IIxnelixControl c, int index) {
            if (Status == PanelStatus.Splitted) return;
            IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
            if (Status == PanelStatus.Empty) {
                IxnelixArticle newArticle = new IxnelixArticle();
                Control = newArticle;
                newArticle.AddIxnelixControl(c, -1);
                if (mesh != null) mesh.ActivePanel = this;
                return;
            }
            IxnelixArticle a = Control as IxnelixArticle;
            // Content that is not an article (for example, a nested panel) means nothing is added
            // and the active panel does not change.
            if (a == null) return;
            a.AddIxnelixControl(c, index);
            if (mesh != null) mesh.ActivePanel = this;
        }

        /// <summary>
        /// Works like InternalAddControl, but adds an existing control view instead of a control.
        /// </summary>
        public void InternalAddControlView(IxnelixControlView aceControlView, int index) {
            if (Status == PanelStatus.Splitted) return;
            IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
            if (Status == PanelStatus.Empty) {
                IxnelixArticle newArticle = new IxnelixArticle();
                Control = newArticle;
                newArticle.InternalAddIxnelixControlView(aceControlView, -1);
                if (mesh != null) mesh.ActivePanel = this;
                return;
            }
            IxnelixArticle a = Control as IxnelixArticle;
            if (a == null) return;
            a.InternalAddIxnelixControlView(aceControlView, index);
            if (mesh != null) mesh.ActivePanel = this;
        }

        /// <summary>
        /// The argument is the source panel and this panel is the target. The command is pushed,
        /// the application is marked dirty, and StatusChanged is raised here even if the move
        /// changes nothing.
        /// </summary>
        public void MoveArticle(IxnelixSplitterPanel aceSplitterPanel) {
            MoveArticleCommand movCommand = new MoveArticleCommand(aceSplitterPanel, this);
            IApplication app = IxnelixGui.Application;
            app.AceCommandManager.AddToUndoList(movCommand, true);
            app.Dirty = true;
            OnStatusChanged();
        }

        /// <summary>
        /// The source must hold an article, and a split target ignores the move. If this panel's
        /// article has real content, meaning more than one view or one view that is not the
        /// NewControlsControl placeholder, the source is cleared and its article is merged into
        /// ours.
        /// </summary>
        internal void InternalMoveArticle(IxnelixSplitterPanel aceSplitterPanel) {
            IxnelixArticle article = aceSplitterPanel.Control as IxnelixArticle;
            if (article == null) return;
            if (Status == PanelStatus.Splitted) return;
            if(Status == PanelStatus.ContainsControl) {
                IxnelixArticle ourArticle = Control as IxnelixArticle;
                if (ourArticle != null) {
                    if(ourArticle.ControlViewCollection.Count > 1 || 
                        (ourArticle.ControlViewCollection.Count == 1 && 
                        ourArticle.ControlViewCollection[0].IxnelixControl != IxnelixArticle.NewControlsControl)) 
                    {
                        aceSplitterPanel.InternalClearAll();
                        ourArticle.ShowPin = (Mode == PanelMode.DrawnPanel);
                        ourArticle.AddArticle(article);
                        Active = true;
                        OnStatusChanged();
                        return;
                    }
                }
            }
            // An empty target, or one that holds only the placeholder view, has its content
            // replaced by the moved article. The source is cleared first so the article is
            // detached from it before it is re-added here.
            aceSplitterPanel.InternalClearAll();
            article.ShowPin = (Mode == PanelMode.DrawnPanel);
            Control = article;
            Active = true;
            OnStatusChanged();
        }

        /// <summary>
        /// Null input and split panels are ignored. With existing article content, both articles
        /// get the pin setting for this mode and are merged; otherwise the article becomes the
        /// content. Either way the panel becomes active and StatusChanged is raised.
        /// </summary>
        internal void InternalAddArticle(IxnelixArticle aceArticle) {
            if(aceArticle == null) return;
            if (Status == PanelStatus.Splitted) return;
            if(Status == PanelStatus.ContainsControl) {
                IxnelixArticle ourArticle = Control as IxnelixArticle;
                if (ourArticle != null) {
                    ourArticle.ShowPin = (Mode == PanelMode.DrawnPanel);
                    aceArticle.ShowPin = (Mode == PanelMode.DrawnPanel);
                    ourArticle.AddArticle(aceArticle);
                    Active = true;
                    OnStatusChanged();
                    return;
                }
            }
            Control = aceArticle;
            Active = true;
            OnStatusChanged();
        }

        /// <summary>
        /// p is in screen coordinates. The method needs a selected zone and a notebook at p. With a
        /// single page that page is used, otherwise the selected page, and the point is converted
        /// into that page's mesh before the mesh's hit test.
        /// </summary>
        public static IxnelixSplitterPanel GetIxnelixSplitterPanel(Point p) {
            IxnelixZone selectedZone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            if (selectedZone == null) return null;
            IxnelixNotebook book = IxnelixControlHelper.GetNotebook(p);
            if (book == null) return null; 
            IxnelixPage selectedPage;
            if (book.PageViewCollection.Count == 1) {
                selectedPage = book.PageViewCollection[0].IxnelixPage;
            }
            else {
                selectedPage = book.PageViewCollection.SelectedPageView.IxnelixPage;
            }
            IxnelixMesh selectedMesh = selectedPage.IxnelixMesh;
            Point localPoint = selectedMesh.PointToClient(p);
            return selectedMesh.IxnelixSplitterPanelAtPoint(localPoint);
        }


        /// <summary>
        /// OnPaint draws nothing at all unless this is true.
        /// </summary>
        public bool DisplayBackText {
            get { return m_DisplayBackText; }
            set { m_DisplayBackText = value; }
        }

        /// <summary>
        /// A panel that is not split yields only itself. A MultiSplitter, which always reports
        /// Splitted, yields just its direct children, with no deeper recursion.
        /// </summary>
        public IEnumerator GetEnumerator() {
            if(Status != PanelStatus.Splitted) yield return this;
            MultiSplitter ms = this as MultiSplitter;
            if(ms == null) yield break;
            foreach(IxnelixSplitterPanel panel in ms.Children) {
                yield return panel;
            }
        }

        /// <summary>
        /// Centres the measured text in the client area. The text is black on a background with
        /// brightness above 0.5 and white otherwise, so the light ControlLightLight gets black
        /// text.
        /// </summary>
        private void DrawInfoText(Graphics g, string infoText, Font f) {
            SizeF s = g.MeasureString(infoText, f);
            float x = (ClientRectangle.Width - s.Width)/2;
            float y = (ClientRectangle.Height - s.Height) /2;
            float bright = this.BackColor.GetBrightness();
            Color c = bright > 0.5F ? Color.Black : Color.White;
            using(Brush backBrush = new SolidBrush(c)) {
                g.DrawString(infoText, f, backBrush, new PointF(x, y));
            }
        }

        /// <summary>
        /// Does nothing when splitters are off or DisplayBackText is false. Otherwise it fills the
        /// background, and draws the info text only when the parent splitter holds a single panel.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            if(!IxnelixGui.AllowSplitters || !DisplayBackText) return;
            using(Brush back = new SolidBrush(BackColor)) {
                e.Graphics.FillRectangle(back, ClientRectangle);
                    MultiSplitter ms = Parent as MultiSplitter;
                    if (ms != null && ms.IxnelixPanelCollection.Count == 1) {
                        DrawInfoText(e.Graphics, IxnelixGui.SplitterPanelInfoText, SystemFonts.StatusFont);
                    }
            }
        }

        private bool CanPaste {
            get { return IxnelixControlHelper.CanPaste(); }
        }
        
        
        /// <summary>
        /// path is relative to the Templates folder, with an empty string meaning the root. Files
        /// are taken from last to first, at most MaxMenuItems of them. For example, with path News
        /// and files a, b, the first item is b, named b1, with the command
        /// OpenTemplate(News\b.template). The index suffix keeps Name distinct when texts are
        /// equal.
        /// </summary>
        private static AocMenuInfoList GetUserTemplatesMenuFromTemplatesPath(string path) {
            string templatesDir = "Templates";
            if (path != "") templatesDir = Path.Combine(templatesDir, path);
            AocMenuInfoList retval = new AocMenuInfoList();
            var files = AceFile.Instance.GetUserFiles(null, true, templatesDir, "*.template");
            for (int i = files.Count - 1, j = 0; i >= 0 && j < MaxMenuItems; i--, j++) {
                AocMenuInfo mi = new AocMenuInfo();
                string name = files[i].Name;
                mi.Text = Path.GetFileNameWithoutExtension(name);
                mi.Name = mi.Text + i;
                mi.Command = String.Format("OpenTemplate({0})", Path.Combine(path, name));
                retval.Add(mi);
            }
            return retval;
        }

       
        /// <summary>
        /// The cap is counted separately for subfolder entries and for files, so one level can list
        /// up to twice this many items.
        /// </summary>
        private static int MaxMenuItems = 10;
        /// <summary>
        /// Builds one menu level and recurses into subfolders, returning null if the folder is
        /// missing. Subfolder entries come first, followed by this folder's templates.
        /// </summary>
        public static AocMenuInfoList GetUserTemplatesMenuInfo(string basedir = "") {
            string templatesDirPath = Path.Combine(AceFile.Instance.UserAppData, "Templates");
            string path = templatesDirPath;
            if (basedir != "") path = Path.Combine(templatesDirPath, basedir);
            if (!Directory.Exists(path)) return null;
            string[] dirs = Directory.GetDirectories(path);
            AocMenuInfoList retval = new AocMenuInfoList();
            for (int i = 0, j = 0; i < dirs.Length && j < MaxMenuItems; i++) {
                // Stripping the root path and one leading backslash gives a path relative to the
                // root. For example, with root R, the directory R\News\Sport becomes News\Sport,
                // and its display text is the last segment, Sport.
                string subDir = dirs[i].Replace(templatesDirPath, "");
                // [\\/]: for Mono, whose paths are separated by "/".
                subDir = System.Text.RegularExpressions.Regex.Replace(subDir, "^[\\\\/]", "");
                // The underscore check looks at the whole relative path, so it matches folders
                // directly under the root whose names start with an underscore.
                if (subDir == "" || subDir.StartsWith("_")) continue;
                AocMenuInfo mi = new AocMenuInfo();
                mi.Name = subDir + i;
                mi.Text = System.Text.RegularExpressions.Regex.Replace(subDir, @"^.*[\\/]", "" );
                mi.Command = "";
                // Folders that have no entries after recursion are skipped and do not count toward
                // the cap, because j only increases when an entry is added.
                AocMenuInfoList subMenus = GetUserTemplatesMenuInfo(subDir);
                if (subMenus == null || subMenus.Count == 0) continue;
                mi.Items.AddRange(subMenus);
                retval.Add(mi);
                j++;
            }
            AocMenuInfoList templatesIfHere = GetUserTemplatesMenuFromTemplatesPath(basedir);
            retval.AddRange(templatesIfHere);
            return retval;
        }


        /// <summary>
        /// name, text and command are always present. The other keys are added only when their
        /// value differs from an empty string, items only when the list is non-empty, and call only
        /// for an AocAutoMenuInfo. items holds the child list itself, not converted dictionaries.
        /// </summary>
        public static Dictionary<string, object> MenuInfoToDictionary(AocMenuInfo mi) {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d.Add("name", mi.Name);
            d.Add("text", mi.Text);
            d.Add("command", mi.Command);
            if (mi.Image != "") d.Add("image", mi.Image);
            if (mi.Enabled != "") d.Add("enabled", mi.Enabled);
            if (mi.Checked != "") d.Add("checked", mi.Checked);
            if (mi.Available != "") d.Add("available", mi.Available);
            if (mi.Items.Count > 0) d.Add("items", mi.Items);
            var ami = mi as AocAutoMenuInfo;
            if (ami != null && ami.Call != "") d.Add("call", ami.Call);
            return d;
        }


        /// <summary>
        /// Only the top-level entries are converted. A missing Templates folder gives an empty
        /// list, not null.
        /// </summary>
        public static AocAttribsList GetUserTemplateMenus() {
            AocAttribsList result = new AocAttribsList();
            AocMenuInfoList umi = GetUserTemplatesMenuInfo("");
            if (umi != null)
                for (int i = 0; i < umi.Count; i++) {
                    Dictionary<string, object> d = MenuInfoToDictionary(umi[i]);
                    result.Add(d);
                }
            return result;
        }


        /// <summary>
        /// Shows the Main menu component with this panel as the target object. Clicks are routed
        /// back to MenuClick.
        /// </summary>
        public void ShowMenu(Control c, Point at) {
            ShowMenu(c, this, "Main", at);
        }

        /// <summary>
        /// Dispatches a menu command. Commands that need a mesh are silently ignored when there is
        /// none, and commands that do not match any case go to the application's MenuCommand.
        /// </summary>
        public void MenuClick(string component, string cmd, string parm) {
            IxnelixMesh mesh = IxnelixMesh.GetMesh(this);

            switch (cmd) {
                case "OpenTemplate":
                case "NewControl":
                case "OpenFloatingTemplate":
                case "NewFloatingControl":
                    // The four open commands share one path and differ only in two flags. A
                    // template command first tries to load an article template, and falls back to
                    // OpenNewControlFromMenu when that fails.
                    bool fromTemplate = cmd == "OpenTemplate" || cmd == "OpenFloatingTemplate";
                    bool openFloating = cmd == "OpenFloatingTemplate" || cmd == "NewFloatingControl";
                    if (fromTemplate && TryOpenArticleTemplate(parm, openFloating)) break;
                    OpenNewControlFromMenu(this, parm, null, fromTemplate, openFloating);
                    break;

                case "BrowseTemplate":
                    BrowseForTemplate(this);
                    break;

                case "PasteControl":
                    IxnelixControlHelper.PasteControl(this);
                    break;
                case "SplitHorizontal":
                    if (mesh != null) mesh.StartHorizontalSplitting();
                    break;
                case "SplitVertical":
                    if (mesh != null) mesh.StartVerticalSplitting();
                    break;
                case "OpenFrameWindow":
                    if (mesh != null) mesh.OpenNewFrameWindow();
                    break;
                case "ArrangeFrameWindow":
                    if (mesh != null) mesh.ArrangeFrameWindows();
                    break;
                case "TileFrameWindows":
                    TileDirection tileDirection;
                    // A parameter that does not parse as a TileDirection leaves the frame windows
                    // as they are.
                    if (Enum.TryParse(parm, out tileDirection)) {
                        if (mesh != null) mesh.TileFrameWindows(tileDirection);
                    } 
                    break;
                case "Style":
                    IxnelixGui.Application.ShowStyleDialog(this);
                    break;
                case "Properties":
                    IxnelixGui.Application.ShowPropertiesForObject(this);
                    break;
                default:
                    IxnelixGui.Application.MenuCommand(this, cmd, parm);
                    break;
            }
        }

            /// <summary>
            /// For a docked template, the panel's current article is used, or a new one that is
            /// put in an empty panel; a file that is not an article template returns false and
            /// MenuClick falls back. For a floating template a new article is created and opened
            /// on the mesh, returning false when there is no mesh. Captions and any data parsed
            /// from the parameter are applied at the end.
            /// </summary>
            private bool TryOpenArticleTemplate(string parm, bool openFloating) {

                string controlSrc, userCaption, tabCaption;
                IDataObject data = null;
                ParseOpenCommandParameters(parm, out controlSrc, out userCaption, out tabCaption, ref data); 
                IxnelixArticle a;
                if (openFloating) {
                    a = new IxnelixArticle();
                } else {
                    a = Control as IxnelixArticle;
                    if (a == null && Status == PanelStatus.Empty) a = new IxnelixArticle();
                }
                if (a == null || !a.LoadArticleTemplate(controlSrc, openFloating)) return false;

                if (openFloating) {
                    IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
                    if (mesh == null) return false;
                    IxnelixNotebook.OpenFloatingArticle(mesh, a, true);
                } else if (Status == PanelStatus.Empty) {
                    Control = a;
                }

                a.SetOpenCommandProperties(userCaption, tabCaption, data);
                return true;
            }

        /// <summary>
        /// Shows the named menu component with this panel as the target, routing clicks to
        /// MenuClick.
        /// </summary>
        public virtual void ShowMenu(string component, Point at) {
            AocMenuManager.Instance.ShowMenu(this, component, at, MenuClick);
        }

        public virtual void ShowMenu(Control c, object obj, string component, Point at) {
            AocMenuManager.Instance.ShowMenu(c, obj, component, at, MenuClick);
        }

        /// <summary>
        /// Templates are found through AceFile.FindFile under Templates; a missing file or a load
        /// exception is logged and gives null. Plain controls are looked up by name in the controls
        /// manager. Data supplied by the caller is kept; otherwise extra text in the parameter
        /// becomes the data.
        /// </summary>
        public static IIxnelixControl OpenNewControlFromMenu(IxnelixSplitterPanel panel, string parm, 
            IDataObject data, bool fromTemplate, bool openFloating = false) {
            string controlSrc, userCaption, tabCaption; //can be the template name here
            ParseOpenCommandParameters(parm, out controlSrc, out userCaption, out tabCaption, ref data); 

            IIxnelixControl retval = null;
            if (fromTemplate) {
                string templateFile = AceFile.Instance.FindFile(null, controlSrc, "Templates");

                if (templateFile == null) {
                    Logger.WriteInfo("Template file {0} is not found", controlSrc);
                    return null;
                }

                IxnelixObjectTemplate template = null;
                try {
                    template = IxnelixObjectTemplate.Load(templateFile);
                }
                catch (Exception ex) {
                    Logger.WriteInfo("Failed to load template from {0}. {1}", templateFile, ex.Message);
                    return null;
                }

                retval = OpenNewTemplate(panel, template, data, userCaption, openFloating);
                                
            }
            else {
                var desc = IxnelixGui.Application.AceControlsManager
                                .GetIxnelixControlDescription(controlSrc);
                if (desc == null) {
                    Logger.WriteInfo("Control {0} is not found", controlSrc);
                    return null;
                }

                retval = OpenNewControl(panel, desc, data, userCaption, openFloating);
            }
            // The tab caption goes to the control's view after the control has been created, and
            // only if a view is found.
            if (!String.IsNullOrEmpty(tabCaption) && retval != null) {
                var cv = IxnelixControlView.GetIxnelixControlView(retval);
                if (cv != null) cv.Caption = tabCaption;
            }
            return retval;
        }

        /// <summary>
        /// The first comma piece, trimmed, is the source, and the text after the first comma is the
        /// data. For example, "Ctrl,abc" gives controlSrc "Ctrl" and data "abc", with both captions
        /// left null.
        /// </summary>
        public static void ParseOpenCommandParameters(string parm, out string controlSrc, out string userCaption, 
            out string tabCaption, ref IDataObject data) {
            string[] ps = parm.Split(new[] { ',' });
            int parms = ps.Length;
            controlSrc = parm;
            userCaption = null;
            tabCaption = null;
            string data_parm = "";
            if (parms > 0) controlSrc = ps[0].Trim();
            if (parms > 1) data_parm = parm.Remove(0, controlSrc.Length + 1);
            // With three or more pieces, if data_parm matches the pattern, rx.Pre becomes the data
            // and rx.D1 the caption text. That text is split on commas into the user caption and
            // an optional tab caption, and single quotes are removed from both.
            if (parms > 2 && data_parm == (rx)@",\s*('.*')$") {
                // userCaption, tabCaption are sent
                data_parm = rx.Pre;
                userCaption = rx.D1;
                string[] cp = userCaption.Split(new[] { ',' });
                if (cp.Length > 1) {
                    userCaption = cp[0];
                    tabCaption = cp[1];
                }
                userCaption = userCaption.Replace("'", "");
                if (!String.IsNullOrEmpty(tabCaption)) tabCaption = tabCaption.Replace("'", "");
            }
            // Data passed in by the caller takes precedence. A new DataObject holding the text
            // under the key Cluster is created only when none was given and the text is non-empty.
            if (data == null && !String.IsNullOrEmpty(data_parm)) {
                data = new DataObject();
                data.SetData("Cluster", data_parm);
            }
        }

        /// <summary>
        /// Loads into the current article, or into a new one when there is none. Only when the
        /// panel was empty is the loaded article installed and made the mesh's active panel. A
        /// failed load returns false and leaves the panel as it was.
        /// </summary>
        public bool LoadArticleFromFile(string fileName, string directory) {
            IxnelixArticle ma = Control as IxnelixArticle;
            if (ma == null) ma = new IxnelixArticle();
            if (!ma.LoadArticleFromFile(fileName, directory, false)) return false;
            if (Status == PanelStatus.Empty) {
                Control = ma;
                IxnelixMesh mesh = IxnelixMesh.GetMesh(this);
                if (mesh != null) {
                    mesh.ActivePanel = this;
                }
            }
            return true;
        }

        /// <summary>
        /// Makes sure the user Templates folder exists and opens a file dialog there;
        /// RestoreDirectory puts the process's current directory back afterwards. The chosen file
        /// is first tried as an article file. If that fails it is loaded as an object template, and
        /// a failure there shows an error box.
        /// </summary>
        public static void BrowseForTemplate(IxnelixSplitterPanel panel) {
            AceFile.Instance.CreateUserFolder(null, "Templates");
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "Template files (*.template)|*.template|All files (*.*)|*.*";
            fd.InitialDirectory = Path.Combine(AceFile.Instance.UserAppData, "Templates");
            fd.Title = "בחר קובץ";
            fd.FilterIndex = 0;
            fd.RestoreDirectory = true;
            var dialogResult = fd.ShowDialog();
            if (dialogResult != DialogResult.OK) return;
            string fileName = fd.FileName;
            IxnelixArticle article = null;
            if (panel != null) article = panel.Control as IxnelixArticle;
            if (article == null) article = new IxnelixArticle();
            if (article.LoadArticleFromFile(fileName, null, false)) {
                // An article loaded into a new article object is installed only when the panel is
                // empty.
                if (panel != null && panel.Status == PanelStatus.Empty) {
                    panel.Control = article;
                    IxnelixMesh mesh = IxnelixMesh.GetMesh(panel);
                    if (mesh != null) {
                        mesh.ActivePanel = panel;
                    }
                }
                return;
            }

            IxnelixObjectTemplate template = null;
            bool success = true;
            try {
                template = IxnelixObjectTemplate.Load(fileName);
                success = !(template == null);
            }
            catch (Exception ex) {
                success = false;
                Logger.WriteInfo("Failed to load template from {0}. {1}", fileName, ex.Message);
            }
            if (!success) {
                AceMessageBox.Show("שגיאה", "לא ניתן לפתוח את הקובץ {0}", fileName);
                return;
            }
            // With no caption and no data, the template is opened floating if panel is null, and
            // otherwise docked in the panel.
            OpenNewTemplate(panel, template, null, null);
        }


        /// <summary>
        /// Passes Rectangle.Empty, so a floating control gets the default size.
        /// </summary>
        public static IIxnelixControl OpenNewTemplate(IxnelixSplitterPanel panel, IxnelixObjectTemplate aceObjectTemplate, IDataObject data, string userCaption,
            bool openFloating = false) {
           return OpenNewTemplate(panel, aceObjectTemplate, data, userCaption, openFloating, Rectangle.Empty);
        }

        /// <summary>
        /// A null template, or an instance that is not an IIxnelixControl, gives null. The control
        /// records its template file name, with a trailing "!" when IsSysPath is false for the
        /// template's path, plus the file's last write time when the file exists. Dirty is then
        /// cleared before the control is opened.
        /// </summary>
        public static IIxnelixControl OpenNewTemplate(IxnelixSplitterPanel panel, IxnelixObjectTemplate aceObjectTemplate, IDataObject data, string userCaption,
            bool openFloating, Rectangle bounds) {
            if(aceObjectTemplate == null) {
                return null;
            }
            IIxnelixControl retval = aceObjectTemplate.CreateInstance(null) as IIxnelixControl;
            if (retval == null) {
                Logger.WriteError("Failed to create control from template {0}", aceObjectTemplate.Name);
                return null;
            }
            if (!String.IsNullOrEmpty(userCaption)) {
                retval.UserCaption = userCaption;
            }
            retval.TemplateFile = aceObjectTemplate.TemplateFileName;
            if (!AceFile.Instance.IsSysPath(aceObjectTemplate.TemplatePath)) {
                retval.TemplateFile += "!";
            }
            if (File.Exists(aceObjectTemplate.TemplatePath)) {
                retval.TemplateTime = File.GetLastWriteTime(aceObjectTemplate.TemplatePath);
            }
            retval.Dirty = false;
            return OpenNewIxnelixControl(panel, retval, data, openFloating, bounds);
        }

        /// <summary>
        /// Builds the control from its description. The user caption is applied only when it is not
        /// null; a null control gives null from OpenNewIxnelixControl.
        /// </summary>
        public static IIxnelixControl OpenNewControl(IxnelixSplitterPanel panel, IxnelixControlDescription desc, IDataObject data, string userCaption,
            bool openFloating = false) {
                if (desc == null) return null;
                IIxnelixControl retval = desc.CreateControl();
                if (desc.ToolStripVisible) IxnelixControlHelper.SetToolStripVisible(retval);
                if (retval != null && userCaption != null) retval.UserCaption = userCaption;

                return OpenNewIxnelixControl(panel, retval, data, openFloating, Rectangle.Empty);
        }

        /// <summary>
        /// The control opens floating when that was asked for, when there is no panel, or when the
        /// panel already has content and Shift is held. Otherwise it is added to the panel and
        /// marked active. In both cases ControlCreatedByUser is then raised.
        /// </summary>
        public static IIxnelixControl OpenNewIxnelixControl(IxnelixSplitterPanel panel, IIxnelixControl ixnelixControl, IDataObject data, bool openFloating, Rectangle bounds) {
            if(ixnelixControl == null) return null;
            openFloating = openFloating || panel == null;
            if (openFloating || panel.Status == PanelStatus.ContainsControl && 
                (ModifierKeys & Keys.Shift) != 0) {

                OpenFloatingControl(panel, ixnelixControl, bounds);

             } else {
                panel.InternalAddControl(ixnelixControl);
                ixnelixControl.ActiveStatus=true;
            }
            ixnelixControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlCreatedByUser));
            // Passes the data to the control as if it had been dropped: its non-public instance
            // OnDragDrop is found and called by reflection with synthetic DragEventArgs
            // (coordinates 0, effect None). A control without that method gets nothing.
            if (data != null) {
                MethodInfo mi = ixnelixControl.GetType().GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
                if (mi != null) {
                    DragEventArgs dea = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                    mi.Invoke(ixnelixControl, new object[] { dea });
                }
            }
            return ixnelixControl;
        }


        /// <summary>
        /// A mutable static size, applied whenever a floating control is opened with an empty
        /// bounds size.
        /// </summary>
        public static Size DefaultFloatControlSize = new Size(605, 400);

        /// <summary>
        /// Only the size gets a default value. The location stays as given, which is (0, 0) for
        /// Rectangle.Empty.
        /// </summary>
        private static void OpenFloatingControl(IxnelixSplitterPanel panel, IIxnelixControl ixnelixControl, Rectangle bounds) {
            if (bounds.Size == Size.Empty) bounds.Size = DefaultFloatControlSize;
            IxnelixControlHelper.OpenFloatingControl(ixnelixControl, bounds);
        }
    }
    #endregion
}
