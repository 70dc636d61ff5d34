/*
 * Draws hyperlink property labels across the whole visible width of the grid, not just the label
 * column, using an underlined copy of the property's font and the configurable link color. The
 * label text is measured first, and an end ellipsis is added only when it is wider than the space
 * available. Text is right-aligned when the grid is right-to-left, and changing LinkColor repaints
 * the grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solvelin.Ace.UI;
using VisualHint.SmartPropertyGrid;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
    public class AceDrawManager : LightColorDrawManager
	{
		private const int DT_RIGHT = 0x2;
		private const int DT_VCENTER = 0x4;
		private const int DT_SINGLELINE = 0x20;
		private const int DT_NOPREFIX = 0x800;
		private const int DT_END_ELLIPSIS = 0x8000;

		private Color m_LinkColor = Color.White;

		public override void DrawPropertyHyperlinkLabelText
			(Graphics graphics, Rectangle labelColumnRect, Color textColor, PropertyVisibleDeepEnumerator enumSelf)
		{
			// The rectangle starts at the left column width and spans the clip width, inset by the
			// text margin on both sides, before any right-to-left mirroring.
			labelColumnRect.X = Grid.LeftColumnWidth;
			labelColumnRect.Width = (int)graphics.VisibleClipBounds.Width;
			labelColumnRect.X += Grid.GlobalTextMargin;
			labelColumnRect.Width -= 2 * Grid.GlobalTextMargin;
			labelColumnRect.Height -= 1;
			labelColumnRect = Grid.TransformRectIfRTL(labelColumnRect);

			string text = enumSelf.Property.DisplayName;
			textColor = this.m_LinkColor;
			// The underlined font is created for each draw call and disposed in the finally block.
			Font font = new Font(enumSelf.Property.Font, FontStyle.Underline);
			try
			{
				Size size = Win32Calls.GetTextExtent(graphics, text, font);
				if (size.Width <= labelColumnRect.Width)
					Win32Calls.DrawText(graphics, text, ref labelColumnRect, font, textColor, DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | ((this.Grid.RightToLeft != RightToLeft.Yes) ? 0 : DT_RIGHT));
				else
					Win32Calls.DrawText(graphics, text, ref labelColumnRect, font, textColor, DT_END_ELLIPSIS | DT_NOPREFIX | DT_SINGLELINE | DT_VCENTER | ((this.Grid.RightToLeft != RightToLeft.Yes) ? 0 : DT_RIGHT));
			}
			finally
			{
				if (font != null)
					((IDisposable)font).Dispose();
			}
		}

		public Color LinkColor
		{
			get
			{
				return this.m_LinkColor;
			}
			set
			{
				// Assigning an equal color skips the repaint.
				if (this.m_LinkColor.Equals(value))
					return;
				this.m_LinkColor = value;
				Grid.Refresh();
			}
		}
	}
}
