using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Solvelin.Ace.UI;

namespace Solvelin.Ace
{
    /// <summary>
    /// The program's tab control: takes its colors and font from a named draw style, and can hide
    /// its tab strip so that the page fills the control.
    /// </summary>
    public class StdTabControl : UltraTabControl
    {
        private bool m_HideTabHeader;

        /// <summary>Applies the application's draw style name to the control and its tabs.</summary>
        public virtual void SetFromDrawStyles(string name)
        {
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle(name);
            Appearance.BackColor = ds.BackColor;
            ForeColor = ds.ForeColor;
            Font = ds.Font;
        }

        public void HideTabHeader(bool hide)
        {
            if (m_HideTabHeader == hide)
            {
                return;
            }
            m_HideTabHeader = hide;
            foreach (TabPage page in TabPages)
            {
                page.Bounds = DisplayRectangle;
            }
            Invalidate();
        }

        /// <summary>The page area: the whole control while the tab strip is hidden.</summary>
        public override Rectangle DisplayRectangle
        {
            get { return m_HideTabHeader ? ClientRectangle : base.DisplayRectangle; }
        }
    }
}
