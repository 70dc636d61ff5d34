/*
 * Paints tool strips in the current skin's colours, keeping brushes, pens and draw styles in
 * static fields that every renderer instance shares. The static OnSkinChanged disposes the old
 * brushes and pens and rebuilds them from the "ArticleToolBar/" normal, selected and checked
 * styles. The draw overrides use those objects, and the colour table reads the same static styles
 * for the base renderer's menu painting. Until OnSkinChanged runs, the styles are new DrawStyle
 * instances and the brushes and pens are null.
 */
namespace Solvelin.Ace.UI
{
	using System;
	using System.Windows.Forms;
	using Solvelin.Ace.Util;
	using System.Drawing;

	public class IxnelixToolStripRenderer : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// A brush and pen pair stays null when its style lookup returned null; the selected and
		/// checked pairs are tested for null before use.
		/// </summary>
		private static Brush m_Brush = null;
		private static Pen m_Pen = null;
		private static Brush m_SelectedBrush = null;
		private static Pen m_SelectedPen = null;
		private static Brush m_CheckedBrush = null;
		private static Pen m_CheckedPen = null;

		internal static DrawStyle DrawStyle = new DrawStyle();
		internal static DrawStyle SelectedDrawStyle = new DrawStyle();
		internal static DrawStyle CheckedDrawStyle = new DrawStyle();

		public IxnelixToolStripRenderer()
			: base(new IxnelixToolStripColorTable())
		{
		}

		/// <summary>
		/// This empty override means no border is drawn around tool strips.
		/// </summary>
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			ToolStripButton b = e.Item as ToolStripButton;

			if (b.Selected)
			{
				DrawSelectedItem(e.Item, e.Graphics);
			}
			else if (b.CheckOnClick == true && b.Checked == true)
			{
				// A button that is checked with CheckOnClick gets the checked fill and border,
				// while a selected button takes the selected look instead.
				if (m_CheckedBrush == null ||
					m_CheckedPen == null)
					return;

				// Subtracting one from width and height keeps the 1-pixel border inside the item:
				// a 24 by 22 button gets a rectangle from (0,0) to (23,21).
				Rectangle r =
					new Rectangle(0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1);
				e.Graphics.FillRectangle(m_CheckedBrush, r);
				e.Graphics.DrawRectangle(m_CheckedPen, r);
			}
		}

		protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
		{
			if (e.Item.Selected)
			{
				DrawSelectedItem(e.Item, e.Graphics);
			}
		}

		protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
		{
			if (e.Item is ToolStripSplitButton)
			{
				if (e.Item.Selected)
				{
					DrawSelectedItem(e.Item, e.Graphics);
				}
			}
			// Arrows take the item's ForeColor, so they follow whatever fore colour the toolbar
			// items carry.
			e.ArrowColor = e.Item.ForeColor;
			base.OnRenderArrow(e);
		}

		protected override void OnRenderLabelBackground(ToolStripItemRenderEventArgs e)
		{
			if (e.Item.Selected)
			{
				DrawSelectedItem(e.Item, e.Graphics);
			}
		}

		protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
		{
			// Only real ToolStripSeparator items are custom painted; any other item falls back to
			// the base renderer.
			if (!(e.Item is ToolStripSeparator))
			{
				base.OnRenderSeparator(e);
				return;
			}

			Int32 w = e.Item.Width;
			Int32 h = e.Item.Height;
			e.Graphics.FillRectangle(m_Brush, 0, 0, w, h);
			if (e.Vertical == false)
			{
				// The line is inset from the edges. A horizontal separator 20 wide and 6 high gets
				// a line from (4,3) to (16,3); a vertical one runs from 2 pixels below the top to
				// 2 pixels above the bottom.
				e.Graphics.DrawLine(m_Pen, 4, h / 2, w - 4, h / 2);
			}
			else
			{
				e.Graphics.DrawLine(m_Pen, w / 2, 2, w / 2, h - 2);
			}
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			// Only drop-downs get a background fill here; this override leaves other tool strips
			// unpainted.
			ToolStripDropDown t = e.ToolStrip as ToolStripDropDown;
			if (t == null)
				return;

			Rectangle r;
			r = new Rectangle(e.AffectedBounds.X, e.AffectedBounds.Y,
				e.AffectedBounds.Width, e.AffectedBounds.Height);
			e.Graphics.FillRectangle(m_Brush, r);
		}

		protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
		{
			// The checked brush is used by default, and the selected brush while the item is
			// hovered or pressed. The check image is drawn at the corner of the image rectangle
			// only when the item is checked.
			Brush b = m_CheckedBrush;
			if (e.Item.Selected || e.Item.Pressed)
			{
				b = m_SelectedBrush;
			}

			if (b != null)
				e.Graphics.FillRectangle(b,
					e.ImageRectangle);

			Boolean checked1 = false;
			ToolStripMenuItem m = e.Item as ToolStripMenuItem;
			ToolStripButton b1 = e.Item as ToolStripButton;
			if (m != null && m.Checked || b1 != null && b1.Checked)
			{
				checked1 = true;
			}
			if (checked1)
			{
				Image img = Solvelin.Ace.Util.ImageLoader.Load("__checkedmenu.png", true);
				e.Graphics.DrawImage(img, e.ImageRectangle.Location);
			}
		}

		private void DrawSelectedItem(ToolStripItem item, Graphics g)
		{
			if (item.Selected == false)
				return;

			if (m_SelectedBrush == null ||
				m_SelectedPen == null)
				return;

			Rectangle r =
				new Rectangle(0, 0, item.Size.Width - 1, item.Size.Height - 1);
			g.FillRectangle(m_SelectedBrush, r);
			g.DrawRectangle(m_SelectedPen, r);
		}

		public static void OnSkinChanged()
		{
			// Each skin change creates new GDI objects, so the old ones are disposed before they
			// are replaced.
			if (m_Brush != null)
			{
				m_Brush.Dispose();
			}
			m_Brush = null;

			if (m_Pen != null)
			{
				m_Pen.Dispose();
			}
			m_Pen = null;

			if (m_SelectedBrush != null)
			{
				m_SelectedBrush.Dispose();
			}
			m_SelectedBrush = null;

			if (m_SelectedPen != null)
			{
				m_SelectedPen.Dispose();
			}
			m_SelectedPen = null;

			if (m_CheckedBrush != null)
			{
				m_CheckedBrush.Dispose();
			}
			m_CheckedBrush = null;

			if (m_CheckedPen != null)
			{
				m_CheckedPen.Dispose();
			}
			m_CheckedPen = null;

			DrawStyle drawStyle = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/");
			// When a style is missing, its static DrawStyle keeps the previous value while its
			// brush and pen stay null.
			if (drawStyle != null)
			{
				DrawStyle = drawStyle;
				m_Brush = new SolidBrush(drawStyle.BackColor);
				m_Pen = new Pen(drawStyle.ForeColor);
			}

			drawStyle = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/Selected");
			if (drawStyle != null)
			{
				SelectedDrawStyle = drawStyle;
				m_SelectedBrush = new SolidBrush(drawStyle.BackColor);
				m_SelectedPen = new Pen(drawStyle.ForeColor);
			}

			drawStyle = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/Checked");
			if (drawStyle != null)
			{
				CheckedDrawStyle = drawStyle;
				m_CheckedBrush = new SolidBrush(drawStyle.BackColor);
				m_CheckedPen = new Pen(drawStyle.ForeColor);
			}
		}
	}

	/// <summary>
	/// Maps the professional renderer's check and menu-selection colours to the static selected and
	/// checked styles. The colours therefore follow the last OnSkinChanged without the table being
	/// rebuilt.
	/// </summary>
	public class IxnelixToolStripColorTable : ProfessionalColorTable
	{
		public override Color CheckBackground
		{
			get
			{
				return IxnelixToolStripRenderer.CheckedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemSelected
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemPressedGradientBegin
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemPressedGradientEnd
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemPressedGradientMiddle
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemSelectedGradientBegin
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemSelectedGradientEnd
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.BackColor;
			}
		}

		public override Color MenuItemBorder
		{
			get
			{
				return IxnelixToolStripRenderer.SelectedDrawStyle.ForeColor;
			}
		}
	}

}
