/*
 * Draws a lightweight title bar: a solid or gradient background chosen by the active state, an
 * optional icon, a row of buttons and caption text that may hold anchor links. Changes to the
 * icon, the size or a child's visibility re-run PositionButtons, whose result is cached in
 * mm_LTControlsUpdRect and used by OnPaint as the text area. Each paint resizes a child caption
 * panel to the rendered text. That panel's mouse events come back here: clicks and drags on a link
 * raise CaptionClick or CaptionBeforeDrag, and other events are moved into the bar's coordinates
 * and raised again. Gradient end colors are read from Win32 system colors and read again when
 * system colors change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using Solvelin.Ace.UI.AceTitleBar.Win32;


namespace Solvelin.Ace.UI
{
	/// <summary>
	/// TitleBar, light version with buttons
	/// </summary>
	public class TitleBarLT : LTButtonsPanel
	{
		/// <summary>
		/// Lightweight title bar with buttons
		/// </summary>
		public TitleBarLT()
		{
			// With user painting and double buffering, OnPaint draws every pixel without flicker,
			// and the bar is kept from being selectable.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);

			m_ColorDetails = new AceTitleBar.ColorDetails();
			m_Active = true;
			// ResetGradientDirection reads m_Style, so the style is set first; with Plain it picks
			// GradientDirection.None, so the default background is solid.
			m_Style = AceTitleBar.VisualStyle.Plain;
			base.BackColor = SystemColors.ActiveCaption;
			base.ForeColor = SystemColors.ActiveCaptionText;
			ResetGradientColoring();
			ResetGradientDirection();
			// The gradient end colors are cached here and refreshed only in OnSystemColorsChanged.
			m_GradientInactiveColor = GetGradientInactiveColor();
			m_GradientActiveColor = GetGradientActiveColor();
			m_TextRenderer = new MLRenderer();
			// The caption panel covers the rendered text so it gets the mouse events over it;
			// OnPaint sets its bounds from the renderer's VisibleTextArea.
			m_CaptionPanel = new LTTitlePanel(this);  // the caption text
			m_CaptionPanel.BackColor = Color.Transparent; // this is here so that redraws are correct when transparency is used.
			m_CaptionPanel.Name = "LTTitlePanel";
			// These five subscriptions are removed again in Dispose.
			m_CaptionPanel.MouseDown += new MouseEventHandler(this.TitleLabelMouseDown);
			m_CaptionPanel.MouseUp += new MouseEventHandler(this.TitleLabelMouseUp);
			m_CaptionPanel.MouseMove += new MouseEventHandler(this.TitleLabelMouseMove);
			m_CaptionPanel.MouseClick += new MouseEventHandler(this.TitleLabelClick);
			m_CaptionPanel.DragHelper.BeforeStartDrag += new DragSourceHelperEventHandler(this.DragHelper_BeforeStartDrag);
			LTControls.Add(m_CaptionPanel);
			Invalidate();
		}

		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
			set
			{
				// Setting Yes right-aligns the text; any other value sets Near, replacing whatever
				// TextAlignment was set before.
				base.RightToLeft = value;
				if (value == RightToLeft.Yes)
				{
					this.TextAlignment = StringAlignment.Far;
				}
				else
				{
					this.TextAlignment = StringAlignment.Near;
				}
			}
		}

		private void DragHelper_BeforeStartDrag(object sender, DragSourceHelperEventArgs e)
		{
			string linkPrefix;
			// GetHitText returns the link target under the point and its prefix, and returns an
			// empty string when the point is not on a link.
			string linkTarget = m_TextRenderer.GetHitText(e.Location, out linkPrefix);
			if (linkTarget == string.Empty)
			{
				// we do not support dragging the title
				e.Cancel = true; // cancel it if we didn't get a link
			}
			else
			{
				if (CaptionBeforeDrag != null)
				{
					// The original drag args go into the event args, so a handler can still act on
					// the drag.
					CaptionBeforeDrag(this, new TitleBarCaptionEventArgs(linkPrefix, linkTarget, e));
				}
			}
		}

		private void TitleLabelMouseDown(object sender, MouseEventArgs e)
		{
			string linkPrefix;
			// A press on a link is not forwarded, so the bar sees no mouse-down for link presses.
			string linkTarget = m_TextRenderer.GetHitText(e.Location, out linkPrefix);
			if (linkTarget == string.Empty)
			{
				var lbl = sender as LTControlWithEvents;
				if (lbl != null)
				{
					// Panel coordinates are shifted by the panel's Left and Top into bar
					// coordinates; a press at (5,2) on a panel at (30,4) arrives as (35,6).
					LTControlMouseEventArgs ev = new LTControlMouseEventArgs(e.Button, e.Clicks, e.X + lbl.Left, e.Y + lbl.Top, e.Delta);
					OnMouseDown(ev);
				}
			}
		}

		private void TitleLabelMouseUp(object sender, MouseEventArgs e)
		{
			// Unlike mouse-down, mouse-up is forwarded whether or not it lands on a link.
			var lbl = sender as LTControlWithEvents;
			if (lbl != null)
			{
				LTControlMouseEventArgs ev = new LTControlMouseEventArgs(e.Button, e.Clicks, e.X + lbl.Left, e.Y + lbl.Top, e.Delta);
				OnMouseUp(ev);
			}
		}

		/// <summary>
		/// Mouse click on event in the caption panel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void TitleLabelClick(object sender, MouseEventArgs e)
		{
			string linkPrefix = String.Empty;
			// A click on a link raises CaptionClick with the link's prefix and target; a click
			// elsewhere is shifted into bar coordinates and passed to OnMouseClick.
			string linkTarget = m_TextRenderer.GetHitText(e.Location, out linkPrefix);
			if (linkTarget != String.Empty)
			{
				// delegate to call register event
				if (CaptionClick != null)
					CaptionClick(this, new TitleBarCaptionEventArgs(linkPrefix, linkTarget));
			}
			else
			{
				var lbl = sender as LTControlWithEvents;
				if (lbl != null)
				{
					// pass the event onward to OnMouseClick
					var ev = new LTControlMouseEventArgs(e.Button, e.Clicks, e.X + lbl.Left, e.Y + lbl.Top, e.Delta);
					OnMouseClick(ev);
				}
			}
		}


		private void TitleLabelMouseMove(object sender, MouseEventArgs e)
		{
			string linkPrefix;
			// The bar's cursor becomes a hand over a link and the default arrow elsewhere. It is
			// set only when it differs, so plain mouse moves do not keep reassigning it.
			string linkTarget = m_TextRenderer.GetHitText(e.Location, out linkPrefix);
			if (linkTarget == string.Empty)
			{
				if (Cursor != System.Windows.Forms.Cursors.Default)
				{
					Cursor = System.Windows.Forms.Cursors.Default;
				}
			}
			else
			{
				if (Cursor != System.Windows.Forms.Cursors.Hand)
				{
					Cursor = System.Windows.Forms.Cursors.Hand;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// All handlers are unhooked before the panel is disposed; after this
				// m_CaptionPanel is null, so CaptionTipText would throw.
				m_ColorDetails.Dispose();
				m_CaptionPanel.MouseDown -= TitleLabelMouseDown;
				m_CaptionPanel.MouseUp -= TitleLabelMouseUp;
				m_CaptionPanel.MouseMove -= TitleLabelMouseMove;
				m_CaptionPanel.MouseClick -= TitleLabelClick;
				m_CaptionPanel.DragHelper.BeforeStartDrag -= DragHelper_BeforeStartDrag;
				m_CaptionPanel.Dispose();
				m_CaptionPanel = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Text to display in the caption bar. Caption text may contain anchor tags. <example>&lt;a href="link"&gt;text&lt;/a&gt;</example>
		/// </summary>
		public string Caption
		{
			// Same as Text. The setter repaints synchronously with Refresh, and only when the
			// value really changes.
			get { return this.Text; }
			set
			{
				if (Text != value)
				{
					Text = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Text to display in the caption bar when there is not enough space. Caption text may contain anchor tags. <example>&lt;a href="link"&gt;text&lt;/a&gt;</example>
		/// </summary>
		internal string ShortCaption
		{
			get
			{
				// With no short caption set, the full Text is used. The setter does not
				// invalidate, so a new value shows on the next paint.
				if (string.IsNullOrEmpty(m_ShortCaption))
					return this.Text;
				return m_ShortCaption;
			}
			set
			{
				if (m_ShortCaption != value)
				{
					m_ShortCaption = value;
				}
			}
		}

		/// <summary>
		/// Tip that pops up over the caption when the mouse hovers over it. 
		/// </summary>
		public string CaptionTipText
		{
			// Stored on the caption panel, so the tip shows only over the area the text covers.
			get { return m_CaptionPanel.ToolTipText; }
			set { m_CaptionPanel.ToolTipText = value; }
		}

		/// <summary>
		/// Icon to draw on the caption bar.
		/// </summary>
		[Category("Appearance"), GlobalizedDescription("Icon to draw in the title."), DefaultValue(null)]
		public Image Icon
		{
			get { return m_Icon; }
			set
			{
				// Compared by reference. A new icon changes how much width is left, so the buttons
				// are placed again before repainting.
				if ((object)m_Icon != (object)value)
				{
					m_Icon = value;

					mm_LTControlsUpdRect = PositionButtons();
					this.Invalidate();
				}
			}
		}

		// don't hide this on us like Control did, to our advantage
		[DefaultValue(typeof(Color), "ActiveCaption")]
		public new Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				if (base.BackColor != value)
				{
					base.BackColor = value;
					Invalidate();
				}
			}
		}

		public void ResetGradientDirection()
		{
			// Office2003 and IDE2005 get a top-to-bottom gradient; every other style gets a solid
			// fill.
			if (this.m_Style == AceTitleBar.VisualStyle.Office2003 || this.m_Style == AceTitleBar.VisualStyle.IDE2005)
			{
				this.GradientDirection = GradientDirection.TopToBottom;
			}
			else
			{
				this.GradientDirection = GradientDirection.None;
			}
		}

		// don't hide this on us like Control did, to our advantage
		[DefaultValue(typeof(Color), "ActiveCaptionText")]
		public new Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				if (base.ForeColor != value)
				{
					base.ForeColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Color to draw text when control should be drawn active.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "InactiveCaptionText"), GlobalizedDescription("Text color used when drawing the control inactive.")]
		public Color InactiveForeColor
		{
			get { return m_InactiveForeColor; }
			set
			{
				if (m_InactiveForeColor != value)
				{
					m_InactiveForeColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Bacground color used when the control should be drawn active.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(Color), "InactiveCaption"), GlobalizedDescription("Background color used when drawing the control inactive.")]
		public Color InactiveBackColor
		{
			get { return m_InactiveBackColor; }
			set
			{
				if (m_InactiveBackColor != value)
				{
					m_InactiveBackColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Policy used when drawing the background color or gradient.
		/// </summary>
		[Category("Appearance"), GlobalizedDescription("Policy used to draw the background.")]
		public GradientDirection GradientDirection
		{
			get { return m_GradientDirection; }
			set
			{
				if (m_GradientDirection != value)
				{
					m_GradientDirection = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Determine what colors will be used to draw a gradient background
		/// </summary>
		[Category("Appearance"), GlobalizedDescription("Determine colors used when drawing a gradient background.")]
		public GradientColoring GradientColoring
		{
			get { return m_GradientColoring; }
			set
			{
				if (m_GradientColoring != value)
				{
					m_GradientColoring = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Determine how text draws across the width.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(StringAlignment), "Near"), GlobalizedDescription("Determine where the text is postitioned across.")]
		public StringAlignment TextAlignment
		{
			get { return m_TextAlignment; }
			set
			{
				if (m_TextAlignment != value)
				{
					m_TextAlignment = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Determine how text draws across the height.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(StringAlignment), "Center"), GlobalizedDescription("Determine where items are postitioned downwards.")]
		public StringAlignment LineAlignment
		{
			get { return m_LineAlignment; }
			set
			{
				if (m_LineAlignment != value)
				{
					m_LineAlignment = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Position of the image was assigned wrt text.
		/// </summary>
		[Category("Appearance"), DefaultValue(typeof(ImageAlignment), "Near"), GlobalizedDescription("Position of image/icon.")]
		public ImageAlignment ImageAlignment
		{
			get { return m_ImageAlignment; }
			set
			{
				if (m_ImageAlignment != value)
				{
					m_ImageAlignment = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Whether the control should be drawn active or not.
		/// </summary>
		[Category("Appearance"), DefaultValue(true), GlobalizedDescription("Value indicating if control should be drawn active.")]
		public bool Active
		{
			get { return m_Active; }
			set
			{
				if (m_Active != value)
				{
					m_Active = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Reset these properties to their default values.
		/// </summary>
		public void ResetGradientColoring()
		{
			GradientColoring = GradientColoring.LightBackToDarkBack;
		}

		private Rectangle GetDrawRect()
		{
			// The client area inset by 3 on each side; a 300x24 bar gives (3,3,294,18). For very
			// small bars width or height can go negative.
			return new Rectangle(PadLeft, PadTop, this.Width - PadLeft - PadRight, this.Height - PadTop - PadBottom);
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			// The cached gradient colors are refreshed before base runs, so a repaint it triggers
			// uses the new colors; only visible buttons are told.
			m_GradientInactiveColor = GetGradientInactiveColor();
			m_GradientActiveColor = GetGradientActiveColor();
			foreach (LTControl v in LTControls)
			{
				LTExButton button = v as LTExButton;
				if (button != null)
				{
					if (button.Visible)
					{
						button.OnSystemColorsChanged(e);
					}
				}
			}

			base.OnSystemColorsChanged(e);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Visible buttons paint their backgrounds into the bar's graphics before the base
			// background runs.
			foreach (var v in LTControls)
			{
				var button = v as LTExButton;
				if (button != null)
				{
					if (button.Visible)
					{
						button.OnPaintBackground(this, pevent);
					}
				}
			}
			base.OnPaintBackground(pevent);
		}

		// instead of doing color blending ourselves we'll let the underlying system sort it out for us.
		protected override void OnPaint(PaintEventArgs e)
		{
			// Paint order: background, icon, text, then base.OnPaint draws the buttons on top.
			DrawBackground(e);

			Rectangle availableArea = GetDrawRect();
			DrawIcon(e.Graphics, ref availableArea);
			// Once PositionButtons has run, its cached rectangle replaces the area left after the
			// icon; until then the post-icon area is used.
			if (!mm_LTControlsUpdRect.IsEmpty)
			{
				availableArea = mm_LTControlsUpdRect;
			}

			// Draw the title text
			if (availableArea.Width > 0)
			{
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

				// The width test uses the text without anchor tags; a 240px caption in a 200px
				// area renders ShortCaption instead, which falls back to Text if none is set.
				string output = MLRenderer.GetInnerText(this.Text);
				SizeF headTextmetrics = e.Graphics.MeasureString(output, this.Font);
				if (headTextmetrics.Width > availableArea.Width)
					m_TextRenderer.Input = ShortCaption;
				else
					m_TextRenderer.Input = this.Text;
				m_TextRenderer.DefaultFontFace = this.Font.Name;
				m_TextRenderer.DefaultFontSize = this.Font.Size;
				m_TextRenderer.DefaultTextColor = CalcTextColor();
				m_TextRenderer.TextAreaBounds = availableArea;
				m_TextRenderer.Render(e.Graphics, false);
				// The panel follows the visible text so link hit-testing and mouse forwarding
				// cover exactly the drawn caption.
				m_CaptionPanel.Size = m_TextRenderer.VisibleTextArea.Size;
				m_CaptionPanel.Location = m_TextRenderer.VisibleTextArea.Location;
			}

			// Allow the buttons to paint
			base.OnPaint(e);
		}

		private Color CalcTextColor()
		{
			Color textColor = m_Active ? this.ForeColor : m_InactiveForeColor;
			return textColor;
		}

		private void DrawBackground(PaintEventArgs e)
		{
			// The active flag chooses both this background and, in CalcTextColor, the text color.
			Color background = m_Active ? this.BackColor : InactiveBackColor;

			if (this.GradientDirection == GradientDirection.None)
			{
				using (SolidBrush brush = new SolidBrush(background))
				{
					e.Graphics.FillRectangle(brush, this.ClientRectangle);
				}
			}
			else
			{
				Color lighter = background;
				Color darker = background;

				// A coloring not listed leaves both ends equal to the background, giving a flat
				// fill through the gradient brush.
				switch (this.GradientColoring)
				{
					case GradientColoring.LightBackToBack:
						{
							lighter = ControlPaint.Light(background);
							darker = background;
							break;
						}
					case GradientColoring.LightBackToDarkBack:
						{
							lighter = ControlPaint.Light(background);
							darker = ControlPaint.Dark(background);
							break;
						}
					case GradientColoring.BackToDarkBack:
						{
							lighter = background;
							darker = ControlPaint.Dark(background);
							break;
						}
					case GradientColoring.BackToGradientColor:
						{
							lighter = background;
							darker = m_Active ? m_GradientActiveColor : m_GradientInactiveColor;
							break;
						}
					case GradientColoring.LightBackToGradientColor:
						{
							lighter = ControlPaint.Light(background);
							darker = m_Active ? m_GradientActiveColor : m_GradientInactiveColor;
							break;
						}
				}

				Rectangle rect = this.ClientRectangle;
				// The brush rectangle is one pixel larger on each side than the filled client
				// rectangle, so the fill lies wholly inside the gradient's span.
				rect.Inflate(1, 1);
				// The GradientDirection's numeric value is used directly as the brush angle in
				// degrees.
				float angle = (int)this.GradientDirection;
				// LinearGradientBrush needs a rectangle of positive size, so a collapsed control
				// skips the gradient fill.
				if (rect.Width > 0 && rect.Height > 0)
				{
					using (LinearGradientBrush brush = new LinearGradientBrush(rect, lighter, darker, angle))
					{
						e.Graphics.FillRectangle(brush, this.ClientRectangle);
					}
				}
			}
		}

		private void DrawIcon(Graphics g, ref Rectangle drawRect)
		{
			// With a null Graphics nothing is drawn, but drawRect is still shrunk; PositionButtons
			// relies on this to reserve the same space OnPaint uses. In small mode the icon is
			// neither drawn nor given space.
			if (Icon != null)
			{
				if (m_SmallMode == false)
				{
					// Centered by default: a rect 18 high with a 16px icon gives iconTop 1. Near
					// puts it at 0, and Far at the bottom.
					int iconTop = (drawRect.Height - Icon.Height) / 2;
					int iconLeft = (drawRect.Width - Icon.Width) / 2;

					if (m_LineAlignment == StringAlignment.Near)
					{
						// jump to top
						iconTop = 0;
						iconLeft = drawRect.Width;
					}
					else if (m_LineAlignment == StringAlignment.Far)
					{
						// jump to bottom
						iconTop = drawRect.Height - Icon.Height;
					}

					if (m_ImageAlignment == ImageAlignment.Near)
					{
						if (g != null)
						{
							// Draw the icon up against the left edge
							g.DrawImage(Icon, drawRect.Left + m_EdgeToImageGap, drawRect.Top + iconTop, this.Icon.Width, this.Icon.Height);
						}
						// Adjust the location and width
						int amtToAdjust = m_EdgeToImageGap + Icon.Width + m_ImageToTextGap;
						// With the default gaps (edge 0, image-to-text 3), a 16px icon moves the
						// left edge right by 19 and narrows the area by 19.
						drawRect.X += amtToAdjust;
						drawRect.Width -= amtToAdjust;
					}
					else
					{
						if (g != null)
						{
							g.DrawImage(Icon, drawRect.Right - m_EdgeToImageGap - Icon.Width, drawRect.Top + iconTop, Icon.Width, Icon.Height);
						}
						// A far-aligned icon sits at the right edge, so only the width shrinks.
						drawRect.Width -= m_EdgeToImageGap + Icon.Width + m_ImageToTextGap;
					}
				}
			}
		}

		public bool SmallMode
		{
			get { return m_SmallMode; }
			set
			{
				// OnSmallModeChanged is raised only on a real change; the base hook does nothing.
				if (m_SmallMode == value)
					return;

				m_SmallMode = value;
				OnSmallModeChanged();
			}
		}

		protected virtual void OnSmallModeChanged()
		{
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Below 275 pixels wide the bar is in small mode, so a 274px bar hides its icon. This
			// is set before PositionButtons so the layout already leaves out the icon.
			SmallMode = (this.Width < m_SmallModeThreshold ? true : false);
			mm_LTControlsUpdRect = PositionButtons();
			base.OnSizeChanged(e);
		}

		public override void OnChildVisibleChanged(LTControl c, bool visible)
		{
			// A button shown or hidden changes what space is left, so the layout is recomputed
			// before the base handles the change.
			mm_LTControlsUpdRect = PositionButtons();
			base.OnChildVisibleChanged(c, visible);
		}

		protected Rectangle PositionButtons()
		{
			// The icon space is reserved first, then the buttons take space from what is left, and
			// the remainder is returned as the text area.
			Rectangle availableArea = GetDrawRect();
			DrawIcon(null, ref availableArea);

			if (LTControls.Count > 0)
			{
				for (int i = LTControls.Count - 1; i >= 0; i--)  // have to go in reverse order because LTControls always adds new items at the beginning of the collection
				{
					var button = LTControls[i] as LTExButton;
					if (button != null && button.Visible == true)
					{
						// A button is its image plus PictureBorder on every side; a 16x16 image
						// with border 1 gives 18x18.
						Size buttonBounds = new Size(button.PictureBorder * 2, button.PictureBorder * 2);
						if (button.Image != null)
						{
							try
							{
								buttonBounds.Width += button.Image.Width;
								buttonBounds.Height += button.Image.Height;
							}
							catch { }; // so maybe the image is bigger than the border, whatever
						}

						// Buttons take priority over text...
						if (availableArea.Width < buttonBounds.Width)
						{
							// ok, not even an image..truncate its width
							buttonBounds.Width = availableArea.Width;
							// Once the width is used up, this and every later button gets empty
							// bounds; continue rather than break lets each one be zeroed.
							if (buttonBounds.Width == 0)
							{
								// no room! Dont waste time positioning the rest.
								button.SetBounds(0, 0, 0, 0);
								continue;
							}
						}
						// Buttons are centered vertically; an 18px button in an 18px area gets
						// offset 0.
						int amtToAdjustOnTop = (availableArea.Height - buttonBounds.Height) / 2;
						if (button.Alignment == ContentAlignment.MiddleRight)
						{
							// A MiddleRight button goes against the right edge and only the width
							// shrinks. With area (3,3,294,18) an 18px button sits at x=279,
							// leaving width 276.
							button.SetBounds(availableArea.Right - buttonBounds.Width, availableArea.Top + amtToAdjustOnTop, buttonBounds.Width, buttonBounds.Height);
						}
						else
						{
							button.SetBounds(availableArea.Left, availableArea.Top + amtToAdjustOnTop, buttonBounds.Width, buttonBounds.Height);
							// Other buttons take the left edge, so the area moves right by the
							// button's width before the width is reduced.
							availableArea.Offset(buttonBounds.Width, 0);
						}
						availableArea.Width -= buttonBounds.Width;
					}
				}
			}

			// Past 50 pixels the text gets a margin on each side of 10% of the width, at most 10;
			// 276 gives 10 (width 256), and 60 gives 6 (width 48).
			if (availableArea.Width > 50)
			{
				// some room left. Give it to the text area.
				int padLeft = Math.Min(Convert.ToInt32(availableArea.Width * 0.1), 10);
				availableArea.Offset(padLeft, 0);
				availableArea.Width -= (padLeft * 2);
			}
			return availableArea;
		}

		internal Color GetGradientActiveColor()
		{
			// GetSysColor returns a COLORREF laid out as 0x00BBGGRR, so the low byte is red, the
			// next green, the third blue; alpha is forced to 255.
			uint argb = User32.GetSysColor(SysColors.COLOR_GRADIENTACTIVECAPTION);
			return Color.FromArgb(255, (byte)argb, (byte)(argb >> 8), (byte)(argb >> 16));
		}

		internal Color GetGradientInactiveColor()
		{
			uint argb = User32.GetSysColor(SysColors.COLOR_GRADIENTINACTIVECAPTION);
			return Color.FromArgb(255, (byte)argb, (byte)(argb >> 8), (byte)(argb >> 16));
		}

		private const int PadLeft = 3;
		private const int PadRight = 3;
		private const int PadTop = 3;
		private const int PadBottom = 3;
		/// <summary>
		/// Widths below this switch the bar into small mode in OnSizeChanged.
		/// </summary>
		private const int m_SmallModeThreshold = 275;
		private bool m_Active;
		private int m_EdgeToImageGap;
		/// <summary>
		/// Gap between the icon and the text or buttons; the edge-to-icon gap is left at 0.
		/// </summary>
		private int m_ImageToTextGap = PadLeft;
		private Color m_InactiveForeColor = SystemColors.InactiveCaptionText;
		private Color m_InactiveBackColor = SystemColors.InactiveCaption;
		private Color m_GradientActiveColor;
		private Color m_GradientInactiveColor;
		private GradientColoring m_GradientColoring;
		private GradientDirection m_GradientDirection;
		private AceTitleBar.ColorDetails m_ColorDetails;
		private AceTitleBar.VisualStyle m_Style;
		private ImageAlignment m_ImageAlignment = ImageAlignment.Near;
		private StringAlignment m_TextAlignment = StringAlignment.Near;
		private StringAlignment m_LineAlignment = StringAlignment.Center;
		private Image m_Icon;
		private MLRenderer m_TextRenderer;
		private LTTitlePanel m_CaptionPanel;
		public event TitleBarCaptionEventHandler CaptionClick;
		public event TitleBarCaptionEventHandler CaptionBeforeDrag;
        #region Small Mode
        /// <summary>
        /// Optional shorter caption used when the full text is too wide; when empty, ShortCaption
        /// returns Text.
        /// </summary>
        private string m_ShortCaption;
        private bool m_SmallMode = false;
        #endregion
        /// <summary>
        /// Text area left after the icon and buttons, cached by PositionButtons; while empty,
        /// OnPaint falls back to the area after the icon.
        /// </summary>
        protected Rectangle mm_LTControlsUpdRect = new Rectangle();
	}
}
