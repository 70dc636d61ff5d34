using System.Collections.Generic;

namespace Solvelin.Ace
{
    /// <summary>
    /// A dynamic menu list that an object's method hands to the menu manager: one
    /// Dictionary&lt;string, object&gt; per item, with the keys of a menu item (see LanralinMenuManager).
    /// </summary>
    public class LanralinAttribsList : List<object>
    {
    }

    /// <summary>Second name of LanralinAttribsList.</summary>
    public class AocAttribsList : LanralinAttribsList
    {
    }
}
