/*
 * Manages a named zone of notebook windows, each reached through a notebook view held in the
 * zone's view collection. Inserting a view places its notebook on the less crowded screen,
 * registers it with the application and shows it if the zone is selected. Removing a view closes
 * its notebook, with an event raised before and after. Activation, deactivation, tiling, screen
 * switching and layout adjustment walk the same collection and set each view's bounds or
 * visibility. Context-menu commands are routed through MenuClick. Adding, removing and arranging
 * go through undo commands on the application's command manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solvelin.Ace.Util;
using Aoc;
using System.IO;
using Infragistics.Win.UltraWinTabs;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Represents a zone containing a set of non-overlapping Notebooks.
	/// </summary>
	[DefaultProperty("Caption")]
	[AceObjectImage("Solvelin.Ace.UI.Resources.zones.png;Ixnelix")]
	[TypeConverter(typeof(IxnelixZoneTypeConverter))]
	public class IxnelixZone : IxnelixGuiObject
	{
		/// <summary>
		/// Shared by all zones and advanced only when a zone gets a generated caption, so the first
		/// unnamed zone ends in 1 and the next in 2.
		/// </summary>
		static private int ZoneCount = 1;
		private string m_Caption;
		private Image m_Image;
		///<remarks>
		/// The window collection does not only determine the set of notebooks in the zone,
		/// it is also responsible for the visual activation or deactivation of the zone.
		/// This comes very naturally - simply hide the notebooks that are not part of the
		/// currently selected zone.
		///</remarks>
		private IxnelixNotebookViewCollection m_WindowCollection = new IxnelixNotebookViewCollection();
		/// <summary>
		/// Number used in the caption of a repeated copy. It starts at 2 and grows by one for each
		/// name clash found in CopyZone.
		/// </summary>
		private int m_copyZone = 2;

		#region Constructors
		public IxnelixZone()
			: this(null, null)
		{ }
		/// <summary>
		/// A null or empty caption gets a fixed prefix plus the shared counter. A null image loads
		/// the default zone resource. The collection handlers are attached last, so only views
		/// added after construction trigger them.
		/// </summary>
		internal IxnelixZone(string caption, Image image)
		{
			if (String.IsNullOrEmpty(caption))
				this.m_Caption = "אזור " + ZoneCount++;
			else this.m_Caption = caption;

			if (image == null)
				this.m_Image = ImageLoader.Load("Solvelin.Ace.UI.Resources.zones.png;Ixnelix");
			else this.m_Image = image;

			m_WindowCollection.AfterInsert += new EventHandler<CollectionEventArgs<IxnelixNotebookView>>(m_WindowCollection_AfterInsert);
			m_WindowCollection.AfterRemove += new EventHandler<CollectionEventArgs<IxnelixNotebookView>>(m_WindowCollection_AfterRemove);
		}

		/// <summary>
		/// Raises the removing event, closes the view, then raises the removed event, so listeners
		/// on either side of the close see the same notebook and zone.
		/// </summary>
		void m_WindowCollection_AfterRemove(object sender, CollectionEventArgs<IxnelixNotebookView> e)
		{
			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.WindowRemovingFromZone, e.Item.IxnelixNotebook, this);
			e.Item.Close();
			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.WindowRemovedFromZone, e.Item.IxnelixNotebook, this);
		}

		/// <summary>
		/// Counts the zone's views whose notebook lies on the screen with the given id. Views
		/// without a notebook are skipped.
		/// </summary>
		private int GetWindowCountAtScreen(int id)
		{
			int result = 0;
			foreach (IxnelixNotebookView windowView in WindowViewCollection)
			{
				if (windowView.IxnelixNotebook != null)
				{
					int screenId = Ace.Util.Window.GetScreenId(windowView.IxnelixNotebook);
					if (screenId == id)
						result++;
				}
			}

			return result;
		}

		/// <summary>
		/// Runs after a view is added. It creates the notebook when the view has none, makes sure
		/// the application knows about it, and shows it only when this zone is the selected one.
		/// </summary>
		void m_WindowCollection_AfterInsert(object sender, CollectionEventArgs<IxnelixNotebookView> e)
		{
			IxnelixNotebookView windowView = e.Item;

			Rectangle bounds = Screen.PrimaryScreen.WorkingArea;
			// With several screens the target is the one with fewer of this zone's windows. For
			// example, 3 windows on screen 0 and 1 on screen 1 pick screen 1, and equal counts
			// keep the primary screen. Only screens 0 and 1 are compared.
			if (Screen.AllScreens.Length > 1)
			{
				int count0 = GetWindowCountAtScreen(0);
				int count1 = GetWindowCountAtScreen(1);
				Screen screen = Screen.PrimaryScreen;
				if (count0 > count1)
					screen = Screen.AllScreens[1];
				if (count1 > count0)
					screen = Screen.AllScreens[0];

				bounds = screen.WorkingArea;
			}
			// The chosen working area is used only when a new notebook is created here. An
			// existing notebook keeps its own bounds.
			if (windowView.IxnelixNotebook == null)
			{
				IxnelixNotebook newWindow = new IxnelixNotebook();
				windowView.IxnelixNotebook = newWindow;
				newWindow.Bounds = bounds;
				newWindow.DetailsType = DetailsWindowType.None;
			}

			IxnelixNotebook window = windowView.IxnelixNotebook;

			IApplication framework = IxnelixGui.Application;
			IxnelixNotebookCollection windowCollection = framework.WindowCollection;

			// The Contains check stops the same notebook from being registered twice when it is
			// shared by views in several zones.
			if (!windowCollection.Contains(window))
				windowCollection.Add(window);

			IxnelixZoneCollection zones = framework.ZoneCollection;
			if (this == zones.SelectedZone)
				window.Visible = true;

			IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.WindowAddedToZone, window, this);
		}
		#endregion

		#region Overrides
		public override string ToString()
		{
			return m_Caption;
		}
		#endregion

		#region Public Properties
		[Saveable]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("כותרת")]
		public string Caption
		{
			get
			{
				return this.m_Caption;
			}
			set
			{
				if (String.IsNullOrEmpty(value))
					return;

				if (m_Caption == value)
					return;

				m_Caption = value;
				OnPropertyChanged();
			}
		}

		[AceObject()]
		[Saveable]
		public IxnelixNotebookViewCollection WindowViewCollection
		{
			get { return this.m_WindowCollection; }
		}

		[Saveable()]
		[GlobalizedDisplayName("תמונה")]
		[GlobalizedCategory("Properties")]
		[DefaultValue("Solvelin.Ace.UI.Resources.zones.png;Ixnelix")]
		public Image Image
		{
			get
			{
				return this.m_Image;
			}
			set
			{
				if (m_Image != null && m_Image.Equals(value))
					return;
				m_Image = value;
				OnPropertyChanged();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Builds a zone with new view objects that point to the same notebook instances and bounds
		/// as this zone's views. Clone, by contrast, clones each view.
		/// </summary>
		public IxnelixZone Copy()
		{
			IxnelixZone zone = new IxnelixZone(this.Caption, this.Image);
			foreach (IxnelixNotebookView aceNotebook2 in this.m_WindowCollection)
			{
				IxnelixNotebookView aceNotebook3 = new IxnelixNotebookView();
				aceNotebook3.IxnelixNotebook = aceNotebook2.IxnelixNotebook;
				aceNotebook3.Bounds = aceNotebook2.Bounds;
				zone.WindowViewCollection.Add(aceNotebook3);
			}

			return zone;
		}

		/// <summary>
		/// Shows at most MaxAllowedNotebooks views in collection order. The view of the currently
		/// maximized notebook is also kept even when it lies past the limit. Every other view is
		/// removed from the zone.
		/// </summary>
		public void Activate()
		{
			IxnelixNotebookView selectedNotebook = null;
			Control maximizedControl = IxnelixGui.MaximizedControl as Control;
			if (maximizedControl != null)
			{
				IxnelixNotebook cur = IxnelixNotebook.GetWindow(maximizedControl);
				if (cur != null)
					selectedNotebook = IxnelixNotebookView.GetIxnelixNotebookView(cur);
			}

			IxnelixNotebookViewCollection removedNotebooks = new IxnelixNotebookViewCollection();
			for (int i = 0; i < this.m_WindowCollection.Count; i++)
			{
				IxnelixNotebookView notebook = this.m_WindowCollection[i];
				if ((notebook == selectedNotebook) || (i < IxnelixGui.MaxAllowedNotebooks))
				{
					notebook.Show(this);
				}
				else removedNotebooks.Add(notebook);
			}

			// Removal waits until after the loop so the indexed walk is not shifted. Each removal
			// fires AfterRemove, which closes that notebook.
			foreach (IxnelixNotebookView notebookView in removedNotebooks)
				this.m_WindowCollection.Remove(notebookView);
		}

		public void BringToFront(bool includeMinimized)
		{
			foreach (IxnelixNotebookView aceNotebook in this.m_WindowCollection)
			{
				BringWindowToFront(aceNotebook, includeMinimized);
			}
		}

		/// <summary>
		/// Restores a minimized window when asked, raises it, then clamps its location into the
		/// rectangle that bounds all screens together.
		/// </summary>
		public void BringWindowToFront(IxnelixNotebookView aceWindowView, bool includeMinimized)
		{
			IxnelixNotebook window = aceWindowView.IxnelixNotebook;
			if (window == null) return;

			if (includeMinimized && window.WindowState == FormWindowState.Minimized)
				window.WindowState = FormWindowState.Normal;

			window.BringToFront();

			int MinLeftBorder = Int32.MaxValue;
			int MinTopBorder = Int32.MaxValue;
			int MaxRightBorder = Int32.MinValue;
			int MaxBottomBorder = Int32.MinValue;

			foreach (Screen screen in System.Windows.Forms.Screen.AllScreens)
			{
				Rectangle bounds = screen.Bounds;
				if (bounds.Left < MinLeftBorder)
					MinLeftBorder = bounds.Left;
				if (bounds.Top < MinTopBorder)
					MinTopBorder = bounds.Top;
				if (bounds.Right > MaxRightBorder)
					MaxRightBorder = bounds.Right;
				if (bounds.Bottom > MaxBottomBorder)
					MaxBottomBorder = bounds.Bottom;
			}

			// The right and bottom edges are clamped first, then the left and top. For a union
			// 3840 wide, a window at X 3500 and 800 wide moves to X 3040. A window wider than the
			// union ends up at its left edge.
			Point p = window.Location;
			if (window.Right > MaxRightBorder)
				p.X = MaxRightBorder - window.Width;
			if (window.Bottom > MaxBottomBorder)
				p.Y = MaxBottomBorder - window.Height;

			if (p.X < MinLeftBorder)
				p.X = MinLeftBorder;
			if (p.Y < MinTopBorder)
				p.Y = MinTopBorder;

			window.Location = p;
		}

		/// <summary>
		/// Hides only those views whose notebook is not also part of the selected zone, so a
		/// notebook shared with that zone stays visible.
		/// </summary>
		public void Deactivate()
		{
			foreach (IxnelixNotebookView notebookView in this.m_WindowCollection)
			{
				IxnelixNotebook notebook = notebookView.IxnelixNotebook;
				if (notebook != null && IxnelixNotebook.IsInZone(notebook, IxnelixGui.Application.ZoneCollection.SelectedZone) == false)
					notebookView.Hide();
			}
		}

		/// <summary>
		/// Builds one entry per view, holding a name and a command string that carry the view's
		/// index and the view's caption as text.
		/// </summary>
		private AocAttribsList GetWindows()
		{
			AocAttribsList windows = new AocAttribsList();
			for (int i = 0; i < WindowViewCollection.Count; i++)
			{
				IxnelixNotebookView wv = WindowViewCollection[i];
				Dictionary<string, object> values = new Dictionary<string, object>();
				string name = String.Format("GetWindows{0}", i);
				string command = String.Format("GetWindows({0})", i);
				values.Add("name", name);
				values.Add("command", command);
				values.Add("text", wv.Caption);
				windows.Add(values);
			}
			return windows;
		}

		[DllImport("kernel32.dll")]
		private static extern uint GetTempPath(uint nBufferLength, [Out] System.Text.StringBuilder lpBuffer);
		/// <summary>
		/// Opens a file dialog in the application's image folder. It returns null when the dialog
		/// is not confirmed, otherwise the image loaded from the chosen file.
		/// </summary>
		private Image BrowseForImage()
		{
			string path = Path.Combine(AceFile.Instance.AceAppData, "Image");

			using (OpenFileDialog fileBrowser = new OpenFileDialog
			{
				InitialDirectory = path
			})
			{
				fileBrowser.Title = "בחר תמונה";
				fileBrowser.Filter = "תמונות|*.BMP;*.JPG;*.GIF;*.png;*.jpeg;*.tiff|All files (*.*)|*.*";

				DialogResult brdr = fileBrowser.ShowDialog();
				if (brdr != DialogResult.OK) return null;

				return ImageLoader.Load(fileBrowser.FileName, true);
			}
		}

		/// <summary>
		/// The selected zone and the other zones use different menu resources, so the menu can
		/// differ for the current zone.
		/// </summary>
		public void ShowMenu(System.Windows.Forms.Control c, System.Drawing.Point at)
		{
			string resource = "OtherZone";
			if (this == IxnelixGui.Application.ZoneCollection.SelectedZone)
				resource = "CurrentZone";

			AocMenuManager.Instance.ShowMenu(c, this, resource, at, MenuClick);
		}

		/// <summary>
		/// An empty command is ignored. Unknown commands fall through to the base class.
		/// </summary>
		public override void MenuClick(string component, string cmd, string parm)
		{
			if (string.IsNullOrEmpty(cmd)) return;

			switch (cmd)
			{
				case "RenameZone":
					this.Caption = IxnelixGui.RenameDialogBox("שנה שם אזור", this.Caption);
					break;
				case "ChangeImage":
					Image im = this.BrowseForImage();
					if (im != null)
						this.Image = im;
					break;
				case "CopyZone":
					this.CopyZone();
					break;
				case "SaveZone":
					this.SaveZone();
					break;
				case "Remove":
					this.Remove(false);
					break;
				case "BringToFront":
					this.BringToFront(true);
					break;
				case "GetWindows":
					int c = 0;
					// The parameter is read as an index into the zone's views. Text that does not
					// parse does nothing.
					if (int.TryParse(parm, out c))
					{
						BringWindowToFront(WindowViewCollection[c], true);
					}
					break;
				case "AddWindow":
					this.AddWindow(parm);
					break;
				case "TileVertically":
					this.TileVertically();
					break;
				case "TileHorizontally":
					this.TileHorizontally();
					break;
				case "SwitchScreens":
					this.SwitchScreens();
					break;
				case "SwitchTo":
					this.SwitchTo();
					break;
				case "Properties":
					IxnelixGui.Application.ShowPropertiesForObject(this);
					break;
				default:
					base.MenuClick(component, cmd, parm);
					break;
			}
		}

		/// <summary>
		/// True while the view count is below the same limit that AddWindow and Activate use.
		/// </summary>
		public bool CanAddNotebook
		{
			get { return WindowViewCollection.Count < IxnelixGui.MaxAllowedNotebooks; }
		}

		/// <summary>
		/// Returns a new empty list on every call.
		/// </summary>
		public override List<ICommand> GetCurrentCommands(object caller)
		{
			List<ICommand> result = new List<ICommand>();

			return result;
		}
		#endregion

		#region Internal Methods

		public void SwitchTo()
		{
			IApplication framework = IxnelixGui.Application;
			framework.ZoneCollection.SelectedZone = this;
		}

		/// <summary>
		/// Unless forced, this hides the object browser while the user is asked, refuses to remove
		/// the last zone, and needs a Yes answer. The browser is shown again only if it was visible
		/// before.
		/// </summary>
		public void Remove(bool forceRemove = false)
		{
			IApplication framework = IxnelixGui.Application;
			IxnelixZoneCollection zones = framework.ZoneCollection;

			if (forceRemove == false)
			{
				ObjectBrowser ob = IxnelixGui.Application.ObjectBrowser;
				bool state = ob.Visible;

				ob.Hide();

				int zonesCount = zones.Count;
				if (zonesCount <= 1)
				{
					AceMessageBox.Show("אישור", "לא ניתן למחוק אזור אחרון");
					if (state) ob.Show();
					return;
				}

				string str = "האם אתה בטוח שברצונך למחוק את אזור " + this.Caption + " ?";
				var dr = AceMessageBox.Show(AceMessageBoxButtons.YesNo, AceMessageBoxResult.No, "אישור", str);

				if (state) ob.Show();

				if (dr == AceMessageBoxResult.No)
					return;
			}

			// The zone's position is recorded so the remove command can put it back at the same
			// index. If the zone is not found, the index ends up equal to Count.
			int zoneIndex = 0;
			for (; zoneIndex < zones.Count; zoneIndex++)
			{
				if (zones[zoneIndex] == this)
					break;
			}

			RemoveZoneCommand cmd = new RemoveZoneCommand(this, zoneIndex);
			framework.AceCommandManager.AddToUndoList(cmd, true);

			// After the command is queued, the first remaining zone is selected.
			if (zones.Count > 0)
				zones.SelectedZone = zones[0];
		}

		/// <summary>
		/// Copies the views into an array first, because removing from the collection while
		/// enumerating it would break the enumeration. Each removal closes its notebook through
		/// AfterRemove, and the zone is taken out of the application's collection last.
		/// </summary>
		public void InternalRemove()
		{
			IApplication framework = IxnelixGui.Application;
			IxnelixZoneCollection zones = framework.ZoneCollection;

			IxnelixNotebookView[] views = new IxnelixNotebookView[WindowViewCollection.Count];
			WindowViewCollection.CopyTo(views, 0);
			foreach (IxnelixNotebookView view in views)
				WindowViewCollection.Remove(view);

			zones.Remove(this);
		}
		/// <summary>
		/// Does nothing once the limit is reached. Text that does not name a tab orientation falls
		/// back to BottomLeft, and the new window is created through an undoable command.
		/// </summary>
		public void AddWindow(string tabs)
		{
			if (WindowViewCollection.Count >= IxnelixGui.MaxAllowedNotebooks)
				return;

			TabOrientation o;
			bool success = Enum.TryParse<TabOrientation>(tabs, out o);
			if (!success)
				o = TabOrientation.BottomLeft;

			NewWindowCommand wc = new NewWindowCommand(this, o);
			IApplication framework = IxnelixGui.Application;
			framework.AceCommandManager.AddToUndoList(wc, true);
		}

		/// <summary>
		/// Creates a new notebook that copies the bounds, tab settings, menu style and ticker bar
		/// of the given book. It gets one page whose splitter copies the bar width, split type,
		/// bounds and panel modes and bounds of the book's selected page. The panels are new, so
		/// none are shared with the source.
		/// </summary>
		public void AddWindow(IxnelixNotebook book)
		{
			IxnelixNotebookView oldNotebookView = null;
			if (book != null)
				oldNotebookView = IxnelixNotebookView.GetIxnelixNotebookView(book);

			IxnelixNotebookView aceNotebook = new IxnelixNotebookView();

			IxnelixNotebook window = new IxnelixNotebook();
			window.Bounds = book.Bounds;

			IxnelixPageView oldView = book.PageViewCollection.SelectedPageView;
			IxnelixPage oldPage = oldView.IxnelixPage;

			IxnelixPageView pageView = new IxnelixPageView();
			MultiSplitter oldSplitter = oldPage.IxnelixMesh.RootPanel;
			MultiSplitter splitter = new MultiSplitter();
			splitter.BarWidth = oldSplitter.BarWidth;
			splitter.SplitChildType = oldSplitter.SplitChildType;
			splitter.Bounds = oldSplitter.Bounds;

			IxnelixPanelCollection panels = new IxnelixPanelCollection();
			foreach (IxnelixSplitterPanel panel in oldSplitter.Children)
			{
				IxnelixSplitterPanel spanel = new IxnelixSplitterPanel();
				spanel.Mode = panel.Mode;
				spanel.Bounds = panel.Bounds;
				panels.Add(spanel);
			}
			// Resizing is suppressed and docking turned off while the panel collection is
			// assigned. The saved Dock value is put back afterwards.
			splitter.IgnoreResize = true;
			DockStyle ds = splitter.Dock;
			splitter.Dock = DockStyle.None;
			splitter.IxnelixPanelCollection = panels;
			splitter.IgnoreResize = false;
			splitter.Dock = ds;

			IxnelixMesh mesh = new IxnelixMesh(splitter);
			IxnelixPage page = new IxnelixPage(mesh);
			page.ActiveStatus = true;
			page.ShowCommands = oldPage.ShowCommands;
			pageView.IxnelixPage = page;
			window.InternalAddPage(pageView.IxnelixPage, -1);
			window.TabOrientation = book.TabOrientation;
			window.HasHorizontalMenu = book.HasHorizontalMenu;

			IxnelixNotebook.CopyBarTicker(book, window);

			aceNotebook.IxnelixNotebook = window;
			aceNotebook.Bounds = oldNotebookView.Bounds;
			aceNotebook.TabOrientation = oldNotebookView.TabOrientation;
			InternalAddWindow(aceNotebook);
			IxnelixGui.Dirty = true;
		}

		/// <summary>
		/// A null view is replaced by a new one. Adding it to the collection fires AfterInsert,
		/// which creates the missing notebook, so the blank page can be added only after the Add
		/// call.
		/// </summary>
		public IxnelixNotebookView InternalAddWindow(IxnelixNotebookView aceWindowView)
		{
			bool create = aceWindowView == null || aceWindowView.IxnelixNotebook == null;

			if (aceWindowView == null)
				aceWindowView = new IxnelixNotebookView();

			this.WindowViewCollection.Add(aceWindowView);
			aceWindowView.WindowEventsEnabled = true;
			if (create)
				aceWindowView.IxnelixNotebook.InternalAddPage(null, -1);

			// Activates every notebook in the zone, not only the new one, and then focuses the new
			// window.
			this.SetActiveStatus(true);
			aceWindowView.IxnelixNotebook.Focus();

			return aceWindowView;
		}

		public void ShowProperties()
		{
			IApplication framework = IxnelixGui.Application;
			framework.ShowPropertiesForObject(this);
		}

		/// <summary>
		/// Activates or Deactivates a zone.
		/// </summary>
		/// <param name="status">
		/// When set to true activates the notebooks in the zone. Otherwise - deactivated
		/// them if they are not contigured in the active zone.
		/// </param>
		/// <remarks>
		/// If false and a notebook is contained in the zone and the active zone - does not deactivate it.
		/// </remarks>
		internal void SetActiveStatus(bool status)
		{
			foreach (IxnelixNotebookView notebookView in this.m_WindowCollection)
			{
				IxnelixNotebook notebook = notebookView.IxnelixNotebook;
				if (notebook != null)
				{
					if (status || (IxnelixNotebook.IsInZone(notebook, IxnelixGui.Application.ZoneCollection.SelectedZone) == false))
					{
						notebook.SetActiveStatus(status);
					}
				}
			}
		}

		/// <summary>
		/// Sets the active status of all Notebooks and their children, 
		/// including pages, controls (viewers and outlookbar).
		/// </summary>
		/// <param name="status"></param>
		internal void SetActiveStatusComplete(bool status)
		{
			foreach (IxnelixNotebookView notebookView in this.m_WindowCollection)
			{
				IxnelixNotebook notebook = notebookView.IxnelixNotebook;
				if (notebook != null)
				{
					notebook.SetActiveStatusAllPages(status);
				}
			}
		}

		/// <summary>
		/// Groups the views by screen and splits each screen's working area evenly among that
		/// screen's windows. The undo command is recorded before anything moves. Vertical stacks
		/// windows from top to bottom, and Horizontal lines them up left to right.
		/// </summary>
		public void Tile(TileDirection direction, bool createUndo)
		{
			IxnelixNotebookViewCollection nbooks = this.WindowViewCollection;
			if (nbooks.Count == 0) return;

			if (createUndo)
			{
				IApplication framework = IxnelixGui.Application;
				ArrangeWindowsCommand command = new ArrangeWindowsCommand(this, direction);
				framework.AceCommandManager.AddToUndoList(command, false);
			}

			Screen[] screens = Screen.AllScreens;

			// split windows to screens
			List<IxnelixNotebookView>[] windowsAtScreen = new List<IxnelixNotebookView>[screens.Length];
			for (int i = 0; i < windowsAtScreen.Length; i++)
			{
				windowsAtScreen[i] = new List<IxnelixNotebookView>();
			}

			foreach (IxnelixNotebookView nv in nbooks)
			{
				int ind = Ace.Util.Window.GetScreenId(nv.IxnelixNotebook);
				windowsAtScreen[ind].Add(nv);
			}

			for (int i = 0; i < screens.Length; i++)
			{
				int windCount = windowsAtScreen[i].Count;
				if (windCount == 0) continue;
				Rectangle bounds = screens[i].WorkingArea;

				Size size;
				// For example, 3 windows on a 1920 by 1040 working area, tiled vertically, each
				// get 1920 by 346 at tops 0, 346 and 692. The 2 pixels left over by integer
				// division stay unused.
				if (direction == TileDirection.Vertical)
					size = new Size(bounds.Width, bounds.Height / windCount);
				else size = new Size(bounds.Width / windCount, bounds.Height);

				for (int j = 0; j < windCount; j++)
				{
					IxnelixNotebookView nv = windowsAtScreen[i][j];
					if (direction == TileDirection.Vertical)
						nv.Bounds = new Rectangle(new Point(bounds.Left, bounds.Top + j * size.Height), size);
					else nv.Bounds = new Rectangle(new Point(bounds.Left + j * size.Width, bounds.Top), size);

					nv.Show(this);
				}
			}
		}

		public void TileVertically()
		{
			Tile(TileDirection.Vertical, true);
		}

		/// <summary>
		/// Acts only with exactly two screens. It takes a snapshot of the views before moving any
		/// of them.
		/// </summary>
		public void SwitchScreens()
		{
			if (Screen.AllScreens.Length != 2)
				return;

			List<IxnelixNotebookView> list = new List<IxnelixNotebookView>();
			foreach (IxnelixNotebookView nv in this.WindowViewCollection)
			{
				list.Add(nv);
			}

			foreach (IxnelixNotebookView aceWindow in list)
			{
				SwitchWindowScreen(aceWindow);
			}
		}

		/// <summary>
		/// Moves the window to the other screen while keeping its offset from the working-area
		/// corner. With screen 0 at left 0 and screen 1 at left 1920, a window at X 100 on screen 0
		/// moves to X 2020.
		/// </summary>
		private void SwitchWindowScreen(IxnelixNotebookView awv)
		{
			if (Screen.AllScreens.Length < 2)
				return;

			int screenIndex = Ace.Util.Window.GetScreenId(awv.IxnelixNotebook.Bounds.Location);

			Screen targetScreen = null;
			Screen sourceScreen = null;
			if (screenIndex == 0)
			{
				targetScreen = Screen.AllScreens[0];
				sourceScreen = Screen.AllScreens[1];
			}
			else
			{
				targetScreen = Screen.AllScreens[1];
				sourceScreen = Screen.AllScreens[0];
			}

			Point containerPosition = awv.IxnelixNotebook.Bounds.Location;
			containerPosition = new Point(containerPosition.X - targetScreen.WorkingArea.Left + sourceScreen.WorkingArea.Left,
										  containerPosition.Y - targetScreen.WorkingArea.Top + sourceScreen.WorkingArea.Top);

			awv.Move(new Rectangle(containerPosition, awv.IxnelixNotebook.Bounds.Size));
		}

		public void TileHorizontally()
		{
			Tile(TileDirection.Horizontal, true);
		}

		private void SaveZone()
		{
			IxnelixGui.Application.SaveCurrentZone();
		}

		/// <summary>
		/// Names the copy with a fixed prefix before this caption. When a zone already has that
		/// name, a numbered form using m_copyZone is used instead. The copy is inserted right after
		/// this zone, selected and activated. If this zone is not found, position stays -1 and the
		/// copy goes first.
		/// </summary>
		private void CopyZone()
		{
			IApplication framework = IxnelixGui.Application;
			IxnelixZoneCollection zones = framework.ZoneCollection;

			string text = string.Format("{0} {1}", "עותק של ", this.Caption);

			int position = -1;
			for (int i = 0; i < zones.Count; i++)
			{
				var zone = zones[i];
				if (zone.Caption == text)
				{
					text = string.Format("{0} {1} {2} {3}", "עותק ", m_copyZone++, "של ", this.Caption);
				}
				if (zone == this)
				{
					position = i;
				}
			}

			IxnelixZone newZone = this.Clone();
			newZone.Caption = text;

			zones.Insert(position + 1, newZone);
			zones.SelectedZone = newZone;

			newZone.SetActiveStatus(true);
		}

		#endregion

		#region IxnelixSpecific

		/// <summary>
		/// Each view is cloned and added through InternalAddWindow, so every clone also gets the
		/// new-window handling, activation and focus.
		/// </summary>
		public IxnelixZone Clone()
		{
			IxnelixZone zone = new IxnelixZone(this.Caption, this.Image);
			IxnelixNotebookViewCollection nviews = this.WindowViewCollection;
			foreach (IxnelixNotebookView aceWindowView in nviews)
			{
				zone.InternalAddWindow(aceWindowView.Clone());
			}

			return zone;
		}

		#endregion

		#region Select next window
		/// <summary>
		/// Brings forward the view after the one whose notebook is the active form. It wraps to the
		/// first view at the end of the list, and also when no view is active. With 3 views and the
		/// last one active, index 0 is chosen.
		/// </summary>
		public void SelectNextWindow()
		{
			if (this.m_WindowCollection == null || this.m_WindowCollection.Count == 0)
				return;

			IxnelixNotebookView currentNotebookView = null;
			foreach (var notebookView in m_WindowCollection)
			{
				if (notebookView.IxnelixNotebook == Form.ActiveForm)
				{
					currentNotebookView = notebookView;
					break;
				}
			}

			int index = 0;
			if (currentNotebookView != null)
			{
				int ind = this.m_WindowCollection.IndexOf(currentNotebookView);

				if (ind >= 0 && ind < m_WindowCollection.Count - 1)
					index = ind + 1;
			}

			var w = this.m_WindowCollection[index];
			BringWindowToFront(w, true);
		}

		#endregion

		#region Change location

		/// <summary>
		/// Adjust zone bounds to new bounds of the screens.
		/// </summary>
		/// <param name="layoutScreens">The screens of the screen layout.</param>
		public void AdjustLayoutToScreen(List<AceScreen> layoutScreens)
		{
			IxnelixZoneCollection zones = IxnelixGui.Application.ZoneCollection;
			bool isActive = this == zones.SelectedZone;

			foreach (IxnelixNotebookView windowView in this.WindowViewCollection)
			{
				Rectangle windowBounds = windowView.Bounds;
				if (windowBounds.Width <= 0 || windowBounds.Height <= 0)
					continue; // window was not initialized

				if (windowBounds.X < 0)
					windowBounds.X = 0;
				if (windowBounds.Y < 0)
					windowBounds.Y = 0;

				int screenIndex = GetScreenIndex(layoutScreens, windowBounds);
				if (screenIndex != -1)
				{
					Rectangle layoutWorkingArea = layoutScreens[screenIndex].WorkingArea;
					Rectangle currentWorkingArea = Screen.AllScreens[Math.Min(screenIndex, Screen.AllScreens.Length - 1)].WorkingArea;

					// Calculate relative offsets
					double factorWidth = (double)windowBounds.Width / layoutWorkingArea.Width;
					double factorHeight = (double)windowBounds.Height / layoutWorkingArea.Height;

					// A window that covers at least 95 percent of the layout working area in both
					// directions, or more than all of it, fills the whole current working area.
					bool match = (factorWidth > 1 || (1 - factorWidth) < 0.05) && (factorHeight > 1 || (1 - factorHeight) < 0.05);
					// width or height match

					Rectangle windowLocation;
					if (match)
					{
						windowLocation = currentWorkingArea;
					}
					else
					{
						// Calculate new dimensions
						int newWidth = Convert.ToInt32(Math.Round(factorWidth * currentWorkingArea.Width));
						int newHeight = Convert.ToInt32(Math.Round(factorHeight * currentWorkingArea.Height));

						// A window whose right or bottom edge is within 5 percent of the layout
						// width or height stays pushed against that edge. Otherwise its offset is
						// kept and clamped so the window stays inside the area.
						bool pushHorizontal = Math.Abs(1 - (double)windowBounds.Right / layoutWorkingArea.Width) < 0.05;
						bool pushVertical = Math.Abs(1 - (double)windowBounds.Bottom / layoutWorkingArea.Height) < 0.05;

						// Calculate new locations
						int newLeft = windowBounds.X - layoutWorkingArea.X;
						// For example, a layout area of 1920 by 1040 and a window of 960 by 520 at
						// X 960, Y 0 give factors of 0.5. On a 2560 by 1400 area the window
						// becomes 1280 by 700. Its right edge was pushed, so X becomes 1280, and Y
						// stays 0.
						if (pushHorizontal || newLeft > currentWorkingArea.Width - newWidth)
						{
							newLeft = currentWorkingArea.Width - newWidth;
						}

						newLeft = newLeft + currentWorkingArea.X;

						int newTop = windowBounds.Y - layoutWorkingArea.Y;
						if (pushVertical || newTop > currentWorkingArea.Height - newHeight)
						{
							newTop = currentWorkingArea.Height - newHeight;
						}
						newTop = newTop + currentWorkingArea.Y;

						//// Set new window position and size
						windowLocation = new Rectangle(newLeft, newTop, newWidth, newHeight);
					}

					// Only windows of the selected zone in normal state are moved live. Other
					// windows just have their stored bounds updated.
					if (isActive && windowView.WindowState == FormWindowState.Normal)
						windowView.Move(windowLocation);
					else windowView.Bounds = windowLocation;
				}
			}
		}

		/// <summary>
		/// Returns the index of the layout screen with the largest overlap with the window, or -1
		/// when the window overlaps none. On equal areas the first screen wins, because only a
		/// strictly larger area replaces it.
		/// </summary>
		int GetScreenIndex(List<AceScreen> layoutScreens, Rectangle winBounds)
		{
			int index = -1;
			int maxArea = 0;

			for (int i = 0; i < layoutScreens.Count; i++)
			{
				var screen = layoutScreens[i];

				Rectangle inter = Rectangle.Intersect(screen.Bounds, winBounds);
				int area = inter.Width * inter.Height;
				if (area != 0)
				{
					if (maxArea == 0 || area > maxArea)
					{
						index = i;
						maxArea = area;
					}
				}
			}

			return index;
		}

		#endregion
	}
}
