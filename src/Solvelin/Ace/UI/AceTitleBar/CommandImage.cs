using System.Drawing;

namespace Solvelin.Ace.UI.AceTitleBar
{
    /// <summary>The image of a command button (CommandDraw draws it; null draws none).</summary>
    public class CommandImage
    {
        public Image Image { get; set; }
    }
}
