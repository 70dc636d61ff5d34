/*
 * Lightweight push button that paints through CommandDraw. A static constructor builds two shared
 * ImageAttributes that remap black image pixels, to white for enabled buttons or gray for disabled
 * ones. SetImageAttrib chooses one of them from Enabled and AutoInActiveColor. The BackColor,
 * LightColor and LightBorderColor setters, and OnSystemColorsChanged, update a ColorDetails
 * instance. OnPaint reads those colors and the chosen attributes, clips to Bounds, and restores
 * the old clip afterward. Most setters call Invalidate only when the value actually changes.
 */
using Solvelin.Ace.UI.AceTitleBar;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	public class LTExButton : LTControlWithEvents
	{
		#region Member variables
		
		// color remapping for button
		protected static ImageAttributes ActiveAttr = new ImageAttributes();
		/// <summary>
		/// Static and shared by every button, so their remap tables are built once; per-instance
		/// Dispose leaves them alone.
		/// </summary>
		protected static ImageAttributes InactiveAttr = new ImageAttributes();
		/// <summary>
		/// Points at ActiveAttr, at InactiveAttr, or is null when AutoInActiveColor is off, in
		/// which case the image draws unremapped.
		/// </summary>
		private ImageAttributes		m_ImageAttr;
		private ColorDetails		m_ColorDetails;
		private bool				m_Enabled;
		private bool				m_AutoInActiveColor;
		/// <summary>
		/// Wrapper that the Image property reads and writes through, and that is passed whole to
		/// DrawButtonCommand.
		/// </summary>
		private CommandImage		m_Image;
		private ContentAlignment	m_Align;
		/// <summary>
		/// Set to 3 in the constructor and exposed read-only through PictureBorder; nothing here
		/// changes it afterward.
		/// </summary>
		private	int					m_PictureBorder;

		private TextEdge			m_TextEdge;

		private StringAlignment		m_HAlign;
		private StringAlignment		m_VAlign;
		private bool				m_DrawBackground;
		#endregion // Member variables

		#region Static Constructor

		/// <summary>
		/// Runs before the first instance is built, so the shared remap tables exist before any
		/// constructor calls SetImageAttrib.
		/// </summary>
		static LTExButton()
		{
			DefineButtonRemapping();
		}

		/// <summary>
		/// Both maps replace only pure black, and only for the Bitmap adjust type, so other colors
		/// and other adjust types are left unchanged.
		/// </summary>
		private static void DefineButtonRemapping()
		{
			// Remap colors
			ColorMap white = new ColorMap();
			ColorMap gray = new ColorMap();

			white.OldColor = Color.Black;
			white.NewColor = Color.White;

			gray.OldColor = Color.Black;
			gray.NewColor = Color.Gray;

			ActiveAttr.SetRemapTable(new ColorMap[] { white },
				ColorAdjustType.Bitmap);
			InactiveAttr.SetRemapTable(new ColorMap[] { gray },
				ColorAdjustType.Bitmap);
		}
		#endregion // Static Constructor

		#region Constructor/Dispose

		/// <summary>
		/// Delegates with a null name, so Name keeps its base default.
		/// </summary>
		public LTExButton() : this(null) { }

		public LTExButton(string name)
		{
			// A null or empty name is skipped rather than assigned.
			if (!string.IsNullOrEmpty(name))
			{
				Name = name;
			}
			m_Enabled = true;
			m_AutoInActiveColor = true;
			// Must follow the two flag assignments above; with Enabled and AutoInActiveColor both
			// true it selects ActiveAttr.
			SetImageAttrib();

			m_HAlign = StringAlignment.Center;
			m_VAlign = StringAlignment.Center;
			m_Align = ContentAlignment.MiddleRight;
			m_PictureBorder = 3;

			m_DrawBackground = false;

			// create colors
			m_ColorDetails = new ColorDetails();
			// Track colors are first derived from the system highlight color;
			// OnSystemColorsChanged derives them again from it.
			m_ColorDetails.DefineTrackColors(SystemColors.Highlight);
			m_ColorDetails.Style = VisualStyle.Office2003;

			// setup command bar defaults
			m_TextEdge = TextEdge.Right;

			// Create object model notification objects
			m_Image = new CommandImage();

			// Text changes repaint the button because the text is drawn by OnPaint.
			TextChanged += OnTextChanged;
		}

		/// <summary>
		/// Disposing the button also disposes any assigned Image, so the button owns an image once
		/// it is set.
		/// </summary>
		public override void Dispose()
		{
			if (this.Image != null)
			{
				this.Image.Dispose();
				this.Image = null;
			}
			m_ColorDetails.Dispose();
			base.Dispose();
		}
		#endregion // Constructor/Dispose

		#region LTControl members

		/// <summary>
		/// Switching Enabled reselects the remap attributes; with AutoInActiveColor on, a disabled
		/// button draws black pixels as gray instead of white.
		/// </summary>
		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;

				m_Enabled = value;
				SetImageAttrib();
				Invalidate();
			}
		}

		/// <summary>
		/// Reselects the attributes but does not invalidate, so the change shows on the next
		/// repaint.
		/// </summary>
		public bool AutoInActiveColor
		{
			get { return m_AutoInActiveColor; }
			set
			{
				if (m_AutoInActiveColor == value)
					return;
				m_AutoInActiveColor = value;
				SetImageAttrib();
			}
		}

		public Image Image
		{
			get { return m_Image.Image; }
			set
			{
				if (m_Image.Image == value)
					return;

				m_Image.Image = value;
				Invalidate();
			}
		}

		public ContentAlignment Alignment
		{
			get { return m_Align; }
			set
			{
				if (m_Align == value)
					return;

				m_Align = value;
				Invalidate();
			}
		}

		public int PictureBorder
		{
			get { return m_PictureBorder; }
		}

		/// <summary>
		/// This hides the base property rather than overriding it, so ColorDetails updates only
		/// when the setter is called through an LTExButton reference.
		/// </summary>
		public new Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// call base class
				base.BackColor = value;

				// setup colors
				m_ColorDetails.DefineBaseColors(value);
				// A transparent BackColor sets DefaultBaseColor, which OnPaintBackground requires
				// before it draws the gradient.
				m_ColorDetails.DefaultBaseColor = (value == Color.Transparent);
			}
		}

		/// <summary>
		/// Both light colors are passed on together; DefaultTrackColor follows the value just set,
		/// so whichever of the two is assigned last decides it.
		/// </summary>
		public override Color LightColor
		{
			get { return base.LightColor; }
			set
			{
				base.LightColor = value;
				m_ColorDetails.SetFixedLightTrackColor(base.LightColor, base.LightBorderColor);
				m_ColorDetails.DefaultTrackColor = ((value == Color.Transparent) || (value == Color.Empty));
			}
		}

		/// <summary>
		/// For example, LightColor set to red and then LightBorderColor set to Transparent leaves
		/// DefaultTrackColor true.
		/// </summary>
		public override Color LightBorderColor
		{
			get { return base.LightBorderColor; }
			set
			{
				base.LightBorderColor = value;
				m_ColorDetails.SetFixedLightTrackColor(base.LightColor, base.LightBorderColor);
				m_ColorDetails.DefaultTrackColor = ((value == Color.Transparent) || (value == Color.Empty));
			}
		}

		public TextEdge TextEdge
		{
			get { return m_TextEdge; }
			set
			{
				if (m_TextEdge != value)
				{
					m_TextEdge = value;
					Invalidate();
				}
			}
		}

		public StringAlignment TextAlignH
		{
			get { return m_HAlign; }
			set
			{
				if (m_HAlign != value)
				{
					m_HAlign = value;
					Invalidate();
				}
			}
		}

		public StringAlignment TextAlignV
		{
			get { return m_VAlign; }
			set
			{
				if (m_VAlign != value)
				{
					m_VAlign = value;
					Invalidate();
				}
			}
		}

		public bool DrawBackground
		{
			get { return m_DrawBackground; }
			set
			{
				if (m_DrawBackground != value)
				{
					m_DrawBackground = value;
					Invalidate();
				}
			}
		}
		#endregion // LTControl member

		#region Private/Protected Funcs

		/// <summary>
		/// Selects the per-instance attributes from the two flags; call it after either flag
		/// changes.
		/// </summary>
		private void SetImageAttrib()
		{
			if (!m_AutoInActiveColor)
			{
				m_ImageAttr = null;
				return;
			}

			if (m_Enabled)
				m_ImageAttr = ActiveAttr;
			else
				m_ImageAttr = InactiveAttr;
		}

		/// <summary>
		/// This is not an override, so an owner must forward system color changes here. Base colors
		/// are derived again from the current BackColor.
		/// </summary>
		public void OnSystemColorsChanged(System.EventArgs e)
		{
			// update colors
			m_ColorDetails.DefineBaseColors(BackColor);
			m_ColorDetails.DefineTrackColors(SystemColors.Highlight);

			// refresh
			Invalidate();
		}

		/// <summary>
		/// A background may be required inside client area when not using plain style.
		/// </summary>
		/// <param name="parent">Control the background gradient is drawn for.</param>
		/// <param name="pevent">Paint event arguments.</param>
		public void OnPaintBackground(Control parent, PaintEventArgs pevent)
		{
			// if there is a color 
			if (DrawBackground && m_ColorDetails.DefaultBaseColor)
			{
				// Get the drawing area
				Rectangle clipRect = Bounds;

				// Drawing environment is the client area
				Graphics g = pevent.Graphics;
				// Clipping to Bounds keeps the gradient, which is computed for the whole parent,
				// inside this button's rectangle.
				g.SetClip(clipRect);

				// Draw the gradient background
				CommandDraw.DrawGradientBackground(g, parent, m_ColorDetails.BaseColor,
					m_ColorDetails.BaseColor1, m_ColorDetails.BaseColor2, false);
			}
		}

		/// <summary>
		/// Only Normal or HotTrack is chosen, from IsMouseOver; the Pressed and Open states are
		/// never passed.
		/// </summary>
		public override void OnPaint(PaintEventArgs e)
		{
			ItemState state;

			if (this.IsMouseOver)
				state = ItemState.HotTrack;
			else
				state = ItemState.Normal;

			// Drawing environment is the client area
			Rectangle clipRect = this.Bounds;
			Graphics g = e.Graphics;
			// Graphics.Clip returns a copy of the region, so the saved region is restored below
			// and then disposed.
			Region oldClip = g.Clip;
			g.SetClip(clipRect);

			// Always drawn horizontally as a push button, with the current remap attributes and
			// the track colors from ColorDetails.
			CommandDraw.DrawButtonCommand(g, m_ColorDetails.Style, LayoutDirection.Horizontal, clipRect, state, this.Enabled, m_TextEdge, this.Font, this.ForeColor, m_ColorDetails.BaseColor,
				this.Text, m_Image, m_ImageAttr, m_ColorDetails.TrackBaseColor1, m_ColorDetails.TrackBaseColor2, m_ColorDetails.TrackLightColor1, m_ColorDetails.TrackLightColor2, m_ColorDetails.TrackLightLightColor1, m_ColorDetails.TrackLightLightColor2, m_ColorDetails.TrackDarkColor,
				ButtonStyle.PushButton, false, false, false, m_HAlign, m_VAlign);

			g.Clip = oldClip;
			oldClip.Dispose();
		}

		private void OnTextChanged(object sender, System.EventArgs e)
		{
			Invalidate();
		}
		#endregion // Private/Protected Funcs

		/// <summary>
		/// The parent panel is notified of the new visibility before the base handling runs.
		/// </summary>
		protected override void OnVisibleChanged()
		{
			LTButtonsPanel btnsPanel = LTParent as LTButtonsPanel;
			if (btnsPanel != null)
			{
				btnsPanel.OnChildVisibleChanged(this, Visible);
			}
			base.OnVisibleChanged();
		}

		/// <summary>
		/// A disabled button returns early, so the base click handling never runs.
		/// </summary>
		internal override void OnClick(System.EventArgs e)
		{
			if (!Enabled)
				return;
			base.OnClick(e);
		}

	} // LTExButton
} // Solvelin.Ace.UI
