/*
 * Hosts lightweight LT elements kept in an LTControlsCollection and does their input and painting
 * for them. It paints each visible element whose bounds meet the clip rectangle, and hit-tests the
 * pointer to route mouse move, down, up, click, double-click and drag feedback to the element
 * under it. m_LastControl remembers that element, so enter and leave, cursor swaps and one shared
 * owner-drawn tooltip follow it. The light and light-border colors are pushed to every element
 * whenever they change or the collection changes. The remaining ILTControl members forward to the
 * panel's own Control members.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
  public class LTButtonsPanel : Panel, ILTControl
  {
    /// <summary>
    /// Both start Transparent. UpdateControlsLightColor copies them onto each element in the
    /// collection.
    /// </summary>
    private Color
      m_LightColor = System.Drawing.Color.Transparent,
      m_LightBorderColor = System.Drawing.Color.Transparent;

    #region Appearance & Events

    /// <summary>
    /// Returns a new Font on each call, so the caller owns it and must dispose it.
    /// </summary>
    private System.Drawing.Font GetToolTipFont()
    {
      return new System.Drawing.Font("Arial", 15.0f);
    }

    /// <summary>
    /// The element the pointer was last found over, or null when it is over none. DoMouseEnter sets
    /// it, DoMouseLeave clears it, and GetControlMouseOn tests it first.
    /// </summary>
    private LTControlWithEvents m_LastControl;
    private ToolTip m_ToolTip;

    /// <summary>
    /// Does nothing if a tooltip already exists. The constructor calls it, and so do the color
    /// accessors, so a tooltip removed by RemoveToolTip is rebuilt if those accessors are used
    /// afterwards. OwnerDraw routes painting through ToolTip_Draw.
    /// </summary>
    private void CreateToolTip()
    {
      if (m_ToolTip != null)
        return;
      m_ToolTip = new ToolTip();
      m_ToolTip.InitialDelay = 200;
      m_ToolTip.ReshowDelay = 100;
      m_ToolTip.AutoPopDelay = 20 * 1000;
      m_ToolTip.ShowAlways = true;
      m_ToolTip.OwnerDraw = true;
      m_ToolTip.Draw += new DrawToolTipEventHandler(ToolTip_Draw);


    }

    /// <summary>
    /// Keeps the default background and border and draws the text centered both ways with the
    /// right-to-left flag.
    /// </summary>
    private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
    {
      e.DrawBackground();
      e.DrawBorder();
      TextFormatFlags flags =
        TextFormatFlags.HorizontalCenter |
        TextFormatFlags.RightToLeft |
        TextFormatFlags.VerticalCenter;

      e.DrawText(
        flags
        );
    }

    /// <summary>
    /// Unhooks Draw before disposing and nulls the field so that CreateToolTip can build a fresh
    /// one.
    /// </summary>
    private void RemoveToolTip()
    {
      if (m_ToolTip == null)
        return;
      m_ToolTip.Draw -= new System.Windows.Forms.DrawToolTipEventHandler(ToolTip_Draw);
      m_ToolTip.Dispose();
      m_ToolTip = null;
    }

    public Color ToolTipBackColor
    {
      get
      {
        if (m_ToolTip == null)
          CreateToolTip();
        return m_ToolTip.BackColor;
      }
      set
      {
        if (m_ToolTip == null)
          CreateToolTip();
        this.m_ToolTip.BackColor = value;
      }
    }

    public Color ToolTipForeColor
    {
      get
      {
        if (m_ToolTip == null)
          CreateToolTip();
        return m_ToolTip.ForeColor;
      }
      set
      {
        if (m_ToolTip == null)
          CreateToolTip();
        this.m_ToolTip.ForeColor = value;
      }
    }

    /// <summary>
    /// Assigns both colors to every item, not only LTControlWithEvents items.
    /// </summary>
    private void UpdateControlsLightColor()
    {
      foreach (ILTControl ltc in this.m_LTControls)
      {
        {
          ltc.LightColor = m_LightColor;
          ltc.LightBorderColor = this.m_LightBorderColor;
        }
      }
    }

    public event System.EventHandler LightColorChanged;

    public Color LightColor
    {
      get
      {
        return m_LightColor;
      }
      set
      {
        // Setting an equal value returns early, so nothing is pushed to the elements and no event
        // is raised.
        if (m_LightColor == value)
          return;
        m_LightColor = value;

        UpdateControlsLightColor();

        if (LightColorChanged != null) LightColorChanged(this, EventArgs.Empty);
      }
    }

    public event System.EventHandler LightBorderColorChanged;

    public Color LightBorderColor
    {
      get
      {
        return m_LightBorderColor;
      }
      set
      {
        if (m_LightBorderColor == value)
          return;
        m_LightBorderColor = value;

        UpdateControlsLightColor();

        if (LightBorderColorChanged != null) LightBorderColorChanged(this, EventArgs.Empty);
      }
    }

    #region ILTControl Members

    /// <summary>
    /// Calls the panel's protected OnPaint, which paints the child elements.
    /// </summary>
    void ILTControl.OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      this.OnPaint(e);

    }

    #endregion
    #endregion
    #region Disposing

    protected override void Dispose(bool disposing)
    {
      // The tooltip is released only on an explicit dispose, not from a finalizer.
      if (disposing)
      {
        this.RemoveToolTip();
      }

      base.Dispose(disposing);
    }

    #endregion

    public LTButtonsPanel()
    {
      #region Live Controls
      // With these styles the panel draws everything itself in OnPaint into a back buffer, which
      // avoids flicker while many elements repaint.
      this.SetStyle(
        ControlStyles.UserPaint |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer,
        true);

      this.SetStyle(ControlStyles.Selectable, false);

      CreateToolTip();

      this.BackColor = SystemColors.ActiveCaption;
      this.ForeColor = SystemColors.ActiveCaptionText;
      // Adding, removing or clearing items re-pushes the light colors and repaints the panel.
      m_LTControls = new LTControlsCollection(this);
      m_LTControls.ItemAdded += new EventHandler(HandleControlsChange);
      m_LTControls.ItemRemoved += new EventHandler(HandleControlsChange);
      m_LTControls.AfterClear += new EventHandler(HandleControlsChange);
      #endregion
    }

    private ContextMenuStrip m_DefaultContextMenu;
    /// <summary>
    /// Hides the base property. The getter prefers the stored default because OnMouseDown swaps
    /// base.ContextMenuStrip to per-element menus on right-clicks.
    /// </summary>
    public new ContextMenuStrip ContextMenuStrip
    {
      get
      {
        if (m_DefaultContextMenu != null)
          return m_DefaultContextMenu;


        return base.ContextMenuStrip;
      }
      set
      {
        base.ContextMenuStrip = m_DefaultContextMenu = value;
      }
    }

    private void HandleControlsChange(object sender, EventArgs e)
    {
      UpdateControlsLightColor();
      this.Invalidate();
    }

    /// <summary>
    /// Example: moving from element A onto B returns B with same=false, so A gets leave, B gets
    /// enter and then B.OnMouseMove. Moving within A only calls A.OnMouseMove. Over empty space, A
    /// leaves and the panel's own MouseMove is raised.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      bool same = false;
      LTControlWithEvents ctrl = GetControlMouseOn(e.Location, out same);

      if (m_LastControl != null && !same)
        DoMouseLeave();

      if (ctrl != null)
      {
        if (!same)
          DoMouseEnter(ctrl, e);
        ctrl.OnMouseMove(e);
      }
      else
        base.OnMouseMove(e);
    }

    private void DoMouseEnter(LTControlWithEvents ctrl, System.EventArgs e)
    {
      ctrl.OnMouseEnter(e);

      if (ctrl.Cursor != null)
      {
        // Saves the panel's cursor once, before the first swap, so that DoMouseLeave can restore
        // it.
        if (m_DefCursor == null && this.Cursor != null)
          m_DefCursor = this.Cursor;
        this.Cursor = ctrl.Cursor;
      }
      // The tooltip is shown only while it is active and the element has non-empty text.
      if (m_ToolTip.Active && !string.IsNullOrEmpty(ctrl.ToolTipText))
      {
        m_ToolTip.SetToolTip(this, ctrl.ToolTipText);
      }
      m_LastControl = ctrl;
    }

    /// <summary>
    /// When leaving from over an element, only that element is told, and the panel's own MouseLeave
    /// is not raised.
    /// </summary>
    protected override void OnMouseLeave(System.EventArgs e)
    {
      if (m_LastControl != null)
        DoMouseLeave();
      else
        base.OnMouseLeave(e);

    }

    private System.Windows.Forms.Cursor m_DefCursor;
    /// <summary>
    /// Requires m_LastControl to be non-null. Clears the tooltip text and puts back the cursor
    /// saved in m_DefCursor.
    /// </summary>
    private void DoMouseLeave()
    {
      m_LastControl.OnMouseLeave(EventArgs.Empty);
      m_ToolTip.SetToolTip(this, null);
      if (this.Cursor != this.m_DefCursor)
        this.Cursor = m_DefCursor;
      m_LastControl = null;
    }

    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      // Raises GotFocus handlers directly, because the panel is made non-selectable in the
      // constructor.
      base.OnGotFocus(EventArgs.Empty);
      // Arguments already of type LTControlMouseEventArgs skip hit testing and go to the base
      // handler.
      if (!(e is LTControlMouseEventArgs))
      {
        bool same;
        LTControlWithEvents ctrl = GetControlMouseOn(e.Location, out same);
        if (ctrl != null)
        {
          // Before the right-click is handed on, base.ContextMenuStrip is set to the element's own
          // menu, or to the panel default if the element has none. That way the menu WinForms
          // shows for this click matches what is under the pointer.
          if (e.Button == System.Windows.Forms.MouseButtons.Right)
          {
            if (ctrl.ContextMenuStrip != null)
              base.ContextMenuStrip = ctrl.ContextMenuStrip;
            else
            {
              base.ContextMenuStrip = this.m_DefaultContextMenu;
            }
          }
          ctrl.OnMouseDown(e);
          return;
        }
      }
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        base.ContextMenuStrip = this.m_DefaultContextMenu;
      }
      base.OnMouseDown(e);

    }
    /// <summary>
    /// Release goes to the element under the pointer; otherwise the panel raises MouseUp.
    /// </summary>
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      if (!(e is LTControlMouseEventArgs))
      {
        bool same;
        LTControlWithEvents ctrl = GetControlMouseOn(e.Location, out same);
        if (ctrl != null)
        {
          ctrl.OnMouseUp(e);
          return;
        }
      }
      base.OnMouseUp(e);
    }


    /// <summary>
    /// A double-click on an element reaches it as OnClick with the mouse arguments, not as a
    /// double-click.
    /// </summary>
    protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
    {
      if (!(e is LTControlMouseEventArgs))
      {
        bool same;
        LTControlWithEvents ctrl = GetControlMouseOn(e.Location, out same);
        if (ctrl != null)
        {
          ctrl.OnClick(e);
          return;
        }
      }
      base.OnMouseDoubleClick(e);
    }
    /// <summary>
    /// The element receives OnMouseClick for any button, but OnClick only for the left button.
    /// </summary>
    protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
    {
      if (!(e is LTControlMouseEventArgs))
      {
        bool same;
        LTControlWithEvents ctrl = GetControlMouseOn(e.Location, out same);
        if (ctrl != null)
        {
          ctrl.OnMouseClick(e);
          if (e.Button == System.Windows.Forms.MouseButtons.Left)
            ctrl.OnClick(EventArgs.Empty);
          return;
        }
      }
      base.OnMouseClick(e);
    }

    /// <summary>
    /// Drag feedback goes to the element the pointer last entered, not to one found by hit testing.
    /// </summary>
    protected override void OnGiveFeedback(System.Windows.Forms.GiveFeedbackEventArgs e)
    {
      if (this.m_LastControl != null)
      {
        m_LastControl.OnGiveFeedback(e);
        return;
      }
      base.OnGiveFeedback(e);
    }


    /// <summary>
    /// Fast path: a point still inside m_LastControl returns it with same=true, without checking
    /// Visible. Otherwise the first element in collection order whose bounds contain the point
    /// decides the result. If that element is hidden, the result is null and elements further in
    /// the list are not tried.
    /// </summary>
    internal LTControlWithEvents GetControlMouseOn(Point location, out bool same)
    {
      same = false;

      if (m_LastControl != null)
      {
        Rectangle rect = m_LastControl.Bounds;
        if (rect.Contains(location))
        {
          same = true;
          return m_LastControl;
        }
      }

      foreach (ILTControl c in this.m_LTControls)
      {
        LTControlWithEvents ltc = c as LTControlWithEvents;
        if (ltc != null)
        {
          if (ltc.Bounds.Contains(location))
            return ltc.Visible ? ltc : null;
        }
      }
      return null;
    }

    /// <summary>
    /// Elements paint in collection order, so later ones draw over earlier ones. base.OnPaint runs
    /// last, so Paint handlers draw on top of the elements.
    /// </summary>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      foreach (ILTControl c in this.m_LTControls)
      {
        if (e.ClipRectangle.IntersectsWith(c.Bounds) && c.Visible)
          c.OnPaint(e);
      }
      base.OnPaint(e);
    }

    private LTControlsCollection m_LTControls;
    public LTControlsCollection LTControls
    {
      get
      {
        return m_LTControls;
      }
    }



    /// <summary>
    /// Hides Control.ParentChanged. OnParentChanged raises only this private event, while
    /// ILTControl.ParentChanged subscribers attach to base.ParentChanged.
    /// </summary>
    private event EventHandler ParentChanged;

    protected void OnParentChanged()
    {
      if (this.ParentChanged != null)
        this.ParentChanged(this, EventArgs.Empty);
    }

    private ILTControl m_Parent;
    public ILTControl LTParent
    {
      get
      {
        return m_Parent;
      }
      set
      {
        // The event fires before the field changes, so handlers still see the old LTParent.
        // Assigning the same parent raises nothing.
        if (m_Parent == value)
          return;
        this.OnParentChanged();
        m_Parent = value;
      }
    }

    #region ILTControl Members

    public RectangleF TextBounds
    {
      // The whole client area, widened to RectangleF.
      get { return ClientRectangle; }
    }

    public void OnLTControlUpdate(ILTControl c, bool fullUpdate)
    {
      // Delegates to the static LTControl helper with this panel as the container.
      LTControl.OnLTControlUpdate(c, this, fullUpdate);
    }

    /// <summary>
    /// Empty hook that subclasses can override.
    /// </summary>
    public virtual void OnChildVisibleChanged(LTControl c, bool visible)
    {
    }

    #endregion

    #region ILTControl Members

    /// <summary>
    /// The explicit ILTControl members from here on forward to the panel's inherited Control
    /// members.
    /// </summary>
    event EventHandler ILTControl.BackColorChanged
    {
      add { this.BackColorChanged += value; }
      remove { this.BackColorChanged -= value; }
    }

    BorderStyle ILTControl.BorderStyle
    {
      get
      {
        return this.BorderStyle;
      }
      set
      {
        this.BorderStyle = value;
      }
    }

    event EventHandler ILTControl.FontChanged
    {
      add { this.FontChanged += value; }
      remove { this.FontChanged -= value; }
    }

    event EventHandler ILTControl.ForeColorChanged
    {
      add { this.ForeColorChanged += value; }
      remove { this.ForeColorChanged -= value; }
    }

    int ILTControl.Height
    {
      get
      {
        return this.Height;
      }
      set
      {
        this.Height = value;
      }
    }

    int ILTControl.Left
    {
      get
      {
        return this.Left;
      }
      set
      {
        this.Left = value;
      }
    }

    Point ILTControl.Location
    {
      get
      {
        return this.Location;
      }
      set
      {
        this.Location = value;
      }
    }

    event EventHandler ILTControl.LocationChanged
    {
      add
      {
        this.LocationChanged += value;
      }
      remove
      {
        this.LocationChanged -= value;
      }
    }

    string ILTControl.Name
    {
      get
      {
        return this.Name;
      }
      set
      {
        this.Name = value;
      }
    }

    Padding ILTControl.Padding
    {
      get
      {
        return this.Padding;
      }
      set
      {
        this.Padding = value;
      }
    }

    /// <summary>
    /// Unlike the private event above, this forwards to the WinForms parent-change event.
    /// </summary>
    event EventHandler ILTControl.ParentChanged
    {
      add
      {
        base.ParentChanged += value;
      }
      remove
      {
        base.ParentChanged -= value;
      }
    }

    event EventHandler ILTControl.Resize
    {
      add { this.Resize += value; }
      remove { this.Resize -= value; }
    }

    Size ILTControl.Size
    {
      get
      {
        return this.Size;
      }
      set
      {
        this.Size = value;
      }
    }

    int ILTControl.TabIndex
    {
      get
      {
        return this.TabIndex;
      }
      set
      {
        this.TabIndex = value;
      }
    }

    event EventHandler ILTControl.TextChanged
    {
      add { this.TextChanged += value; }
      remove { this.TextChanged -= value; }
    }

    int ILTControl.Top
    {
      get
      {
        return this.Top;
      }
      set
      {
        this.Top = value;
      }
    }

    Point ILTControl.PointToScreen(Point a)
    {
      return this.PointToScreen(a);
    }

    bool ILTControl.Visible
    {
      get
      {
        return this.Visible;
      }
      set
      {
        this.Visible = value;
      }
    }

    event EventHandler ILTControl.VisibleChanged
    {
      add
      {
        this.VisibleChanged += value;
      }
      remove
      {
        this.VisibleChanged -= value;
      }
    }

    int ILTControl.Width
    {
      get
      {
        return this.Width;
      }
      set
      {
        this.Width = value;
      }
    }

    #endregion
  }
}
