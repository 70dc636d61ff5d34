/*
 * Shows a strip of tabs that mirrors the tab data of an IMultiTabIxnelixControl, plus one extra
 * trailing tab that asks the control to add a new tab when selected. Selection flows both ways:
 * the strip's SelectedTabChanged sets the control's SelectedIndex, and the control's
 * SelectedIndexChanged sets the strip's. The control's TabAdded and TabRemoved events insert or
 * remove single strip tabs, while dragging a tab reorders TabsData and rebuilds the whole strip.
 * Each tab data's PropertyChanged keeps captions current, and AdjustPanelWidth reports the
 * thickness of the tab band to the content panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solvelin.Ace;
using Solvelin.Resources.IO;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win.UltraWinTabControl;
using Solvelin.Ace.Util;
using Solvelin.Util;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabs;
using System.ComponentModel;
using Aoc;

namespace Solvelin.Ace.UI
{
	public class UltraTabSelectionControl : StdTabControl
	{

		/// <summary>
		/// List of fields.
		/// </summary>
		public class FieldList : List<object>
		{
			/// <summary>
			/// HandleDragDrop uses this type as a drag data format, fetching it with
			/// GetData(typeof(FieldList)) and passing it to the control's AddTab.
			/// </summary>
			public FieldList()
				: base()
			{
			}

		}
		/// <summary>
		/// A list of named field lists
		/// </summary>
		public class NamedFieldListCollection : List<object>
		{
			/// <summary>
			/// HandleDragDrop checks for this format before FieldList and passes it to the
			/// control's AddTabs.
			/// </summary>
			public NamedFieldListCollection()
				: base()
			{
			}
		}
		private MTContentPanel m_ContentPanel;
		private IMultiTabIxnelixControl m_IxnelixControl;
		private PropertyInfo m_PropertyInfo;
		/// <summary>
		/// Built once by the static constructor and shared by all instances. Image index 0 is the
		/// new-tab icon shown on the trailing tab's hot-track appearance.
		/// </summary>
		private static ImageList TabImageList;
		/// <summary>
		/// These stay null until SetFromDrawStyles runs. ContextMenuStrip_Opening skips item
		/// styling while menuDs is null.
		/// </summary>
		private DrawStyle menuDs, menuCheckDs, menuSelectedDs, menuBorderDs;
		/// <summary>
		/// GetMethod uses these parameter types to pick the AddTab(bool, FieldList, string) and
		/// AddTabs(NamedFieldListCollection) overloads on the runtime type of the target control.
		/// </summary>
		static readonly Type[] addTabParameters = new Type[] { typeof(bool), typeof(FieldList), typeof(string) };
		static readonly Type[] addTabsParameters = new Type[] { typeof(NamedFieldListCollection) };

		static UltraTabSelectionControl()
		{

			TabImageList = new ImageList();
			TabImageList.Images.Add(ImageLoader.GetImageFromString("Solvelin.Ace.UI.Resources.newtab.png;Ixnelix"));
		}

		public UltraTabSelectionControl(IMultiTabIxnelixControl c, MTContentPanel contentPanel)
		{
			TabMoved += new TabMovedEventHandler(UltraTabSelectionControl_TabMoved);
			this.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			this.Style = UltraTabControlStyle.VisualStudio;

			this.InterTabSpacing = 3;
			this.AllowTabMoving = true;

			// The fields must be set before BuildTabControl runs below, because it reads TabsData
			// and SelectedIndex from the control.
			m_ContentPanel = contentPanel;
			m_IxnelixControl = c;
			m_PropertyInfo = c.GetType().GetProperty("SelectedIndex");
			this.SelectedTabChanged += new SelectedTabChangedEventHandler(UltraTabSelectionControl_SelectedTabChanged);
			m_IxnelixControl.SelectedIndexChanged += new EventHandler(m_IxnelixControl_SelectedIndexChanged);
			m_IxnelixControl.TabAdded += new TabChangeEventHandler(m_IxnelixControl_TabAdded);
			m_IxnelixControl.TabRemoved += new TabChangeEventHandler(m_IxnelixControl_TabRemoved);
			m_IxnelixControl.LockedChanged += new EventHandler(m_IxnelixControl_LockedChanged);

			// The image list is set before the strip is built, so index 0 on the trailing tab
			// refers to the new-tab icon.
			ImageList = TabImageList;

			TabOrientation = TabOrientation.BottomRight;
			BuildTabControl();
			ShowToolTips = true;

			this.AllowDrop = true;
			DragDrop += new DragEventHandler(HandleDragDrop);
			DragOver += new DragEventHandler(HandleDragOver);
			VisibleChanged += new EventHandler(UltraTabSelectionControl_VisibleChanged);
			// Items are not added here; ContextMenuStrip_Opening clears the menu and rebuilds it
			// on every opening.
			ContextMenuStrip = new ContextMenuStripExt();
			ContextMenuStrip.RightToLeft = RightToLeft.Yes;
			
			ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);
		}

		/// <summary>
		/// Loads the application's menu draw styles and installs a renderer built from them. After
		/// this call, Opening also applies menuDs colours and font to each item.
		/// </summary>
		public override void SetFromDrawStyles(string name)
		{
			base.SetFromDrawStyles(name);
			IApplication app = IxnelixGui.Application;
			menuDs = app.GetMenuDrawStyle("");
			menuCheckDs = app.GetMenuDrawStyle("Checked");
			menuSelectedDs = app.GetMenuDrawStyle("Selected");
			menuBorderDs = app.GetMenuDrawStyle("Border");
			ContextMenuStrip.Renderer = new MenuToolStripRenderer(menuCheckDs,
				menuSelectedDs, menuDs, menuBorderDs);
		}

        protected override void Dispose(bool disposing)
        {
            // Unhooks the control's events and every tab data's PropertyChanged handler so they no
            // longer call into this strip. The fields are cleared even when disposing is false,
            // which makes AdjustPanelWidth return early afterwards.
            if (disposing && m_IxnelixControl != null)
            {
                m_IxnelixControl.SelectedIndexChanged -= new EventHandler(m_IxnelixControl_SelectedIndexChanged);
                m_IxnelixControl.TabAdded -= new TabChangeEventHandler(m_IxnelixControl_TabAdded);
                m_IxnelixControl.TabRemoved -= new TabChangeEventHandler(m_IxnelixControl_TabRemoved);
                m_IxnelixControl.LockedChanged -= new EventHandler(m_IxnelixControl_LockedChanged);
                if (m_IxnelixControl.TabsData != null)
                    for (int i = 0; i < m_IxnelixControl.TabsData.Count; i++)
                        m_IxnelixControl.TabsData[i].PropertyChanged -= TabData_PropertyChanged;
            }

            m_IxnelixControl = null;
            m_ContentPanel = null;
            base.Dispose(disposing);
        }
		void m_IxnelixControl_LockedChanged(object sender, EventArgs e)
		{
			// While the control is locked, tabs can be neither reordered nor dropped onto.
			AllowTabMoving = AllowDrop = !m_IxnelixControl.Locked;
		}

		/// <summary>
		/// Returns false here, so no drop is accepted unless a derived class overrides this method.
		/// </summary>
		public virtual bool CanAcceptDragDrop(IDataObject data)
		{
			return false;
		}

		private void HandleDragOver(object sender, DragEventArgs e)
		{
			Point pt = this.PointToClient(new Point(e.X, e.Y));
			UltraTab tab = TabFromPoint(pt);
			// The effect is reset first, so every early return refuses the drop. A drop is allowed
			// only over the last tab (the new-tab placeholder), and only for data that
			// CanAcceptDragDrop accepts.
			e.Effect = DragDropEffects.None;
			if (tab == null)
				return;
			if (tab.Index != this.TabCount - 1)
				return;
			IDataObject data = e.Data;
			if (!CanAcceptDragDrop(data))
				return;

			e.Effect = DragDropEffects.Move;
		}

		private void HandleDragDrop(object sender, DragEventArgs e)
		{
			IDataObject data = e.Data;
			if (!CanAcceptDragDrop(data))
				return;

			// The target is the only view's control when the article has one view, otherwise the
			// selected view's control.
			IxnelixControlViewCollection coll = IxnelixArticle.GetArticle(this.Parent).ControlViewCollection;
			IIxnelixControl ixnelixControl = null;
			if (coll.Count == 1)
				ixnelixControl = coll[0].IxnelixControl;
			else
				ixnelixControl = coll.SelectedView.IxnelixControl;
			NamedFieldListCollection namedFieldListCollection = data.GetData(typeof(NamedFieldListCollection)) as NamedFieldListCollection;
			MethodInfo mi;
			// A non-empty named collection wins and adds several tabs. Empty or missing data falls
			// through to the single FieldList case, and if that is also empty, nothing happens.
			if (namedFieldListCollection != null && namedFieldListCollection.Count > 0)
			{
				mi = ixnelixControl.GetType().GetMethod("AddTabs", addTabsParameters);
				mi.Invoke(ixnelixControl, new object[] { namedFieldListCollection });
				return;
			}
			FieldList fieldList = data.GetData(typeof(FieldList)) as FieldList;
			if (fieldList != null && fieldList.Count > 0)
			{
				mi = ixnelixControl.GetType().GetMethod("AddTab", addTabParameters);
				mi.Invoke(ixnelixControl, new object[] { true, fieldList, "" });
				return;
			}
		}

		void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			e.Cancel = false;
			// The menu is cancelled when no tab is under the mouse, when the tab has a negative
			// visible index, or when it is the placeholder.
			Point pt = this.PointToClient(Control.MousePosition);
			UltraTab tab = TabFromPoint(pt);
			if (tab == null)
			{
				 e.Cancel = true;
				 return;
			}
			int index = tab.VisibleIndex;
			if (index < 0)
			{
				e.Cancel = true;
				return;
			}

			ContextMenuStrip contextMenu = ContextMenuStrip;
			contextMenu.Items.Clear();

			if (index == this.TabCount - 1)
			{
				e.Cancel = true;
				return;
			}
			// The visible index is also used as the TabsData index, so strip order is taken to
			// match data order.
			string tabName = m_IxnelixControl.TabsData[index].Caption;
			
			if (m_IxnelixControl.TabCount > 0)
			{
				// Right-clicking a tab first selects it. Rename, delete and paste are disabled
				// while locked; copy stays enabled.
				SelectedIndex = tab.Index;

				RenameObjectCommand renameCommand = new RenameObjectCommand(m_IxnelixControl.TabsData[index], "Caption", null, "שנה שם");
				renameCommand.Image = ImageLoader.Load("edit.png");
				renameCommand.Enabled = !m_IxnelixControl.Locked;
				contextMenu.Items.Add(new CommandToolStripMenuItem(renameCommand));

				// Each AceSimpleCommand names a method on the control and the argument list to
				// invoke it with, here the clicked tab's index.
				AceSimpleCommand deleteCommand = new AceSimpleCommand(string.Format("{0} {1}", "מחק" + " " + "לשונית", tabName),
				   "delete.png", m_IxnelixControl, "RemoveTab", new object[] { index });
				deleteCommand.Enabled = !m_IxnelixControl.Locked;
				contextMenu.Items.Add(new CommandToolStripMenuItem(deleteCommand));

				AceSimpleCommand copyCommand = new AceSimpleCommand(string.Format("{0} {1}", "העתק" + " " + "לשונית", tabName),
					"copy.png", m_IxnelixControl, "CopyTab", new object[] { index });
				contextMenu.Items.Add(new CommandToolStripMenuItem(copyCommand));

				AceSimpleCommand pasteCommand = new AceSimpleCommand("הדבק" + " " + "לשונית",
					"paste.png", m_IxnelixControl, "PasteTab", new object[] { index });
				pasteCommand.Enabled = !m_IxnelixControl.Locked && m_IxnelixControl.CanPasteTab();
				contextMenu.Items.Add(new CommandToolStripMenuItem(pasteCommand));
			}
			ShowStyleEditorCommand showStyleEditorCommand = new ShowStyleEditorCommand(IxnelixGui.Application.AceBar,
				"סגנון" + " " + "לשוניות");
			showStyleEditorCommand.Image = ImageLoader.Load("skin.png");
			contextMenu.Items.Add(new CommandToolStripMenuItem(showStyleEditorCommand));

			ShowPropertiesCommand showPropertiesCommand = new ShowPropertiesCommand("מאפייני" + " " + "לשונית" + " " + tabName,
					m_IxnelixControl.TabsData[index]);
			showPropertiesCommand.Image = ImageLoader.Load("viewObjects.png");
			contextMenu.Items.Add(new CommandToolStripMenuItem(showPropertiesCommand));
			contextMenu.Width += 1;

			// Item colours and font are applied only after SetFromDrawStyles has supplied menuDs.
			if (this.menuDs == null)
				return;
			foreach (ToolStripItem item in contextMenu.Items)
			{
				item.ImageScaling = ToolStripItemImageScaling.None;
				item.BackColor = menuDs.BackColor;
				item.ForeColor = menuDs.ForeColor;
				item.Font = menuDs.Font;
			}
		}

        void UltraTabSelectionControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                AdjustPanelWidth();
        }

        private void UltraTabSelectionControl_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Ignored when there was no previous selection, such as the first selection after the
            // tabs are built.
            if (e.Tab == null)
                return;
            if (e.PreviousSelectedTab == null)
                return;
            int index = e.Tab.VisibleIndex;
            if (index < 0)
                return;

            // Selecting the placeholder adds a tab rather than selecting it. With 3 data tabs,
            // Tabs.Count is 4, so index 3 calls AddTab(true, null, null), unless the control is
            // locked.
            if (index == Tabs.Count - 1)
            {
                if (!m_IxnelixControl.Locked)
                    m_IxnelixControl.AddTab(true, null, null);
                return;
            }
            m_IxnelixControl.SelectedIndex = index;
        }

        void m_IxnelixControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedIndex = m_IxnelixControl.SelectedIndex;
        }
        void m_IxnelixControl_TabRemoved(object sender, TabChangeEventArgs e)
        {
            e.TabData.PropertyChanged -= TabData_PropertyChanged;
            // Tabs.Count - 2 is the last real tab because the placeholder is always last. Example:
            // after removing one of 4 data tabs, Tabs.Count is 4; a control SelectedIndex of 3
            // exceeds 2, so both sides move to 2.
            Tabs.RemoveAt(e.TabIndex);
            if (m_IxnelixControl.SelectedIndex > Tabs.Count - 2)
            {
                this.SelectedIndex = Tabs.Count - 2;
                m_IxnelixControl.SelectedIndex = this.SelectedIndex;
            }
            else
                this.SelectedIndex = m_IxnelixControl.SelectedIndex;
            AdjustPanelWidth();
        }

        void m_IxnelixControl_TabAdded(object sender, TabChangeEventArgs e)
        {
            // Clamping keeps insertion at or before the placeholder. With 3 data tabs and the
            // placeholder, Tabs.Count is 4, so a TabIndex of 5 inserts at 3. Reading Handle makes
            // WinForms create the window handle if it does not exist yet.
            int idx = Math.Min(e.TabIndex, Tabs.Count - 1);
            IntPtr h = Handle;
            InsertTab(e.TabData, idx);
			// Selection follows only when the control's index points at a real tab, not the
			// placeholder.
			if (m_IxnelixControl.SelectedIndex < Tabs.Count - 1)
                this.SelectedIndex = m_IxnelixControl.SelectedIndex;
            AdjustPanelWidth();
        }

        // ------------------------------------------------------------------------
        void UltraTabSelectionControl_TabMoved(object sender, TabMovedEventArgs e)
        {
            if (m_IxnelixControl.Locked)
                return;

			// The tab being moved is taken to be the one at the control's SelectedIndex. Selection
			// is cleared on both sides, the data item is moved to the tab's new visible index, and
			// after the rebuild the selection is restored there.
			int indexToMoveTo = m_IxnelixControl.SelectedIndex;
            SelectedTab = null;
            m_IxnelixControl.TabsData.SelectedTabData = null;
            m_IxnelixControl.TabsData.SelectedIndex = -1;

            int idx = e.Tab.VisibleIndex;
            // Dropping onto the placeholder's position is clamped to the last data slot. For
            // example, with 3 data tabs, index 3 becomes 2. Any other out-of-range index throws.
            if (idx == m_IxnelixControl.TabsData.Count)
                idx--;
            if (idx < 0 || idx >= m_IxnelixControl.TabsData.Count)
                throw new AceException("Tab move - out of range ({0} out of {1})", idx, m_IxnelixControl.TabsData.Count);

            IxnelixControlTabData md = m_IxnelixControl.TabsData[indexToMoveTo];
            m_IxnelixControl.TabsData.RemoveAt(indexToMoveTo);
            m_IxnelixControl.TabsData.Insert(idx, md);

            BuildTabControl();
            SelectedTab = Tabs[idx];
            m_IxnelixControl.TabsData.SelectedIndex = idx;
            m_IxnelixControl.TabsData.SelectedTabData = m_IxnelixControl.TabsData[idx];
        }

        /// <summary>
		/// Gets a tab by (editor's) tab name
		/// </summary>
		/// <param name="text">ta tab name</param>
		/// <returns></returns>
        private UltraTab GetTab(string text)
		{
            // Linear search that returns the first tab whose text matches, or null.
            foreach(UltraTab tab in Tabs)
                if (tab.Text == text)
                    return tab;

            return null;
		}

        private void InsertTab(IxnelixControlTabData tabData, int index)
		{
            // A negative index appends the tab. In every case the tab shows the caption, and this
            // strip subscribes to the data's changes.
            if (index >= 0)
                Tabs.Insert(index, "", tabData.Caption);
            else
                Tabs.Add("", tabData.Caption);

			tabData.PropertyChanged += TabData_PropertyChanged;
		}

        private void AddTab(IxnelixControlTabData tabData)
		{
			InsertTab(tabData, -1); 
		}

        public void BuildTabControl()
		{
            // Every handler is unhooked before AddTab subscribes again, so each tab data ends up
            // with exactly one handler. When TabsData is null, the strip stays empty with no
            // placeholder.
            Tabs.Clear();
            if (m_IxnelixControl.TabsData == null)
              return;
			for (int i = 0; i < m_IxnelixControl.TabsData.Count; i++)
				m_IxnelixControl.TabsData[i].PropertyChanged -= TabData_PropertyChanged;
			for (int i = 0; i < m_IxnelixControl.TabsData.Count; i++)
                AddTab(m_IxnelixControl.TabsData[i]);

            // The placeholder has a tooltip, and it shows its image only in the hot-track
            // appearance.
            UltraTab newTab = new UltraTab();
            newTab.ToolTipText = "לשונית" + " " + "חדשה";
            newTab.HotTrackAppearance.Image = 0;
            Tabs.Add(newTab);
			SelectedIndex = m_IxnelixControl.SelectedIndex;
            AdjustPanelWidth();
        }

        private void TabData_PropertyChanged(object sender, System.EventArgs e) {
            // Any tab data change resyncs every caption by index, and assigns only the texts that
            // differ.
            for (int i = 0; i < m_IxnelixControl.TabCount; i++)
                if (Tabs[i].Text != m_IxnelixControl.TabsData[i].Caption)
                    Tabs[i].Text = m_IxnelixControl.TabsData[i].Caption;
        }
		internal void AdjustPanelWidth()
		{
			// Does nothing before the control is created, after it is disposed, or once Dispose
			// has cleared the control reference.
			if (!this.Created || this.IsDisposed)
				return;
			if (m_IxnelixControl == null)
				return;
			
			if ( m_IxnelixControl.Orientation == MultiTabIxnelixControlOrientation.None)
			{
				m_ContentPanel.SetTabsPanelWidth(0);
				return;
			}

			Size size = Size;
			Size tabPageSize = TabPageSize;
			// The control's orientation is cast straight to TabOrientation, so the two enums'
			// values must line up.
			this.TabOrientation = (Infragistics.Win.UltraWinTabs.TabOrientation)m_IxnelixControl.Orientation;
			// The band thickness is whichever dimension the tab pages leave uncovered. Example: a
			// 400x30 control with a 400x5 tab page gives max(25, 0) = 25.
			int width = Math.Max(size.Height - tabPageSize.Height, size.Width - tabPageSize.Width);
			m_ContentPanel.SetTabsPanelWidth(width);
		}

	}

}
