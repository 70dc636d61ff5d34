using Solvelin.Ace;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Solvelin.ToolsApp.Managment.UI
{
    partial class MiddleTierMethodEditorWindow
    {
    }
}
