/*
 * A grid that accepts key events passed in directly: Home and End select the first cell of the
 * first or last row, and every other key goes to the grid's standard key handling. The Return key
 * skips the base key-down handling, so it raises no KeyDown event.
 */
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    public class DataGridViewWithKeys : DataGridView
    {
        public void DispatchKeyPress(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Home:
                    // On an empty grid, Home and End reach break and do nothing; they are not
                    // passed on to the standard handling either.
                    if (Rows.Count > 0)
                    {
                        CurrentCell = Rows[0].Cells[0];
                        return;
                    }
                    break;
                case Keys.End:
                    if (Rows.Count > 0)
                    {
                        CurrentCell = Rows[Rows.Count - 1].Cells[0];
                        return;
                    }
                    break;
                default:
                    ProcessDataGridViewKey(e);
                    break;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) return;

            base.OnKeyDown(e);
        }
    }
}
