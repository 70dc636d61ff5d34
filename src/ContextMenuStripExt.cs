/*
 * Keeps a context menu from opening when it has no items and opens it at the cursor, moved left if
 * needed so it fits on that screen.
 */
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
  public class ContextMenuStripExt: ContextMenuStrip
  {
    protected override void OnOpening(System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = false;
      base.OnOpening(e);
      if(e.Cancel) return;
      if(Items.Count == 0)
      {
        e.Cancel = true;
        return;
      }

      // Example: working area right edge 1920, menu width 200, cursor X 1850 gives X 1720, so the
      // menu's right edge lands on 1920.
      var pos = Cursor.Position;
      var scr = Screen.FromPoint(pos);
      if(pos.X+this.Width > scr.WorkingArea.Right)
        pos.X = scr.WorkingArea.Right - this.Width;
      Location = pos;
    }
  }
}
