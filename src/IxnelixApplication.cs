/*
 * Runs the desktop workspace program as one object. Start builds it in a fixed order: options,
 * skin, hidden AceBar, control types, then the saved or an empty layout fitted to the screens.
 * After that, the UI calls its methods for layout and zone files, skins, dialogs and commands.
 * Layouts are XML written and read through the saveable members. m_IsLoading and m_SavingLayout
 * mark when that work is under way, and Dirty tracks unsaved changes. Lifecycle and layout steps
 * are broadcast through OnAceApplicationEvent to subscribers and loaded controls. Exit checks
 * BeforeExit, saves as configured and tears the layout down before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Lanralin;
using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// The running program: holds the zones, notebooks, pages and extra windows, the options, the
	/// skin and the hidden AceBar, saves and loads the layout, and answers the application menu.
	/// </summary>
	[SaveAsElement]
	public class IxnelixApplication : IxnelixObjectNoId, IApplication
	{
		#region Fields

		/// <summary>
		/// Both names are relative. The layout name is combined with the user data folder in the
		/// constructor, and the options name in LoadOptions and SaveOptions.
		/// </summary>
		private const string LayoutFileName = "layout.ace";
		private const string OptionsFileName = "options.ace";
		private const string SkinsFolder = "Skins";
		private const string SkinImagesFolder = "SkinImages";

		/// <summary>
		/// The hidden main form, created in Start. It owns the dialogs shown here and is closed
		/// near the end of Exit.
		/// </summary>
		private IxnelixMainForm m_AceBar;
		private IxnelixZoneCollection m_ZoneCollection = new IxnelixZoneCollection();
		private IxnelixNotebookCollection m_WindowCollection = new IxnelixNotebookCollection();
		private ExtraWindowCollection m_ExtraWindowCollection = new ExtraWindowCollection();
		private IxnelixPageCollection m_PageCollection = new IxnelixPageCollection();
		/// <summary>
		/// The screens the loaded layout was saved on. SaveLayout refills it with the current
		/// screens, and AdjustLayoutToScreen resets it after fitting.
		/// </summary>
		private AceScreenCollection m_Screens = new AceScreenCollection();
		private IxnelixApplicationOptions m_Options = new IxnelixApplicationOptions();
		private ObjectBrowser m_ObjectBrowser;
		private Form m_ObjectBrowserForm;
		private ErrorConsole m_ErrorConsole;
		/// <summary>
		/// Skin styles keyed by name or element path. The key "" is the fallback style, which
		/// GetDrawStyle(string) adds on its first full miss.
		/// </summary>
		private Dictionary<string, DrawStyle> m_DrawStyles = new Dictionary<string, DrawStyle>();
		private Image m_Image;
		private Icon m_Icon;
		private MaximizeType m_MaximizeMode = MaximizeType.InsideParent;
		/// <summary>
		/// The first BarTicker element of the last loaded or saved layout, or null when that layout
		/// has none.
		/// </summary>
		private XmlElement m_BarTickerXml;
		/// <summary>
		/// True only while a layout or zone is being read. The finally blocks reset it even when
		/// reading fails.
		/// </summary>
		private bool m_IsLoading;
		private bool m_SavingLayout;
		/// <summary>
		/// Set once Exit is past its cancel and save steps. A second Exit call then returns at
		/// once.
		/// </summary>
		private bool m_Exiting;
		/// <summary>
		/// Where SaveLayout writes when given no path. Each successful load or save replaces it.
		/// </summary>
		private string m_LayoutFilePath;

		#endregion

		#region Start

		private IxnelixApplication()
		{
			// The default target before any load is the layout file in the user data folder, which
			// Start then tries to read.
			m_LayoutFilePath = Path.Combine(AceFile.Instance.UserAppData, LayoutFileName);
		}

		/// <summary>
		/// Builds the running program: the application, the hidden AceBar, the registered control
		/// types and the saved layout (or an empty one), in the order the parts need each other.
		/// </summary>
		public static IxnelixApplication Start()
		{
			IxnelixApplication app = new IxnelixApplication();
			// Published first, before options, skin and forms are built.
			IxnelixGui.Application = app;
			IxnelixGui.SplitterPanelInfoText = IxnelixMesh.NewFrameWindowCaption;
			// Options must come first: LoadSkin picks its file by Options.SkinFileName.
			app.LoadOptions();
			app.LoadSkin();
			// The renderer is told of the first skin directly. The handler below covers later skin
			// file changes, reloading the styles before raising CurrentSkinChanged.
			IxnelixToolStripRenderer.OnSkinChanged();
			app.m_Options.SkinFileChanged += delegate
			{
				app.LoadSkin();
				app.OnCurrentSkinChanged(SkinEventType.Colors | SkinEventType.Fonts);
			};
			app.OnAceApplicationEvent(AceApplicationEventType.Starting, app, null);

			app.m_AceBar = new IxnelixMainForm();
			app.m_AceBar.CreateControl();
			// Reading Handle makes the form's window handle exist even though the form is not
			// shown here.
			IntPtr handle = app.m_AceBar.Handle;
			// Created once and reused by every ShowPropertiesForObject call.
			app.m_ObjectBrowser = new ObjectBrowser();

			// Control types are registered before the layout is read below.
			AceControlsManager.Instance.LoadFrom(typeof(IxnelixApplication).Assembly);
			app.OnAceApplicationEvent(AceApplicationEventType.ControlTypesLoaded, AceControlsManager.Instance, null);
			// the clock and memory strip rides on the first notebook of every layout loaded
			app.AceApplicationEvent += delegate(object sender, AceApplicationEventArgs e)
			{
				// Subscribed before the first LoadLayout below so the startup layout also gets the
				// strip. A layout with no notebooks gets none.
				if (e.EventType == AceApplicationEventType.LayoutLoaded && app.m_WindowCollection.Count > 0)
					new IxnelixTrayForm(app.m_WindowCollection[0]).ShowDelayed();
			};

			// A missing file skips reading, and an unreadable file makes LoadLayout return false.
			// Either way an empty layout is built.
			if (!File.Exists(app.m_LayoutFilePath) || !app.LoadLayout(app.m_LayoutFilePath))
			{
				app.BuildEmptyLayout();
			}

			// With onInit true, fitting the layout to the screens at startup does not mark it
			// Dirty.
			app.AdjustLayoutToScreen(true);
			app.ExtraWindowCollection.ShowWindows();
			app.OnAceApplicationEvent(AceApplicationEventType.Started, app, null);
			// The tray starts with the same text that ProviderCommand reports.
			app.m_AceBar.SetTrayInfo("disconnect1.ico", Locale.GetString("אין חיבור לספק הנתונים"));
			return app;
		}

		#endregion

		#region Properties

		public XIxnelixBar AceBar
		{
			get { return m_AceBar; }
		}

		/// <summary>
		/// The Saveable, SaveAsElement properties are the layout file's content, written by
		/// GetXmlElement and read by LoadFromElement.
		/// </summary>
		[Saveable, SaveAsElement]
		public AceControlsManager AceControlsManager
		{
			get { return AceControlsManager.Instance; }
		}

		[Saveable, SaveAsElement]
		public IxnelixPageCollection PageCollection
		{
			get { return m_PageCollection; }
		}

		[Saveable, SaveAsElement]
		public IxnelixNotebookCollection WindowCollection
		{
			get { return m_WindowCollection; }
		}

		[Saveable, SaveAsElement]
		public IxnelixZoneCollection ZoneCollection
		{
			get { return m_ZoneCollection; }
		}

		[Saveable, SaveAsElement]
		public ExtraWindowCollection ExtraWindowCollection
		{
			get { return m_ExtraWindowCollection; }
		}

		/// <summary>
		/// The screens the layout was saved on; AdjustLayoutToScreen maps them to the current ones.
		/// </summary>
		[Saveable, SaveAsElement]
		public AceScreenCollection Screens
		{
			get { return m_Screens; }
		}

		public IxnelixApplicationOptions Options
		{
			get { return m_Options; }
		}

		public ObjectBrowser ObjectBrowser
		{
			get { return m_ObjectBrowser; }
		}

		/// <summary>
		/// The setter is empty, so the caption always follows the assembly name.
		/// </summary>
		public override string Caption
		{
			get { return Name; }
			set { }
		}

		public string ShortCaption
		{
			get { return Name; }
		}

		public string Name
		{
			get { return typeof(IxnelixApplication).Assembly.GetName().Name; }
		}

		public Version Version
		{
			get { return typeof(IxnelixApplication).Assembly.GetName().Version; }
		}

		public Image Image
		{
			get
			{
				// Loaded on first use and kept. Icon is built from it.
				if (m_Image == null)
					m_Image = ImageLoader.Load("Solvelin.Ace.UI.Resources.acetray.png;Ixnelix");
				return m_Image;
			}
		}

		public Icon Icon
		{
			get
			{
				// Made once from a Bitmap copy of Image through its icon handle, then cached.
				if (m_Icon == null)
					m_Icon = Icon.FromHandle(new Bitmap(Image).GetHicon());
				return m_Icon;
			}
		}

		public AceCommandManager AceCommandManager
		{
			get { return AceCommandManager.Instance; }
		}

		public bool LazyLoading
		{
			get { return m_Options.LazyLoading; }
			// Kept in the options, so it is saved with them in options.ace.
			set { m_Options.LazyLoading = value; }
		}

		/// <summary>
		/// Skips the save prompt and the fade in Exit.
		/// </summary>
		public bool SilentExit { get; set; }

		/// <summary>
		/// Keeps the error console from popping up. Messages are still logged and collected.
		/// </summary>
		public bool SilentMode { get; set; }

		/// <summary>
		/// True after changes no layout file holds yet, such as LoadSingleZone, LoadEmptyLayout or
		/// AdjustLayoutToScreen(false). Each successful load or save clears it. Exit consults it
		/// when SaveOnExit is Prompt.
		/// </summary>
		public bool Dirty { get; set; }

		public bool IsLoading
		{
			get { return m_IsLoading; }
		}

		public bool SavingLayout
		{
			get { return m_SavingLayout; }
		}

		public bool SuspendDesktopAlerts { get; set; }

		public int MaxAllowedNotebooks
		{
			// Read from appSettings on every access. A missing or non-numeric value gives the
			// default; for example, "abc" gives 8.
			get { return ReadSetting("MaxAllowedNotebooks", 8); }
		}

		public int MaxAllowedZones
		{
			get { return ReadSetting("MaxAllowedZones", 10); }
		}

		public bool AllowSplitters
		{
			// No setting, or any integer other than 0, allows splitters. Only "0" forbids them.
			get { return ReadSetting("AllowSplitters", 1) != 0; }
		}

		public MaximizeType MaximizeMode
		{
			get { return m_MaximizeMode; }
			set { m_MaximizeMode = value; }
		}

		/// <summary>
		/// The ticker of the last layout loaded or saved; notebooks without one start from it.
		/// </summary>
		public XmlElement BarTickerXml
		{
			get { return m_BarTickerXml; }
		}

		private static int ReadSetting(string name, int defaultValue)
		{
			int value;
			string text = ConfigurationManager.AppSettings[name];
			return int.TryParse(text, out value) ? value : defaultValue;
		}

		#endregion

		#region Events

		public event CancelEventHandler BeforeExit;
		public event AceApplicationEventHandler AceApplicationEvent;
		public event SkinEventHandler CurrentSkinChanged;

		/// <summary>
		/// Subscribers are notified first, then each loaded control through the manager. The
		/// control list is copied first so a handler may add or remove controls while the loop
		/// runs.
		/// </summary>
		public void OnAceApplicationEvent(AceApplicationEventType eventType, object data, object data1)
		{
			if (AceApplicationEvent != null)
				AceApplicationEvent(this, new AceApplicationEventArgs(eventType, data, data1));
			// the loaded controls are notified of every application event
			foreach (IIxnelixControl control in new List<IIxnelixControl>(AceControlsManager.LoadedControls))
				AceControlsManager.NotifyEvent(control, eventType, data, data1);
		}

		#endregion

		#region Layout

		/// <summary>
		/// Creates one selected zone and calls InternalAddWindow(null) on it. It raises
		/// LayoutLoaded itself, as LoadLayout does after reading a file.
		/// </summary>
		private void BuildEmptyLayout()
		{
			IxnelixZone zone = new IxnelixZone();
			m_ZoneCollection.Add(zone);
			m_ZoneCollection.SelectedZone = zone;
			OnAceApplicationEvent(AceApplicationEventType.ZoneCreated, zone, null);
			zone.InternalAddWindow(null);
			OnAceApplicationEvent(AceApplicationEventType.LayoutLoaded, this, null);
		}

		/// <summary>
		/// Closes every notebook and extra window and empties the collections.
		/// </summary>
		private void ClearLayout()
		{
			// A maximized control is restored and the selection dropped before any zone is
			// removed. The zone loop works on a copy, so removals cannot disturb it.
			IxnelixGui.RestoreMaximizedIxnelixControl();
			m_ZoneCollection.SelectedZone = null;
			foreach (IxnelixZone zone in new List<IxnelixZone>(m_ZoneCollection))
				zone.InternalRemove();
			foreach (IxnelixNotebook notebook in new List<IxnelixNotebook>(m_WindowCollection))
				notebook.Dispose();
			// Notebooks are disposed from a copy before the collection is emptied. Pages are only
			// dropped from their list.
			m_WindowCollection.Clear();
			m_PageCollection.Clear();
			m_ExtraWindowCollection.CloseAndClearAll();
			// Emptied so that a layout with no saved screens is fitted from the current ones.
			m_Screens.Clear();
		}

		/// <summary>
		/// Replaces the layout with the one saved in path; false when the file can't be read.
		/// </summary>
		public bool LoadLayout(string path)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				// The file is read before anything is cleared, so an unreadable file leaves the
				// current layout as it was.
				doc.Load(path);
			}
			catch (Exception e)
			{
				ErrorMessage(string.Format("{0}: {1}", Locale.GetString("לא ניתן לטעון את הפרישה"), e.Message));
				return false;
			}
			// If a step inside throws, the exception passes to the caller after the flag is reset
			// and the window hidden. By then the old layout is already cleared.
			ProgressWin.Instance.Show();
			m_IsLoading = true;
			try
			{
				OnAceApplicationEvent(AceApplicationEventType.LoadingLayout, this, path);
				ClearLayout();
				LoadFromElement(doc.DocumentElement);
				// A file with no zones still yields a usable layout. Otherwise a zone must be
				// selected, the first one by default.
				if (m_ZoneCollection.Count == 0)
				{
					BuildEmptyLayout();
				}
				else if (m_ZoneCollection.SelectedZone == null)
				{
					m_ZoneCollection.SelectedZone = m_ZoneCollection[0];
				}
			}
			finally
			{
				m_IsLoading = false;
				// Hidden, not closed: Close disposes the shared window and the next load could not show it.
				ProgressWin.Instance.Hide();
			}
			// Taken from the raw document at any depth. It is null when the layout has none.
			m_BarTickerXml = doc.SelectSingleNode("//Solvelin.Ace.UI.BarTicker") as XmlElement;
			m_LayoutFilePath = path;
			Dirty = false;
			// Raised after the path and Dirty are set, so handlers see the new state. When
			// BuildEmptyLayout ran above, LayoutLoaded is raised a second time here.
			OnAceApplicationEvent(AceApplicationEventType.LayoutLoaded, this, path);
			return true;
		}

		public override void LoadFromElement(XmlElement xmlElement)
		{
			// Cleared before reading so screens from an earlier layout never survive into one that
			// saved none.
			m_Screens.Clear();
			base.LoadFromElement(xmlElement);
		}

		public void SaveLayout(bool cleanOrphans, string layoutFilePath)
		{
			// A null or empty path means the current layout file.
			if (string.IsNullOrEmpty(layoutFilePath))
				layoutFilePath = m_LayoutFilePath;
			// Orphans are dropped from notebooks, pages and loaded controls before anything is
			// written.
			if (cleanOrphans)
			{
				m_WindowCollection.CleanOrphans();
				m_PageCollection.CleanOrphans();
				AceControlsManager.Instance.LoadedControls.CleanOrphans();
			}
			m_SavingLayout = true;
			try
			{
				OnAceApplicationEvent(AceApplicationEventType.SavingLayout, this, layoutFilePath);
				// The current screens are recorded before the XML is built, so the next load can
				// map the layout from them.
				m_Screens.Clear();
				foreach (Screen screen in Screen.AllScreens)
					m_Screens.Add(new AceScreen(screen));
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(GetXmlElement(doc));
				// The old file is copied away before doc.Save overwrites it, and only when it
				// exists.
				if (m_Options.LayoutOptions.SaveLayoutBackups && File.Exists(layoutFilePath))
					BackupLayout(layoutFilePath);
				// GetFullPath comes first because GetDirectoryName of a bare name such as "x.ace"
				// is an empty string, which CreateDirectory rejects. The full path yields the
				// working folder instead.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(layoutFilePath)));
				doc.Save(layoutFilePath);
				m_BarTickerXml = doc.SelectSingleNode("//Solvelin.Ace.UI.BarTicker") as XmlElement;
				// Options are written with every layout save. A failure here is reported like a
				// layout failure and skips the lines after it, though the layout file is already
				// written.
				SaveOptions();
				m_LayoutFilePath = layoutFilePath;
				Dirty = false;
				OnAceApplicationEvent(AceApplicationEventType.LayoutSaved, this, layoutFilePath);
			}
			catch (Exception e)
			{
				// Errors are logged with the path and shown. Nothing is rethrown.
				Logger.WriteException(e, "Failed to save the layout to {0}", layoutFilePath);
				ErrorMessage(string.Format("{0}: {1}", Locale.GetString("שמירת הפרישה נכשלה"), e.Message));
			}
			finally
			{
				m_SavingLayout = false;
			}
		}

		/// <summary>
		/// Keeps the previous layout file in the Backup folder, and no more than
		/// LayoutOptions.MaxNumOfFiles of them, the oldest removed first.
		/// </summary>
		private void BackupLayout(string layoutFilePath)
		{
			string folder = Path.Combine(AceFile.Instance.UserAppData, "Backup");
			Directory.CreateDirectory(folder);
			// The backup keeps the layout's base name and extension, with a timestamp to the
			// millisecond in between: "layout" + "_<date>_<time>_<ms>" + ".ace".
			string name = Path.GetFileNameWithoutExtension(layoutFilePath) + DateTime.Now.ToString("_yyyyMMdd_HHmmss_fff") + Path.GetExtension(layoutFilePath);
			File.Copy(layoutFilePath, Path.Combine(folder, name), true);
			// Every file with the layout's extension in the Backup folder counts toward the limit,
			// not only copies of this layout.
			List<FileInfo> files = new List<FileInfo>(new DirectoryInfo(folder).GetFiles("*" + Path.GetExtension(layoutFilePath)));
			files.Sort(new LayoutFileNameComparer());
			// Deletes the first Count minus MaxNumOfFiles files in comparer order. With 12 files
			// and a limit of 10, indexes 0 and 1 go; at or under the limit, none do.
			for (int i = 0; i < files.Count - m_Options.LayoutOptions.MaxNumOfFiles; i++)
				files[i].Delete();
		}

		public void SaveLayoutAs(bool cleanOrphans)
		{
			// A null path means the dialog was cancelled, and nothing is saved.
			string path = AskLayoutFile(true, "layout.ace");
			if (path != null)
				SaveLayout(cleanOrphans, path);
		}

		public void SaveCurrentZone()
		{
			IxnelixZone zone = m_ZoneCollection.SelectedZone;
			if (zone == null)
				return;
			// Suggests the zone caption with a .zone extension.
			string path = AskLayoutFile(true, zone.Caption + ".zone");
			if (path == null)
				return;
			SaveZone(zone, path);
		}

		/// <summary>
		/// Writes a layout that holds only the zone, its notebooks, their pages and the controls
		/// those pages show.
		/// </summary>
		public void SaveZone(IxnelixZone zone, string path)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Zone");
			doc.AppendChild(root);
			IxnelixPageCollection pages = new IxnelixPageCollection();
			IxnelixNotebookCollection notebooks = new IxnelixNotebookCollection();
			// Empty views and details windows are skipped. A page shown by several notebooks is
			// added only once.
			foreach (IxnelixNotebookView view in zone.WindowViewCollection)
			{
				if (view.IxnelixNotebook == null || view.IxnelixNotebook.IsDetailsWindow)
					continue;
				notebooks.Add(view.IxnelixNotebook);
				foreach (IxnelixPageView pageView in view.IxnelixNotebook.PageViewCollection)
				{
					if (pageView.IxnelixPage != null && !pages.Contains(pageView.IxnelixPage))
						pages.Add(pageView.IxnelixPage);
				}
			}
			// Control ids are gathered from the page XML, so only loaded controls that some saved
			// page names go into the file.
			HashSet<string> required = new HashSet<string>();
			XmlElement pagesElement = pages.GetXmlElement(doc);
			foreach (XmlNode page in pagesElement.ChildNodes)
				IxnelixControlCollection.SetRequiredControlsFromPage((XmlElement)page, required);
			IxnelixControlCollection controls = new IxnelixControlCollection();
			foreach (IIxnelixControl control in AceControlsManager.Instance.LoadedControls)
			{
				if (required.Contains(control.Id))
					controls.Add(control);
			}
			// Written in the order controls, pages, notebooks, zone. LoadSingleZone takes the
			// children in document order.
			root.AppendChild(controls.GetXmlElement(doc));
			root.AppendChild(pagesElement);
			root.AppendChild(notebooks.GetXmlElement(doc));
			root.AppendChild(zone.GetXmlElement(doc));
			// Write errors are shown but not logged.
			try
			{
				doc.Save(path);
			}
			catch (Exception e)
			{
				ErrorMessage(string.Format("{0}: {1}", Locale.GetString("שמירת האזור נכשלה"), e.Message));
			}
		}

		public void LoadSingleZone(string filename)
		{
			// With no file name, the user is asked for one. A cancelled dialog ends the method.
			if (string.IsNullOrEmpty(filename))
				filename = AskLayoutFile(false, null);
			if (string.IsNullOrEmpty(filename))
				return;
			// Checked before reading, so a workspace already at the cap never opens the file.
			if (m_ZoneCollection.Count >= MaxAllowedZones)
			{
				AceMessageBox.Show(Caption, Locale.GetString("הגעת למספר האזורים המירבי"));
				return;
			}
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(filename);
				m_IsLoading = true;
				IxnelixZone zone = null;
				try
				{
					foreach (XmlNode node in doc.DocumentElement.ChildNodes)
					{
						XmlElement element = node as XmlElement;
						if (element == null)
							continue;
						// Each child becomes a bare object of its saved type, which then fills
						// itself from the element. Children of other types are ignored, and with
						// several zone elements the last one wins.
						object item = SaveableHelper.CreateBareFromElement(element);
						if (item is IxnelixControlCollection)
						{
							IxnelixControlCollection controls = (IxnelixControlCollection)item;
							controls.LoadFromElement(element);
							foreach (IIxnelixControl control in controls)
								AceControlsManager.Instance.LoadedControls.Add(control);
						}
						else if (item is IxnelixPageCollection)
						{
							IxnelixPageCollection pages = (IxnelixPageCollection)item;
							pages.LoadFromElement(element);
							foreach (IxnelixPage page in pages)
								m_PageCollection.Add(page);
						}
						else if (item is IxnelixNotebookCollection)
						{
							IxnelixNotebookCollection notebooks = (IxnelixNotebookCollection)item;
							notebooks.LoadFromElement(element);
							foreach (IxnelixNotebook notebook in notebooks)
								m_WindowCollection.Add(notebook);
						}
						else if (item is IxnelixZone)
						{
							zone = (IxnelixZone)item;
							zone.LoadFromElement(element);
						}
					}
				}
				finally
				{
					// Reset before the zone check, even when a child fails to load.
					m_IsLoading = false;
				}
				// A file without a zone element is an error. Controls, pages and notebooks added
				// above stay in the application.
				if (zone == null)
					throw new AceException("No zone in {0}", filename);
				m_ZoneCollection.Add(zone);
				m_ZoneCollection.SelectedZone = zone;
				OnAceApplicationEvent(AceApplicationEventType.ZoneCreated, zone, null);
				// The new zone is not in any layout file yet.
				Dirty = true;
			}
			catch (Exception e)
			{
				// Parse and load errors are logged and shown. Nothing is rethrown.
				Logger.WriteException(e, "Failed to load the zone from {0}", filename);
				ErrorMessage(string.Format("{0}: {1}", Locale.GetString("טעינת האזור נכשלה"), e.Message));
			}
		}

		public void LoadLayoutFromFile()
		{
			string path = AskLayoutFile(false, null);
			// Screen fitting and extra windows follow only a successful load, as in Start.
			if (path != null && LoadLayout(path))
			{
				AdjustLayoutToScreen(true);
				m_ExtraWindowCollection.ShowWindows();
			}
		}

		public void LoadEmptyLayout()
		{
			// Follows LoadLayout's flag pattern, but with no file and no progress window.
			// m_LayoutFilePath keeps the old file, so a later SaveLayout with no path writes
			// there.
			m_IsLoading = true;
			try
			{
				OnAceApplicationEvent(AceApplicationEventType.LoadingLayout, this, null);
				ClearLayout();
			}
			finally
			{
				m_IsLoading = false;
			}
			BuildEmptyLayout();
			Dirty = true;
		}

		/// <summary>
		/// Saves the layout and hands it to the desktop's mail program as an attachment.
		/// </summary>
		public void SendLayout()
		{
			// Saves to the current layout file first so the attachment holds the present layout.
			SaveLayout(false, null);
			// Both parts are percent-escaped. The subject is the program name.
			string uri = string.Format("mailto:?subject={0}&attachment={1}", Uri.EscapeDataString(Caption), Uri.EscapeDataString(m_LayoutFilePath));
			OpenWithDesktop(uri);
		}

		private string AskLayoutFile(bool save, string fileName)
		{
			// One dialog serves both directions. The cast gives the conditional's branches one
			// type.
			FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
			using (dialog)
			{
				dialog.InitialDirectory = AceFile.Instance.UserAppData;
				// Two filter entries: layout and zone files, then all files.
				dialog.Filter = Locale.GetString("קבצי פרישה") + " (*.ace;*.zone)|*.ace;*.zone|*.*|*.*";
				dialog.FileName = fileName;
				// Owned by the AceBar. Anything but OK gives null.
				return dialog.ShowDialog(m_AceBar) == DialogResult.OK ? dialog.FileName : null;
			}
		}

		public void AdjustLayoutToScreen(bool onInit)
		{
			// The source screens are those the layout was saved on, else the current ones, so a
			// layout without screens maps onto itself.
			List<AceScreen> layoutScreens = new List<AceScreen>(m_Screens);
			if (layoutScreens.Count == 0)
			{
				foreach (Screen screen in Screen.AllScreens)
					layoutScreens.Add(new AceScreen(screen));
			}
			foreach (IxnelixZone zone in m_ZoneCollection)
				zone.AdjustLayoutToScreen(layoutScreens);
			// the layout now fits the current screens: the next adjustment starts from them
			m_Screens.Clear();
			foreach (Screen screen in Screen.AllScreens)
				m_Screens.Add(new AceScreen(screen));
			// Only the startup call and loads pass true. Every other call marks the layout
			// changed.
			if (!onInit)
				Dirty = true;
		}

		#endregion

		#region Options and settings

		private void LoadOptions()
		{
			string path = Path.Combine(AceFile.Instance.UserAppData, OptionsFileName);
			// Without an options file, the defaults of the new IxnelixApplicationOptions stay.
			if (!File.Exists(path))
				return;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				m_Options.LoadFromElement(doc.DocumentElement);
			}
			catch (Exception e)
			{
				// A bad options file is only logged.
				Logger.WriteException(e, "Failed to load the options from {0}", path);
			}
		}

		private void SaveOptions()
		{
			string path = Path.Combine(AceFile.Instance.UserAppData, OptionsFileName);
			// The previous file is kept as options.ace.bak, overwritten each time.
			if (m_Options.SaveOptionsBackups && File.Exists(path))
				File.Copy(path, path + ".bak", true);
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(m_Options.GetXmlElement(doc));
			// There is no catch here, so errors reach SaveLayout, which reports them.
			doc.Save(path);
		}

		public object GetProperty(string prop)
		{
			if (string.IsNullOrEmpty(prop))
				return null;
			// Searches the application, then its options. "LazyLoading" is found on the
			// application, while a name only the options have falls through to them. Indexers and
			// unknown names give null.
			foreach (object target in new object[] { this, m_Options })
			{
				PropertyInfo pi = target.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
				if (pi != null && pi.GetIndexParameters().Length == 0)
					return pi.GetValue(target, null);
			}
			return null;
		}

		/// <summary>
		/// Edits the connection string of the given data base in the program's settings.
		/// </summary>
		public void OpenConnectionStringDialog(string dbName)
		{
			// Opened only for the current value and the file path. The change itself is written as
			// XML below.
			Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			ConnectionStringSettings settings = config.ConnectionStrings.ConnectionStrings[dbName];
			string value = IxnelixGui.RenameDialogBox(Locale.GetString("מחרוזת התחברות") + " " + dbName,
				settings == null ? "" : settings.ConnectionString);
			// A null answer means nothing to save.
			if (value == null)
				return;
			try
			{
				// For Mono: Configuration.Save drops the file's <dllmap> entries; the entry is written into the file as XML.
				XmlDocument doc = new XmlDocument();
				doc.Load(config.FilePath);
				// The connectionStrings element and its add entry are created when missing, so a
				// first edit adds the entry.
				XmlElement strings = doc.DocumentElement["connectionStrings"] ?? (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("connectionStrings"));
				XmlElement add = strings.SelectSingleNode(string.Format("add[@name='{0}']", dbName)) as XmlElement ?? (XmlElement)strings.AppendChild(doc.CreateElement("add"));
				add.SetAttribute("name", dbName);
				add.SetAttribute("connectionString", value);
				doc.Save(config.FilePath);
				// Refreshed so ConfigurationManager reads the new value rather than its cached
				// section.
				ConfigurationManager.RefreshSection("connectionStrings");
			}
			catch (Exception e)
			{
				ErrorMessage(string.Format("{0}: {1}", Locale.GetString("שמירת ההגדרות נכשלה"), e.Message));
			}
		}

		#endregion

		#region Skins and draw styles

		private string SkinsPath
		{
			// Skins live beside the program, not in the user data folder.
			get { return Path.Combine(AceFile.Instance.RunDir, SkinsFolder); }
		}

		private List<string> GetSkinFiles(string folder, string pattern)
		{
			List<string> files = new List<string>();
			// A missing folder gives an empty list. Sorting with case ignored keeps menu indexes
			// and SwitchSkin's indexes in step as long as the folder does not change between them.
			if (Directory.Exists(folder))
				files.AddRange(Directory.GetFiles(folder, pattern));
			files.Sort(StringComparer.OrdinalIgnoreCase);
			return files;
		}

		/// <summary>
		/// Reads the named draw styles of the skin file that Options.SkinFileName names (a file of
		/// the Skins folder), or of the first skin there.
		/// </summary>
		private void LoadSkin()
		{
			m_DrawStyles.Clear();
			List<string> skins = GetSkinFiles(SkinsPath, "*.skin");
			// Matched by file name with case ignored. An unknown or empty name falls back to the
			// first skin in sorted order, and no skins at all leave the styles empty.
			string path = skins.Find(s => string.Equals(Path.GetFileName(s), m_Options.SkinFileName, StringComparison.OrdinalIgnoreCase));
			if (path == null && skins.Count > 0)
				path = skins[0];
			if (path == null)
				return;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				ColorConverter colors = new ColorConverter();
				FontConverter fonts = new FontConverter();
				// Each style element sets only the attributes it has. A missing name attribute
				// reads as "" and so sets the fallback style. A later duplicate name replaces an
				// earlier one.
				foreach (XmlElement element in doc.DocumentElement.SelectNodes("style"))
				{
					DrawStyle ds = new DrawStyle();
					if (element.HasAttribute("back"))
						ds.BackColor = (Color)colors.ConvertFromInvariantString(element.GetAttribute("back"));
					if (element.HasAttribute("fore"))
						ds.ForeColor = (Color)colors.ConvertFromInvariantString(element.GetAttribute("fore"));
					if (element.HasAttribute("font"))
						ds.Font = (Font)fonts.ConvertFromInvariantString(element.GetAttribute("font"));
					m_DrawStyles[element.GetAttribute("name")] = ds;
				}
			}
			catch (Exception e)
			{
				// A bad value stops the reading: styles read before it stay, and the rest are
				// absent.
				Logger.WriteException(e, "Failed to load the skin {0}", path);
			}
		}

		/// <summary>
		/// The draw style named after the object's class, or after the class name without its
		/// "Ixnelix"/"Ace" prefix, the name the element reads it under ("IxnelixPage": "Page").
		/// </summary>
		public DrawStyle GetDrawStyle(object componentToStyle)
		{
			// A null object uses the fallback name "". For "IxnelixPage" with no style of that
			// name but a "Page" one, the first pass gives "Page", and the "Ace" pass then changes
			// nothing. A name that has its own style keeps it.
			string name = componentToStyle == null ? "" : componentToStyle.GetType().Name;
			foreach (string prefix in new string[] { "Ixnelix", "Ace" })
			{
				if (!m_DrawStyles.ContainsKey(name) && name.StartsWith(prefix) && m_DrawStyles.ContainsKey(name.Substring(prefix.Length)))
					name = name.Substring(prefix.Length);
			}
			return GetDrawStyle(name);
		}

		/// <summary>
		/// The draw style of an element path such as "ArticleToolBar/Selected": the style of the
		/// path, else of its nearer parents ("ArticleToolBar/", "ArticleToolBar"), else the skin's
		/// default style (named "").
		/// </summary>
		public DrawStyle GetDrawStyle(string elementsPath)
		{
			string path = elementsPath ?? "";
			DrawStyle ds;
			while (true)
			{
				// Trace for "ArticleToolBar/Selected": a miss cuts after the last slash to
				// "ArticleToolBar/". A trailing slash is removed next, giving "ArticleToolBar".
				// With no slash left, the path becomes "".
				if (m_DrawStyles.TryGetValue(path, out ds))
					return ds;
				// Once "" itself misses, the loop ends instead of cutting further.
				if (path.Length == 0)
					break;
				int slash = path.LastIndexOf('/', path.Length - 1);
				path = path.EndsWith("/") ? path.Substring(0, path.Length - 1) : (slash < 0 ? "" : path.Substring(0, slash + 1));
			}
			// A blank style is stored as "" so later misses return the same object and edits to it
			// persist.
			ds = new DrawStyle();
			m_DrawStyles[""] = ds;
			return ds;
		}

		public DrawStyle GetMenuDrawStyle(string elementsPath)
		{
			// Menu styles fall back through "Menu/", "Menu" and then "". A null path starts at
			// "Menu/".
			return GetDrawStyle("Menu/" + (elementsPath ?? ""));
		}

		private AocAttribsList GetSkinMenu(List<string> items, string current, string command)
		{
			AocAttribsList list = new AocAttribsList();
			for (int i = 0; i < items.Count; i++)
			{
				Dictionary<string, object> item = new Dictionary<string, object>();
				item["text"] = Path.GetFileNameWithoutExtension(items[i]);
				// The command carries the index into the sorted list, for example "skinid(2)" for
				// the third entry.
				item["command"] = string.Format("{0}({1})", command, i);
				// Checked by file name with case ignored. A null current checks nothing.
				item["checked"] = string.Equals(Path.GetFileName(items[i]), current, StringComparison.OrdinalIgnoreCase) ? "true" : "false";
				list.Add(item);
			}
			return list;
		}

		public AocAttribsList GetSkinsMenuInfo()
		{
			return GetSkinMenu(GetSkinFiles(SkinsPath, "*.skin"), m_Options.SkinFileName, "skinid");
		}

		public AocAttribsList GetSkinImagesMenuInfo()
		{
			List<string> folders = new List<string>();
			string root = Path.Combine(AceFile.Instance.RunDir, SkinImagesFolder);
			if (Directory.Exists(root))
				folders.AddRange(Directory.GetDirectories(root));
			folders.Sort(StringComparer.OrdinalIgnoreCase);
			// The current folder is compared by its last path part only.
			return GetSkinMenu(folders, ImageLoader.ImagesFolder == null ? null : Path.GetFileName(ImageLoader.ImagesFolder), "skinimagesid");
		}

		public void SwitchSkin(int idx)
		{
			List<string> skins = GetSkinFiles(SkinsPath, "*.skin");
			// Out-of-range indexes are ignored.
			if (idx < 0 || idx >= skins.Count)
				return;
			// Only the name changes here. LoadSkin runs again in the SkinFileChanged handler added
			// in Start.
			m_Options.SkinFileName = Path.GetFileName(skins[idx]);
		}

		/// <summary>
		/// Takes the images of the skin images folder idx before the program's own.
		/// </summary>
		public void SwitchSkinImages(int idx)
		{
			string root = Path.Combine(AceFile.Instance.RunDir, SkinImagesFolder);
			// Listed and sorted as in GetSkinImagesMenuInfo, so the menu's index picks the same
			// folder.
			string[] folders = Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0];
			Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
			if (idx < 0 || idx >= folders.Length)
				return;
			ImageLoader.ImagesFolder = folders[idx];
			// Only the images change, so only the Images flag is raised.
			OnCurrentSkinChanged(SkinEventType.Images);
		}

		private void OnCurrentSkinChanged(SkinEventType type)
		{
			// The renderer is updated before subscribers hear of the change.
			IxnelixToolStripRenderer.OnSkinChanged();
			if (CurrentSkinChanged != null)
				CurrentSkinChanged(this, new SkinEventArgs(type));
		}

		/// <summary>
		/// Edits the draw style of the object in a property grid; the whole program restyles.
		/// </summary>
		public void ShowStyleDialog(object obj)
		{
			// The grid edits the stored style object itself, so every user of that style sees the
			// change. Nothing is written to the skin file.
			DrawStyle ds = GetDrawStyle(obj);
			using (Form form = new Form())
			{
				PropertyGrid grid = new PropertyGrid();
				grid.Dock = DockStyle.Fill;
				grid.SelectedObject = ds;
				form.Text = Locale.GetString("סגנון") + " - " + (obj == null ? "" : obj.ToString());
				form.RightToLeft = RightToLeft.Yes;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.Controls.Add(grid);
				Button close = new Button();
				close.Text = Locale.GetString("אישור");
				close.Dock = DockStyle.Bottom;
				close.DialogResult = DialogResult.OK;
				form.Controls.Add(close);
				// The single button both accepts and cancels, so Enter and Esc both close the
				// form.
				form.AcceptButton = form.CancelButton = close;
				form.ShowDialog(m_AceBar);
			}
			// Raised after any close, whether or not anything was edited.
			OnCurrentSkinChanged(SkinEventType.Colors | SkinEventType.Fonts);
		}

		/// <summary>
		/// Chooses the back color of the object's draw style.
		/// </summary>
		public void ShowColorRefDialog(object obj)
		{
			DrawStyle ds = GetDrawStyle(obj);
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = ds.BackColor;
				// Cancel returns before the style is touched or the event raised.
				if (dialog.ShowDialog(m_AceBar) != DialogResult.OK)
					return;
				ds.BackColor = dialog.Color;
			}
			OnCurrentSkinChanged(SkinEventType.Colors);
		}

		#endregion

		#region Zones

		public void NewZone()
		{
			// Same cap as LoadSingleZone, read from the MaxAllowedZones setting.
			if (m_ZoneCollection.Count >= MaxAllowedZones)
			{
				AceMessageBox.Show(Caption, Locale.GetString("הגעת למספר האזורים המירבי"));
				return;
			}
			NewZoneCommand command = new NewZoneCommand();
			// Goes through the undo list. The event then carries whatever zone is selected after
			// the command.
			AceCommandManager.AddToUndoList(command, true);
			OnAceApplicationEvent(AceApplicationEventType.ZoneCreated, m_ZoneCollection.SelectedZone, null);
		}

		public void BringToFront()
		{
			IxnelixZone zone = m_ZoneCollection.SelectedZone;
			if (zone != null)
				zone.BringToFront(true);
		}

		#endregion

		#region Dialogs and messages

		public void ShowPropertiesForObject(object aceObject)
		{
			// Built once and reused. A disposed form is built again.
			if (m_ObjectBrowserForm == null || m_ObjectBrowserForm.IsDisposed)
			{
				m_ObjectBrowserForm = new Form();
				m_ObjectBrowserForm.Text = Locale.GetString("מאפיינים");
				m_ObjectBrowserForm.RightToLeft = RightToLeft.Yes;
				m_ObjectBrowserForm.RightToLeftLayout = true;
				m_ObjectBrowserForm.ShowInTaskbar = false;
				m_ObjectBrowserForm.Size = new Size(360, 480);
				m_ObjectBrowserForm.StartPosition = FormStartPosition.CenterScreen;
				m_ObjectBrowserForm.FormClosing += delegate(object sender, FormClosingEventArgs e)
				{
					// A user close only hides the form, so it and m_ObjectBrowser survive for the
					// next call. Other close reasons let it close.
					if (e.CloseReason != CloseReason.UserClosing)
						return;
					e.Cancel = true;
					m_ObjectBrowserForm.Hide();
				};
				m_ObjectBrowser.Dock = DockStyle.Fill;
				m_ObjectBrowserForm.Controls.Add(m_ObjectBrowser);
			}
			m_ObjectBrowser.PropertyGrid.SelectedObject = aceObject;
			m_ObjectBrowser.Show();
			m_ObjectBrowserForm.Show();
			m_ObjectBrowserForm.BringToFront();
		}

		public void ShowPropertyForObject(object aceObject, PropertyInfo pi)
		{
			ShowPropertiesForObject(aceObject);
			// The browser is shown in its form first, and only then is the property selected.
			m_ObjectBrowser.SelectProperty(pi);
		}

		public void ShowAboutForm()
		{
			using (About about = new About())
				about.ShowDialog(m_AceBar);
		}

		/// <summary>
		/// Opens the system status control ("מצב מערכת") in a floating window.
		/// </summary>
		public void ShowMaintenanceForm()
		{
			IxnelixControlHelper.OpenFloating(typeof(SysStatistic));
		}

		public void ErrorMessage(string message)
		{
			// The console is made on first use, even for a null message.
			if (m_ErrorConsole == null || m_ErrorConsole.IsDisposed)
				m_ErrorConsole = new ErrorConsole();
			// Null clears the console without logging or showing it.
			if (message == null)
			{
				m_ErrorConsole.ClearAll();
				return;
			}
			Logger.WriteError("{0}", message);
			m_ErrorConsole.AddMessage(message);
			// Shown at the mouse only when hidden and not in SilentMode. The message is logged and
			// collected either way.
			if (!m_ErrorConsole.Visible && !SilentMode)
				m_ErrorConsole.ShowAnimated(Control.MousePosition);
		}

		public void ErrorMessage(string message, string sender, string subject)
		{
			// For example, subject "Ace", message "failed" and sender "Grid" give "Ace: failed
			// (Grid)".
			ErrorMessage(string.Format("{0}: {1} ({2})", subject, message, sender));
		}

		/// <summary>
		/// The error console, created by the first error message.
		/// </summary>
		public ErrorConsole ErrorConsole
		{
			get { return m_ErrorConsole; }
		}

		/// <summary>
		/// Tells the keys that the notebooks answer.
		/// </summary>
		public void ProvideHelp()
		{
			AceMessageBox.Show(Caption, Locale.GetString("F1 - עזרה\nCtrl+Z - בטל\nCtrl+Y - בצע שוב\nEsc - סגור חלונות פירוט"));
		}

		public void AnnoyingWindows()
		{
			// Clearing the list lets every message hidden by the user appear again.
			m_Options.AnnoyingMessages.Clear();
			AceMessageBox.Show(Caption, Locale.GetString("כל ההודעות יוצגו שוב"));
		}

		#endregion

		#region Commands

		/// <summary>
		/// The application's own menu commands: undo and redo.
		/// </summary>
		public bool MenuClick(string component, string cmd, string parm)
		{
			switch (cmd)
			{
				case "Undo":
					AceCommandManager.Undo();
					return true;
				case "Redo":
					AceCommandManager.Redo();
					return true;
				case "ShowErrorConsole":
					// Opens the console even when it holds no messages. Commands not listed here
					// return false.
					if (m_ErrorConsole == null || m_ErrorConsole.IsDisposed)
						m_ErrorConsole = new ErrorConsole();
					m_ErrorConsole.ShowAnimated(Control.MousePosition);
					return true;
			}
			return false;
		}

		/// <summary>
		/// A command no menu handler knew: reported in the error console.
		/// </summary>
		public void MenuCommand(object sender, string command, string parm)
		{
			// For example, command "zoom" with parm "2" becomes the localized text plus ":
			// zoom(2)". The three-argument ErrorMessage then adds the sender's text and the
			// caption.
			ErrorMessage(string.Format("{0}: {1}({2})", Locale.GetString("פקודה לא מוכרת"), command, parm), sender == null ? "" : sender.ToString(), Caption);
		}

		/// <summary>
		/// A named dynamic menu list: "skins", "skinimages" or "zones".
		/// </summary>
		public AocAttribsList GetMenu(string parm)
		{
			// Any parm other than the two skin lists, "zones" included, gives the zone list.
			switch (parm)
			{
				case "skins":
					return GetSkinsMenuInfo();
				case "skinimages":
					return GetSkinImagesMenuInfo();
			}
			AocAttribsList list = new AocAttribsList();
			for (int i = 0; i < m_ZoneCollection.Count; i++)
			{
				Dictionary<string, object> item = new Dictionary<string, object>();
				item["text"] = m_ZoneCollection[i].Caption;
				// getzone(i) indexes the zone collection in its current order.
				item["command"] = string.Format("getzone({0})", i);
				item["checked"] = m_ZoneCollection[i] == m_ZoneCollection.SelectedZone ? "true" : "false";
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// The data provider is not part of this program: the command is reported as failed.
		/// </summary>
		public void ProviderCommand(object s)
		{
			ErrorMessage(string.Format("{0}: {1}", Locale.GetString("אין חיבור לספק הנתונים"), s), "ProviderCommand", Caption);
		}

		/// <summary>
		/// The spreadsheet program is not part of this machine: the install is reported as failed.
		/// </summary>
		public void InstallExcelAddin()
		{
			ErrorMessage(Locale.GetString("לא נמצאה תוכנת גיליון אלקטרוני להתקנת התוסף"), "InstallExcelAddin", Caption);
		}

		public void OpenApplicationDataFolder()
		{
			OpenWithDesktop(AceFile.Instance.UserAppData);
		}

		public void OpenProgramFolder()
		{
			OpenWithDesktop(AceFile.Instance.RunDir);
		}

		private void OpenWithDesktop(string target)
		{
			try
			{
				// Process.Start hands the folder or mailto URI to the shell. Failures are shown,
				// not thrown.
				Process.Start(target);
			}
			catch (Exception e)
			{
				ErrorMessage(string.Format("{0} {1}: {2}", Locale.GetString("לא ניתן לפתוח את"), target, e.Message));
			}
		}

		public void FreeMemory()
		{
			// Collects, runs finalizers, then collects again, so objects released by finalizers
			// are reclaimed in the second pass. The logged after-value forces one more full
			// collection.
			long before = GC.GetTotalMemory(false);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			Logger.WriteInfo("FreeMemory: {0} -> {1} bytes", before, GC.GetTotalMemory(true));
		}

		/// <summary>
		/// Ctrl+Z undoes and Ctrl+Y redoes the last workspace change.
		/// </summary>
		public bool ProcessIxnelixKey(object sender, ref Message msg, Keys keyData)
		{
			// Both keys are consumed even when there is nothing to undo or redo.
			if (keyData == (Keys.Control | Keys.Z))
			{
				if (AceCommandManager.CanUndo)
					AceCommandManager.Undo();
				return true;
			}
			if (keyData == (Keys.Control | Keys.Y))
			{
				if (AceCommandManager.CanRedo)
					AceCommandManager.Redo();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The wheel scrolls what is under the mouse: that control takes the focus.
		/// </summary>
		public bool ProcessMouseWheel(object sender, MouseEventArgs e)
		{
			Control root = sender as Control;
			// Only Control senders are handled.
			if (root == null)
				return false;
			Control target = root;
			Point screen = Control.MousePosition;
			// Walks down to the deepest visible child under the cursor, converting the screen
			// point into each child's coordinates.
			for (Control child = root; child != null; child = child.GetChildAtPoint(child.PointToClient(screen), GetChildAtPointSkip.Invisible))
				target = child;
			// Returns false, leaving normal handling, when the cursor is over the sender itself,
			// the target already has focus or it cannot take focus.
			if (target == root || target.Focused || !target.CanFocus)
				return false;
			target.Focus();
			return true;
		}

		/// <summary>
		/// Template files dropped on a title open as floating articles.
		/// </summary>
		public bool SupportDragToTitle(DragEventArgs e)
		{
			string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
			// True when at least one dropped file is a template. Other drags are declined.
			return files != null && Array.Exists(files, f => f.EndsWith(".template", StringComparison.OrdinalIgnoreCase));
		}

		public bool HandleDropOnTitle(DragEventArgs e)
		{
			if (!SupportDragToTitle(e))
				return false;
			foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
			{
				// Non-template files in the same drop are skipped.
				if (file.EndsWith(".template", StringComparison.OrdinalIgnoreCase))
					IxnelixControlHelper.OpenFloatingFromTemplate(file, Size.Empty);
			}
			return true;
		}

		#endregion

		#region Exit

		/// <summary>
		/// Asks BeforeExit, saves the layout as LayoutOptions.SaveOnExit says, fades the screen
		/// per Options.FadeOnExit, raises Exiting and ends the program.
		/// </summary>
		public void Exit()
		{
			// A second call after teardown has begun does nothing.
			if (m_Exiting)
				return;
			CancelEventArgs cancel = new CancelEventArgs();
			if (BeforeExit != null)
				BeforeExit(this, cancel);
			// Any BeforeExit handler can stop the exit before anything is saved.
			if (cancel.Cancel)
				return;
			SaveOnExit save = m_Options.LayoutOptions.SaveOnExit;
			// Yes always saves with orphan cleaning. Prompt asks only for a Dirty layout and not
			// under SilentExit. Any other setting exits without saving.
			if (save == SaveOnExit.Yes)
			{
				SaveLayout(true, null);
			}
			else if (save == SaveOnExit.Prompt && Dirty && !SilentExit)
			{
				AceMessageBoxResult result = AceMessageBox.Show(m_AceBar, AceMessageBoxButtons.YesNoCancel, null, AceMessageBoxResult.Yes,
					Caption, Locale.GetString("לשמור את הפרישה לפני היציאה?"));
				// Cancel keeps the program running.
				if (result == AceMessageBoxResult.Cancel)
					return;
				if (result == AceMessageBoxResult.Yes)
					SaveLayout(true, null);
			}
			// Set only once the exit can no longer be cancelled.
			m_Exiting = true;
			if (m_Options.FadeOnExit != FadeOnExit.None && !SilentExit)
			{
				// The fade is immediate when FadeOnExit is Immediate, gradual otherwise.
				Dimmer.Immediate = m_Options.FadeOnExit == FadeOnExit.Immediate;
				Dimmer.Start(null);
			}
			// Exiting is raised while the layout still exists, and the dimmer stops before the
			// layout is torn down.
			OnAceApplicationEvent(AceApplicationEventType.Exiting, this, null);
			Dimmer.Stop();
			// Notebooks and extra windows close before the AceBar and the message loop end.
			ClearLayout();
			m_AceBar.Close();
			System.Windows.Forms.Application.Exit();
		}

		#endregion
	}
}
