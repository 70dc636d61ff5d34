/*
 * Provides two tool strips. AceToolBar can be dragged between the four panels of a
 * ToolStripContainer. While it is dragged, the cursor is kept inside the owning control panel.
 * When a drag ends inside the container, the edge change is recorded as an undoable command;
 * otherwise the bar goes back to where it started. Its properties are saved and loaded through
 * SaveableHelper. DrawnPanelsToolStrip extends it to show one checkable item for each DrawnPanel
 * of a page. Collection events add and remove items, and checking an item selects its panel; the
 * selection handler then shows that panel and hides the others. Item positions are kept equal to
 * collection indices throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Aoc;
using Aoc.Application;
using Aoc.Widgets;
using Aoc.Windows.Forms;
using Aoc.Windows.Win32;
using Solvelin.Ace;
using Solvelin.Ace.UI;
using Solvelin.Ace.Util;


namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Ixnelix ToolStrip objects can be moved at design-time and run-time mode.
	/// </summary>
	[AceObjectImage("Solvelin.Ace.UI.Resources.toolbar.png;Ixnelix")]
	public class AceToolBar : ToolStrip, IIxnelixObject, ISaveable, ICloneable
	{
		/// <summary>
		/// Drag state. It is set in HandleBeginDrag and read in HandleEndDrag, which clears m_Panel
		/// again. If the bar was not on a ToolStripPanel when the drag began, m_Panel stays null
		/// and HandleEndDrag does nothing after freeing the cursor.
		/// </summary>
		private ToolStripPanel m_Panel;
		/// <summary>
		/// Where the bar stood in its original panel before the drag. It is the undo position for
		/// the edge-change command and the spot it is rejoined at when the drop is rejected.
		/// </summary>
		private Point m_LastLocation;

		/// <summary>
		/// AutoSize with an empty Padding and hidden grip lets the strip size to its items. Drag
		/// and hover handlers are hooked here, so a derived class's own handlers for the same
		/// events run after these.
		/// </summary>
		public AceToolBar()
		{
			AutoSize = true;

			Renderer = new IxnelixToolStripRenderer();
			GripStyle = ToolStripGripStyle.Hidden;
			// Mono lays out an empty strip that has padding in a vertical ToolStripPanel without end.
			Padding = Padding.Empty;

			Name = Locale.GetString("לא ידוע");

			RightToLeft = RightToLeft.No;

			BeginDrag += new EventHandler(HandleBeginDrag);
			EndDrag += new EventHandler(HandleEndDrag);

			MouseHover += new EventHandler(HandleMouseHover);
		}

		/// <summary>
		/// Only on a managed dispose is the custom renderer detached before the base ToolStrip
		/// releases its resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Renderer = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns Name, so anything that shows the toolbar as text shows its name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Hovering over the bar moves focus to the page that contains it. Nothing happens when the
		/// bar is not inside a page.
		/// </summary>
		private void HandleMouseHover(object sender, EventArgs e)
		{
			IxnelixPage page = IxnelixPage.GetPage(this);
			if (page != null)
				page.Focus();
		}

		/// <summary>
		/// Point.Empty here means no location has been saved or assigned. SetLayoutLocation relies
		/// on this for m_LayoutLocation.
		/// </summary>
		private Point m_SavedLocation = Point.Empty;
		private Point m_LayoutLocation = Point.Empty;

		/// <summary>
		/// Kept apart from Visible, which also reads false while any parent is hidden. This value
		/// holds the setting that is saved.
		/// </summary>
		private bool m_ToolBarVisible = true;
		private bool m_UserDefined = false;

		/// <summary>
		/// Finds a tool strip item by its name (or its text when it has no name).
		/// </summary>
		private ToolStripItem FindItem(string name)
		{
			// The first item that matches wins, and the comparison ignores case. Items without a
			// Name are matched by their ToString text instead.
			foreach( ToolStripItem toolStripItem in this.Items)
			{
				string toolStripItemName = toolStripItem.Name;
				if (string.IsNullOrEmpty(toolStripItemName))
					toolStripItemName = toolStripItem.ToString();
				if (string.Equals(name, toolStripItemName, StringComparison.OrdinalIgnoreCase) )
					return toolStripItem;
			}
			return null;
		}

		/// <summary>
		/// Locates tool strip items in the order in which they are listed in the XML file.
		/// </summary>
		public void ArrangeToolItems(XmlElement el)
		{
			// Listed items are removed as they are found, then reinserted at the front in XML
			// order. Example: items [A, B, C] and XML listing C then A give [C, A, B]. Items that
			// are not listed keep their relative order after the listed ones. Names with no
			// matching item are ignored. A name listed twice matches only once, because the item
			// is no longer in Items.
			List<ToolStripItem> toolStripItems = new List<ToolStripItem>(Items.Count);

			// Find all the children and reorder them per our IxnelixObject.LoadFromElement order
			for (int i = 0; i < el.ChildNodes.Count; ++i)
			{
				XmlElement child = el.ChildNodes[i] as XmlElement;
				// Whitespace, comments and other non-element nodes are skipped.
				if (child == null)
					continue;

				if (child.Name != "ToolStripItem")
				{
					string message = string.Format(
						"Error in {0}, in {1} {2}, 'ToolStripItem' expected instead of '{3}'",
						ToolBarsManager.ToolbarsLayoutFilename,el.Name, el.GetAttribute("name"), child.Name);
					continue;
				}

				// The item name is the element's text, and one pair of surrounding double quotes
				// is removed. So "Save" in quotes matches an item named Save.
				string toolStripItemName = child.InnerText;
				// should strip away the quotes
				if (toolStripItemName.StartsWith("\"") && toolStripItemName.EndsWith("\""))
					toolStripItemName = toolStripItemName.Substring(1, toolStripItemName.Length - 2);

				ToolStripItem foundItem = FindItem(toolStripItemName);
				if (foundItem != null)
				{
					Items.Remove(foundItem);
					toolStripItems.Add(foundItem);
				}
			}

			// Inserting at index i in list order puts the found items at positions 0..n-1 ahead of
			// the items left behind.
			for (int i = 0; i < toolStripItems.Count; ++i)
				Items.Insert(i, toolStripItems[i]);
		}

		#region ClipCurcor helpers
		// Retrieves the client area of a window.
		[DllImport("User32.dll", CharSet=CharSet.Auto) ]
		public static extern bool GetClientRect (IntPtr hWnd, ref RECT rect);

		// Defines the rectangle to which the cursor should be confined.
		[DllImport("user32.dll")]
		public static extern bool ClipCursor(ref RECT lpRect);
		#endregion

		private void HandleBeginDrag(object sender, EventArgs e)
		{
			// Captures the panel the bar is leaving. HandleEndDrag needs it to find the container
			// and to rejoin the bar on a rejected drop.
			m_Panel = Parent as ToolStripPanel;
			if (m_Panel == null)
				return;

			m_LastLocation = this.Location;

            // We need to restrict the Cursor position here
            IxnelixControlPanel mcp = IxnelixControlPanel.GetIxnelixControlPanel(m_Panel);
            if (mcp == null)
                return;

            // Converts the control panel's client area to screen coordinates, because ClipCursor
            // takes a screen rectangle. If no control panel is found, the cursor is not confined.
            System.Drawing.Rectangle rClient = mcp.RectangleToScreen(mcp.ClientRectangle);

			RECT restrictToRect = new RECT();
			restrictToRect.left = rClient.Left;
            restrictToRect.top = rClient.Top;
            restrictToRect.bottom = rClient.Bottom;
            restrictToRect.right = rClient.Right;
			ClipCursor(ref restrictToRect);
		}

		private void HandleEndDrag(object sender, EventArgs e)
		{
			// Free the mouse
			RECT freeRect = new RECT();
			// Clipping to the whole virtual screen, which spans all monitors, releases the
			// confinement set in HandleBeginDrag. It runs before any early return, so the cursor
			// is freed on every path.
			System.Drawing.Rectangle rScreen = SystemInformation.VirtualScreen;
			freeRect.left = rScreen.Left;
			freeRect.top = rScreen.Top;
			freeRect.bottom = rScreen.Bottom;
			freeRect.right = rScreen.Right;
			ClipCursor(ref freeRect);

			if (Parent == null || m_Panel == null)
				return;

			Control parent = this.Parent;

			// The container of the panel the drag started in decides which drops are valid.
			ToolStripContainer toolStripContainer = m_Panel.Parent as ToolStripContainer;
			if (toolStripContainer == null)
				return;

			// A drop onto any of that container's four panels is accepted. The command stores the
			// old edge and location from before the drag and the new edge and location read now,
			// so the move can be undone.
			if (parent == toolStripContainer.TopToolStripPanel ||
				parent == toolStripContainer.LeftToolStripPanel ||
				parent == toolStripContainer.RightToolStripPanel ||
				parent == toolStripContainer.BottomToolStripPanel)
			{
				// Record the change
				ChangeToolStripEdgeCommand cmd = new ChangeToolStripEdgeCommand(
					this, EdgeFromPanel(m_Panel), m_LastLocation, this.Edge, this.Location);
				IxnelixGui.Application.AceCommandManager.AddToUndoList(cmd, false);

				IxnelixGui.Dirty = true;
				m_Panel = null;
				return;
			}

			// Put it back
			SystemSounds.Exclamation.Play();
			// Any other destination is rejected with a system beep, and the bar is joined back to
			// its original panel at its pre-drag location.
			m_Panel.Join(this, m_LastLocation);
			m_Panel = null;
		}

		#region ToolBarLocation property (AceToolBar)
		/// <summary>
		/// Assigning the current location is a no-op. A real change moves the bar and raises
		/// PropertyChanged.
		/// </summary>
		[Saveable()]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("מיקום")]
		public Point ToolBarLocation
		{
			get
			{
				return Location;
			}
			set
			{
				if (value == Location)
					return;
				Location = value;
				OnPropertyChanged();
			}
		}
		#endregion

		/// <summary>
		/// Copies the edge derived from the current panel into m_Edge. The Edge getter falls back
		/// to that value once the bar is no longer inside a container panel.
		/// </summary>
		internal void UpdateLocation()
		{
			m_Edge = Edge;
		}

		/// <summary>
		/// Works together with RestoreLocation. Restoring before any save moves the bar to (0,0),
		/// the Point.Empty default.
		/// </summary>
		public void SaveLocation()
		{
			m_SavedLocation = Location;
		}

		public void RestoreLocation()
		{
			Location = m_SavedLocation;
		}

		/// <summary>
		/// Position the bar takes when a layout is applied through SetLayoutLocation. It is only
		/// stored here.
		/// </summary>
		public Point LayoutLocation
		{
			get
			{
				return m_LayoutLocation;
			}
			set
			{
				m_LayoutLocation = value;
			}
		}

		/// <summary>
		/// SetLayoutLocation - moves the toolbar to its LayoutLocation, if one was set.
		/// m_LayoutLocation is used when a specific layout is selected.
		/// </summary>
		public void SetLayoutLocation()
		{
			// An empty point means no layout position. A layout location of exactly (0,0)
			// therefore leaves Location unchanged.
			if (!LayoutLocation.IsEmpty)
				Location = LayoutLocation;
		}

		#region Name property (ToolBar)
		/// <summary>
		/// AceToolBar's Name
		/// </summary>
		[Saveable()]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("שם")]
		public string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// Setting the same name again skips the base assignment. The property is
				// redeclared so the Saveable and display attributes apply to it.
				if (value == Name)
					return;

				base.Name = value;
			}
		}
		#endregion

		#region ToolBarVisible property (AceToolBar)
		/// <summary>
		/// AceToolBar's Visibility
		/// </summary>
		[Saveable()]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("נראה לעין")]
		[DefaultValue(true)]
		public bool ToolBarVisible
		{
			get
			{
				return m_ToolBarVisible;
			}
			set
			{
				// The control's Visible and the saved flag are updated together. PropertyChanged
				// is raised before VisibleChanged, and neither is raised when the value is
				// unchanged.
				if (value == ToolBarVisible)
					return;
				Visible = value;
				m_ToolBarVisible = value;
				OnPropertyChanged();
				OnVisibleChanged();
			}
		}
		#endregion

		#region Static helpers
		/// <summary>
		/// Maps an edge to the matching panel of the given container. Any value other than the four
		/// edges throws.
		/// </summary>
		static internal ToolStripPanel InternalPanelFromEdge(ToolStripContainer toolStripContainer, Edge edge)
		{
			switch (edge)
			{
				case Edge.Left:
					return toolStripContainer.LeftToolStripPanel;
				case Edge.Right:
					return toolStripContainer.RightToolStripPanel;
				case Edge.Top:
					return toolStripContainer.TopToolStripPanel;
				case Edge.Bottom:
					return toolStripContainer.BottomToolStripPanel;
				default:
					throw new AceException("Unexpected. Code should never reach this point");
			}
		}

		/// <summary>
		/// Returns the given edge's panel in the container that holds this bar, not the bar's
		/// current panel. Returns null when the bar is not on a ToolStripPanel, and throws when
		/// that panel is not inside a ToolStripContainer.
		/// </summary>
		public ToolStripPanel PanelFromEdge(Edge edge)
		{
			ToolStripPanel toolStripPanel = Parent as ToolStripPanel;
			if (toolStripPanel == null)
				return null;

			// We save the new panel location
			ToolStripContainer toolStripContainer = toolStripPanel.Parent as ToolStripContainer;
			if (toolStripContainer == null)
				throw new AceException("toolStripPanel does not have a parent.");

			return InternalPanelFromEdge(toolStripContainer, edge);
		}

		/// <summary>
		/// Inverse of InternalPanelFromEdge. It throws for a panel without a container or one that
		/// is not among that container's four panels.
		/// </summary>
		static public Edge EdgeFromPanel(ToolStripPanel toolStripPanel)
		{
			ToolStripContainer toolStripContainer = toolStripPanel.Parent as ToolStripContainer;
			if (toolStripContainer == null)
				throw new AceException("toolStripPanel does not have a parent.");

			if (toolStripPanel == toolStripContainer.TopToolStripPanel)
				return Edge.Top;
			if (toolStripPanel == toolStripContainer.LeftToolStripPanel)
				return Edge.Left;
			if (toolStripPanel == toolStripContainer.BottomToolStripPanel)
				return Edge.Bottom;
			if (toolStripPanel == toolStripContainer.RightToolStripPanel)
				return Edge.Right;
			throw new AceException("Unexpected. Code should never reach this point");
		}

		#endregion Static helpers

      public bool UserDefined
      {
         get
         {
            // Only code in this assembly can change this flag. The shown code only stores it.
            return m_UserDefined;
         }
         internal set
         {
             m_UserDefined = value;
         }
      }

		#region Edge property (AceToolBar)
		/// <summary>
		/// AceToolBar's Docking Edge
		/// </summary>
		[Saveable()]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("צמוד לצד")]
		[DefaultValue(Edge.Top)]
		public Edge Edge
		{
			get
			{
				// When the bar sits on a container panel, the edge comes from which panel that is.
				// Otherwise the stored m_Edge is returned, which UpdateLocation or the setter keep
				// up to date.
				ToolStripPanel toolStripPanel = Parent as ToolStripPanel;
				if (toolStripPanel == null)
				{
					return m_Edge;
				}

				ToolStripContainer toolStripContainer = toolStripPanel.Parent as ToolStripContainer;
				if (toolStripContainer == null)
				{
					return m_Edge;
				}

				if (toolStripPanel == toolStripContainer.TopToolStripPanel)
					return Edge.Top;
				if (toolStripPanel == toolStripContainer.LeftToolStripPanel)
					return Edge.Left;
				if (toolStripPanel == toolStripContainer.RightToolStripPanel)
					return Edge.Right;
				if (toolStripPanel == toolStripContainer.BottomToolStripPanel)
					return Edge.Bottom;

				throw new AceException("Unexpected. Code should never reach this point");
			}
			set
			{
				// The comparison uses the live edge when the bar is parented. The stored value
				// therefore only changes when it differs from the bar's actual placement, and it
				// is reported only once the bar leaves its panel.
				if (value == Edge)
					return;
				m_Edge = value;
			}
		}
		/// <summary>
		/// Fallback edge for a bar outside any container panel. It starts at Top, matching the
		/// DefaultValue on Edge.
		/// </summary>
		Edge m_Edge = Edge.Top;
		#endregion

		internal void SetDisplayStyle(ToolStripItemDisplayStyle displayStyle)
		{
			// Applies the same display style to every item, including separators and other item
			// types.
			foreach (ToolStripItem item in Items)
			{
				item.DisplayStyle = displayStyle;
			}
		}

		#region IIxnelixObject Members

		public virtual List<ICommand> GetCurrentCommands(object caller)
		{
			// The base bar offers no commands and returns null rather than an empty list.
			return null;
		}

		string m_Id;

		/// <summary>
		/// Sets or gets this toolbar's Id.
		/// </summary>
		public string Id
		{
            // Built lazily the first time it is read from the full type name and the hash code. A
            // hash of 42, for example, gives "Solvelin.Ace.UI.AceToolBar.42". Once built or set,
            // it stays fixed unless it is set to null or empty again.
            get
            {
                if (String.IsNullOrEmpty(m_Id))
                    m_Id = String.Format("{0}.{1}", GetType().FullName, GetHashCode());
                return m_Id;
            }
			protected internal set
			{
				m_Id = value;
			}
		}
		#endregion

		#region IObserved Members
		public virtual event EventHandler PropertyChanged;
		public virtual event EventHandler VisibleChanged;

		/// <summary>
		/// Raised only by property setters, and only after a value has actually changed.
		/// </summary>
		protected void OnPropertyChanged()
		{
			if (PropertyChanged != null)
				PropertyChanged(this, EventArgs.Empty);
		}

		protected void OnVisibleChanged()
		{
			if (VisibleChanged != null)
				VisibleChanged(this, EventArgs.Empty);
		}

		#endregion

		#region ISaveable Members

		public string Caption
		{
			get
			{
				// A fixed localized prefix followed by the current Name. Assignments to the setter
				// are ignored.
				return "סרגל כלים " + Name;
			}
			set
			{
				// Caption Cannot be set
			}
		}

		public bool DoSave
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// saveableOption is not passed on, so both overloads produce the same element from the
		/// Saveable-marked properties.
		/// </summary>
		public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
		{
			SaveableHelper saveable = new SaveableHelper(this);
			return saveable.GetXmlElement(doc);
		}

		public XmlElement GetXmlElement(XmlDocument doc)
		{
			return GetXmlElement(doc, SaveableOption.None);
		}

		public void LoadFromElement(XmlElement xmlElement)
		{
			SaveableHelper saveable = new SaveableHelper(this);

            // Serializing is raised before any property is loaded, so subscribers see the bar in
            // its pre-load state.
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
			saveable.LoadProperties(xmlElement);
		}
		#endregion

		#region ICloneable Members
		public object Clone()
		{
			// Copies the bar with IxnelixObject.DeepCopy instead of memberwise cloning.
			return IxnelixObject.DeepCopy(this);
		}
		#endregion

        public event EventHandler Serializing;
	}

	/// <summary>
	/// A toolbar with one checkable item for each DrawnPanel of a page. Checking an item selects
	/// its panel in the page's DrawnPanelCollection, and selecting a panel shows it and hides the
	/// others. Item positions must stay equal to collection indices, because
	/// HandleSelectedIndexChanged reads Items[i] for panel i.
	/// </summary>
	[ToolboxItem(false)]
	public class DrawnPanelsToolStrip : AceToolBar
	{
		/// <summary>
		/// Created once in the constructor and reused in every context menu build.
		/// GetCurrentCommands must not run before it exists.
		/// </summary>
		AceSimpleCommand m_NewPanelCommand;
		/// <summary>
		/// Rebuilt for the item under the mouse on each mouse-down, so it always targets the panel
		/// that was clicked.
		/// </summary>
		BasicCommand m_RemovePanelCommand;

		private IxnelixPage m_ParentPage;
		private DrawnPanelCollection m_DrawnPanelCollection;

        /// <summary>
        /// The base constructor has already hooked the base drag handlers, so on BeginDrag and
        /// EndDrag those run first and this class's handlers run after them.
        /// </summary>
        public DrawnPanelsToolStrip(IxnelixPage parentPage)
        {
            this.AllowDrop = true;
            m_ParentPage = parentPage;
            m_DrawnPanelCollection = m_ParentPage.DrawnPanelCollection;

            // Items are created for panels already in the collection. Later additions arrive
            // through HandleAfterInsert, which keeps item order the same as collection order.
            m_DrawnPanelCollection.SelectedIndexChanged += HandleSelectedIndexChanged;

            // add the current drawnview to the list
            foreach (DrawnPanel dp in m_DrawnPanelCollection)
            {
                DrawnPanelToolStripItem drawnPanelToolStripItem = new DrawnPanelToolStripItem(this, dp);
                // Each item's text direction follows the edge the strip is on at construction
                // time.
                drawnPanelToolStripItem.TextDirection = GetTextDirection(this.Edge);
                drawnPanelToolStripItem.CheckedChanged += item_CheckedChanged;
                drawnPanelToolStripItem.MouseDown += HandleItemMouseDown;
                Items.Add(drawnPanelToolStripItem);
            }

			BeginDrag +=new EventHandler(HandleBeginDrag);
			EndDrag += new EventHandler(HandleEndDrag);
			DragEnter += new DragEventHandler(HandleDragEnter);
			DragDrop += new DragEventHandler(HandleDragDrop);
			// Mono does not size an AutoSize strip in a ToolStripPanel to its items.
			Layout += delegate { Size = PreferredSize; };

			ParentChanged +=new EventHandler(HandleParentChanged);

			// Must be assigned before the context menu is filled below, because GetCurrentCommands
			// returns this command.
			m_NewPanelCommand = new AceSimpleCommand(
				Locale.GetString("חדש"),
				ImageLoader.Load("Solvelin.Ace.UI.Resources.drawnpanel.png;Ixnelix"),
				this,
				"NewDrawnPanel");
			
			// The menu first gets the default commands. HandleItemMouseDown rebuilds it on each
			// item mouse-down.
			ContextMenuStrip = new ContextMenuStrip();
			{
				ContextMenuStrip contextMenuStrip = ContextMenuStrip;
				List<ICommand> commands = GetCurrentCommands(this);
				foreach (ICommand command in commands)
					contextMenuStrip.Items.Add(ObjectBrowser.ToolStripItemFromCommand(command));

				// Events for DrawnPanel manipulation
				m_DrawnPanelCollection.AfterInsert += HandleAfterInsert;
				m_DrawnPanelCollection.AfterRemove += HandleAfterRemove;
				m_DrawnPanelCollection.AfterClear += HandleAfterClear;

				// Replaces the toolbar renderer set by the base constructor with the application's
				// menu renderer.
				Renderer = AocMenuManager.Instance.CreateMenuRenderer();
			}
		}

		/// <summary>
		/// Reloads every panel item's image from its article icon so the icons match the current
		/// skin.
		/// </summary>
		internal void OnSkinChanged()
		{
			foreach (Object obj in Items)
			{
				DrawnPanelToolStripItem item = obj as DrawnPanelToolStripItem;
				if (item != null)
				{
					item.Image = item.DrawnPanel.AceArticle.ArticleIcon;
				}
			}
		}

		/// <summary>
		/// The three payload types are tried in order and the first present one wins. Each case
		/// creates a panel through the undoable NewDrawnPanel and selects it. An article is placed
		/// in the panel as it is. A link gets a new article holding the link's control at index 0.
		/// A control view has its control moved from its current splitter panel into the new panel
		/// through an undoable command.
		/// </summary>
		private void HandleDragDrop(object sender, DragEventArgs e)
		{
			IDataObject iData = e.Data;
			if (iData.GetDataPresent(typeof(IxnelixArticle)))
			{
				IxnelixArticle article = iData.GetData(typeof(IxnelixArticle)) as IxnelixArticle;
				Trace.Assert(article != null);
				DrawnPanel drawnPanel = NewDrawnPanel();
				drawnPanel.AceArticle = article;
				m_DrawnPanelCollection.SelectedPanel = drawnPanel;
			}
			else if (iData.GetDataPresent(typeof(IxnelixLink)))
			{
				IxnelixArticle article = new IxnelixArticle();
				Trace.Assert(article != null);
				IxnelixLink ixnelixLink = iData.GetData(typeof(IxnelixLink)) as IxnelixLink;
				Trace.Assert(ixnelixLink != null);
				IIxnelixControl tool = ixnelixLink.CreateControl();
				article.AddIxnelixControl(tool, 0);

				DrawnPanel drawnPanel = NewDrawnPanel();
				drawnPanel.AceArticle = article;
				m_DrawnPanelCollection.SelectedPanel = drawnPanel;
			}
			else if (iData.GetDataPresent(typeof(IxnelixControlView)))
			{
				IxnelixControlView controlView = iData.GetData(typeof(IxnelixControlView)) as IxnelixControlView;

				IxnelixArticle currentArticle = controlView.GetCurrentArticle();
				IxnelixSplitterPanel srcIxnelixSplitterPanel = currentArticle.IxnelixSplitterPanel;

				DrawnPanel drawnPanel = NewDrawnPanel();
				m_DrawnPanelCollection.SelectedPanel = drawnPanel;

				MoveIxnelixControlCommand cmd = new MoveIxnelixControlCommand(
					controlView.IxnelixControl, srcIxnelixSplitterPanel, drawnPanel.ContentPanel);
				IxnelixGui.Application.AceCommandManager.AddToUndoList(cmd, true);
			}
		}

		private void HandleDragEnter(object sender, DragEventArgs e)
		{
			// Accepts exactly the payload types HandleDragDrop handles and offers them as a move.
			// Anything else is refused.
			if (e.Data.GetDataPresent(typeof(IxnelixArticle))||
				e.Data.GetDataPresent(typeof(IxnelixLink))||
				e.Data.GetDataPresent(typeof(IxnelixControlView)))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
			    e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Handle this until we need more than one panel set at once....
		/// </summary>
		private void item_CheckedChanged(object sender, EventArgs e)
		{
			DrawnPanelToolStripItem changedItem = sender as DrawnPanelToolStripItem;
			if (changedItem == null)
				return;

			// Counts checked panel items. No checked item clears the selection with -1, and one
			// selects that item's panel. With several checked, the sender is the one just checked
			// and becomes the selection. Example: with A checked, the user checks B, the count is
			// 2, and B is selected; HandleSelectedIndexChanged then unchecks A.
			int count = 0;
			DrawnPanelToolStripItem selItem = null;
			foreach (ToolStripItem item in Items)
			{
				changedItem = item as DrawnPanelToolStripItem;
				if (changedItem != null && changedItem.Checked)
				{
					++count;
					if (count == 1)
						selItem = changedItem;
				}
			}

			// If nothing is selected, clear the selection
			if (count == 0)
			{
				m_DrawnPanelCollection.SelectedIndex = -1;
				return;
			}

			if (count == 1)
			{
				int index = m_DrawnPanelCollection.IndexOf(selItem.DrawnPanel);
				m_DrawnPanelCollection.SelectedIndex = index;
				return;
			}

			// Only select the newly checked one...
			changedItem = sender as DrawnPanelToolStripItem;
			int nIndex = m_DrawnPanelCollection.IndexOf(changedItem.DrawnPanel);
			m_DrawnPanelCollection.SelectedIndex = nIndex;
		}

		private void HandleSelectedIndexChanged(object sender, EventArgs e)
		{
			// Skipped while the application is loading.
			if (IxnelixGui.Application.IsLoading)
				return;

			// Every panel except the selected one is unchecked, and hidden if it is open. Items[i]
			// is taken to be the item for panel i, which the insert and remove handlers keep true.
			for (int i = 0; i < m_DrawnPanelCollection.Count; ++i)
			{
				if (i != m_DrawnPanelCollection.SelectedIndex)
				{
					if (m_DrawnPanelCollection[i].Status == DrawnPanelStatus.Open)
					{
						m_DrawnPanelCollection[i].Hide();
					}

					DrawnPanelToolStripItem item = Items[i] as DrawnPanelToolStripItem;
					item.Checked = false;
				}
			}

			// If none are checked, there is nothing to show
			int index = m_DrawnPanelCollection.SelectedIndex;
			if (index == -1)
			{
				return;
			}

			// An index past either end is reset to -1 instead of being shown.
			if (index < 0 || index > m_DrawnPanelCollection.Count - 1)
			{
				m_DrawnPanelCollection.SelectedIndex = -1;
				return;
			}

			// Only the selected panel is shown.
			m_DrawnPanelCollection[index].Show(true);
		}

		private void HandleAfterRemove( object sender, CollectionEventArgs<DrawnPanel> e)
		{
			DrawnPanel dp = e.Item;
			// Unhooks the handlers from the item of the removed panel, hides the panel, then
			// removes and disposes the item. It stops at the first match.
			foreach (ToolStripItem item in Items)
			{
				DrawnPanelToolStripItem drawnPanelItem = item as DrawnPanelToolStripItem;
				if (drawnPanelItem != null && drawnPanelItem.DrawnPanel == dp)
				{
					drawnPanelItem.MouseDown -= HandleItemMouseDown;
					drawnPanelItem.CheckedChanged -= item_CheckedChanged;
					dp.Hide();
					Items.Remove(item);
					item.Dispose();
					break;
				}
			}
		}

		private void HandleAfterClear(object sender, EventArgs e)
		{
			// Walks backwards so that removing an item does not shift indices still to be visited.
			// Items of other types stay.
			for (int i = Items.Count - 1; i >= 0; --i)
			{
				ToolStripItem item = Items[i];
				if (item is DrawnPanelToolStripItem)
				{
					item.MouseDown -= HandleItemMouseDown;
					(item as DrawnPanelToolStripItem).CheckedChanged -= item_CheckedChanged;
					Items.Remove(item);
					item.Dispose();
				}
			}
		}

		private void HandleAfterInsert( object sender, CollectionEventArgs<DrawnPanel> e)
		{
			// The new panel is attached to the page's mesh and given the strip's current edge, so
			// it docks like the others.
			e.Item.Attach(m_ParentPage.IxnelixMesh);
            e.Item.Edge = Edge;

			DrawnPanelToolStripItem drawnPanelToolStripItem = new DrawnPanelToolStripItem(this, e.Item);
			drawnPanelToolStripItem.TextDirection = GetTextDirection(this.Edge);

			drawnPanelToolStripItem.CheckedChanged += item_CheckedChanged;
			drawnPanelToolStripItem.MouseDown += HandleItemMouseDown;

			int index = e.Index;
			// An index outside the current item range appends the item. Otherwise it is inserted
			// at the collection index, keeping item and panel positions aligned.
			if (index < 0 || index > Items.Count - 1)
			{
				Items.Add(drawnPanelToolStripItem);
				return;
			}
			Items.Insert(index, drawnPanelToolStripItem);
		}

		void HandleItemMouseDown(object sender, MouseEventArgs e)
		{
			DrawnPanelToolStripItem drawnPanelToolStripItem = sender as DrawnPanelToolStripItem;
			ContextMenuStrip contextMenuStrip = ContextMenuStrip;
			// The menu is rebuilt on each mouse-down on an item. The override returns a fresh list
			// each time, so adding the remove command does not carry over between clicks.
			contextMenuStrip.Items.Clear();

			List<ICommand> commands = GetCurrentCommands(this);
			bool allowDeleteDrawnPanel = IxnelixGui.Application.Options.AllowDeleteDrawnPanel;
			// The remove command is offered only when the application options allow deleting
			// panels and the press was on a panel item.
			if (allowDeleteDrawnPanel && drawnPanelToolStripItem != null)
			{
                m_RemovePanelCommand = new RemoveDrawnPanelCommand(this, drawnPanelToolStripItem.DrawnPanel);
				commands.Add(m_RemovePanelCommand);
			}

			foreach (ICommand command in commands)
				contextMenuStrip.Items.Add(ObjectBrowser.ToolStripItemFromCommand(command));
		}

		private void HandleParentChanged(object sender, EventArgs e)
		{
			if (Parent == null)
				return;

			TextImageRelation textImageRelation = TextImageRelation.TextBeforeImage;
			ToolStripTextDirection textDirection = ToolStripTextDirection.Horizontal;

			// Top and bottom show the image before horizontal text. Left and right put the image
			// above vertical text, turned 270 degrees on the left and 90 on the right.
			Edge edge = Edge;

			switch( edge)
			{
				case Edge.Bottom:
					textImageRelation = TextImageRelation.ImageBeforeText;
					textDirection = ToolStripTextDirection.Horizontal;
					break;
				case Edge.Top:
					textImageRelation = TextImageRelation.ImageBeforeText;
					textDirection = ToolStripTextDirection.Horizontal;
					break;
				case Edge.Left:
					textImageRelation = TextImageRelation.ImageAboveText;
					textDirection = ToolStripTextDirection.Vertical270;
					break;
				case Edge.Right:
					textImageRelation = TextImageRelation.ImageAboveText;
					textDirection = ToolStripTextDirection.Vertical90;
					break;
			}
			foreach (ToolStripItem item in Items)
			{
				item.TextImageRelation = textImageRelation;
				item.TextDirection = textDirection;
			}
		}

		/// <summary>
		/// Same edge-to-direction mapping as HandleParentChanged. An unknown edge gives horizontal
		/// text.
		/// </summary>
		static private ToolStripTextDirection GetTextDirection( Edge edge)
		{
			ToolStripTextDirection textDirection = ToolStripTextDirection.Horizontal;

			switch( edge)
			{
				case Edge.Bottom:
					textDirection = ToolStripTextDirection.Horizontal;
					break;
				case Edge.Top:
					textDirection = ToolStripTextDirection.Horizontal;
					break;
				case Edge.Left:
					textDirection = ToolStripTextDirection.Vertical270;
					break;
				case Edge.Right:
					textDirection = ToolStripTextDirection.Vertical90;
					break;
			}
			return textDirection;
		}

		private void HandleBeginDrag(object sender, EventArgs e)
		{
			// Every panel is hidden while the strip is dragged.
			foreach (DrawnPanel drawnPanel in m_DrawnPanelCollection)
			{
				drawnPanel.Hide();
			}
		}

		private void HandleEndDrag(object sender, EventArgs e)
		{
			if (Parent == null)
				return;

			// After a drop, items take the text direction of the new edge and every panel is given
			// that edge. The page is then marked dirty.
			Edge edge = Edge;
			ToolStripTextDirection textDirection = GetTextDirection(edge);
			foreach (ToolStripItem item in Items)
			{
				item.TextDirection = textDirection;
			}

			foreach (DrawnPanel drawnPanel in m_DrawnPanelCollection)
			{
				// Set each to the new edge...
				drawnPanel.Edge = Edge;
			}

			IxnelixGui.Dirty = true;
		}

		/// <summary>
		/// Goes through NewDrawnPanelCommand so creating a panel can be undone. It returns the
		/// panel the command holds.
		/// </summary>
		public DrawnPanel NewDrawnPanel()
		{
            NewDrawnPanelCommand cmd = new NewDrawnPanelCommand(this);
            IxnelixGui.Application.AceCommandManager.AddToUndoList(cmd, true);
            return cmd.DrawnPanel;
		}

        /// <summary>
        /// Uses the given panel, or a new one when null is passed. It gets the strip's edge and is
        /// attached before it is added, and adding it raises AfterInsert, which creates its toolbar
        /// item.
        /// </summary>
        internal DrawnPanel InternalNewDrawnPanel(DrawnPanel drawnPanel)
		{
            // If a DP had not been supplied - create a new one (case for user generated DrawnPanel)
            if (drawnPanel == null)
            {
                // Instantiate a new DrawnPanel
                drawnPanel = new DrawnPanel();
            }

            // Set the Edge to be like the rest of the DrawnPanels
            drawnPanel.Edge = Edge;

			// Add it to the parent, adding it the DrawnPanel collection will also make it
			// a child of the drawable panel and therefore visible in the IxnelixPage
			drawnPanel.Attach(m_ParentPage.IxnelixMesh);

			// Add it to the list
			m_DrawnPanelCollection.Add(drawnPanel);

			return drawnPanel;
		}

		public DrawnPanelCollection DrawnPanelCollection
		{
			get
			{
				return m_DrawnPanelCollection;
			}
		}

		#region ToolBarLocation property (DrawnPanelsToolStrip)
		/// <summary>
		/// AceToolBar's Location
		/// </summary>
		[Saveable()]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("מיקום")]
		new public Point ToolBarLocation
		{
			// Redeclared with the same attributes and forwarded to the base property, so change
			// detection and PropertyChanged stay in one place.
			get
			{
				return base.ToolBarLocation;
			}
			set
			{
				base.ToolBarLocation = value;
			}
		}
		#endregion

		/// <summary>
		/// Gives every panel the given edge. The toolbar's own position and item text directions
		/// are not changed.
		/// </summary>
		internal void SetDrawnPanelsLocation(Edge edge)
		{
			foreach (DrawnPanel drawnPanel in m_DrawnPanelCollection)
			{
				drawnPanel.Edge = edge;
			}
		}

        #region Tools placement logic
        public DrawnPanelToolStripItem GetItem(IIxnelixControl tool)
        {
            // Returns the first item whose panel's article has a control of exactly the same
            // runtime type as tool; subclasses do not match. Items without a panel, article or
            // view collection are skipped, and null is returned when nothing matches.
            foreach (Object obj in Items)
            {
                DrawnPanelToolStripItem item = obj as DrawnPanelToolStripItem;
                if (item == null || item.DrawnPanel == null)
                    continue;

                IxnelixArticle article = item.DrawnPanel.AceArticle;
                if (article == null)
                    continue;

                IxnelixControlViewCollection controlViewCollection = article.ControlViewCollection;
                if (controlViewCollection == null)
                    continue;

                foreach (IxnelixControlView controlView in controlViewCollection)
                {
                    if (controlView.IxnelixControl == null)
                        continue;

                    if (controlView.IxnelixControl.GetType() == tool.GetType())
                        return item;
                }
            }
            return null;
        }

		#endregion

		#region IIxnelixObject Members

		public override List<ICommand> GetCurrentCommands(object caller)
		{
			// A new list on every call, holding only the new-panel command, so callers may add to
			// it freely.
			List<ICommand> commands = new List<ICommand>();
			commands.Add(m_NewPanelCommand);
			return commands;
		}

		#endregion
	}

}
