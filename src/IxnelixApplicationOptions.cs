using System;
using System.Text;
using System.Windows.Forms;
using Solvelin.Ace.UI;
using System.ComponentModel;
using System.Drawing;
using Solvelin.Ace;


namespace Solvelin.Ace.UI
{
	/// <summary>
	/// This class represents application options
	/// </summary>
	[AceObjectImage(@"Solvelin.Ace.UI.Resources.tools.png;Ixnelix")]
	public class IxnelixApplicationOptions : IxnelixObjectNoId
	{
		///// <summary>
		///// Lazy loading - this value is used for debug only
		///// </summary>
		private bool m_LazyLoading = true;
		
		///// <summary>
		///// Fade on exit
		///// </summary>
		private FadeOnExit m_FadeOnExit = FadeOnExit.None;
		
		/// <summary>
		/// Indicates whether this object is savign file. 
		/// If true, then saving is in progressm from another thread
		/// </summary>
		private volatile bool m_SavingFile = false;
		
		/// <summary>
		/// Default width of panel - the default for new articles
		/// </summary>
		private const int DefaultMinimalPanelWidth = 60;
		
		/// <summary>
		/// Allow delete of drawn panel
		/// </summary>
		private bool m_AllowDeleteDrawnPanel = false;
		
		/// <summary>
		/// Animate drawn panel opening
		/// </summary>
		private bool m_AnimateDrawnPanelOpening = false;
		
		/// <summary>
		/// Annoying messages - list of codes of message boxes that the user doesn't want to see
		/// </summary>
		private AceMessageBoxHashCodes m_AnnoyingMessages = new AceMessageBoxHashCodes();
		
		/// <summary>
		/// Allow closing window
		/// </summary>
		private AllowWindowClose m_AllowWindowClose = AllowWindowClose.Prompt;
		
		/// <summary>
		/// Close all details when ESC key is pressed
		/// </summary>
		private bool m_CloseAllDetailsOnEsc = false;
		
		/// <summary>
		/// Style of Lanralin commands button
		/// </summary>
		private ToolStripItemDisplayStyle m_CommandsDisplayStyle = ToolStripItemDisplayStyle.Image;
		
		/// <summary>
		/// Menu uses large icons
		/// </summary>
		private bool m_MenuUseLargeIcons = false;
		
		/// <summary>
		/// Button closes all articles
		/// </summary>
		private bool m_ButtonClosesAllArticle = false;
		
		/// <summary>
		/// Links follow up in a new note book
		/// </summary>
		private bool m_LinkOpensInNewArticle = false;
		
		/// <summary>
		/// Maximum frame windows on a single mesh
		/// </summary>
		private int m_MaxFrameWindows = 12;
		
		/// <summary>
		/// Default content when a new panel is created
		/// </summary>
		private string m_NewPanelDefaultControl = "Solvelin.Ace.UI.HtmlDetails";
		
		/// <summary>
		/// Splitter bar width
		/// </summary>
		private SplitterBarWidth m_SplitterBarWidth;
		
		/// <summary>
		/// Minimal window size - This will be used when there is a new window opening
		/// </summary>
		private Size m_MinimalWindowSize = new Size(100, 100);
		
		/// <summary>
		/// Minimal width of new opening panel
		/// </summary>
		private int m_MinimalPanelWidth = DefaultMinimalPanelWidth;
		
		/// <summary>
		/// Open tools window upon creation
		/// </summary>
		private bool m_ToolsOpenUponCreation = false;
		
		/// <summary>
		/// Layout options
		/// </summary>
		private LayoutOptions m_LayoutOptions = new LayoutOptions();
		
		/// <summary>
		/// Save backups fot options
		/// </summary>
		private bool m_SaveOptionsBackups = false;
		
		/// <summary>
		/// Indicates whether memory statistics is displayed in the tray
		/// </summary>
		private bool m_DisplayMemStatInTray = false;
		
		/// <summary>
		/// Overrides toString
		/// </summary>
		/// <returns>"Options"</returns>
		public override string ToString()
		{
			return Util.Locale.GetString("אפשרויות");
		}
		
		/// <summary>
		/// Indicates whether this object is savign file. 
		/// If true, then saving is in progressm from another thread
		/// </summary>
		public virtual bool SavingFile
		{
			get
			{
				return this.m_SavingFile;
			}
			set
			{
				this.m_SavingFile = value;
			}
		
		}
		#region Options - Not viewable
		
		/// <summary>
		/// Lazy loading - this value is used for debug only
		/// </summary>
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("טעינה עצלה")]
		[DefaultValue(true)]
		[Saveable]
		public bool LazyLoading
		{
			get
			{
				return this.m_LazyLoading;
			}
			set
			{
                if (this.m_LazyLoading == value)
                {
                    return;
                }
				this.m_LazyLoading = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Fade on exit
		/// </summary>
		[Saveable]
		[DefaultValue(FadeOnExit.None)]
		[GlobalizedDisplayName("דימר בסיום")]
		[GlobalizedCategory("Properties")]
		public FadeOnExit FadeOnExit
		{
			get
			{
				return this.m_FadeOnExit;
			}
			set
			{
                if (this.m_FadeOnExit == value)
                {
                    return;
                }
				this.m_FadeOnExit = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Allow delete of drawn panel
		/// </summary>
		[DefaultValue(false)]
		[GlobalizedCategory("Properties")]
		[Saveable]
		[GlobalizedDisplayName("אפשר מחיקת פאנלים צידיים")]
		public bool AllowDeleteDrawnPanel
		{
			get
			{
				return this.m_AllowDeleteDrawnPanel;
			}
			set
			{
                if (this.m_AllowDeleteDrawnPanel == value)
                {
                    return;
                }
				this.m_AllowDeleteDrawnPanel = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Animate drawn panel opening
		/// </summary>
		[DefaultValue(false)]
		[Saveable]
		public bool AnimateDrawnPanelOpening
		{
			get
			{
				return this.m_AnimateDrawnPanelOpening;
			}
			set
			{
				this.m_AnimateDrawnPanelOpening = value;
			}
		}
		
		/// <summary>
		/// Annoying messages - list of codes of message boxes that the user doesn't want to see
		/// </summary>
		[Saveable]
		public AceMessageBoxHashCodes AnnoyingMessages
		{
			get
			{
				return this.m_AnnoyingMessages;
			}
		}
		
		/// <summary>
		/// Close all details when ESC key is pressed
		/// </summary>
		[GlobalizedDisplayName("ESC סוגר את כל חלונות הפרטים")]
		[GlobalizedCategory("Properties")]
		[Saveable]
		[DefaultValue(false)]
		public bool CloseAllDetailsOnEsc
		{
			get
			{
				return this.m_CloseAllDetailsOnEsc;
			}
			set
			{
                if (this.m_CloseAllDetailsOnEsc == value)
                {
                    return;
                }
				this.m_CloseAllDetailsOnEsc = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Allow closing window
		/// </summary>
		[Saveable]
		[GlobalizedCategory("Properties")]
		[DefaultValue(AllowWindowClose.Prompt)]
		[GlobalizedDisplayName("אפשר סגירת חלון")]
		public AllowWindowClose AllowWindowClose
		{
			get
			{
				return this.m_AllowWindowClose;
			}
			set
			{
                if (this.m_AllowWindowClose == value)
                {
                    return;
                }
				this.m_AllowWindowClose = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Style of Lanralin commands button
		/// </summary>
		[GlobalizedDisplayName("סגנון כפתורי פקודות")]
		[Saveable]
		[DefaultValue(ToolStripItemDisplayStyle.Image)]
		[GlobalizedCategory("Properties")]
		public ToolStripItemDisplayStyle CommandsDisplayStyle
		{
			get
			{
				return this.m_CommandsDisplayStyle;
			}
			set
			{
                if (value == this.m_CommandsDisplayStyle || value == ToolStripItemDisplayStyle.None)
                {
                    return;
                }
				this.m_CommandsDisplayStyle = value;
                if (IxnelixGui.Application == null)
                {
                    return;
                }
				foreach (IxnelixPage page in IxnelixGui.Application.PageCollection)
				{
					page.SetDisplayStyle(value);
                }
                foreach (IIxnelixControl control in IxnelixGui.Application.AceControlsManager.LoadedControls)
                {
                    IxnelixControlView view = IxnelixControlView.GetIxnelixControlView(control);
                    if (view != null)
                    {
                        ToolBarsManager manager = view.ToolBarsManager;
                        if (manager != null)
                        {
                            foreach (ToolStripItem menuItem in manager.CommandMapping.Values)
                            {
                                menuItem.DisplayStyle = value;
                            }
                        }
                    }
                }
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Menu uses large icons
		/// </summary>
		[DefaultValue(false)]
		[GlobalizedDisplayName("תמונות גדולות בתפריט הראשי")]
		[GlobalizedCategory("Properties")]
		[Saveable]
		public bool MenuUseLargeIcons
		{
			get
			{
				return this.m_MenuUseLargeIcons;
			}
			set
			{
                if (this.m_MenuUseLargeIcons == value)
                {
                    return;
                }
				this.m_MenuUseLargeIcons = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Maximum frame windows on a single mesh
		/// </summary>
		[Saveable]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("מספר המרבי של חלונות צפים")]
		[DefaultValue(12)]
		public int MaxFrameWindows
		{
			get
			{
				return this.m_MaxFrameWindows;
			}
			set
			{
                if (value < 0 || value > 100)
                {
                    return;
                }
                if (this.m_MaxFrameWindows == value)
                {
                    return;
                }
				this.m_MaxFrameWindows = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Default content when a new panel is created
		/// </summary>
		[Saveable]
		[DefaultValue("Solvelin.Ace.UI.HtmlDetails")]
		[GlobalizedDisplayName("כתבת ברירת מחדל בשטח ריק")]
		public string NewPanelDefaultControl
		{
			get
			{
				return this.m_NewPanelDefaultControl;
			}
			set
			{
                if (this.m_NewPanelDefaultControl == value)
                {
                    return;
                }
				this.m_NewPanelDefaultControl = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Button closes all articles
		/// </summary>
		[GlobalizedDescription("כפתור הסגירה שמופיע בפינה ימנית העליונה סוגר את כל הכתבות של המאמר")]
		[GlobalizedCategory("Properties")]
		[DefaultValue(false)]
		[GlobalizedDisplayName("כפתור הסגירה סוגר הכל")]
		[Saveable]
		public bool ButtonClosesAllArticle
		{
			get
			{
				return this.m_ButtonClosesAllArticle;
			}
			set
			{
                if (this.m_ButtonClosesAllArticle == value)
                {
                    return;
                }
				this.m_ButtonClosesAllArticle = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Links follow up in a new note book
		/// </summary>
		[GlobalizedDisplayName("קישורים בחלונות חדשים")]
		[DefaultValue(false)]
		[Saveable]
		public bool LinkOpensInNewArticle
		{
			get
			{
				return this.m_LinkOpensInNewArticle;
			}
			set
			{
                if (this.m_LinkOpensInNewArticle == value)
                {
                    return;
                }
				this.m_LinkOpensInNewArticle = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Splitter bar width
		/// </summary>
		[GlobalizedDisplayName("רוחב חוצץ")]
		[DefaultValue(SplitterBarWidth.Thick)]
		[GlobalizedCategory("Properties")]
		[Saveable]
		public SplitterBarWidth SplitterBarWidth
		{
			get
			{
				return this.m_SplitterBarWidth;
			}
			set
			{
                if (this.m_SplitterBarWidth == value)
                {
                    return;
                }
				this.m_SplitterBarWidth = value;
                if (IxnelixGui.Application == null)
                {
                    return;
                }
				foreach (IxnelixPage page in IxnelixGui.Application.PageCollection)
				{
					if (page.IxnelixMesh.RootPanel != null)
						page.IxnelixMesh.RootPanel.SetBarWidth(value);
				}
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Minimal window size - This will be used when there is a new window opening
		/// </summary>
		[GlobalizedDisplayName("גודל חלון מינימלי")]
		[Saveable]
		[GlobalizedCategory("Properties")]
		public Size MinimalWindowSize
		{
			get
			{
				return this.m_MinimalWindowSize;
			}
			set
			{
                if (this.m_MinimalWindowSize == value)
                {
                    return;
                }
				this.m_MinimalWindowSize = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Minimal width of new opening panel
		/// </summary>
		[Saveable]
		[DefaultValue(IxnelixApplicationOptions.DefaultMinimalPanelWidth)]
		[GlobalizedDisplayName("רוחב וגובה מינימליים למאמר")]
		[GlobalizedCategory("Properties")]
		public int MinimalPanelWidth
		{
			get
			{
				return this.m_MinimalPanelWidth;
			}
			set
			{
                if (this.m_MinimalPanelWidth == value)
                {
                    return;
                }
				this.m_MinimalPanelWidth = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Open tools window upon creation
		/// </summary>
		[Saveable]
		[DefaultValue(false)]
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("הראה כלים בעת יצירת כתבה")]
		public bool ToolsOpenUponCreation
		{
			get
			{
				return this.m_ToolsOpenUponCreation;
			}
			set
			{
                if (this.m_ToolsOpenUponCreation == value)
                {
                    return;
                }
				this.m_ToolsOpenUponCreation = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Layout options
		/// </summary>
		[AceObjectAttribute]
		[GlobalizedDisplayName("אפשרויות פרישה")]
        [Saveable]
		public LayoutOptions LayoutOptions
		{
			get
			{
				return this.m_LayoutOptions;
			}
			internal set
			{
                if (this.m_LayoutOptions == value)
                {
                    return;
                }
				this.m_LayoutOptions = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Save backups fot options
		/// </summary>
		[GlobalizedDisplayName("גיבויים לאפשרויות")]
		[GlobalizedCategory("Properties")]
		[DefaultValue(false)]
		[Saveable]
		public bool SaveOptionsBackups
		{
			get
			{
				return this.m_SaveOptionsBackups;
			}
			set
			{
                if (this.m_SaveOptionsBackups == value)
                {
                    return;
                }
				this.m_SaveOptionsBackups = value;
				this.OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Indicates whether memory statistics is displayed in the tray
		/// </summary>
		[Saveable]
		[DefaultValue(false)]
		public bool DisplayMemStatInTray
		{
			get
			{
				return this.m_DisplayMemStatInTray;
			}
			set
			{
                if (this.m_DisplayMemStatInTray == value)
                {
                    return;
                }
				this.m_DisplayMemStatInTray = value;
				this.OnPropertyChanged();
			}
		}
		#endregion
		#region options - viewable
		/// <summary>
		/// Indicates whether to close hidden details
		/// </summary>
		public virtual bool CloseHiddenDetails
		{
			get { return m_CloseHiddenDetails; }
			set { m_CloseHiddenDetails = value; this.OnPropertyChanged(); }
		}
		private bool m_CloseHiddenDetails;
		
		/// <summary>
		/// Cascade of x
		/// </summary>
		[DefaultValue(30)]
		[Saveable]
		public int XCascade
		{
			get
			{
				return this.m_XCascade;
			}
			set
			{
				this.m_XCascade = value;
			}
		}
		
		/// <summary>
		/// Cascade of y
		/// </summary>
		[DefaultValue(30)]
		[Saveable]
		public int YCascade
		{
			get
			{
				return this.m_YCascade;
			}
			set
			{
				this.m_YCascade = value;
			}
		}
		
		/// <summary>
		/// Cascade of x
		/// </summary>
		private int m_XCascade = 30;
		
		/// <summary>
		/// Cascade of y
		/// </summary>
		private int m_YCascade = 30;
		#endregion
		/// <summary>
		/// File name of the skin
		/// </summary>
		private string m_SkinFileName = "ixnelix.skin";
		
		/// <summary>
		/// This event is raised whenever the skin has been changed
		/// </summary>
		public event EventHandler SkinFileChanged;
		
		/// <summary>
		/// File name of the skin
		/// </summary>
		public string SkinFileName
		{
			get
			{
				return this.m_SkinFileName;
			}
			set
			{
                if (this.m_SkinFileName == value)
                {
                    return;
                }
				this.m_SkinFileName = value;
                if (this.SkinFileChanged != null)
                {
                    this.SkinFileChanged(this, EventArgs.Empty);
                }
			}
		}
		
		/// <summary>
		/// Note book is focused when mouse enters it
		/// </summary>
		private bool m_NoteBookFocusOnMouseEnter = false;
		
		/// <summary>
		/// Note book is focused when mouse enters it
		/// </summary>
		[Saveable]
		[DefaultValue(false)]
		public bool NoteBookFocusOnMouseEnter
		{
			get
			{
				return this.m_NoteBookFocusOnMouseEnter;
			}
			set
			{
                if (this.m_NoteBookFocusOnMouseEnter == value)
                {
                    return;
                }
				this.m_NoteBookFocusOnMouseEnter = value;
			}
		}
	}
	
}
