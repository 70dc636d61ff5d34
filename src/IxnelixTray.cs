/*
 * Builds a right-to-left strip whose first child is a label showing either the clock or the
 * process's private memory in kilobytes. A one-second timer refreshes the label through
 * UpdateTime, and 16x16 picture items are added per referenced object. Double-clicking the label
 * flips an application-wide memory option. A single click in memory mode removes
 * UserPreferenceChanged handlers through reflection, asks the application to free memory and
 * refreshes. Painting takes font and colours from the application's named draw styles and
 * re-measures the label, so its size follows its text after every paint and resize.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Aoc;

using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	[DisplayName("מגש מגמה 20/20")]
	[AcePropertyPage(typeof(AceTrayPropertyPage))]
	[AceObjectImageAttribute("Solvelin.Ace.UI.Resources.acetray.png;Ixnelix")]
	[ToolboxItem(false)]
	[SaveAsElement]
	public class IxnelixTray : FlowLayoutPanel, IIxnelixObject, ISaveable, ICloneable
	{
		/// <summary>
		/// Kept as Controls[0] while the clock is shown; ShowClock reports visibility by checking
		/// that position, so tray items must always come after it.
		/// </summary>
		private Label m_TimeLabel = new Label();
		/// <summary>
		/// A Windows Forms timer, so ticks run on the UI thread and UpdateTime can touch the label
		/// directly.
		/// </summary>
		private Timer m_Timer = new Timer();
		private string m_TimeFormat = "HH:mm:ss";
		/// <summary>
		/// Date last written into the label's tooltip; starting at MinValue guarantees that the
		/// first UpdateTime call differs from today and sets the tooltip.
		/// </summary>
		private DateTime m_Today = DateTime.MinValue;
		private ToolTip m_ToolTip;
		private List<IxnelixTrayItem> m_TrayItems = new List<IxnelixTrayItem>();
		private bool m_ShowSeconds = true;
        /// <summary>
        /// Private bytes at the last logged reading; it starts at 0, so the first reading above 10
        /// MiB is always logged.
        /// </summary>
        private long m_PrevMemUsage;
        private ContextMenuStrip m_MemMenu;

		/// <summary>
		/// Order matters here: InitializeComponent adds the label and starts the timer, and the
		/// tooltip is created before the first UpdateTime so that call can attach the date tooltip.
		/// </summary>
		internal IxnelixTray()
		{
			InitializeComponent();
            ApplySkin();
			m_ToolTip = new ToolTip();
			m_ToolTip.AutoPopDelay = 5000;
			m_ToolTip.InitialDelay = 1000;
			m_ToolTip.ReshowDelay = 500;
			m_ToolTip.ShowAlways = true;
			m_ToolTip.IsBalloon = true;
			UpdateTime();
			this.Resize += HandleResize;
            IxnelixGui.Application.CurrentSkinChanged += HandleSkinChanged;
            m_TimeLabel.DoubleClick += HandleTimeLabelDoubleClick;
            m_TimeLabel.Click += HandleTimeLabelClick;
            InitMemMenu();
		}

		private void HandleSkinChanged(object sender, EventArgs e)
		{
            ApplySkin();
		}

        private void ApplySkin()
        {
            Invalidate();
        }

		/// <summary>
		/// The mode lives in the application's options rather than in a tray field, so it is
		/// shared. The label is re-measured at once because memory text and time text differ in
		/// width.
		/// </summary>
		private void HandleTimeLabelDoubleClick(object sender, EventArgs e)
		{
            IxnelixGui.Application.Options.DisplayMemStatInTray = !IxnelixGui.Application.Options.DisplayMemStatInTray;
			UpdateTime();
			ResizeTimeLabel();
		}

        private void HandleTimeLabelClick(object sender, EventArgs e)
        {
            if (!IxnelixGui.Application.Options.DisplayMemStatInTray) return; // call free memeory ONLY when label displays memory stat
            // Passing null matches every UserPreferenceChanged handler regardless of its target,
            // so all of them are removed before memory is freed.
            UnhookSystemEventUserPreferenceChangedEvent.UnhookObject(null);
            IxnelixGui.Application.FreeMemory();
            UpdateTime();
        }

		private void HandleTimerTick(object sender, EventArgs e)
		{
			UpdateTime();
		}

		/// <summary>
		/// Called by the timer, the constructor, the label click handlers and the property setters.
		/// Memory mode attaches m_MemMenu as the label's context menu and time mode clears it,
		/// while the date tooltip is tracked separately from the mode.
		/// </summary>
		private void UpdateTime()
		{
			DateTime now = DateTime.Now;
			if (IxnelixGui.Application.Options.DisplayMemStatInTray) // should display memory stat in tray?
			{
				m_TimeLabel.Text = GetProcessMemory();
				m_TimeLabel.ContextMenuStrip = m_MemMenu;
			}
			else // display current time
			{
				m_TimeLabel.Text = now.ToString(m_TimeFormat);
				m_TimeLabel.ContextMenuStrip = null;
			}
			// Compares dates only, so the tooltip is rewritten once per calendar day, on the first
			// update after midnight, instead of every second.
			if (m_Today.Date != now.Date)
			{
				m_Today = now.Date;
				if (m_ToolTip != null)
					m_ToolTip.SetToolTip(m_TimeLabel, m_Today.ToLongDateString());
			}
		}

        /// <summary>
        /// Reads PrivateMemorySize64 in bytes and logs it only when it has moved more than 10 MiB
        /// (10,485,760 bytes) from the last logged value. For example, with 200,000,000 stored, a
        /// reading of 205,000,000 is not logged, but 211,000,000 differs by 11,000,000 and becomes
        /// the new stored value.
        /// </summary>
        private string GetProcessMemory()
        {
            long privateMemorySize;
            using (Process process = Process.GetCurrentProcess())
                privateMemorySize = process.PrivateMemorySize64; 
            if (Math.Abs(privateMemorySize - m_PrevMemUsage) > 10.0*1024*1024) // result here is in bytes
            {
                Logger.WriteVerbose("Mem Usage: {0:0,0}", privateMemorySize);
                ResizeTimeLabel();          // show in log every 10 Mbytes diffrence
                m_PrevMemUsage = privateMemorySize;
            }
            // Integer division truncates, so 211,000,000 bytes gives 206,054, and the 0,0 format
            // adds the current culture's group separators.
            return string.Format("{0:0,0}", privateMemorySize / 1024); // show K bytes
        }

        private void InitMemMenu()
        {
            m_MemMenu = null;
        }
 
        private void m_MemMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            IxnelixGui.Application.ProviderCommand("Ace:" + e.ClickedItem.Text);
        }

		/// <summary>
		/// Right-to-left flow puts the label, added first, at the right edge with tray items to its
		/// left. AutoSize is off because ResizeTimeLabel sets the label size from the measured
		/// text.
		/// </summary>
		private void InitializeComponent()
		{
			this.BorderStyle = BorderStyle.None;
			this.FlowDirection = FlowDirection.RightToLeft;
			this.Paint += HandlePaint;
			m_TimeLabel.AutoSize = false;
			m_TimeLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.Controls.Add(m_TimeLabel);
			m_Timer.Interval = 1000;
			m_Timer.Enabled = true;
			m_Timer.Tick += HandleTimerTick;
			m_Timer.Start();
		}

		/// <summary>
		/// Measures the current text in the label's font. In horizontal flows the label fills the
		/// client height minus 4 px and is text width plus 4 px wide; for example, a measured 52.6
		/// px rounds to 53, giving a width of 57. The panel then takes its PreferredSize along that
		/// axis, and vertical flows swap the roles.
		/// </summary>
		private void ResizeTimeLabel()
		{
			// Called from paint, resize and memory logging; the early return avoids CreateGraphics
			// on a disposed control.
			if (IsDisposed)
				return;
			using (Graphics g = m_TimeLabel.CreateGraphics())
			{
				SizeF sizef = g.MeasureString(m_TimeLabel.Text, m_TimeLabel.Font);
				switch (FlowDirection)
				{
					case FlowDirection.LeftToRight:
					case FlowDirection.RightToLeft:
						m_TimeLabel.Height = ClientRectangle.Height - 4;
						m_TimeLabel.Width  = 4 + Convert.ToInt32(sizef.Width);
						// Changing Width raises Resize, which runs HandleResize and measures
						// again; this settles once the preferred width stops changing. A docked
						// tray takes its parent's size: setting it would loop with the dock layout.
						if (Dock == DockStyle.None)
							Width = this.PreferredSize.Width;
						break;
					case FlowDirection.TopDown:
					case FlowDirection.BottomUp:
						m_TimeLabel.Height = 4 + Convert.ToInt32(sizef.Height);
						m_TimeLabel.Width  = ClientRectangle.Width - 4;
						if (Dock == DockStyle.None)
							Height = this.PreferredSize.Height;
						break;
					default:
						throw new AceException("{0} is not expected here", FlowDirection);
				}
			}
		}

		private void HandleResize(object sender, EventArgs e)
		{
			HandleResize();
		}

		/// <summary>
		/// Re-measures first, then Invalidate followed by Refresh forces an immediate repaint so
		/// the frame lines match the new size. An ObjectDisposedException from measuring is logged
		/// and ends the pass without repainting.
		/// </summary>
		private void HandleResize()
		{
            if (IsDisposed) // do not handle resize after dispose --- raised by Debug.Assert bug !!
                return;
            try
            {
                ResizeTimeLabel();
            }
            catch (ObjectDisposedException odExc)
            {
                Logger.WriteInfo("Note: {0} occured on object {2}. {1}", odExc.GetType().Name, odExc.Message, odExc.ObjectName);
                return;
            }
			Invalidate();
			Refresh();
		}

		/// <summary>
		/// Applies the Tray draw style on every paint, which is how a skin change shows up after
		/// ApplySkin's Invalidate. The font is set before ResizeTimeLabel so measurement uses the
		/// current font.
		/// </summary>
		private void HandlePaint(object sender, PaintEventArgs e)
		{
            IApplication app = IxnelixGui.Application;
			DrawStyle style = app.GetDrawStyle("Tray");
			m_TimeLabel.Font = style.Font;
			m_TimeLabel.ForeColor = style.ForeColor;

			ResizeTimeLabel();

			BackColor = style.BackColor;
			DrawStyle styleTopFrame = app.GetDrawStyle("TrayFrameTop");
			DrawStyle styleBottomFrame = app.GetDrawStyle("TrayFrameBottom");
			using (Pen penTop = new Pen(styleTopFrame.BackColor))
			{
				using (Pen penBottom = new Pen(styleBottomFrame.BackColor))
				{
					// Fills the background, then draws the top and left edges in the TrayFrameTop
					// colour and the right and bottom edges, one pixel inside, in the
					// TrayFrameBottom colour, giving a bevelled frame.
					Graphics g = e.Graphics;
					using (SolidBrush backBrush = new SolidBrush(BackColor))
						g.FillRectangle(backBrush, ClientRectangle);
					g.DrawLine(penTop, 0, 0, this.Width, 0);
					g.DrawLine(penTop, 0, 0, 0, this.Height);
					g.DrawLine(penBottom, this.Width - 1, 1, this.Width - 1, this.Height - 1);
					g.DrawLine(penBottom, 1, this.Height - 1, this.Width - 1, this.Height - 1);
				}
			}
		}

		public override string ToString()
		{
			return Locale.GetString("מגש מגמה 20/20");
		}

		/// <summary>
		/// Matching is by reference, so a second call with the same object returns the existing
		/// item instead of adding a duplicate. New items take the object's ToString as their
		/// tooltip, and o must not be null since ToString is called on it.
		/// </summary>
		public IxnelixTrayItem AddItem(object o)
		{
			foreach (IxnelixTrayItem ti in m_TrayItems)
			{
				if (ti.ReferencedObject == o)
					return ti;
			}
			IxnelixTrayItem aceTrayItem = new IxnelixTrayItem(o);
			m_TrayItems.Add(aceTrayItem);
			Controls.Add(aceTrayItem);
			this.Width = this.PreferredSize.Width;
			m_ToolTip.SetToolTip(aceTrayItem, o.ToString());
			return aceTrayItem;
		}

		/// <summary>
		/// Breaks right after removing because the list being enumerated has changed and continuing
		/// would throw. An item that is not in the list is ignored.
		/// </summary>
		public void RemoveItem(IxnelixTrayItem aceTrayItem)
		{
			foreach(IxnelixTrayItem item in m_TrayItems)
			{
				if (aceTrayItem == item)
				{
					m_TrayItems.Remove(aceTrayItem);
					Controls.Remove(aceTrayItem);
					this.Width = this.PreferredSize.Width;
					HandleResize(null, EventArgs.Empty);
					break;
				}
			}
		}

		[GlobalizedDisplayName("פריטים במגש")]
		public ReadOnlyCollection<IxnelixTrayItem> TrayItemCollection
		{
			// Wraps the live list, so later AddItem and RemoveItem calls are visible through the
			// returned view.
			get {return new ReadOnlyCollection<IxnelixTrayItem>(m_TrayItems);}
		}

		/// <summary>
		/// Looks up by reference to the same object AddItem received; returns null when none
		/// matches.
		/// </summary>
		public IxnelixTrayItem GetTrayItem(Object referenced)
		{
			foreach (IxnelixTrayItem item in m_TrayItems)
			{
				if (item.ReferencedObject == referenced)
					return item;
			}
			return null;
		}

		private delegate void ToolTipDelegate(IxnelixTrayItem o, string s);
		/// <summary>
		/// Can be called from any thread. Before the handle exists it does nothing; off the UI
		/// thread it queues SetStatusIndicatorToolTip with BeginInvoke and returns without waiting.
		/// </summary>
		public void SetToolTip(IxnelixTrayItem aceTrayItem, string s)
		{
			if (!Created)
				return;
			if (InvokeRequired)
				this.BeginInvoke(new ToolTipDelegate(SetStatusIndicatorToolTip), aceTrayItem, s);
			else
				m_ToolTip.SetToolTip(aceTrayItem, s);
		}

		public void SetStatusIndicatorToolTip(IxnelixTrayItem aceTrayItem, string s)
		{
			m_ToolTip.SetToolTip(aceTrayItem, s);
		}

		[GlobalizedCategory("Properties")]
		[Saveable]
		[GlobalizedDisplayName("הצג שניות")]
		public bool ShowSeconds
		{
			get {return this.m_ShowSeconds;}
			// Does nothing when the value is unchanged. Otherwise it swaps the format, refreshes
			// the text, raises OnResize so the label re-fits the shorter or longer text, then
			// notifies listeners.
			set
			{
				if (this.m_ShowSeconds == value)
					return;
				m_ShowSeconds = value;
				m_TimeFormat = m_ShowSeconds ? "HH:mm:ss" : "HH:mm";
				UpdateTime();
				this.OnResize(EventArgs.Empty);
                OnPropertyChanged();
			}
		}

		[GlobalizedDisplayName("הצג שעון")]
		[GlobalizedCategory("Properties")]
		[Saveable()]
		public bool ShowClock
		{
			get
			{
				// Visibility is inferred from the label being the first child, not from a separate
				// flag.
				if (this.Controls.Count == 0) return false;
				return this.Controls[0] == m_TimeLabel ? true : false;
			}
			set
			{
				bool show = this.ShowClock;
				if (show == value)
					return;
				// SetChildIndex 0 restores the first position the getter checks; with
				// right-to-left flow that is also the right edge.
				if (value) {
					this.Controls.Add(this.m_TimeLabel);
					this.Controls.SetChildIndex(this.m_TimeLabel, 0);
				}
				else this.Controls.Remove(this.m_TimeLabel);
				UpdateTime();
				this.OnResize(EventArgs.Empty);
                OnPropertyChanged();
			}
		}

		#region ISaveable Members
		public bool DoSave
		{
			get {return true;}
		}

		/// <summary>
		/// Raises Serializing before the helper reads the properties, so handlers can adjust state
		/// that is then written out.
		/// </summary>
		public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
		{
			SaveableHelper helper = new SaveableHelper(this);
			if (Serializing != null)
				Serializing(this, EventArgs.Empty);
			XmlElement aceTrayElement = helper.GetXmlElement(doc);
			return aceTrayElement;
		}

		public XmlElement GetXmlElement(XmlDocument doc)
		{
			return GetXmlElement(doc, SaveableOption.None);
		}

		public event EventHandler Serializing;

		public void LoadFromElement(XmlElement xmlElement)
		{
			SaveableHelper helper = new SaveableHelper(this);
			helper.LoadProperties(xmlElement);
		}
		#endregion

        #region IObject Members
        [Saveable]
        public virtual string Id
        {
            // Generated lazily from the full type name and the hash code, such as the type name
            // followed by .46104728, then kept so later reads return the same value. DeepCopy
            // skips Id, so a clone builds its own.
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                    m_Id = String.Format("{0}.{1}", this.GetType().FullName, GetHashCode());
                return m_Id;
            }
            protected internal set { m_Id = value; }
        }
		
		private String m_Id;

        #endregion

        #region INotifyPropertyChanged Members

        public virtual event EventHandler PropertyChanged;
		
		public virtual List<ICommand> GetCurrentCommands(object caller) { return null; }

		#endregion

		/// <summary>
		/// Composed from the application caption on every read; assigned values are discarded.
		/// </summary>
		public string Caption
		{
			get {return "מגש " + IxnelixGui.Application.Caption;}
			set {/*do nothing*/}
		}

        protected void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        #region Clone
        public virtual object Clone()
        {
            return IxnelixObject.DeepCopy(this);
        }

        /// <summary>
        /// Creates a blank instance from the full type name, then copies each public instance
        /// property that carries SaveableAttribute, is writable and is not Id. Null input returns
        /// null, and a type that cannot be created throws AceException.
        /// </summary>
        public static IIxnelixObject DeepCopy(IIxnelixObject aceObject) 
        {
            if (aceObject == null) return null;

            // create a new object of sane type, throw exception if type does not have default constructor
            IIxnelixObject _new = AceObjectsCreator.Create(aceObject.GetType().FullName);
            if (_new == null)
                throw new AceException("Unable to create an empty object of type {0}. Are you missing a default constructor?", aceObject.GetType().FullName);
            PropertyInfo[] infos = aceObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo info in infos) 
            {
                SaveableAttribute sAttr = Reflection.GetAttribute(typeof(SaveableAttribute), info) as SaveableAttribute;

                // check is identity copy required?
                // check that is property is writeable
                // check is property marked with saveable attribute, if yes copy property
                if (sAttr != null && info.Name != "Id" && info.CanWrite)
                {
                    // Nested IIxnelixObject values are cloned through Clone rather than shared, and a
                    // null child stays null; all other properties go through Reflection.CopyValue.
                    if (typeof(IIxnelixObject).IsAssignableFrom(info.PropertyType)) 
                    {
                        IIxnelixObject curObj = info.GetValue(aceObject, null) as IIxnelixObject;
                        if (curObj == null) 
                        {
                            info.SetValue(_new, null, null);
                        }
                        else
                        {
                            object clonObj = curObj.Clone();
                            info.SetValue(_new, clonObj, null);
                        }
                    }
                    else
                    {
                        Reflection.CopyValue(aceObject, info.Name, _new);
                    }
                }
            }
            return _new;
        }
        #endregion
	}

	/// <summary>
	/// A fixed 16x16 picture that remembers the object it stands for; the tray finds items by
	/// comparing ReferencedObject by reference. StretchImage scales whatever ImageLoader returns to
	/// that size.
	/// </summary>
	public class IxnelixTrayItem : PictureBox
	{
		private object m_ReferencedObject;
		private readonly Size TrayImageSize = new Size(16, 16);

		internal IxnelixTrayItem(Object o)
		{
			m_ReferencedObject = o;
			this.Size = TrayImageSize;
			this.SizeMode = PictureBoxSizeMode.StretchImage;
			this.Image = ImageLoader.GetImageForObject(o);
		}

		public object ReferencedObject
		{
			get {return m_ReferencedObject;}
		}
	}

	/// <summary>
	/// A class-level marker carrying an AceBridgeType; GetAttribute reads it from a control's
	/// runtime type and returns null for a null control.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class AceBridgeAttribute : Attribute
	{
		private AceBridgeType m_Type;

		public AceBridgeAttribute(AceBridgeType type)
		{
			m_Type = type;
		}

		public AceBridgeType Type
		{
			get {return m_Type;}
		}

		public static AceBridgeAttribute GetAttribute(IIxnelixControl aceControl)
		{
			if (aceControl == null)
				return null;
			Attribute attribute = Reflection.GetAttribute(typeof(AceBridgeAttribute), aceControl.GetType());
			return attribute as AceBridgeAttribute;
		}
	}

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AutoCopyAttribute : System.Attribute
    {
        public AutoCopyAttribute()
        { }
    }

    /// <summary>
    /// this nice class exposes a method for unhooking yourself from this system event
    /// but it's ony good when you're sure your class won't get disposed without
    /// being unhooked.
    /// </summary>
	public static class UnhookSystemEventUserPreferenceChangedEvent
    {
        /// <summary>
        /// Locates the framework's internal handler list on first use and caches it in
        /// _UserPreferenceChangedList. A failed lookup leaves the field null, so the next call
        /// searches again and the removal step returns without effect.
        /// </summary>
        public static void UnhookObject(Object pObjectToUnhook)
        {
                if (_UserPreferenceChangedList == null)
                {
                    GetUserPreferenceChangedList(); // look for hooking delegates
                }            
                SearchListAndRemoveEventHandlers(pObjectToUnhook); // unhook all hooking delegates 
        }

        /// <summary>
        /// Reads the non-public static _handlers dictionary of SystemEvents and keeps the first
        /// list whose first entry holds a UserPreferenceChangedEventHandler. Empty lists and lists
        /// starting with null are skipped. This depends on the framework's private field names.
        /// </summary>
        private static void GetUserPreferenceChangedList()
        {
            Type systemEventsType = typeof(Microsoft.Win32.SystemEvents);

            FieldInfo fieldInfo = systemEventsType.GetField("_handlers", BindingFlags.Static | BindingFlags.GetField
                | BindingFlags.FlattenHierarchy | BindingFlags.NonPublic);

            // For Mono: its SystemEvents keeps no _handlers table, so there is nothing to unhook.
            if (fieldInfo == null)
                return;
            Object systemEvents = fieldInfo.GetValue(null);

            IDictionary handlers = systemEvents as IDictionary;
            foreach (Object item in handlers)
            {
                DictionaryEntry dictionaryEntry = (DictionaryEntry)item;

                IList userPreferenceChangedList = dictionaryEntry.Value as IList;
                if (userPreferenceChangedList.Count > 0 && userPreferenceChangedList[0] != null)
                {
                    Delegate firstDelegate = GetDelegateFromSystemEventInvokeInfo(userPreferenceChangedList[0]);

                    if (firstDelegate is Microsoft.Win32.UserPreferenceChangedEventHandler)
                    {
                        _UserPreferenceChangedList = userPreferenceChangedList;
                    }
                }
                if (_UserPreferenceChangedList != null)
                    break;
            }
        }

        /// <summary>
        /// Search the list pointed to by the member _UserPreferenceChangedList for UserPreferenceChangedEventHandlers.
        /// </summary>
        /// <param name="pObjectToUnhook">
        /// Specify an object to unhook every UserPreferenceChangedEventHandler that is held as a target by this object.
        /// Pass null to match every UserPreferenceChangedEventHandler.
        /// </param>
        private static void SearchListAndRemoveEventHandlers(Object pObjectToUnhook)
        {
            //null check
            if (_UserPreferenceChangedList == null)
                return;
            /**
             * SystemEventInvokeInfo is an internal class. 
             * The list could also contain SystemEvents.SessionEndingEventHandler types
             * which have the same number of the same fields.
             * However we are only looking for SystemEvents.UserPreferenceChanged 
             * at this point so this doesn't matter.
             */
            List<Microsoft.Win32.UserPreferenceChangedEventHandler> handlersToRemove = new List<Microsoft.Win32.UserPreferenceChangedEventHandler>();
            // A handler matches when its Target is the given object; with null, every handler
            // matches.
            foreach (object item in _UserPreferenceChangedList)
            {
                Microsoft.Win32.UserPreferenceChangedEventHandler handler = GetDelegateFromSystemEventInvokeInfo(item) as Microsoft.Win32.UserPreferenceChangedEventHandler;
                if (handler != null)
                {
                    if (handler.Target == pObjectToUnhook || pObjectToUnhook == null)
                    {
                        handlersToRemove.Add(handler);
                    }
                }
            }
            // Handlers are collected first and removed afterwards because unsubscribing changes
            // the list that was being enumerated.
            foreach (Microsoft.Win32.UserPreferenceChangedEventHandler handler in handlersToRemove)
            {
                Microsoft.Win32.SystemEvents.UserPreferenceChanged -= handler;
            }
        }
        /// <summary>
        /// UserPreferenceChanged is stored in a SystemEventInvokeInfo class which is private.
        /// This function takes an object, which is by definition a SystemEventInvokeInfo object,
        /// and retrives the Delegate field which points at the second piece of the chain 
        /// of delegates that responds to this event.
        /// </summary>
        /// <param name="pSystemEventInvokeInfo">an object that _is_ a SystemEventInvokeInfo</param>
        /// <returns>the Delegate field of the SystemEventInvokeInfo passed in</returns>
        private static System.Delegate GetDelegateFromSystemEventInvokeInfo(Object pSystemEventInvokeInfo)
        {
            Type t = pSystemEventInvokeInfo.GetType();
            FieldInfo dField = t.GetField("_delegate", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.FlattenHierarchy);
            Delegate d = dField.GetValue(pSystemEventInvokeInfo) as Delegate;
            return d;
        }

        // private fields ////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// this is the list of delegates that are hooked to UserPreferenceChanged
        /// they're stored in a SystemEventInvokeInfo class which is private.  
        /// </summary>
        private static System.Collections.IList _UserPreferenceChangedList;
        
    }
}
