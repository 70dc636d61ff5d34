/*
 * A typed list of TitleButton items. Every member hands the call straight to the inherited List,
 * so ordering, duplicates and null entries follow that list's rules.
 */
using Solvelin.Ace;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solvelin.Ace.UI.AceTitleBar
{
    public class TitleButtonCollection : CollectionWithEvents
    {
        public TitleButton Add(TitleButton value)
        {
            this.List.Add(value);
            return value;
        }
        /// <summary>
        /// Adds the items one at a time through Add. A null array throws, and items added before a
        /// failing item stay in the list.
        /// </summary>
        public void AddRange(TitleButton[] values)
        {
            foreach (TitleButton item in values)
            {
                this.Add(item);
            }
        }
        public void Remove(TitleButton value)
        {
            this.List.Remove(value);
        }
        public void Insert(int index, TitleButton value)
        {
            this.List.Insert(index, value);
        }
        public bool Contains(TitleButton value)
        {
            return this.List.Contains(value);
        }
        public TitleButton this[int index]
        {
            get
            {
                // The as cast returns null, rather than throwing, when the stored entry is not a
                // TitleButton.
                return List[index] as TitleButton;
            }
        }
        public int IndexOf(TitleButton value)
        {
            return base.List.IndexOf(value);
        }
    }
}
