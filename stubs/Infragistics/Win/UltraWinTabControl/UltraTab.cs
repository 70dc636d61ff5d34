// Stand-in for the Infragistics tab objects (UltraTab, UltraTabPageControl, UltraTabsCollection) over WinForms TabPages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
	/// <summary>
	/// The page of a tab: the WinForms TabPage that the tab control shows, and that callers fill with controls.
	/// </summary>
	public class UltraTabPageControl : TabPage
	{
		internal UltraTab m_Tab;

		public UltraTab Tab
		{
			get { return m_Tab; }
		}
	}

	/// <summary>
	/// One tab: its text, tooltip, look and page. The tab shows in a control once it is added to its Tabs.
	/// </summary>
	public class UltraTab
	{
		#region Fields

		private UltraTabPageControl m_TabPage;
		private string m_Text = string.Empty;
		private string m_ToolTipText = string.Empty;
		private Appearance m_Appearance = new Appearance();
		private Appearance m_HotTrackAppearance = new Appearance();

		#endregion

		public UltraTab()
		{
			m_Appearance.Changed += delegate { Apply(); };
			m_HotTrackAppearance.Changed += delegate { Apply(); };
			TabPage = new UltraTabPageControl();
		}

		#region Properties

		public DefaultableBoolean AllowMoving { get; set; }

		public Appearance Appearance
		{
			get { return m_Appearance; }
		}

		/// <summary>Look under the mouse; its image shows when the tab's own Appearance has none.</summary>
		public Appearance HotTrackAppearance
		{
			get { return m_HotTrackAppearance; }
		}

		public object Tag { get; set; }

		public string Text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; Apply(); }
		}

		public string ToolTipText
		{
			get { return m_ToolTipText; }
			set { m_ToolTipText = value ?? string.Empty; Apply(); }
		}

		/// <summary>The control that shows this tab, or null.</summary>
		internal UltraTabControl TabControl
		{
			get { return m_TabPage.Parent as UltraTabControl; }
		}

		/// <summary>Position in the control's Tabs, -1 when not shown.</summary>
		public int Index
		{
			get { return TabControl != null ? TabControl.TabPages.IndexOf(m_TabPage) : -1; }
		}

		/// <summary>Position among the shown tabs (all tabs are shown).</summary>
		public int VisibleIndex
		{
			get { return Index; }
		}

		/// <summary>The page; a new one takes the old one's place in the control.</summary>
		public UltraTabPageControl TabPage
		{
			get { return m_TabPage; }
			set
			{
				if (value == null || value == m_TabPage)
					return;
				UltraTabControl owner = m_TabPage != null ? TabControl : null;
				int index = owner != null ? Index : -1;
				if (m_TabPage != null)
					m_TabPage.m_Tab = null;
				m_TabPage = value;
				m_TabPage.m_Tab = this;
				Apply();
				if (owner != null)
				{
					UltraTabPageControl page = m_TabPage;
					owner.ChangeTabs(delegate
					{
						owner.TabPages.RemoveAt(index);
						owner.TabPages.Insert(index, page);
					});
				}
			}
		}

		#endregion

		/// <summary>
		/// Puts text, tooltip, image and back color on the page.
		/// </summary>
		internal void Apply()
		{
			if (m_TabPage == null)
				return;
			m_TabPage.Text = m_Text;
			m_TabPage.ToolTipText = m_ToolTipText;
			object image = m_Appearance.Image ?? m_HotTrackAppearance.Image;
			m_TabPage.ImageIndex = image is int ? (int)image : -1;
			UltraTabControl owner = TabControl;
			Color back = m_Appearance.BackColor;
			if (owner != null && owner.SelectedTab == this && !owner.SelectedTabAppearance.BackColor.IsEmpty)
				back = owner.SelectedTabAppearance.BackColor;
			m_TabPage.BackColor = back;
		}
	}

	/// <summary>
	/// The tabs of a control, in the order of its TabPages.
	/// </summary>
	public class UltraTabsCollection : IEnumerable
	{
		private UltraTabControl m_Owner;

		internal UltraTabsCollection(UltraTabControl owner)
		{
			m_Owner = owner;
		}

		public int Count
		{
			get { return m_Owner.TabPages.Count; }
		}

		public UltraTab this[int i]
		{
			get { return ((UltraTabPageControl)m_Owner.TabPages[i]).Tab; }
		}

		public void Add(UltraTab t)
		{
			Insert(Count, t);
		}

		public UltraTab Add(string key, string text)
		{
			return Insert(Count, key, text);
		}

		/// <summary>Inserts a new tab with the given text; the key is not kept.</summary>
		public UltraTab Insert(int index, string key, string text)
		{
			UltraTab t = new UltraTab();
			t.Text = text;
			Insert(index, t);
			return t;
		}

		private void Insert(int index, UltraTab t)
		{
			m_Owner.ChangeTabs(delegate { m_Owner.TabPages.Insert(index, t.TabPage); });
			t.Apply();
		}

		public void Remove(UltraTab t)
		{
			m_Owner.ChangeTabs(delegate
			{
				// Mono's TabControl throws when its selected last page goes while the focus is in it: select another first, or none.
				if (t == m_Owner.SelectedTab && m_Owner.TabCount > 1)
					m_Owner.SelectedIndex = t.Index > 0 ? t.Index - 1 : 1;
				else if (t == m_Owner.SelectedTab)
					m_Owner.SelectedIndex = -1;
				m_Owner.TabPages.Remove(t.TabPage);
			});
		}

		public void RemoveAt(int i)
		{
			m_Owner.ChangeTabs(delegate { m_Owner.TabPages.RemoveAt(i); });
		}

		public void Clear()
		{
			m_Owner.ChangeTabs(delegate { m_Owner.TabPages.Clear(); });
		}

		/// <summary>Enumerates a copy, so that callers may remove the tab they found.</summary>
		public IEnumerator GetEnumerator()
		{
			List<UltraTab> tabs = new List<UltraTab>();
			for (int i = 0; i < Count; i++)
				tabs.Add(this[i]);
			return tabs.GetEnumerator();
		}
	}
}
