/*
 * A lightweight control that raises WinForms-style events itself. Its internal On* methods raise
 * the matching events. Mouse events are re-issued with coordinates shifted from the parent's space
 * into the control's own. Enter and leave keep a hover flag up to date for derived classes, and
 * together with click they call Invalidate after raising their events.
 */
using System;
using System.Windows.Forms;



namespace Solvelin.Ace.UI
{
	public class LTControlWithEvents : LTControl
	{

    public LTControlWithEvents():base()
    {
    }
    
    public LTControlWithEvents(string name):base()
    {
      Name = name;
    }
    
    bool m_MouseOver;
    
    protected bool IsMouseOver
    {get{return m_MouseOver;}}

    public event EventHandler MouseEnter;
    public event MouseEventHandler MouseMove;
    public event EventHandler MouseLeave;
    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event MouseEventHandler MouseClick;
    public event EventHandler Click;
    public event GiveFeedbackEventHandler GiveFeedback;
    public string ToolTipText {get;set;}
    public ContextMenuStrip ContextMenuStrip {get;set;}  
    public Cursor Cursor {get;set;}
    
    protected void Invalidate()
    {
      // Passes this control to the inherited UpdateParent with true.
      UpdateParent(this, true);
    }
    
    internal virtual void OnMouseMove(MouseEventArgs e)
    {
      if(MouseMove != null)
        MouseMove(this, ToLocal(e));
    }
    
    internal virtual void OnMouseEnter(EventArgs e)
    {
      // The flag is set before MouseEnter is raised, so handlers already see IsMouseOver as true.
      m_MouseOver = true;
      if(MouseEnter != null)
        MouseEnter(this, e);
        
    	Invalidate();
    }
    
    internal virtual void OnMouseLeave(EventArgs e)
    {
      m_MouseOver = false;
      if(MouseLeave != null)
        MouseLeave(this, e);
        
    	Invalidate();
    }
    
    internal virtual void OnMouseDown(MouseEventArgs e)
    {
      if(MouseDown != null)
        MouseDown(this, ToLocal(e));
    }
    
    internal virtual void OnMouseUp(MouseEventArgs e)
    {
      if(MouseUp != null)
        MouseUp(this, ToLocal(e));
    }
    
    internal virtual void OnClick(EventArgs e)
    {
      if(Click != null)
        Click(this, e);      
    }
    
    internal void OnMouseClick(MouseEventArgs e)
    {
      if(MouseClick != null)
        MouseClick(this, ToLocal(e));
        
    	// Unlike most of the other raisers, this one is not virtual, so derived classes cannot
    	// override it.
    	Invalidate();
    }
    
    internal virtual void OnGiveFeedback(GiveFeedbackEventArgs e)
    {
      if(GiveFeedback != null)
        GiveFeedback(this, e);
    }
    

    
    MouseEventArgs ToLocal(MouseEventArgs e)
    {
      // Example: Left 10, Top 20 and a parent point of (15, 25) give (5, 5); button, clicks and
      // delta are copied unchanged.
      return new MouseEventArgs(e.Button, e.Clicks, e.X-Left, e.Y-Top, e.Delta);
    }
	}
}
