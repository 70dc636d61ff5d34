/*
 * A saveable collection of frames whose ToString returns a localized name through
 * Util.Locale.GetString.
 */
namespace Solvelin.Ace.UI
{
    using System.Windows.Forms;
    using Solvelin.Ace.Containers.Collections;
    using Solvelin.Ace.Elementing;
    [SaveAsElement]
    public class IxnelixFrameWinCollection : AceCollection<IxnelixFrameWin>
    {
        public override string ToString()
        {
            return Util.Locale.GetString("אוסף חלונות");
        }

    }
}
