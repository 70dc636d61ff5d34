/*
 * Implements a lightweight element that is not a Windows Forms control but stores its own text,
 * geometry, padding, border, colours and font, and paints itself when a host calls OnPaint. Every
 * visible change calls UpdateParent, which walks up the LTParent chain until it reaches a real
 * Control and invalidates it, either wholly or only over the changed area. Unset colours and fonts
 * fall back to the parent's values, so they resolve properly only once the element has a parent.
 * Bounds and the cached TextBounds are rebuilt from Left, Top, Width and Height whenever position
 * or size changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	public class LTControl : ILTControl, IDisposable
	{
        EventHandler m_TextChanged;
        public event EventHandler TextChanged { add { m_TextChanged += value; } remove { m_TextChanged -= value; } }
        /// <summary>
        /// Text does not change geometry, so only a partial repaint over this element's Bounds is
        /// requested before subscribers run.
        /// </summary>
        void OnTextChanged() { UpdateParent(this, false); if (m_TextChanged != null) m_TextChanged(this, EventArgs.Empty); }
        string m_Text;
        public string Text { get { return m_Text; } set { if (m_Text == value) return; m_Text = value; OnTextChanged(); } }

        EventHandler m_ParentChanged;
        public event EventHandler ParentChanged { add { m_ParentChanged += value; } remove { m_ParentChanged -= value; } }
        protected void OnParentChanged() { if (m_ParentChanged != null) m_ParentChanged(this, EventArgs.Empty); }
        ILTControl m_Parent;
        /// <summary>
        /// ParentChanged is raised before the new parent is stored, so handlers still see the old
        /// LTParent.
        /// </summary>
        public ILTControl LTParent { get { return m_Parent; } set { if (m_Parent == value) return; OnParentChanged(); m_Parent = value; } }

        string m_Name;
        public string Name { get { return m_Name; } set { if (m_Name == value) return; m_Name = value; } }

        EventHandler m_VisibleChanged;
        public event EventHandler VisibleChanged { add { m_VisibleChanged += value; } remove { m_VisibleChanged -= value; } }
        protected virtual void OnVisibleChanged() {  UpdateParent(this, false); if (m_VisibleChanged != null) m_VisibleChanged(this, EventArgs.Empty); }
        bool m_Visible = true;
        public bool Visible { get { return m_Visible; } set { if (m_Visible == value) return; m_Visible = value; OnVisibleChanged(); } }

        #region Tab Order
        public int TabIndex { get; set; }
		#endregion

        #region Border

        public virtual BorderStyle BorderStyle { get { return m_BorderStyle ; } set { if (m_BorderStyle == value) return; m_BorderStyle = value; SetTextBounds(true); UpdateParent(this, false); } }
        BorderStyle m_BorderStyle;
        
        public Color BorderColor { get { return m_BorderColor; } set { if (m_BorderColor == value) return; m_BorderColor = value; UpdateParent(this, false); } }
        Color m_BorderColor = Color.DimGray;

        EventHandler m_LightColorChanged;
        public event EventHandler LightColorChanged { add { m_LightColorChanged += value; } remove { m_LightColorChanged -= value; } }
        /// <summary>
        /// Unlike BackColor and ForeColor, changing LightColor only raises its event and requests
        /// no repaint itself; the same holds for LightBorderColor below.
        /// </summary>
        public virtual Color LightColor { get { return m_LightColor; } set { if (m_LightColor == value) return; m_LightColor = value; if (m_LightColorChanged  != null) m_LightColorChanged(this, EventArgs.Empty); } }
        Color m_LightColor = Color.Empty;

        EventHandler m_LightBorderColorChanged;
        public event EventHandler LightBorderColorChanged { add { m_LightBorderColorChanged += value; } remove { m_LightBorderColorChanged -= value; } }
        public virtual Color LightBorderColor { get { return m_LightBorderColor; } set { if (m_LightBorderColor == value) return; m_LightBorderColor = value; if (m_LightBorderColorChanged  != null) m_LightBorderColorChanged(this, EventArgs.Empty); } }
        Color m_LightBorderColor = Color.Empty;
        
        #endregion

        #region Alignment

        EventHandler m_AnchorChanged;
        public event EventHandler AnchorChanged { add { m_AnchorChanged += value; } remove { m_AnchorChanged -= value; } }
        protected void OnAnchorChanged() { if (m_AnchorChanged != null) m_AnchorChanged(this, EventArgs.Empty); }
        AnchorStyles m_Anchor;
        public AnchorStyles Anchor { get { return m_Anchor; } set { if (m_Anchor == value) return; m_Anchor = value; UpdateParent(this, true); SetTextBounds(true); OnAnchorChanged(); } }

        EventHandler m_LocationChanged;
        public event EventHandler LocationChanged { add { m_LocationChanged += value; } remove { m_LocationChanged -= value; } }
        /// <summary>
        /// Bounds is rebuilt here so it always matches Left, Top and Size. The whole host is
        /// invalidated because the element's old area also needs repainting, which invalidating
        /// only the new Bounds would miss.
        /// </summary>
        protected void OnLocationChanged() {  m_Bounds = new Rectangle(Location, Size);  m_TextBounds = RectangleF.Empty; UpdateParent(this, true); SetTextBounds(true); if (m_LocationChanged != null) m_LocationChanged(this, EventArgs.Empty); }
        public int Left { get { return m_Left; } set { if (value == m_Left) return; m_Left = value; OnLocationChanged(); } }
        int m_Left;
        public int Top { get { return m_Top ; } set { if (value == m_Top) return; m_Top  = value; OnLocationChanged(); } }
        int m_Top;
        /// <summary>
        /// Computed from the fields on each read rather than cached.
        /// </summary>
        public int Bottom { get { return m_Top + m_Height; } }
        public Point Location { get { return new Point(Left, Top); } set { if (m_Left == value.X && m_Top == value.Y) return; m_Left = value.X; m_Top = value.Y; OnLocationChanged(); } }

        EventHandler m_Resize;
        public event EventHandler Resize { add { m_Resize += value; } remove { m_Resize -= value; } }
        /// <summary>
        /// A full repaint is needed here too, because a shrinking element leaves uncovered area
        /// outside its new Bounds.
        /// </summary>
        protected void OnResize() { m_Bounds = new Rectangle(Location, Size); UpdateParent(this, true); SetTextBounds(true); if (m_Resize != null) m_Resize(this, EventArgs.Empty); }
        public Size Size { get { return new Size(Width, Height); } set  { if (m_Width == value.Width && m_Height == value.Height) return; m_Width = value.Width; m_Height = value.Height; OnResize(); } }
        public int Width {  get { return m_Width; } set { if (value == m_Width) return; m_Width = value; OnResize(); } }
        public int Height { get { return m_Height; } set { if (value == m_Height) return; m_Height = value; OnResize(); } }
        int m_Width, m_Height;

        Rectangle m_Bounds;
        public Rectangle Bounds { get { return m_Bounds; } }

        /// <summary>
        /// All four fields are assigned before any notification, so only one location notification
        /// and one repaint happen instead of one per property. OnLocationChanged also rebuilds
        /// Bounds with the new size, and Resize is then raised directly.
        /// </summary>
        public void SetBounds(int x, int y, int width, int hieght)
        {
            if (m_Left == x && m_Top == y && m_Width == width && m_Height == hieght) return;
            m_Left = x;
            m_Top = y;
            m_Width = width;
            m_Height = hieght;
            OnLocationChanged();
            if (m_Resize != null) m_Resize(this, EventArgs.Empty);
        }

        public Padding Padding { get { return m_Padding; } set { if (m_Padding.Equals(value)) return; m_Padding = value; SetTextBounds(true); UpdateParent(this, false); } }
        /// <summary>
        /// Default padding is 1 on the left, top and right and 0 at the bottom.
        /// </summary>
        Padding m_Padding = new Padding(1, 1, 1, 0);

        /// <summary>
        /// Empty means not yet computed; the TextBounds getter fills it on demand.
        /// </summary>
        RectangleF m_TextBounds = RectangleF.Empty;
        /// <summary>
        /// If the computed rectangle has zero or negative width or height, IsEmpty stays true and
        /// it is recomputed on every read.
        /// </summary>
        public RectangleF TextBounds { get { if (m_TextBounds.IsEmpty) SetTextBounds(false); return m_TextBounds; } }
        /// <summary>
        /// With reset true the cache is only cleared, so setters can mark it stale cheaply. With
        /// false the rectangle is computed from Left, Top, Width, Height and Padding in the
        /// parent's coordinates. Example: Left 10, Top 20, Width 100, Height 30 with the default
        /// padding gives (11, 21, 98, 29).
        /// </summary>
        private void SetTextBounds(bool reset)
        {
            if (reset) { m_TextBounds = RectangleF.Empty; return; }
            // A 3D border takes at least one pixel on each side, so each padding edge is raised to
            // 1. In the same example the zero bottom padding becomes 1, giving a height of 28.
            if (this.BorderStyle == BorderStyle.Fixed3D)
            {
                Int32 widthDelta, heightDelta, rightDelta, bottomDelta;
                widthDelta = Math.Max(Padding.Left, 1);
                heightDelta = Math.Max(Padding.Top, 1);
                rightDelta = Math.Max(Padding.Right, 1);
                bottomDelta = Math.Max(Padding.Bottom, 1);
                m_TextBounds = new RectangleF(Left + widthDelta, Top + heightDelta, Width - widthDelta - rightDelta, Height - heightDelta - bottomDelta);
            }
            else m_TextBounds = new RectangleF(Left + Padding.Left , Top + Padding.Top, Width - Padding.Left - Padding.Right , Height - Padding.Top - Padding.Bottom);
        }
        #endregion

        #region Appearance

        EventHandler m_BackColorChanged;
        public event EventHandler BackColorChanged { add { m_BackColorChanged += value; } remove { m_BackColorChanged -= value; } }
        protected void OnBackColorChanged() { UpdateParent(this, false); if (m_BackColorChanged != null) m_BackColorChanged(this, EventArgs.Empty); }
        public Color BackColor
        {
            // Color.Empty means no colour of its own, so the parent's BackColor is returned, which
            // may itself be inherited further up. With no parent, Color.Empty is returned.
            get { if (m_BackColor != Color.Empty) return m_BackColor; if (LTParent != null) return LTParent.BackColor; return m_BackColor; }
            // The cached brush is disposed and cleared so that OnPaint builds a new one in the new
            // colour.
            set { if (m_BackColor == value) return; m_BackColor = value; if (m_BackBrush != null) m_BackBrush.Dispose(); m_BackBrush = null; OnBackColorChanged(); }
        }
        Color m_BackColor = Color.Empty;

        EventHandler m_ForeColorChanged;
        public event EventHandler ForeColorChanged { add { m_ForeColorChanged += value; } remove { m_ForeColorChanged -= value; } }
        protected virtual void OnForeColorChanged() { UpdateParent(this, false); if (m_ForeColorChanged != null) m_ForeColorChanged(this, EventArgs.Empty); }
        public Color ForeColor
        {
            get { if (m_ForeColor != Color.Empty) return m_ForeColor; if (LTParent != null) return LTParent.ForeColor; return m_ForeColor; }
            set { if (m_ForeColor == value) return; m_ForeColor = value; OnForeColorChanged(); }
        }
        Color m_ForeColor = Color.Empty;

        /// <summary>
        /// A null font likewise means inherit from the parent; with no parent the result is null.
        /// </summary>
        public Font Font { get { if (m_Font != null) return m_Font; if (LTParent != null) return LTParent.Font; return null; } set { if (m_Font == value) return; m_Font = value; OnFontChanged(); } }
        Font m_Font;

        EventHandler m_FontChanged;
        public event EventHandler FontChanged { add { m_FontChanged += value; } remove { m_FontChanged -= value; } }
        private void OnFontChanged() { UpdateParent(this, false); if (m_FontChanged != null) m_FontChanged(this, EventArgs.Empty); }

        /// <summary>
        /// Bounds and the border rectangles use Left and Top directly, so the Graphics is expected
        /// to be in the host's coordinates.
        /// </summary>
        public virtual void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // Only an explicitly set BackColor is filled. An inherited colour is not painted here,
            // so whatever the parent drew shows through.
            if (m_BackColor != Color.Empty)
            {
                if (m_BackBrush == null) m_BackBrush = new SolidBrush(m_BackColor);
                g.FillRectangle(m_BackBrush, this.Bounds);
            }

            switch (m_BorderStyle)
            {
                case System.Windows.Forms.BorderStyle.FixedSingle:
                    ControlPaint.DrawBorder(g, new Rectangle(Left, Top, Width, Height + 1), BorderColor, ButtonBorderStyle.Solid);
                    break;

                case System.Windows.Forms.BorderStyle.Fixed3D:
                    ControlPaint.DrawBorder3D(g, new Rectangle(this.Left, Top, Width, Height), Border3DStyle.SunkenOuter);
                    break;
            }
        }

        public virtual void Dispose()
        {
            if (m_BackBrush != null) m_BackBrush.Dispose();
        }
        /// <summary>
        /// Created on first use in OnPaint and owned by this element; Dispose and the BackColor
        /// setter release it.
        /// </summary>
        protected SolidBrush m_BackBrush;

        #endregion

        LTControlsCollection m_LTControls;
        /// <summary>
        /// Created on first access with this element as owner, so items added through it get this
        /// element as their LTParent.
        /// </summary>
        public LTControlsCollection LTControls { get { if (m_LTControls == null) m_LTControls = new LTControlsCollection(this); return m_LTControls; } }
        /// <summary>
        /// Entry point for change notifications; an element without a parent requests no repaint.
        /// </summary>
        public static void UpdateParent(ILTControl control, bool fullUpdate)
        {
            ILTControl parent = control.LTParent;
            if (parent != null) parent.OnLTControlUpdate(control, fullUpdate);
        }

        /// <summary>
        /// The first ancestor that is a Windows Forms Control is invalidated, either fully or only
        /// over child's Bounds. If parent is another lightweight element, the call recurses with
        /// that element as the child, so the area invalidated becomes the outermost lightweight
        /// ancestor's Bounds. A chain that ends without reaching a Control invalidates nothing.
        /// </summary>
        internal static void OnLTControlUpdate(ILTControl child, ILTControl parent, bool fullUpdate)
        {
            Control winParent = parent as Control;

            if (winParent != null)
            {
                if (fullUpdate) winParent.Invalidate();
                else winParent.Invalidate(child.Bounds);
            }
            else if (parent != null)
                OnLTControlUpdate(parent, parent.LTParent, fullUpdate);
        }

        /// <summary>
        /// The walk continues from this element rather than from c, so the rectangle invalidated is
        /// this element's Bounds.
        /// </summary>
        public void OnLTControlUpdate(ILTControl c, bool fullUpdate)
        {
            OnLTControlUpdate(this, this.LTParent, fullUpdate);
        }

        /// <summary>
        /// The point is passed on unchanged only if the parent is an LTPanel; otherwise (-1, -1) is
        /// returned.
        /// </summary>
        public Point PointToScreen(Point p)
        {
            LTPanel p1 = LTParent as LTPanel;
            if (p1 == null) return new Point(-1, -1);
            return p1.PointToScreen(p);
        }
    }
}
