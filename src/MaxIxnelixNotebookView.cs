/*
 * A notebook view for a maximized control whose window is not closed by a normal close: that close
 * is cancelled and the maximized control is restored instead. ForceClose lets one close through.
 * Setting the notebook removes its border and minimize box.
 */
using Solvelin.Ace.UI;
using System.Windows.Forms;
using System.ComponentModel;


namespace Solvelin.Ace.UI
{
    public class MaxIxnelixNotebookView : IxnelixNotebookView
    {
        private bool m_ForceClose;

        public void ForceClose()
        {
            // The flag is set before Close so that the closing handler lets this close through;
            // the handler resets it, so each ForceClose covers only one closing.
            m_ForceClose = true;
            IxnelixNotebook.Close();
        }

        public override IxnelixNotebook IxnelixNotebook
        {
            get
            {
                return base.IxnelixNotebook;
            }
            set
            {
                base.IxnelixNotebook = value;
                if (base.IxnelixNotebook != null)
                {
                    base.IxnelixNotebook.MinimizeBox = false;
                    base.IxnelixNotebook.FormBorderStyle = FormBorderStyle.None;
                }
            }
        }

        protected override void HandleIxnelixNotebookClosing(object sender, CancelEventArgs e)
        {
            if (!m_ForceClose)
            {
                e.Cancel = true;
                IxnelixGui.RestoreMaximizedIxnelixControl();
                return;
            }
            m_ForceClose = false;

            // Even on a forced close, the close is cancelled and the view removes itself, but only
            // while window events are enabled; otherwise the close goes ahead.
            if (!WindowEventsEnabled) return;

            e.Cancel = true;
            if (IsInCurrentZone()) WindowEventsEnabled = false;
            
            InternalRemoveWindowView();
        }
    }

}
