/*
 * Styles menus by giving the professional renderer a private color table built from three back
 * colors and one border color, and by switching the text of the highlighted item to the selected
 * style's fore color. The color table handles every fill, gradient and border. The override
 * changes only text color and then hands painting back to the base renderer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace
{
    /// <summary>
    /// Paints menus and their tool strips in four draw styles: the menu itself (ds), the item under
    /// the mouse (selectedDs), checked items (checkedDs) and borders and separators (borderDs,
    /// its ForeColor). A missing style (null) paints with the defaults of a new DrawStyle.
    /// </summary>
    public class MenuToolStripRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Kept apart from the color table, which holds only back and border colors, so the text
        /// override can still reach the selected style's ForeColor.
        /// </summary>
        private readonly DrawStyle m_SelectedDs;

        /// <summary>
        /// Every null style is replaced with a new DrawStyle before the color table reads it, so
        /// the table never sees null.
        /// </summary>
        public MenuToolStripRenderer(DrawStyle checkedDs, DrawStyle selectedDs, DrawStyle ds, DrawStyle borderDs)
            : base(new MenuColorTable(checkedDs ?? new DrawStyle(), selectedDs ?? new DrawStyle(), ds ?? new DrawStyle(), borderDs ?? new DrawStyle()))
        {
            m_SelectedDs = selectedDs ?? new DrawStyle();
            // Without this, the professional renderer rounds the strip's corners, which would show
            // a rounded frame against the flat fills below.
            RoundedEdges = false;
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Disabled items keep the base renderer's grayed text even when highlighted; only
            // enabled, selected items take the selected fore color.
            if (e.Item.Selected && e.Item.Enabled)
                e.TextColor = m_SelectedDs.ForeColor;
            base.OnRenderItemText(e);
        }

        private class MenuColorTable : ProfessionalColorTable
        {
            /// <summary>
            /// Only four colors back all of the overrides below, so each group of surfaces shares
            /// one color.
            /// </summary>
            private readonly Color m_Back, m_Selected, m_Checked, m_Border;

            public MenuColorTable(DrawStyle checkedDs, DrawStyle selectedDs, DrawStyle ds, DrawStyle borderDs)
            {
                m_Back = ds.BackColor;
                m_Selected = selectedDs.BackColor;
                m_Checked = checkedDs.BackColor;
                m_Border = borderDs.ForeColor;
                // The overridden properties return the style colors either way. This flag affects
                // only the colors this table does not override.
                UseSystemColors = false;
            }

            /// <summary>
            /// Every gradient stop of a background returns the same color, so these surfaces paint
            /// flat, not as gradients.
            /// </summary>
            public override Color ToolStripDropDownBackground { get { return m_Back; } }
            public override Color ToolStripGradientBegin { get { return m_Back; } }
            public override Color ToolStripGradientMiddle { get { return m_Back; } }
            public override Color ToolStripGradientEnd { get { return m_Back; } }
            public override Color MenuStripGradientBegin { get { return m_Back; } }
            public override Color MenuStripGradientEnd { get { return m_Back; } }
            public override Color ImageMarginGradientBegin { get { return m_Back; } }
            public override Color ImageMarginGradientMiddle { get { return m_Back; } }
            public override Color ImageMarginGradientEnd { get { return m_Back; } }
            /// <summary>
            /// The light half of the separator blends into the background, leaving only the
            /// border-colored dark line visible.
            /// </summary>
            public override Color SeparatorLight { get { return m_Back; } }
            public override Color SeparatorDark { get { return m_Border; } }
            public override Color MenuBorder { get { return m_Border; } }
            public override Color MenuItemBorder { get { return m_Border; } }
            public override Color ButtonSelectedBorder { get { return m_Border; } }
            /// <summary>
            /// Hover, press and button-highlight surfaces all take the selected style's back color.
            /// </summary>
            public override Color MenuItemSelected { get { return m_Selected; } }
            public override Color MenuItemSelectedGradientBegin { get { return m_Selected; } }
            public override Color MenuItemSelectedGradientEnd { get { return m_Selected; } }
            public override Color MenuItemPressedGradientBegin { get { return m_Selected; } }
            public override Color MenuItemPressedGradientMiddle { get { return m_Selected; } }
            public override Color MenuItemPressedGradientEnd { get { return m_Selected; } }
            public override Color ButtonSelectedHighlight { get { return m_Selected; } }
            public override Color ButtonSelectedGradientBegin { get { return m_Selected; } }
            public override Color ButtonSelectedGradientMiddle { get { return m_Selected; } }
            public override Color ButtonSelectedGradientEnd { get { return m_Selected; } }
            public override Color ButtonPressedGradientBegin { get { return m_Selected; } }
            public override Color ButtonPressedGradientMiddle { get { return m_Selected; } }
            public override Color ButtonPressedGradientEnd { get { return m_Selected; } }
            /// <summary>
            /// Check-mark boxes and checked buttons use the checked style's back color, whether
            /// idle, hovered or pressed.
            /// </summary>
            public override Color CheckBackground { get { return m_Checked; } }
            public override Color CheckSelectedBackground { get { return m_Checked; } }
            public override Color CheckPressedBackground { get { return m_Checked; } }
            public override Color ButtonCheckedGradientBegin { get { return m_Checked; } }
            public override Color ButtonCheckedGradientMiddle { get { return m_Checked; } }
            public override Color ButtonCheckedGradientEnd { get { return m_Checked; } }
        }
    }
}
