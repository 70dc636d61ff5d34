/*
 * Paints title-bar command buttons and their background with GDI+. The background is a solid or
 * linear-gradient fill of a control's client area. A button gets a fill and frame that depend on
 * its state, then its image and text laid out inside. Each brush, pen and string format is created
 * per call and disposed at once, so nothing is shared between calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Solvelin.Ace.UI.AceTitleBar
{
    /// <summary>Draws command buttons and the gradient background behind them.</summary>
    public static class CommandDraw
    {
        /// <summary>
        /// Fills parent's client area (within g's clip) with a gradient from baseColor1 to
        /// baseColor2, top to bottom (left to right when vertical); plain baseColor without them.
        /// </summary>
        public static void DrawGradientBackground(Graphics g, Control parent, Color baseColor, Color baseColor1, Color baseColor2, bool vertical)
        {
            Rectangle r = parent.ClientRectangle;
            // A zero-sized rectangle returns before any brush is built, as LinearGradientBrush
            // rejects an empty rectangle.
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            // If either gradient color is empty, the area falls back to the single base color.
            if (baseColor1.IsEmpty || baseColor2.IsEmpty)
            {
                using (Brush b = new SolidBrush(baseColor))
                {
                    g.FillRectangle(b, r);
                }
                return;
            }
            // With vertical true the angle is 0, a left-to-right gradient; with false it is 90,
            // top to bottom.
            using (Brush b = new LinearGradientBrush(r, baseColor1, baseColor2, vertical ? 0f : 90f))
            {
                g.FillRectangle(b, r);
            }
        }

        /// <summary>
        /// Draws a button in drawRect: a track background when hot (light colors) or pressed (base
        /// colors; also a pushed toggle button), bordered with trackDark (always when alwaysFrame),
        /// flat in the Plain style and shaded otherwise; then the image and, unless imageOnly, the
        /// text on the textEdge side of it.
        /// </summary>
        public static void DrawButtonCommand(Graphics g, VisualStyle style, LayoutDirection direction, Rectangle drawRect,
            ItemState state, bool enabled, TextEdge textEdge, Font font, Color textColor, Color baseColor, string text,
            CommandImage image, ImageAttributes imageAttr, Color trackBase1, Color trackBase2, Color trackLight1,
            Color trackLight2, Color trackLightLight1, Color trackLightLight2, Color trackDark, ButtonStyle buttonStyle,
            bool pushed, bool alwaysFrame, bool imageOnly, StringAlignment hAlign, StringAlignment vAlign)
        {
            // One pixel smaller because DrawRectangle reaches one pixel past the given width and
            // height. For example, a 24x24 button gives a 23x23 frame whose edges land on its last
            // pixels.
            Rectangle frame = new Rectangle(drawRect.X, drawRect.Y, drawRect.Width - 1, drawRect.Height - 1);
            // The Open state and a pushed toggle button are drawn like a pressed one.
            bool pressed = state == ItemState.Pressed || state == ItemState.Open || (buttonStyle == ButtonStyle.ToggleButton && pushed);
            bool hot = enabled && state == ItemState.HotTrack;
            if (enabled && (pressed || hot) && frame.Width > 0 && frame.Height > 0)
            {
                // Pressed uses the base track pair. Hot over a pushed button uses the lighter
                // light-light pair, and plain hot uses the light pair.
                Color c1 = pressed ? trackBase1 : (hot && pushed ? trackLightLight1 : trackLight1);
                Color c2 = pressed ? trackBase2 : (hot && pushed ? trackLightLight2 : trackLight2);
                // The gradient runs across the layout: top to bottom (90) for horizontal, left to
                // right (0) for vertical.
                float angle = direction == LayoutDirection.Horizontal ? 90f : 0f;
                // The Plain style fills with c1 alone, so c2 and the angle go unused.
                using (Brush b = style == VisualStyle.Plain ? (Brush)new SolidBrush(c1) : new LinearGradientBrush(frame, c1, c2, angle))
                {
                    g.FillRectangle(b, frame);
                }
            }
            // With alwaysFrame even a disabled or idle button gets the border, though its
            // background stays unfilled.
            if ((enabled && (pressed || hot)) || alwaysFrame)
            {
                using (Pen p = new Pen(trackDark))
                {
                    g.DrawRectangle(p, frame);
                }
            }

            // Image and text sit 2 pixels in from every edge of the button.
            Rectangle textRect = Rectangle.Inflate(drawRect, -2, -2);
            Image img = image == null ? null : image.Image;
            if (img != null)
            {
                Size size = img.Size;
                bool textBeside = !imageOnly && !string.IsNullOrEmpty(text);
                // The image starts centered. With text beside it, the image moves to the side
                // opposite textEdge, and the text area shrinks by the image size plus a 2-pixel
                // gap. For example, with a 16-wide image and TextEdge.Right, the image sits at the
                // left and the text starts 18 pixels in.
                Point at = new Point(textRect.X + (textRect.Width - size.Width) / 2, textRect.Y + (textRect.Height - size.Height) / 2);
                if (textBeside)
                {
                    switch (textEdge)
                    {
                        case TextEdge.Right:
                            at.X = textRect.X;
                            textRect = Rectangle.FromLTRB(textRect.X + size.Width + 2, textRect.Y, textRect.Right, textRect.Bottom);
                            break;
                        case TextEdge.Left:
                            at.X = textRect.Right - size.Width;
                            textRect = Rectangle.FromLTRB(textRect.X, textRect.Y, textRect.Right - size.Width - 2, textRect.Bottom);
                            break;
                        case TextEdge.Bottom:
                            at.Y = textRect.Y;
                            textRect = Rectangle.FromLTRB(textRect.X, textRect.Y + size.Height + 2, textRect.Right, textRect.Bottom);
                            break;
                        case TextEdge.Top:
                            at.Y = textRect.Bottom - size.Height;
                            textRect = Rectangle.FromLTRB(textRect.X, textRect.Y, textRect.Right, textRect.Bottom - size.Height - 2);
                            break;
                    }
                }
                // The image is drawn at its own pixel size, not scaled, through imageAttr.
                g.DrawImage(img, new Rectangle(at, size), 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, imageAttr);
            }
            // Also stops when the image left no width or height for text.
            if (imageOnly || string.IsNullOrEmpty(text) || textRect.Width <= 0 || textRect.Height <= 0)
            {
                return;
            }
            using (StringFormat format = new StringFormat())
            using (Brush b = new SolidBrush(enabled ? textColor : SystemColors.GrayText))
            {
                format.Alignment = hAlign;
                format.LineAlignment = vAlign;
                // Text too long for its area ends in an ellipsis.
                format.Trimming = StringTrimming.EllipsisCharacter;
                if (direction == LayoutDirection.Vertical)
                {
                    // In vertical layout the text is drawn rotated to run down the button.
                    format.FormatFlags |= StringFormatFlags.DirectionVertical;
                }
                g.DrawString(text, font, b, textRect, format);
            }
        }
    }
}
