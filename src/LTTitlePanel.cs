/*
 * A lightweight title panel that can be dragged through the given WinForms control; its Dispose
 * also disposes that drag helper before disposing itself.
 */
using Solvelin.Ace.UI;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
  class LTTitlePanel : LTControlWithEvents
  {
		DragSourceHelperLT m_DragSourceHelper;
	  
	public LTTitlePanel(System.Windows.Forms.Control ctrl):base()
    {
    		m_DragSourceHelper = new DragSourceHelperLT(ctrl, this);
    }


    public DragSourceHelper DragHelper
    {
    	get{return m_DragSourceHelper;}
    }
    

    
		public override void Dispose()
    {
    	m_DragSourceHelper.Dispose();
    	m_DragSourceHelper = null;
    	base.Dispose();
    }
    
    
    
  }
}
