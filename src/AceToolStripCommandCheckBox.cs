/*
 * Toolbar button bound to a boolean command, keeping its checked state, tooltip and either its
 * image or its text in step with the command. The constructor takes the base image as the
 * unchecked picture and copies the command's ImageTrue as the checked one, then subscribes to the
 * command's CheckedChanged. Dispose removes that subscription.
 */
using System;
using Solvelin.Ace.UI;
using System.Windows.Forms;
using System.Drawing;


namespace Solvelin.Ace.UI
{
    public class AceToolStripCommandCheckBox : CommandToolStripButton
    {
        private AceSimpleBoolCommand m_Command;

        private Bitmap m_ImageChecked = null;
        private Bitmap m_ImageUnchecked = null;
        public AceToolStripCommandCheckBox(AceSimpleBoolCommand cmd)
            : base(cmd)
        {
            m_Command = cmd;

            if (Image != null)
            {
                m_ImageUnchecked = Image as Bitmap;
                // A checked image is only prepared when the base class has set an image; otherwise
                // both images stay null.
                if (m_Command.ImageTrue != null)
                {
                    m_ImageChecked = new Bitmap(m_Command.ImageTrue);
                }
            }

            // Clicking toggles the button's own Checked state.
            CheckOnClick = true;
            Checked = m_Command.Checked;
            SetImageAndText(Checked);
            m_Command.CheckedChanged += new EventHandler(HandleCheckedChanged);
        }

        void HandleCheckedChanged(object sender, EventArgs e)
        {
            Checked = m_Command.Checked;
            SetImageAndText(Checked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Command.CheckedChanged -= new EventHandler(HandleCheckedChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tooltip uses CaptionTrue only when checked and CaptionTrue is set, else Caption. The
        /// image is swapped only in Image display style and the text copied only in Text style;
        /// other styles change only the tooltip.
        /// </summary>
        private void SetImageAndText(bool check)
        {
            this.ToolTipText = (check && m_Command.CaptionTrue != null) ? m_Command.CaptionTrue : m_Command.Caption;
            if (DisplayStyle == System.Windows.Forms.ToolStripItemDisplayStyle.Image)
            {
                Image = (check && m_ImageChecked != null) ? m_ImageChecked : m_ImageUnchecked;
            }
            else if (DisplayStyle == System.Windows.Forms.ToolStripItemDisplayStyle.Text)
            {
                Text = ToolTipText;
            }
        }

    }


}
