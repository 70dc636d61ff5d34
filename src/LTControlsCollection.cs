/*
 * Keeps an owner's child elements in a list and sets each added item's LTParent to the owner. When
 * both the item and the owner are Windows Forms controls, the item is also added to the owner's
 * Controls. Adding, removing and clearing each raise an event after the list has changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Solvelin.Ace.Collections;
using Solvelin.Ace.UI;

namespace Solvelin.Ace.UI
{
	public class LTControlsCollection : ICollection<ILTControl>
	{
        EventHandler m_ItemAdded;
        public event EventHandler ItemAdded { add { m_ItemAdded += value; } remove { m_ItemAdded -= value; } }
			
        List<ILTControl> m_TheList = new List<ILTControl>();
		ILTControl m_Owner;

		internal LTControlsCollection(ILTControl owner)
		{
            m_Owner = owner;
		}

        public void Insert(ILTControl item, int index)
        {
            // -1 means append; any other value must lie in 0..Count, so an index equal to Count
            // also appends.
            if (index == -1) index = m_TheList.Count;
            if (index < 0 || index > m_TheList.Count) throw new Aoc.AceException("Insert() - bad index {0} (count={1})", index, m_TheList.Count);
            m_TheList.Insert(index, item);
            item.LTParent = m_Owner;

            // A real control must also join the owner's Controls collection for Windows Forms to
            // show it.
            Control winCtrl = item as Control;
            Control winOwner = m_Owner as Control;
            if (winCtrl != null && winOwner != null) winOwner.Controls.Add(winCtrl);
			if (m_ItemAdded != null) m_ItemAdded(this, EventArgs.Empty);
        }
		
        public void Add(ILTControl item) { Insert(item, -1); }
        public void Add(ILTControl item, int i, int j) { Add(item); }

        EventHandler m_AfterClear;
        public event EventHandler AfterClear { add { m_AfterClear += value; } remove { m_AfterClear -= value; } }
		/// <summary>
		/// Only the list is emptied; items keep their LTParent and stay in any Controls collection
		/// they were added to.
		/// </summary>
		public void Clear() { m_TheList.Clear(); if (m_AfterClear != null) m_AfterClear(this, EventArgs.Empty); }
        public bool Contains(ILTControl item) { return m_TheList.Contains(item); }
        public void CopyTo(ILTControl[] array, int arrayIndex) { m_TheList.CopyTo(array, arrayIndex); }
        public int Count { get { return m_TheList.Count; } }
        public bool IsReadOnly { get { return false; } }

        EventHandler m_ItemRemoved;
        public event EventHandler ItemRemoved { add { m_ItemRemoved += value; } remove { m_ItemRemoved -= value; } }
        /// <summary>
        /// ItemRemoved is raised even when the item was not present, and the return value tells
        /// which case happened. The item's LTParent is left unchanged.
        /// </summary>
        public bool Remove(ILTControl item) { Boolean retval = m_TheList.Remove(item); if (m_ItemRemoved != null) m_ItemRemoved(this, EventArgs.Empty); return retval; }
        public IEnumerator<ILTControl> GetEnumerator() { return m_TheList.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_TheList.GetEnumerator(); }

        public ILTControl this[int i] { get { return m_TheList[i]; } }
    }
	
}
