using System.Drawing;

namespace Solvelin.Ace.UI.AceTitleBar
{
    /// <summary>A button of a title bar (an entry of TitleButtonCollection).</summary>
    public class TitleButton
    {
        public string Text { get; set; }

        public Image Image { get; set; }
    }
}
