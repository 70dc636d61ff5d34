/*
 * Lets a lightweight LTControlWithEvents start drag-and-drop through a real parent control. The
 * constructor finds the parent's public DoDragDrop by reflection, so the parent must have one, and
 * subscribes to the control's mouse and feedback events. Mouse leave and mouse up reset the stored
 * drag point to Point.Empty. Dispose removes the same handlers and clears both control references.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Lanralin;




namespace Solvelin.Ace.UI
{
	public class DragSourceHelperLT: DragSourceHelper
  {
    LTControlWithEvents m_LTControl;
    EventHandler m_MouseLeaveHandler;
    MouseEventHandler m_MouseUpHandler;
    
    public DragSourceHelperLT(Control parent, LTControlWithEvents control)
    {
      if(control == null)throw new AceNullParameterException("control");
      if(parent == null)throw new AceNullParameterException("parent");
      m_DoDragDrop = parent.GetType().GetMethod("DoDragDrop");
      if(m_DoDragDrop == null)
        throw new AceException("Given component does not implement DoDragDrop method");
      m_Control = parent;
      m_LTControl = control;
      control.MouseDown += new MouseEventHandler(HandleMouseDown);
      control.MouseMove += new MouseEventHandler(HandleMouseMove);      
      // Kept in fields because anonymous delegates can only be unsubscribed through the same
      // instance that was added.
      m_MouseLeaveHandler = delegate(object sender, EventArgs e){m_DragPoint = Point.Empty;};
      m_MouseUpHandler = delegate(object sender, MouseEventArgs e){m_DragPoint = Point.Empty;};
      control.MouseLeave += m_MouseLeaveHandler;
      control.MouseUp += m_MouseUpHandler;
      control.GiveFeedback += new GiveFeedbackEventHandler(HandleGiveFeedback);
    }
    
    
    protected override DragSourceHelperEventArgs GetDragSourceArgs(Point location)
    {
      // The parent control is passed as both control arguments, and copy, move, link and scroll
      // are all allowed as effects.
      return new DragSourceHelperEventArgs( m_Control,  m_Control,  location, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll) ;
    }
    
    public void Dispose()
    {
    	LTControlWithEvents control = m_LTControl;
      // A new delegate over the same instance method compares equal to the one added, so these
      // removals detach the original handlers.
      control.MouseDown -= new MouseEventHandler(HandleMouseDown);
      control.MouseMove -= new MouseEventHandler(HandleMouseMove);      
      control.MouseLeave -= m_MouseLeaveHandler;
      control.MouseUp -= m_MouseUpHandler;
      control.GiveFeedback -= new GiveFeedbackEventHandler(HandleGiveFeedback);
    	m_Control = null;
    	m_LTControl = null;
    }
    
    
  }
}
