/*
 * Mouse event arguments of a distinct type for lightweight controls, with no added members.
 */
using System.Windows.Forms;


namespace Solvelin.Ace.UI
{
	public  class LTControlMouseEventArgs: MouseEventArgs
  {
    public LTControlMouseEventArgs(MouseButtons button, 
      int clicks,
      int x,
      int y,
      int delta) : base(button, clicks, x, y, delta)
    {
    }
  }
  
  
    
}
