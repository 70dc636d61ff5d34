/*
 * A page for a maximized article that shows its command strips only on the left and right edges,
 * never on the top or bottom, and removes the mesh's info link label when it is built.
 */
using Solvelin.Ace.Util;
using System.ComponentModel;
using Aoc;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    [AceObjectImage("Solvelin.Ace.UI.Resources.page.png;Ixnelix")]
    [TypeConverter(typeof(IxnelixPageTypeConverter))]
    public class MaxAcePage : IxnelixPage
    {
        public MaxAcePage()
            : base()
        {
            this.ShowCommands = true;
            LinkLabel linkLabel = IxnelixMesh.GetInfoLinkLabel();
            // The label is removed only when the mesh has one.
            if (linkLabel != null) IxnelixMesh.Controls.Remove(linkLabel);
        }

        public override bool ShowCommands
        {
            get
            {
                return m_MainPanel.LeftToolStripPanelVisible;
            }
            set
            {
                // Top and bottom are hidden on every set, even when commands are shown, so the
                // getter reads the left panel alone.
                m_MainPanel.TopToolStripPanelVisible = false;
                m_MainPanel.BottomToolStripPanelVisible = false;
                m_MainPanel.LeftToolStripPanelVisible = value;
                m_MainPanel.RightToolStripPanelVisible = value;
            }
        }
    }
}
