/*
 * A bordered floating frame control that hosts one splitter panel, inset by the border widths, and
 * lets the user drag it to move or resize it. A left press picks resize or move flags and arms a
 * 20 ms timer. Each mouse move stores the latest point, and the timer tick passes that point to
 * mouseMoving. mouseMoving repositions or resizes the frame, highlights an empty splitter panel as
 * a landing target, and can re-parent the frame into another mesh under the cursor. On release, a
 * move that ends over a landing panel hands the hosted article to that panel and closes the frame.
 * Each instance registers with IxnelixFrameWinManager when it is constructed and unregisters in
 * Close or in Dispose.
 */
namespace Solvelin.Ace.UI
{
    using System.Runtime.InteropServices;
    using System.Drawing.Drawing2D;
    using System.Collections;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Solvelin.Ace.UI;
    using Aocache= Solvelin.Ace;
    using Solvelin.Ace.Util;
    using Solvelin.Ace.Containers.Collections;
    using Solvelin.Ace.Elementing;
    using System.Collections.Generic;

    public class IxnelixFrameWin : UserControl, IIxnelixObject, ISaveable, ICloneable
    {
        public event EventHandler AfterBringToFront;
        public static IxnelixFrameWin GetAceFrameWin(Control c)
        {
            return Util.Window.GetParent<IxnelixFrameWin>(c);            

        }

        /// <summary>
        /// An article resolves to a frame only through the exact chain frame, then splitter panel,
        /// then article; any other parent chain returns null.
        /// </summary>
        public static IxnelixFrameWin GetAceFrameWin(IxnelixArticle a)
        {
            if (a == null) return null;
            IxnelixSplitterPanel panel = a.Parent as IxnelixSplitterPanel;
            if (panel == null) return null;
            return panel.Parent as IxnelixFrameWin;
        }

        private bool m_IsDetails;
        private bool m_PlsCloseAll;

        [SaveableAttribute]
        public bool IsDetails
        {
            get
            {
                return m_IsDetails;
            }
            // Turning details on also forces PlsCloseAll on, but turning it off leaves PlsCloseAll
            // as it was.
            set
            {

                m_IsDetails = value;
                if (value)
                {
                    m_PlsCloseAll = true;
                }
            }
        }

        /// <summary>
        /// The selected control of the hosted article decides; with no article or no selected
        /// control the frame counts as closable, which is what the manager's auto-close check
        /// reads.
        /// </summary>
        public bool AllowAutoClose
        {
            get
            {
                IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
                if (ma != null)
                {
                    IIxnelixControl ctrl = ma.GetSelectedControl();
                    if (ctrl != null) return ctrl.AllowAutoClose;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Details frames always report OnTop; otherwise the control in the article's current view
        /// decides, with Regular as the fallback when the panel, article or view is missing.
        /// </summary>
        public FrameWinTilePos TilePosition
        {
            get
            {
                if (m_IsDetails)
                {
                    return FrameWinTilePos.OnTop;
                }
                else
                {
                    if (this.IxnelixSplitterPanel == null)
                    {
                        return FrameWinTilePos.Regular;
                    }
    
                    IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
                    if (ma == null || ma.CurrentControlView == null)
                    {
                        return FrameWinTilePos.Regular;
                    }
                    return ma.CurrentControlView.IxnelixControl.TilePosition;
    
                }
            }
        }
        
        [SaveableAttribute]
        public bool PlsCloseAll
        {
            get
            {
                return m_PlsCloseAll;
            }
            set
            {
                m_PlsCloseAll = value;
            }
        }

        /// <summary>
        /// The timer acts as one-shot: it is stopped on entry and restarted only by the next mouse
        /// move or by the wait branch below. A pending destination is applied and then cleared, so
        /// the same point is never applied twice.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            m_Timer.Stop();
            if (m_Destination != Point.Empty)
            {
                mouseMoving(m_Destination);
            }
            else if (m_ResizeFlags != 0)
            {
                // Capture is taken only after the cursor has left the screen point of the press;
                // until then the timer is restarted, so it keeps polling every 20 ms.
                if (m_ButtonDownPoint.X != Cursor.Position.X || m_ButtonDownPoint.Y != Cursor.Position.Y)
                {
                    this.Capture = true;
                }
                else if (m_Timer != null)
                {
                    m_Timer.Start();
                }
            }

            m_Destination = Point.Empty;
        }


        /// <summary>
        /// The single splitter panel hosted by this frame, created with the frame and disposed in
        /// Close.
        /// </summary>
        private IxnelixSplitterPanel m_Panel = new IxnelixSplitterPanel();

        [AceObject]
        [SaveableAttribute]
        public IxnelixSplitterPanel IxnelixSplitterPanel
        {
            get
            {
                return m_Panel;
            }
        }
        /// <summary>
        /// Cleared when the frame is moved into another mesh in CheckMeshCrossing.
        /// </summary>
        private string m_SourcePanelId = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [SaveableAttribute]
        public string SourcePanelId
        {
            get
            {
                return m_SourcePanelId;
            }
            set
            {
                m_SourcePanelId = value;
            }
        }

        /// <summary>
        /// m_Destination holds the last client point from OnMouseMove that is waiting for the
        /// timer, and Empty means nothing is pending; m_ButtonDownPoint is the screen cursor
        /// position at the press.
        /// </summary>
        private Point m_Destination = Point.Empty;
        private Point m_ButtonDownPoint = Point.Empty;

        private const short SWP_NOMOVE = 0X2;
        private const short SWP_NOSIZE = 1;
        private const short SWP_NOZORDER = 0X4;
        private const int SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        /// <summary>
        /// Lower bounds in pixels that the resize code in mouseMoving keeps for width and height.
        /// </summary>
        private const int minWidth = 90;
        private const int minHeight = 50;
        
        /// <summary>
        /// InMove stands alone for a drag, while the resize bits combine for corners, for example
        /// ResizeBottom | ResizeRight = 0x8 | 0x2 = 0xA.
        /// </summary>
        private const int InMove = 0x1;
        private const int ResizeRight = 0x2;
        private const int ResizeLeft = 0x4;
        private const int ResizeBottom = 0x8;
        private const int ResizeTop = 0x10;
        /// <summary>
        /// GetFlags treats a band three times these widths (15 px) as the grab zone, and
        /// SetPanelDimensions insets the panel by them; m_BorderWidth is only the painted ring in
        /// OnPaint.
        /// </summary>
        private static int m_TopWidth = 5;
        private static int m_SideWidth = 5;
        private static int m_BottomWidth = 5;
        private static int m_BorderWidth = 2;
        
        private const int HotWidth = 90;
        /// <summary>
        /// Only the top HotHeight pixels of an empty panel are a drop target, and a panel narrower
        /// than MinLandingWidth or shorter than MinLandingHeight is refused.
        /// </summary>
        private const int HotHeight = 33;
        private const int MinLandingWidth = 100;
        private const int MinLandingHeight = 100;

        /// <summary>
        /// The mesh that contains the frame; it is looked up lazily from the panel and replaced
        /// when the frame crosses into another mesh, and mouseMoving clamps against it when
        /// crossings are off.
        /// </summary>
        private IxnelixMesh m_Mesh;

        public IxnelixFrameWin()
        {

            // UserPaint with AllPaintingInWmPaint, together with the empty OnPaintBackground,
            // means OnPaint draws the whole surface.
            this.SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SuspendLayout();
            Margin = Padding.Empty;
            m_Panel.Margin = Padding.Empty;
            
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "AceFrame";
            Size = new Size(588, 380);
            

            // Size must be set first because the panel is sized from it: 588 - 2*5 = 578 wide and
            // 380 - 5 - 5 = 370 high, placed at (5, 5).
            SetPanelDimensions();
            m_Panel.MouseDown += new MouseEventHandler(Panel_MouseDown);
            Controls.Add(m_Panel);
            m_Panel.Active = true;
            ResumeLayout(false);
            PerformLayout();
            
            // The timer is created but not started; OnLeftMouseDown and OnMouseMove start it.
            m_Timer = new Timer();
            m_Timer.Tick += new EventHandler(Timer_Tick);
            m_Timer.Interval = 20;

            // Creating a frame while inside-parent maximize is active restores the maximized
            // control first.
            if (IxnelixGui.MaximizeMode == MaximizeType.InsideParent)
            {
                if (IxnelixGui.MaximizedControl != null)
                {
                    IxnelixGui.RestoreMaximizedIxnelixControl();
                }
            }

            IxnelixFrameWinManager.Instance.Register(this);
        }

        private int m_ResizeFlags;
        private Timer m_Timer;
        /// <summary>
        /// The frame is raised, then the mesh reasserts its z-order, the panel is marked active and
        /// AfterBringToFront fires, which is what the manager listens to. If no mesh can be found,
        /// the method returns after BringToFront without activating the panel or raising the event.
        /// </summary>
        public void BringToFrontGently()
        {
            this.BringToFront();
            
            if (m_Mesh == null)
            {
                m_Mesh = IxnelixMesh.GetMesh(m_Panel);
            }
            if (m_Mesh == null) return;
            m_Mesh.AssureZOrder();
            
            m_Panel.Active = true;
            OnAfterBringToFront(EventArgs.Empty);
        }

        private void Panel_MouseDown(object sender, MouseEventArgs e)
        {
            BringToFrontGently();
        }

        /// <summary>
        /// Starts a pure move from a forwarded left press, skipping the border hit test that
        /// OnMouseDown performs.
        /// </summary>
        public void FireMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            m_ResizeFlags = InMove;
            OnLeftMouseDown(e.Location);

        }

        public void FireMouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        public void FireMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        protected virtual void OnAfterBringToFront(EventArgs e)
        {
            if (AfterBringToFront != null) AfterBringToFront(this, e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseDown(e);
                return;
            }

            m_ResizeFlags = GetFlags(e.Location);

            OnLeftMouseDown(e.Location);

        }

        /// <summary>
        /// The landing highlight is cleared first so that a new gesture starts clean. m_StartPt is
        /// the grab offset inside the frame. m_DeltaX and m_DeltaY are the distances from the press
        /// to the right and bottom edges, so a right or bottom resize keeps that gap. For example,
        /// width 300 and a press at x = 295 give DeltaX = 5; a cursor later at parent x = 400 with
        /// newLeft = 100 gives width 400 - 100 + 5 = 305.
        /// </summary>
        private void OnLeftMouseDown(Point p)
        {
            LandingPanel = null;
            if (m_ResizeFlags != 0)
            {
                m_Destination = Point.Empty;
                m_ButtonDownPoint = Cursor.Position;
                m_Timer.Start();
            }
            m_StartPt.X = p.X;
            m_StartPt.Y = p.Y;
            m_DeltaY = this.Height - p.Y;
            m_DeltaX = this.Width - p.X;
            BringToFrontGently();
        }

        /// <summary>
        /// Returns 0 when this frame holds the maximized control, which disables resizing.
        /// Otherwise each edge within three times its width sets its bit. On a 300x200 frame, (295,
        /// 100) gives ResizeRight because 300 - 295 = 5 &lt; 15, and (5, 5) gives ResizeTop |
        /// ResizeLeft.
        /// </summary>
        private int GetFlags(Point p)
        {
            int ret = 0;
            
            if (IxnelixFrameWin.GetAceFrameWin(IxnelixGui.MaximizedControl as Control) == this)
            {
                return ret;
            }
            if (p.Y < 3 * m_TopWidth)
            {
                ret |= ResizeTop;
            }
            if (this.Height - p.Y < 3 * m_BottomWidth)
            {
                ret |= ResizeBottom;
            }
            if (this.Width - p.X < 3 * m_SideWidth)
            {
                ret |= ResizeRight;
                if ((ret & InMove) != 0)
                {
                    ret &= ~InMove;
                    ret |= ResizeTop;
                }
            }
            if (p.X < 3 * m_SideWidth)
            {
                ret |= ResizeLeft;
                if ((ret & InMove) != 0)
                {
                    ret &= ~InMove;
                    ret |= ResizeTop;
                }
            }
            return ret;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Point pt = this.PointToClient(Control.MousePosition);
            SetCursor(pt);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Cursor = Cursors.Default;

        }

        /// <summary>
        /// A single edge gets a one-axis cursor, and the two diagonal pairs get the matching
        /// diagonal cursors; any other value, including 0, gets the default cursor.
        /// </summary>
        private void SetCursor(Point pt)
        {
            int ret = GetFlags(pt);
            if (ret == ResizeRight || ret == ResizeLeft)
            {
                this.Cursor = Cursors.SizeWE;
            }
            else if (ret == ResizeBottom || ret == ResizeTop)
            {
                this.Cursor = Cursors.SizeNS;
            }
            else if (ret == (ResizeBottom | ResizeRight) || ret == (ResizeLeft | ResizeTop))
            {
                this.Cursor = Cursors.SizeNWSE;
            }
            else if (ret == (ResizeTop | ResizeRight) || ret == (ResizeLeft | ResizeBottom))
            {
                this.Cursor = Cursors.SizeNESW;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only the latest point is kept, so several move events between ticks result in a single
        /// update when the timer fires.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_ResizeFlags != 0)
            {
                m_Destination = e.Location;
                m_Timer.Start();
            }
        }

        private Point m_StartPt;
        private int m_DeltaY;
        private int m_DeltaX;

        private IxnelixSplitterPanel m_LandingPanel;

        /// <summary>
        /// The setter restores the old panel's saved BackColor before it saves and replaces the new
        /// one's. Reassigning the same panel is ignored so that the highlight colour is never saved
        /// as the original. Clearing through this setter, as OnLeftMouseDown and OnMouseUp do, is
        /// what removes the highlight.
        /// </summary>
        private IxnelixSplitterPanel LandingPanel
        {
            get
            {
                return m_LandingPanel;
            }
            set
            {
                if (value == m_LandingPanel) return;
                if (m_LandingPanel != null)
                {
                    m_LandingPanel.BackColor = m_LandingPanelColor;
                }
                m_LandingPanel = value;
                if (m_LandingPanel != null)
                {
                    m_LandingPanelColor = m_LandingPanel.BackColor;
                    m_LandingPanel.BackColor = SystemColors.ControlLightLight;
                }
            }
        }
        private Color m_LandingPanelColor = Color.Empty;

        /// <summary>
        /// The search runs only when the root splitter is split and the dragged article's control
        /// is neither a NewControlsControl nor barred from splitters. The cursor is taken in mesh
        /// client coordinates, and empty panels are scanned until the first hit.
        /// </summary>
        private void CheckLandingPanel()
        {
            if (m_Mesh == null)
            {
                m_Mesh = IxnelixMesh.GetMesh(m_Panel);
            }
            if (m_Mesh == null) return;
            MultiSplitter spl = m_Mesh.RootPanel;
            
            if (spl == null) return;
            //IF THE ROOT IS NOT EVEN SPLIT, DON'T BOTHER
            if (spl.IxnelixPanelCollection == null || spl.IxnelixPanelCollection.Count == 1) return;
            
            IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
            if (ma == null || ma.CurrentControlView == null) return;
            
            //Don't allow to move other controls into a splitter panel
            if (ma.CurrentControlView.IxnelixControl is NewControlsControl) return;
            //don't allow to move controls that are not allowed in a splitter
            if (!ma.CurrentControlView.IxnelixControl.AllowInSplitter) return;

            Point p = m_Mesh.PointToClient(Cursor.Position);
            IxnelixSplitterPanel panel = null;
            IEnumerator e = spl.GetEmptyPanelsEnumerator();
            while (e.MoveNext())
            {
                IxnelixSplitterPanel aPanel = e.Current as IxnelixSplitterPanel;
                int w = aPanel.Width;
                // A 400x80 panel gives a 400x33 hit strip at its top, but because 80 < 100 it is
                // rejected and no panel is highlighted.
                int h = aPanel.Height > HotHeight ? HotHeight : aPanel.Height;
                int left = aPanel.Left;
                int top = aPanel.Top;
                Rectangle r = new Rectangle(left, top, w, h);
                if (r.Contains(p))
                {
                    if (aPanel.Width < MinLandingWidth || aPanel.Height < MinLandingHeight)
                    {
                        break;
                    }
                    panel = aPanel;
                    break;
                }
            }
            LandingPanel = panel;
        }

        /// <summary>
        /// Nothing happens while the cursor stays inside the current parent mesh. Otherwise the
        /// selected page of each notebook view in the selected zone is checked for a mesh under the
        /// cursor.
        /// </summary>
        private void CheckMeshCrossing()
        {

            IxnelixMesh meshTemp = this.Parent as IxnelixMesh;
            Point pt = Cursor.Position;
            if (meshTemp.RectangleToScreen(meshTemp.DisplayRectangle).Contains(pt))
            {
                return;
            }

            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            
            //Find and move to cross mesh
            foreach (IxnelixNotebookView nv in zone.WindowViewCollection)
            {
                
                IxnelixNotebook note = nv.IxnelixNotebook;
                if (note == null || note.PageViewCollection == null)
                {
                    continue;
                }
                IxnelixPageView pView = note.PageViewCollection.SelectedPageView;
                if (pView == null)
                {
                    continue;
                }
                IxnelixMesh mesh = pView.IxnelixMesh;
                if (mesh == null) continue;
                Rectangle meshBound = mesh.RectangleToScreen(mesh.DisplayRectangle);
                if (meshBound.Contains(pt))
                {
                    // While m_CanDispose is false, a Dispose call during the re-parenting is
                    // ignored. The new location is the cursor minus the grab offset, so the frame
                    // stays under the pointer. The drag state is reset to a pure move, so the
                    // gesture continues in the new mesh.
                    m_CanDispose = false;
                    meshTemp.Controls.Remove(this);
                    meshTemp.Cursor = Cursors.Default;
                    Point p1 = mesh.PointToClient(Cursor.Position);
                    p1.Offset(-m_StartPt.X, -m_StartPt.Y);
                    this.Location = p1;
                    m_Mesh = mesh;
                    mesh.Controls.Add(this);
                    SourcePanelId = string.Empty;
                    m_CanDispose = true;
                    BringToFrontGently();
                    m_Destination = Point.Empty;
                    m_ButtonDownPoint = Point.Empty;
                    m_ResizeFlags = InMove;
                    this.Cursor = Cursors.Default;

                    Form parentForm = this.ParentForm;
                    if (parentForm != null)
                    {
                        parentForm.BringToFront();
                    }
                }
            }
        }


        private bool m_CanDispose = true;
        /// <summary>
        /// When m_CanDispose is false the whole call is skipped, and the flag is then set back to
        /// true, so exactly one call is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_CanDispose)
            {
                if (disposing)
                {
                    IxnelixFrameWinManager.Instance.UnRegister(this);
                }
                base.Dispose(disposing);
            }
            m_CanDispose = true;
        }

        /// <summary>
        /// The destination is in frame client coordinates and is converted through screen
        /// coordinates into parent client coordinates before any bound is computed.
        /// </summary>
        private void mouseMoving(Point dest)
        {
            Point thePoint1 = this.PointToScreen(dest);

            if (this.Parent == null) return;
            Point thePoint2 = this.Parent.PointToClient(thePoint1);

            if (m_ResizeFlags == InMove)
            {
                // A move sets the location to the cursor minus the grab offset, then clamps it:
                // top at least 0, left at least 10 - Width, left at most parent width - 10, and
                // top at most parent height - 5. For example, a width of 300 lets the frame reach
                // x = -290 with 10 px still visible.
                Point p = new Point(thePoint2.X - m_StartPt.X, thePoint2.Y - m_StartPt.Y);

                if (p.Y < 0) p.Y = 0;

                //Allow almost whole frame beyond left border

                int r = -this.Width + 2 * m_SideWidth;

                if (p.X < r) p.X = r;

                if (p.X > this.Parent.Width - 2 * m_SideWidth) p.X = this.Parent.Width - 2 * m_SideWidth;
                if (p.Y > this.Parent.Height - m_BottomWidth) p.Y = this.Parent.Height - m_BottomWidth;
                

                // With crossings off, the frame is kept wholly inside the mesh bounds.
                if (!IxnelixGui.AllowFramewinCrossings)
                {
                    if (p.X > m_Mesh.Right - this.Width)
                        p.X = m_Mesh.Right - this.Width;
                    if (p.X < 0) p.X = 0;

                    if (p.Y > m_Mesh.Bottom - this.Height)
                        p.Y = m_Mesh.Bottom - this.Height;

                    if (p.Y < 0) p.Y = 0;
                }
                this.Location = p;

                this.Cursor = Cursors.Default;
                CheckLandingPanel();
                CheckMeshCrossing();

                return;
            }
            int newLeft = this.Left;
            int newTop = this.Top;
            int newWidth = this.Width;
            int newHeight = this.Height;
            if ((m_ResizeFlags & ResizeLeft) != 0)
            {
                // The left edge follows the cursor minus the grab offset, and the width becomes
                // the old right edge minus the new left. For example, Left 100 and Width 300 with
                // diff = 150 give w = 250; a result under 90 keeps the old width.
                int diff = thePoint2.X - m_StartPt.X;
                int w = this.Width - diff + this.Left;
                if (diff + m_SideWidth > this.Parent.Width)
                {
                    diff = this.Parent.Width - m_SideWidth;
                }
                newLeft = diff;
                if (w >= minWidth)
                {
                    newWidth = w;
                }

                if (!IxnelixGui.AllowFramewinCrossings && newLeft < 0)
                {
                    newLeft = 0;
                    newWidth = this.Right - newLeft;
                }
            }

            if ((m_ResizeFlags & ResizeRight) != 0)
            {
                // The right edge keeps the press gap m_DeltaX, and the new width is accepted only
                // if it is at least 90 and the right edge lies past 5 px.
                int w = thePoint2.X - newLeft + m_DeltaX;
                if (newLeft + w > m_SideWidth && w >= minWidth)
                {
                    newWidth = w;
                }

                if (!IxnelixGui.AllowFramewinCrossings && newLeft + newWidth > m_Mesh.Right)
                {
                    newWidth = m_Mesh.Right - newLeft;
                }
            }



            if ((m_ResizeFlags & ResizeBottom) != 0)
            {
                int h = thePoint2.Y - newTop + m_DeltaY;
                if (h < minHeight)
                {
                    h = minHeight;
                }
                newHeight = h;

                if (!IxnelixGui.AllowFramewinCrossings && this.Top > m_Mesh.Bottom - newHeight)
                    newHeight = m_Mesh.Bottom - this.Top;

            }

            if ((m_ResizeFlags & ResizeTop) != 0)
            {
                // h is the old bottom minus the new top. For example, top 100 and height 200 with
                // t = -20 give h = 320; the t < 0 branch then pins top to 0 and h to 300.
                int t = thePoint2.Y - m_StartPt.Y;
                int h = newHeight - t + newTop;
                if (t < 0)
                {
                    h += t;
                    t = 0;
                }
                if (t > this.Parent.Height - m_TopWidth)
                    t = this.Parent.Height - m_TopWidth;

                if (h < minHeight)
                {
                    h = minHeight;
                }
                newTop = t;
                newHeight = h;

                if (!IxnelixGui.AllowFramewinCrossings && newTop <= 0)
                {
                    newTop = 0;
                    newHeight = this.Bottom;
                }
            }

            // The panel is hidden while the bounds change. Location, Size or Bounds is chosen by
            // whether only the position, only the size, or both changed, and nothing is set when
            // neither changed.
            if (this.Width == newWidth && this.Height == newHeight)
            {
                if (this.Left != newLeft || this.Top != newTop)
                {
                    m_Panel.Visible = false;
                    this.Location = new Point(newLeft, newTop);
                    m_Panel.Visible = true;
                }
                return;
            }
            if (this.Left == newLeft && this.Top == newTop)
            {
                m_Panel.Visible = false;
                this.Size = new Size(newWidth, newHeight);
                m_Panel.Visible = true;
            }
            else
            {
                m_Panel.Visible = false;
                this.Bounds = new Rectangle(newLeft, newTop, newWidth, newHeight);
                m_Panel.Visible = true;
            }

        }

        /// <summary>
        /// The landing panel is read before it is cleared, because clearing restores its colour.
        /// Only a pure move that ends over a landing panel with a hosted article docks. Its current
        /// rectangle is stored as JumpoutRectangle, the article moves to the landing panel, and
        /// this frame closes.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            IxnelixSplitterPanel landing = LandingPanel;
            LandingPanel = null;
            m_Timer.Stop();
            this.Capture = false;
            base.OnMouseUp(e);
            if (m_ResizeFlags != 0)
            {
                if (m_ResizeFlags == InMove)
                {
                    if (landing != null)
                    {
                        IxnelixArticle art = this.IxnelixSplitterPanel.Control as IxnelixArticle;
                        if (art != null)
                        {
                            art.JumpoutRectangle = new Rectangle(Location, Size);
                            landing.MoveArticle(this.IxnelixSplitterPanel);
                            this.Close();
                        }

                    }
                }
                m_ResizeFlags = 0;
            }

        }

        /// <summary>
        /// The whole client area is filled with BackColor, then the area inset by 2 px is filled
        /// with the SplitterPanel draw-style colour, leaving a 2 px ring; for example, 588x380
        /// gives an inner 584x376 at (2, 2).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush b = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(b, this.ClientRectangle);
            }
            Rectangle r = this.ClientRectangle;
            Rectangle r2 = new Rectangle(r.Location, this.ClientRectangle.Size);
            r2.Inflate(-m_BorderWidth, -m_BorderWidth);
            
            
            
            Color c = IxnelixGui.Application.GetDrawStyle("SplitterPanel").BackColor;
            
            using (Brush b = new SolidBrush(c))
            {
                e.Graphics.FillRectangle(b, r2);
            }
        }

        /// <summary>
        /// Background erasing is suppressed because OnPaint paints every pixel.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public event EventHandler Closed;
        
        bool m_Closed = false;
        /// <summary>
        /// m_Closed makes repeat calls no-ops. The timer is stopped and nulled, and the mouse is
        /// released, before the article is closed and the panel disposed. The frame then leaves its
        /// parent, and Closed fires with a null sender.
        /// </summary>
        public void Close()
        {
            if (m_Closed) return;

            m_Closed = true;
            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
            m_Timer = null;
            m_ResizeFlags = 0;
            this.Capture = false;
            IxnelixFrameWinManager.Instance.UnRegister(this);

            m_Panel.MouseDown -= new MouseEventHandler(Panel_MouseDown);
            IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
            if (ma != null)
            {
                ma.Close();
            }
            if (m_Panel != null) m_Panel.Dispose();

            this.Controls.Clear();

            if (this.Parent != null)
            {
                this.Parent.Controls.Remove(this);
            }
            if (Closed != null) Closed(null, EventArgs.Empty);
        }


        private string m_Id;
        /// <summary>
        /// By default the Id is the type's full name and the hash code joined by a dot, built on
        /// first read; the protected internal setter overrides it.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                {
                    m_Id = string.Format("{0}.{1}", this.GetType().FullName, this.GetHashCode());
                }
                return m_Id;
            }
            protected internal set
            {
                m_Id = value;
            }
        }

        public event EventHandler PropertyChanged;

        
        /// <summary>
        /// Always a new empty list.
        /// </summary>
        public List<ICommand> GetCurrentCommands(object caller)
        {
            return new List<ICommand>();
        }

        /// <summary>
        /// Always the type name; assigned values are ignored.
        /// </summary>
        public string Caption
        {
            get
            {
                return this.GetType().Name;
            }
            set
            {
                
            }
        }



        
        /// <summary>
        /// The hosted article decides; without one the frame is saved.
        /// </summary>
        public bool DoSave
        {
            get
            {
                IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
                if (ma == null) return true;
                else
                {
                    return ma.DoSave;
                }
            }
        }
        
        /// <summary>
        /// Id, Location and Size are added to the helper's white list, and Serializing handlers run
        /// before the element is built.
        /// </summary>
        public System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc, SaveableOption saveableOption)
        {
            SaveableHelper hlp = new SaveableHelper(this);
            hlp.WhiteList.Add("Id");
            hlp.WhiteList.Add("Location");
            hlp.WhiteList.Add("Size");
            
            if (Serializing != null) Serializing(this, EventArgs.Empty);

            return hlp.GetXmlElement(doc);
        }

        public System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None) ;
        }
        public event EventHandler Serializing;
        
        /// <summary>
        /// With the panel unanchored and size events suppressed, the loaded Size does not drag the
        /// panel along. SetPanelDimensions then recomputes the inset and re-anchors the panel.
        /// </summary>
        public void LoadFromElement(System.Xml.XmlElement xmlElement)
        {
            m_Panel.Anchor = AnchorStyles.None;
            m_IgnoreResize = true;
            SaveableHelper sh = new SaveableHelper(this);
            sh.LoadProperties(xmlElement);
            SetPanelDimensions();
            
            m_IgnoreResize = false;
        }

        /// <summary>
        /// The anchor is dropped while the bounds are set and then restored on all four sides, so
        /// the panel follows later frame resizes.
        /// </summary>
        private void SetPanelDimensions()
        {
            m_Panel.Anchor = AnchorStyles.None;
            // Left before Top: under Mono, setting Left alone can bring back an older Y.
            m_Panel.Left = m_SideWidth;
            m_Panel.Top = m_TopWidth;
            m_Panel.Width = this.Width - 2 * m_SideWidth;
            m_Panel.Height = this.Height - m_TopWidth - m_BottomWidth;
            m_Panel.Anchor = AnchorStyles.Top
                        | AnchorStyles.Bottom
                        | AnchorStyles.Left
                        | AnchorStyles.Right;

        }

        private bool m_IgnoreResize;
        /// <summary>
        /// While a load is in progress, base handling, and with it the SizeChanged event, is
        /// skipped.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (m_IgnoreResize) return;
            base.OnSizeChanged(e);
        }


        /// <summary>
        /// Only the bounds and a clone of the hosted article are copied. IsDetails, PlsCloseAll,
        /// SourcePanelId and Id keep their defaults, and the new frame registers itself in its
        /// constructor.
        /// </summary>
        public object Clone()
        {
            IxnelixFrameWin t = new IxnelixFrameWin();
            t.Bounds = this.Bounds;
            
            IxnelixArticle ma = this.IxnelixSplitterPanel.Control as IxnelixArticle;
            if (ma != null)
            {
                IxnelixArticle newMa = ma.Clone();
                t.IxnelixSplitterPanel.InternalAddArticle(newMa);
            }

            return t;
        }

    }
}
