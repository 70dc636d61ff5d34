/*
 * An undoable command that takes a control's view out of the article hosting it and puts the view
 * back on undo. The constructor finds the splitter panel that holds the control. Execute removes
 * the view from that panel's article, and UnExecute adds the view back through the same panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Solvelin.Ace.UI
{
    public class RemoveIxnelixControlCommand : BasicCommand
    {
        private IIxnelixControl m_Control;
        private IxnelixSplitterPanel m_Source;
        private int m_SourceIndex;
        public RemoveIxnelixControlCommand(IIxnelixControl control)
        {
            this.m_Control = control;
            // The panel is found once, here, so that UnExecute adds the view back through this
            // same panel after Execute has removed it.
            this.m_Source = IxnelixSplitterPanel.GetIxnelixSplitterPanel(control as Control);
        }
        public override void Execute()
        {
            IxnelixArticle sourceArticle = this.m_Source.Control as IxnelixArticle;
            // Execute does nothing when the panel's control is not an IxnelixArticle or the control
            // has no view, but CanUndo still reports true.
            if (sourceArticle == null) return;
            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(this.m_Control);
            if (controlView == null) return;

            this.m_SourceIndex = sourceArticle.ControlViewCollection.IndexOf(controlView);
            sourceArticle.ControlViewCollection.Remove(controlView);
        }

        public override bool CanUndo
        {
            get
            {
                return true;
            }
        }
        
        public override void UnExecute()
        {

            IIxnelixControl sourceControl = this.m_Source.Control as IIxnelixControl;
            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(this.m_Control);
            if (controlView == null) return;


            this.m_Source.InternalAddControlView(controlView,this.m_SourceIndex);
        }
    }
}
