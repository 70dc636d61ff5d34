using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace
{
    /// <summary>
    /// The colors and font of one styled element (a named entry of the skin). A new DrawStyle
    /// carries the system's control colors and font.
    /// </summary>
    public class DrawStyle
    {
        #region Fields

        private Color m_BackColor = SystemColors.Control;
        private Color m_ForeColor = SystemColors.ControlText;
        private Font m_Font = Control.DefaultFont;

        #endregion

        #region Properties

        public Color BackColor
        {
            get { return m_BackColor; }
            set { m_BackColor = value; }
        }

        public Color ForeColor
        {
            get { return m_ForeColor; }
            set { m_ForeColor = value; }
        }

        public Font Font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        #endregion

        /// <summary>Gives c the colors and font of style.</summary>
        public static void ApplyDrawStyle(Control c, DrawStyle style)
        {
            c.BackColor = style.BackColor;
            c.ForeColor = style.ForeColor;
            c.Font = style.Font;
        }
    }
}
