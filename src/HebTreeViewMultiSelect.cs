/*
 * Multi-select tree view that mirrors its window layout when RightToLeft is Yes.
 */
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
  /// <summary>
  /// A subclasses TreeView with multiple selection built in
  /// </summary>
  public class HebTreeViewMultiSelect : TreeViewMultiSelect
  {
    private const int WS_EX_LAYOUTRTL = 0x00400000;
    private const int WS_EX_NOINHERITLAYOUT = 0x00100000;

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        // CreateParams is read when the handle is created. NOINHERITLAYOUT stops child windows
        // from inheriting the mirroring.
        if (RightToLeft == RightToLeft.Yes)
        {
          cp.ExStyle = cp.ExStyle | WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
        }
        return cp;
      }
    }
  }
}
