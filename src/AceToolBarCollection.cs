/*
 * Keeps an article's toolbars in a name-addressable collection that can reorder itself by
 * on-screen position. Lookup by name goes through one case-insensitive linear scan, which feeds
 * both the string indexer and ContainsKey. Sort copies the current items, orders them with the
 * nested comparer, then clears the collection and adds them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Solvelin.Ace;
using Solvelin.Ace.Storage;
using Solvelin.Ace.Util;
using Aoc;

namespace Solvelin.Ace.UI
{
    [SaveAsElementAttribute()]
    [AceObjectImageAttribute("Solvelin.Ace.UI.Resources.toolbar.png;Ixnelix")]
    public class AceToolBarCollection : AceCollection<AceToolBar>
    {

        /// <summary>
        /// Orders toolbars so that null entries come first, then by ToolBarLocation X ascending,
        /// and by Y only when X is equal. For example, locations (10,5) and (10,2) tie on X, so the
        /// Y comparison places (10,2) first.
        /// </summary>
        private class AceToolBarComparer : IComparer<AceToolBar>
        {
            public int Compare(AceToolBar x, AceToolBar y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }

                if (y == null)
                {
                    return 1;
                }

                System.Drawing.Point lhs = x.ToolBarLocation;
                System.Drawing.Point rhs = y.ToolBarLocation;

                if (lhs.X != rhs.X)
                {
                    return lhs.X.CompareTo(rhs.X);
                }
                return lhs.Y.CompareTo(rhs.Y);
            }
        }

        public bool ContainsKey(string name)
        {
            int indexWithName = GetIndexOf(name);
            return indexWithName >= 0;

        }

        public override string ToString()
        {
            return Locale.GetString("סרגלי כלים");
        }
        /// <summary>
        /// Returns the index of the first toolbar whose Name matches ignoring case, or -1 when none
        /// matches; with duplicate names only the earliest index is ever found.
        /// </summary>
        private int GetIndexOf(string name)
        {
            for (int i = 0; i < this.Count; i++)
            {
                AceToolBar toolBar = this[i];
                if (string.Compare(toolBar.Name, name, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A missing name makes the getter return null, and makes the setter log the name and leave
        /// the collection unchanged rather than adding an item.
        /// </summary>
        public AceToolBar this[ string name ]
        {
            get
            {
                int indexWithName = GetIndexOf(name);
                if (indexWithName == -1)
                {
                    return null;
                }
                return this[indexWithName];
            }
            set
            {
                int indexWithName = GetIndexOf(name);
                if (indexWithName == -1)
                {
                    Logger.WriteInfo("Cannot find a toolbar {0}", name);
                    return;
                }
                SetItem(indexWithName, value);
            }
        }

        /// <summary>
        /// List.Sort is not a stable sort, so toolbars with equal locations may change their
        /// relative order.
        /// </summary>
        public void Sort()
        {
            List<AceToolBar> toolBars = new List<AceToolBar>(this);
            toolBars.Sort(new AceToolBarComparer());
            this.Clear();
            foreach (AceToolBar toolBar in toolBars)
            {
                Add(toolBar);
            }
        }

    }
}
