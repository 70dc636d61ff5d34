// Stand-in for the VisualHint SmartPropertyGrid drawing helpers (LightColorDrawManager, Win32Calls), drawing with WinForms TextRenderer.
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// Draws the parts of the grid that the grid hands to it: the label text of hyperlink rows.
	/// </summary>
	public class LightColorDrawManager
	{
		public PropertyGrid Grid { get; internal set; }

		/// <summary>Draws the row's display name, underlined, in textColor inside labelColumnRect.</summary>
		public virtual void DrawPropertyHyperlinkLabelText(Graphics graphics, Rectangle labelColumnRect, Color textColor, PropertyVisibleDeepEnumerator enumSelf)
		{
			using (Font font = new Font(enumSelf.Property.Font, FontStyle.Underline))
			{
				TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis;
				if (Grid != null && Grid.RightToLeft == RightToLeft.Yes)
					flags |= TextFormatFlags.Right;
				Win32Calls.DrawText(graphics, enumSelf.Property.DisplayName, ref labelColumnRect, font, textColor, (int)flags);
			}
		}
	}

	/// <summary>
	/// Text measuring and drawing with the Win32 DT_* flags (the same values as WinForms TextFormatFlags).
	/// </summary>
	public static class Win32Calls
	{
		public static Size GetTextExtent(Graphics g, string text, Font font)
		{
			return TextRenderer.MeasureText(g, text, font, Size.Empty, TextFormatFlags.NoPadding);
		}

		public static void DrawText(Graphics g, string text, ref Rectangle rect, Font font, Color color, int flags)
		{
			TextRenderer.DrawText(g, text, font, rect, color, (TextFormatFlags)flags);
		}
	}
}
