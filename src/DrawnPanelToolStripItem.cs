/*
 * The code ties drawn panels to a tool strip and to a drag grip, and also holds saved layout
 * settings. DrawnPanelToolStripItem shows one panel as a checkable button. It takes its caption
 * and icon from the panel and its article, and keeps them current through handlers attached in the
 * constructor and removed in Dispose. GripPanel is a thin strip for resizing a panel. Mouse down
 * starts a drag and draws a dashed reversible frame, each move erases and redraws that frame, and
 * mouse up erases it and changes the panel's height or width by the distance dragged.
 * LayoutOptions holds saveable layout settings, and LayoutFileNameComparer orders files by
 * creation time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Solvelin.Ace.Properties;
using Solvelin.Ace.Data;
using Solvelin.Ace.Data.Mqd;
using Solvelin.Ace.UI.Editor;
using Solvelin.Ace.UI.ListEditor;
using Solvelin.Ace.UI.PropertyControls;
using Solvelin.Ace.UI.Tools;
using Solvelin.Ace.UI.ContainerEditors;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	public class DrawnPanelToolStripItem : ToolStripButton
    {
        public DrawnPanelToolStripItem(DrawnPanelsToolStrip toolStrip, DrawnPanel drawnPanel)
        {

			m_DrawnPanel = drawnPanel;
			m_ToolStrip = toolStrip;
			

            // With no article the button gets only a localized placeholder caption and no image,
            // and the icon handler below is not attached.
            if (drawnPanel.AceArticle == null)
            {
				Text = Locale.GetString("מאמר ריק");
            }
            else
            {
                Image = drawnPanel.AceArticle.ArticleIcon;
				Text = MLRenderer.GetInnerText(drawnPanel.Text);
            }
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			// Panels on the top or bottom edge lay out the image before the text; panels on the
			// left or right edge stack the image above the text.
			if (m_DrawnPanel.Edge == Edge.Bottom || m_DrawnPanel.Edge == Edge.Top)
			{
				TextImageRelation = TextImageRelation.ImageBeforeText;
			}
			else
			{
				TextImageRelation = TextImageRelation.ImageAboveText;
			}
			CheckOnClick = true;
			AutoSize = true;
			ImageScaling = ToolStripItemImageScaling.None;

			// Removing these handlers in Dispose with new delegate instances works because
			// delegates compare equal when their target and method match.
			m_DrawnPanel.StatusChanged += new EventHandler(HandleDrawnPanelStatusChanged);
			m_DrawnPanel.TextChanged += new EventHandler(HandleDrawnPanelTextChanged);

			if (m_DrawnPanel.AceArticle != null)
			{
				m_DrawnPanel.AceArticle.IconChanged += new EventHandler(AceArticle_IconChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_DrawnPanel != null)
			{
				m_DrawnPanel.StatusChanged -= new EventHandler(HandleDrawnPanelStatusChanged);
				m_DrawnPanel.TextChanged -= new EventHandler(HandleDrawnPanelTextChanged);

				if (m_DrawnPanel.AceArticle != null)
				{
					m_DrawnPanel.AceArticle.IconChanged -= new EventHandler(AceArticle_IconChanged);
				}
			}
			base.Dispose(disposing);
		}

		void AceArticle_IconChanged(object sender, EventArgs e)
		{
			// Only an article that is present at the time of the event supplies the image; without
			// one the current image is kept.
			if (m_DrawnPanel.AceArticle == null)
			{
				return;
			}
			Image = m_DrawnPanel.AceArticle.ArticleIcon;
		}

		private void HandleDrawnPanelStatusChanged(object sender, EventArgs e)
		{
			// Opening counts as unchecked, so the button is checked only once the panel is fully
			// open; any other status leaves Checked unchanged.
			switch (m_DrawnPanel.Status)
			{
				case DrawnPanelStatus.Open:
					Checked = true;
					break;
				case DrawnPanelStatus.Closed:
				case DrawnPanelStatus.Opening:
					Checked = false;
					break;
			}
		}

		protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
		{
			base.OnParentChanged(oldParent, newParent);
			// Mono measures the text again here as horizontal; setting the direction again measures it as drawn.
			ToolStripTextDirection direction = TextDirection;
			TextDirection = ToolStripTextDirection.Horizontal;
			TextDirection = direction;
		}

		private void HandleDrawnPanelTextChanged(object sender, EventArgs e)
		{
			// The caption goes through the same MLRenderer.GetInnerText call as in the
			// constructor, so later text changes look the same as the first caption.
			Text = MLRenderer.GetInnerText(m_DrawnPanel.Text);
		}


		public DrawnPanel DrawnPanel
		{
			get { return m_DrawnPanel; }
		}
		private DrawnPanel m_DrawnPanel;
		private DrawnPanelsToolStrip m_ToolStrip;
    }

    [ToolboxItem(false)]
	class GripPanel : Panel
	{
		internal GripPanel(DrawnPanel drawnPanel)
		{
			m_DrawnPanel = drawnPanel;
			BackColor = SystemColors.ControlLight;
			Init();
			m_GripPicture.SizeMode = PictureBoxSizeMode.CenterImage;
			Controls.Add(m_GripPicture);
			// The dispatcher gets the picture box, this panel and all events, so mouse input on
			// the grip image reaches the handlers attached below.
			MouseEventsDispatcher dispatcher = new MouseEventsDispatcher(m_GripPicture, this, MouseEventsDispatcher.Events.All);
			Resize += new EventHandler(HandleResize);
			MouseDown += new MouseEventHandler(HandleMouseDown);
			MouseUp += new MouseEventHandler(HandleMouseUp);
			MouseMove += new MouseEventHandler(HandleMouseMove);
		}

		/// <summary>
		/// A top or bottom panel gets a grip 5 pixels high with the horizontal image and the HSplit
		/// cursor; a side panel gets one 5 pixels wide with VSplit. Enabling the grip again calls
		/// this to restore the image and cursor that disabling cleared.
		/// </summary>
		internal void Init()
		{
			if (m_DrawnPanel.Edge == Edge.Bottom || m_DrawnPanel.Edge == Edge.Top)
			{
				m_GripPicture.Image = m_HorizontalImage;
				m_GripPicture.Size = m_GripPicture.Image.Size;
				Height = 5;
				m_GripPicture.Cursor = Cursors.HSplit;
			}
			else
			{
				m_GripPicture.Image = m_VerticalImage;
				m_GripPicture.Size = m_GripPicture.Image.Size;
				Width = 5;
				m_GripPicture.Cursor = Cursors.VSplit;
			}
		}

		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if (!m_Enabled)
				return;

			if (!m_InDrag)
				return;
			m_InDrag = false;
			// Drawing the same reversible frame a second time erases it, so this must use the
			// rectangle that was drawn last.
			ControlPaint.DrawReversibleFrame(m_RubberRect, ((Control)sender).BackColor, FrameStyle.Dashed);
			// A downward or rightward move grows top and left panels and shrinks bottom and right
			// ones. For example, dragging from Y=2 to Y=32 adds 30 to a top panel's height and
			// takes 30 from a bottom panel's height.
			switch (m_DrawnPanel.Edge)
			{
				case Edge.Top:
					m_DrawnPanel.Height += (e.Location.Y - m_DragPoint.Y);
					break;
				case Edge.Bottom:
					m_DrawnPanel.Height -= (e.Location.Y - m_DragPoint.Y);
					break;
				case Edge.Left:
					m_DrawnPanel.Width += (e.Location.X - m_DragPoint.X);
					break;
				case Edge.Right:
					m_DrawnPanel.Width -= (e.Location.X - m_DragPoint.X);
					break;
			}
		}

		private void HandleMouseDown(object sender, MouseEventArgs e)
		{
			if (!m_Enabled)
				return;

			// Only a press inside the grip image's bounds starts a drag.
			if (!m_GripPicture.Bounds.Contains(e.Location))
				return;

			m_InDrag = true;
			m_DragPoint = e.Location;
			// The frame is 4 pixels thick and spans the panel at the mouse position. It is
			// converted to screen coordinates because DrawReversibleFrame draws in screen space.
			if (m_DrawnPanel.Edge == Edge.Bottom ||m_DrawnPanel.Edge == Edge.Top)
				m_RubberRect = RectangleToScreen(new Rectangle(m_DrawnPanel.Left, e.Y, m_DrawnPanel.Width, 4));
			else
				m_RubberRect = RectangleToScreen(new Rectangle(e.X, m_DrawnPanel.Top, 4, m_DrawnPanel.Height));
			ControlPaint.DrawReversibleFrame(m_RubberRect, ((Control)sender).BackColor, FrameStyle.Dashed);
		}

		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if (!m_Enabled)
				return;

			if (!m_InDrag)
				return;
			// The order is erase the old frame, compute the new rectangle, then draw it. Skipping
			// the erase would leave stale dashed lines on screen.
			ControlPaint.DrawReversibleFrame(m_RubberRect, ((Control)sender).BackColor, FrameStyle.Dashed);
			if (m_DrawnPanel.Edge == Edge.Bottom || m_DrawnPanel.Edge == Edge.Top)
				m_RubberRect = RectangleToScreen(new Rectangle(m_DrawnPanel.Left, e.Y, m_DrawnPanel.Width, 4));
			else
				m_RubberRect = RectangleToScreen(new Rectangle(e.X, m_DrawnPanel.Top, 4, m_DrawnPanel.Height));
			ControlPaint.DrawReversibleFrame(m_RubberRect, ((Control)sender).BackColor, FrameStyle.Dashed);
		}

		/// <summary>
		/// The grip image fills the strip's thickness and is centred along its length. For example,
		/// a strip 300 wide with an image 40 wide puts the image at Left = 150 - 20 = 130.
		/// </summary>
		private void HandleResize(object sender, EventArgs e)
		{
			if (m_DrawnPanel.Edge == Edge.Bottom || m_DrawnPanel.Edge == Edge.Top)
			{
				m_GripPicture.Top = 0;
				m_GripPicture.Height = Height;
				m_GripPicture.Left = ClientRectangle.Width / 2 - m_GripPicture.Width / 2;
			}
			else                                          
			{
				m_GripPicture.Left = 0;
				m_GripPicture.Width = Width;
				m_GripPicture.Top = ClientRectangle.Height / 2 - m_GripPicture.Height / 2;
			}
		}

		/// <summary>
		/// This property hides the inherited Control.Enabled. Setting it through a GripPanel
		/// reference only turns dragging and the grip's look on or off, and the mouse handlers
		/// check it first.
		/// </summary>
		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Enabled)
				{
					Init();
				}
				else
				{
					m_GripPicture.Cursor = System.Windows.Forms.Cursors.Default;
					m_GripPicture.Image = null;
				}
			}
		}


		private DrawnPanel m_DrawnPanel;

		private PictureBox m_GripPicture = new PictureBox();
		private static Image m_HorizontalImage;
		private static Image m_VerticalImage;
		private bool m_InDrag;
		private Point m_DragPoint;
		private Rectangle m_RubberRect;
		private bool m_Enabled = true;

		/// <summary>
		/// Both grip images are loaded once and shared by every GripPanel.
		/// </summary>
		static GripPanel()
		{
			m_HorizontalImage = ImageLoader.Load("Solvelin.Ace.UI.DrawnPanel.GripHandleH.bmp;Ixnelix");
			m_VerticalImage = ImageLoader.Load("Solvelin.Ace.UI.DrawnPanel.GripHandleV.bmp;Ixnelix");
		}
	}

    #region LayoutOptions
    [AceObjectImage("Solvelin.Ace.UI.Resources.layout.png;Ixnelix")]
	[SaveAsElement]
	public class LayoutOptions : IxnelixObject
	{
		SaveOnExit m_SaveOnExit = SaveOnExit.Prompt;
		[DefaultValue(SaveOnExit.Prompt)]
		[Saveable]
        [GlobalizedDisplayName("שמור פרישה בסיום")]
        [GlobalizedCategory("Properties")]
		public SaveOnExit SaveOnExit
		{
			get { return m_SaveOnExit; }
			set { m_SaveOnExit = value; }
		}

        private int m_MaxNumOfFiles = 100;
        [DefaultValue(100)]
        [Saveable]
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("מספר קבצי גיבוי מירבי")]
        public int MaxNumOfFiles
        {
            get { return m_MaxNumOfFiles; }
            // Values below 100 are raised to 100, so setting 20 stores 100. Of the options here,
            // only this setter calls OnPropertyChanged.
            set { m_MaxNumOfFiles = value < 100 ? 100 : value; OnPropertyChanged(); }
        }

		[Saveable]
        [GlobalizedDisplayName("גיבויים לפרישה קודמת")]
		[DefaultValue(false)]
		public bool SaveLayoutBackups
		{
			get { return m_SaveLayoutBackups; }
			set { m_SaveLayoutBackups = value; }
		}

		bool m_SaveLayoutBackups = false;

		#region overrides

		public override string ToString()
		{
			return Locale.GetString("פרישה");
		}

		/// <summary>
		/// Caption always returns the localized ToString text, and any value assigned to it is
		/// discarded.
		/// </summary>
		public override string Caption
		{
			get { return ToString(); }
			set { /* do nothing */ }
        }
        #endregion // overrides

    }    	

    #endregion // LayoutOptions

   

    public class LayoutFileNameComparer : IComparer<System.IO.FileInfo>
    {
        #region IComparer<FileInfo> Members

        public int Compare(System.IO.FileInfo x, System.IO.FileInfo y)
        {
            // Files are ordered by ascending creation time, so the oldest file sorts first, and
            // equal times compare as 0.
            return x.CreationTime.CompareTo(y.CreationTime);
        }

        #endregion
    }
}
