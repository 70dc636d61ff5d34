// Stand-in for the Infragistics tab control (UltraTabControl): a WinForms TabControl whose pages are UltraTabPageControls.
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabControl
{
	public enum ViewStyle
	{
		Default = 0,
		Office2007 = 1
	}

	public enum UltraTabControlStyle
	{
		Default = 0,
		ApplicationMenuRight = 1,
		Window = 2,
		VisualStudio = 3
	}

	public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

	public class SelectedTabChangedEventArgs : EventArgs
	{
		public SelectedTabChangedEventArgs(UltraTab tab, UltraTab previousSelectedTab)
		{
			Tab = tab;
			PreviousSelectedTab = previousSelectedTab;
		}

		public UltraTab Tab { get; }

		/// <summary>The tab selected before, or null when there was none or it has left the control.</summary>
		public UltraTab PreviousSelectedTab { get; }
	}

	/// <summary>
	/// A WinForms TabControl driven through UltraTab objects. Raises SelectedTabChanged whenever the selected tab changes
	/// (also when adding or removing tabs changes it) and, with AllowTabMoving, moves a tab the user drags onto another
	/// one and raises TabMoved.
	/// </summary>
	public class UltraTabControl : TabControl
	{
		#region Fields

		private UltraTabsCollection m_Tabs;
		private Appearance m_Appearance = new Appearance();
		private Appearance m_SelectedTabAppearance = new Appearance();
		private TabOrientation m_TabOrientation = TabOrientation.Default;
		private UltraTab m_Selected;
		private UltraTab m_DragTab;
		private bool m_Changing;

		#endregion

		#region Events

		public event SelectedTabChangedEventHandler SelectedTabChanged;
		public event TabMovedEventHandler TabMoved;

		#endregion

		public UltraTabControl()
		{
			m_Tabs = new UltraTabsCollection(this);
			m_Appearance.Changed += delegate { BackColor = m_Appearance.BackColor; };
			m_SelectedTabAppearance.Changed += delegate { m_Selected?.Apply(); };
		}

		#region Properties

		public UltraTabsCollection Tabs
		{
			get { return m_Tabs; }
		}

		public new Appearance Appearance
		{
			get { return m_Appearance; }
		}

		public Appearance SelectedTabAppearance
		{
			get { return m_SelectedTabAppearance; }
		}

		public ViewStyle ViewStyle { get; set; }

		public UltraTabControlStyle Style { get; set; }

		/// <summary>Space between tabs; the WinForms strip keeps its own spacing.</summary>
		public int InterTabSpacing { get; set; }

		public Size TabPadding
		{
			get { return new Size(Padding.X, Padding.Y); }
			set { Padding = new Point(value.Width, value.Height); }
		}

		public TabOrientation TabOrientation
		{
			get { return m_TabOrientation; }
			set
			{
				m_TabOrientation = value;
				switch (value)
				{
					case TabOrientation.BottomLeft:
					case TabOrientation.BottomRight:
						Alignment = TabAlignment.Bottom;
						break;
					case TabOrientation.LeftTop:
					case TabOrientation.LeftBottom:
						Alignment = TabAlignment.Left;
						break;
					case TabOrientation.RightTop:
					case TabOrientation.RightBottom:
						Alignment = TabAlignment.Right;
						break;
					default:
						Alignment = TabAlignment.Top;
						break;
				}
			}
		}

		public bool AllowTabMoving { get; set; }

		public new int SelectedIndex
		{
			get { return base.SelectedIndex; }
			set
			{
				base.SelectedIndex = value;
				SyncSelection();
			}
		}

		/// <summary>The selected tab; setting a tab of another control (or one removed) changes nothing.</summary>
		public new UltraTab SelectedTab
		{
			get
			{
				int i = base.SelectedIndex;
				return i >= 0 && i < TabCount ? m_Tabs[i] : null;
			}
			set
			{
				if (value == null)
					SelectedIndex = -1;
				else if (value.TabControl == this)
					SelectedIndex = value.Index;
			}
		}

		/// <summary>Size of the page area (the control less its tab strip).</summary>
		public Size TabPageSize
		{
			get { return DisplayRectangle.Size; }
		}

		#endregion

		#region Methods

		public UltraTab TabFromPoint(Point p)
		{
			for (int i = 0; i < TabCount; i++)
			{
				if (GetTabRect(i).Contains(p))
					return m_Tabs[i];
			}
			return null;
		}

		/// <summary>
		/// Makes a change to the TabPages that keeps the selected tab selected if it stays, then reports the selection.
		/// </summary>
		internal void ChangeTabs(Action change)
		{
			UltraTab selected = SelectedTab;
			m_Changing = true;
			try
			{
				change();
				if (selected != null && selected.TabControl == this)
					base.SelectedIndex = selected.Index;
			}
			finally
			{
				m_Changing = false;
			}
			SyncSelection();
		}

		/// <summary>
		/// Raises SelectedTabChanged if the selected tab is not the one last reported.
		/// </summary>
		internal void SyncSelection()
		{
			if (m_Changing)
				return;
			UltraTab tab = SelectedTab;
			if (tab == m_Selected)
				return;
			UltraTab previous = m_Selected != null && m_Selected.TabControl == this ? m_Selected : null;
			m_Selected = tab;
			previous?.Apply();
			tab?.Apply();
			SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(tab, previous));
		}

		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new PageCollection(this);
		}

		/// <summary>
		/// Adding a page that is already in the control changes nothing (Mono would hide it).
		/// </summary>
		private class PageCollection : TabControl.ControlCollection
		{
			public PageCollection(TabControl owner) : base(owner)
			{
			}

			public override void Add(Control value)
			{
				if (!Contains(value))
					base.Add(value);
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			SyncSelection();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_DragTab = AllowTabMoving && e.Button == MouseButtons.Left ? TabFromPoint(e.Location) : null;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			UltraTab tab = m_DragTab;
			m_DragTab = null;
			UltraTab target = tab != null ? TabFromPoint(e.Location) : null;
			if (target != null && target != tab && tab.AllowMoving != DefaultableBoolean.False)
			{
				int index = target.Index;
				ChangeTabs(delegate
				{
					TabPages.Remove(tab.TabPage);
					TabPages.Insert(index, tab.TabPage);
				});
				TabMoved?.Invoke(this, new TabMovedEventArgs(tab));
			}
			base.OnMouseUp(e);
		}

		#endregion
	}
}
