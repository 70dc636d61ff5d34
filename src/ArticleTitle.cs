/*
 * Title bar of an article window that builds close, maximize, dock, pin, tool, back and forward
 * buttons and re-raises their clicks as its own events. The buttons are grouped into lists that
 * decide which ones sit in the inherited LTControls collection as the bar switches between normal
 * mode, small mode, jump-out mode and navigation mode. Button images come from a shared caption
 * strip loaded once per process; state properties such as Maximized, Docked, ToolsVisible and
 * AutoHide swap the image and tooltip of the matching button. A timer-driven busy indicator cycles
 * icon frames, and colours follow the application skin, reapplied on every skin change until
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Solvelin.Ace.Util;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    public class ArticleTitle : TitleBarLT
    {
        #region Events

        public event EventHandler CloseButtonClick;
        public event EventHandler MaximizeButtonClick;
        public event EventHandler DockButtonClick;
        public event EventHandler ToolButtonClick;
        public event EventHandler PinButtonClick;
        public event EventHandler ForwardButtonClick;
        public event EventHandler BackButtonClick;
        public event System.EventHandler TitleDoubleClick;
        public event System.EventHandler SmallModeChanged;
        #endregion


        #region Private Fields

        /// <summary>
        /// Size of one caption button image; the caption strip is cut into pieces of this size.
        /// </summary>
        private const int m_ImageWidth = 12;
        private const int m_ImageHeight = 11;
        /// <summary>
        /// Bar height while the title is shown; ShowTitle toggles between this and 0.
        /// </summary>
        private const int m_TitleHeight = 20;

        /// <summary>
        /// Shared by all instances and filled once by the static constructor.
        /// </summary>
        private static ImageList m_ImageList;
        private LTExButton m_CloseButton;
        private LTExButton m_MaximizeButton;
        private LTExButton m_DockButton;
        private LTExButton m_PinButton;
        private LTExButton m_ToolButton;
        private LTExButton m_ForwardButton;
        private LTExButton m_BackButton;
        private bool m_ShowTitle = true;


        private bool m_ToolsVisible;
        private bool m_Maximized;
        private bool m_Docked;
        private bool m_AutoHide = true;
        private static ImageList m_BusyImageList;
        private static ImageList m_BusyOkImageList;
        private bool m_BusyIndicator;
        private Image m_SavedIcon;

        /// <summary>
        /// Lets BusyIndicator marshal the real work onto the control's thread with BeginInvoke.
        /// </summary>
        delegate void SetBusyIndicatorDelegate(bool value);

        private Timer BusyAnimTimer = new Timer();
        /// <summary>
        /// Holds the current tick handler so a new busy run can detach the previous one before
        /// attaching its own.
        /// </summary>
        private EventHandler m_BusyTickHandler;

        private SetBusyIndicatorDelegate m_BusyIndicatorDelegate;

        /// <summary>
        /// Positions of the pictures inside the caption strip; each value is used directly as an
        /// index into m_ImageList.Images.
        /// </summary>
        enum ImageIndex
        {
            Close = 0,
            ToolsHidden = 1,
            ToolsVisible = 2,
            AutoHide = 3,
            AutoShow = 4,
            Forward = 5,
            Back = 6,
            Maximize = 7,
            Restore = 8,
            Dock = 9,
            Undock = 10
        }

        #region ToolTips

        /// <summary>
        /// Button groups. Normal-list buttons are added or removed on small-mode changes, the small
        /// list names those kept in small mode, the nav list is added or removed by
        /// SetNavigationControls, and the extra list tracks the caller-supplied controls from
        /// SetExtraControls.
        /// </summary>
        private List<ILTControl> m_NormalList = new List<ILTControl>();
        private List<ILTControl> m_SmallList = new List<ILTControl>();
        private List<ILTControl> m_NavList = new List<ILTControl>();
        private List<ILTControl> m_ExtraList = new List<ILTControl>();

        /// <summary>
        /// Default dock tooltip, restored by Docked whenever the window is not docked.
        /// </summary>
        private string m_DockTooltipText = "עגן חלון - במידה והחלון מהבהב, אין מקום לעגינה";
        #endregion
        #endregion

        #region ctor
        /// <summary>
        /// Cuts a loaded image into equal pieces of imageSize via AddStrip. If the loader yields no
        /// bitmap the method returns null, not an empty list.
        /// </summary>
        private static ImageList LoadImageList(string fullname, Size imageSize, bool makeTransparent)
        {
            ImageList imageList = new ImageList();
            imageList.ImageSize = imageSize;
            Bitmap strip = (Bitmap)ImageLoader.Load(fullname, makeTransparent);
            if (strip == null)
            {
                return null;
            }
            imageList.Images.AddStrip(strip);
            return imageList;
        }

        /// <summary>
        /// Runs once before the first instance is built, so every title bar shares the same image
        /// lists.
        /// </summary>
        static ArticleTitle()
        {
            m_ImageList = LoadImageList("ImagesCaptionIDE.png", new Size(m_ImageWidth, m_ImageHeight), false);
            m_BusyImageList = LoadImageList("loading.png", new Size(18, 18), false);
            m_BusyOkImageList = LoadImageList("loading.png", new Size(18, 18), false);

        }

        /// <summary>
        /// Builds every button, places them in their groups, wires each Click to a private handler
        /// and then applies the skin.
        /// </summary>
        public ArticleTitle() : base()
        {
            Height = m_TitleHeight;
            Text = "Empty Article";
            TextAlignment = StringAlignment.Far;

            #region Initialize Controls

            // Close Button
            m_CloseButton = new LTExButton("BtnClose");
            m_CloseButton.Alignment = ContentAlignment.MiddleRight;
            m_CloseButton.Image = m_ImageList.Images[(int)ImageIndex.Close];

            // Maximize/Restore Button
            m_MaximizeButton = new LTExButton("BtnMax");
            m_MaximizeButton.Alignment = ContentAlignment.MiddleRight;
            m_MaximizeButton.Image = m_ImageList.Images[(int)ImageIndex.Maximize];

            // Dock Button
            m_DockButton = new LTExButton("BtnDock");
            m_DockButton.Alignment = ContentAlignment.MiddleRight;
            m_DockButton.Image = m_ImageList.Images[(int)ImageIndex.Dock];

            // Pin Button
            m_PinButton = new LTExButton("BtnPin");
            // The pin button starts hidden; ShowPin turns it on.
            m_PinButton.Visible = false;
            m_PinButton.Alignment = ContentAlignment.MiddleRight;
            m_PinButton.Image = m_ImageList.Images[(int)ImageIndex.AutoShow];

            // Tool Button
            m_ToolButton = new LTExButton("BtnTool");
            m_ToolButton.Alignment = ContentAlignment.MiddleRight;
            m_ToolButton.Image = m_ImageList.Images[(int)ImageIndex.ToolsHidden];

            // Forward Button
            m_ForwardButton = new LTExButton("BtnFwd");
            m_ForwardButton.Alignment = ContentAlignment.MiddleLeft;
            m_ForwardButton.Image = m_ImageList.Images[(int)ImageIndex.Forward];

            // Back Button
            m_BackButton = new LTExButton("BtnBack");
            m_BackButton.Alignment = ContentAlignment.MiddleLeft;
            m_BackButton.Image = m_ImageList.Images[(int)ImageIndex.Back];
            
            // Visibility properties
            m_ToolsVisible = false;

            #endregion

            #region Captions settings
            // Normal Title size group
            m_NormalList.Add(m_ToolButton);
            // Buttons handled by small-mode switching, in the order they are re-added when leaving
            // small mode.
            m_NormalList.Add(m_PinButton);
            m_NormalList.Add(m_DockButton);
            m_NormalList.Add(m_MaximizeButton);
            m_NormalList.Add(m_CloseButton);

            // Normal Title controls group for navigation
            m_NavList.Add(m_ForwardButton);
            // Back and forward are kept apart so SetNavigationControls can add or remove them as a
            // pair.
            m_NavList.Add(m_BackButton);

            // Smallmode Title size group
            m_SmallList.Add(m_CloseButton);

            #endregion

            #region Tool Tips

            // Close Button
            m_CloseButton.ToolTipText = "סגור חלון";
            m_CloseButton.Click += HandleCloseButtonClick;

            // Maximize Button
            m_MaximizeButton.ToolTipText = "הגדל חלון";
            m_MaximizeButton.Click += HandleMaximizeButtonClick;

            // Dock Button
            m_DockButton.ToolTipText = m_DockTooltipText;
            m_DockButton.Click += HandleDockButtonClick;

            // Pin Button
            m_PinButton.ToolTipText = "נעץ מאמר נשלף";
            m_PinButton.Click += HandlePinButtonClick;

            // Tool Button
            m_ToolButton.ToolTipText = "הראה כלים";
            m_ToolButton.Click += HandleToolButtonClick;

            // Back Button
            m_BackButton.ToolTipText = "חזור";
            m_BackButton.Click += HandleBackButtonClick;
            // Both navigation buttons start disabled until the owner sets BackButtonEnabled or
            // ForwardButtonEnabled.
            m_BackButton.Enabled = false;

            // Forward Button
            m_ForwardButton.ToolTipText = "קדימה";
            m_ForwardButton.Click += HandleForwardButtonClick;
            m_ForwardButton.Enabled = false;

            #endregion

            CaptionTipText = "לחץ על אוכלוסיה/חשבון להוספה/החלפה";

            // Lays out the buttons once all of them exist.
            PositionButtons();

            // Created once so every marshalled BusyIndicator change reuses the same delegate.
            m_BusyIndicatorDelegate = new SetBusyIndicatorDelegate(InternalSetBusyIndicator);

            ApplySkin();
        }
        #endregion ctor 

        /// <summary>
        /// Removes close, maximize and dock from the normal group so later small-mode switches no
        /// longer add or remove them; the buttons are not taken out of LTControls here. Invalidate
        /// asks for a repaint.
        /// </summary>
        internal void SetJumpoutMode()
        {
            if (m_NormalList.Contains(m_CloseButton))
            {
                m_NormalList.Remove(m_CloseButton);
            }
            if (m_NormalList.Contains(m_MaximizeButton))
            {
                m_NormalList.Remove(m_MaximizeButton);
            }
            if (m_NormalList.Contains(m_DockButton))
            {
                m_NormalList.Remove(m_DockButton);
            }
            Invalidate();
        }

        

        /// <summary>
        /// Replaces the caller-supplied extra controls. Controls from the previous set that are in
        /// LTControls but not in the new set are removed, and new controls not already in
        /// LTControls are inserted with position argument 0. For example, previous {A,B} and new
        /// {B,C} removes A, inserts C and leaves B where it is. A null argument removes all
        /// previous extras.
        /// </summary>
        internal void SetExtraControls(List<ILTControl> controls)
        {
            List<ILTControl> list = new List<ILTControl>();
            List<ILTControl> list2 = new List<ILTControl>();

            // Both changes are gathered into lists first because LTControls is enumerated here and
            // must not be modified during the loop.
            foreach (ILTControl c in LTControls)
            {
                if ((m_ExtraList != null) && m_ExtraList.Contains(c))
                {
                    if ((controls == null) || !controls.Contains(c))
                    {
                        list.Add(c);
                    }
                }
            }

            if (controls != null)
            {
                foreach (ILTControl c in controls)
                {
                    if (!(LTControls.Contains(c)))
                    {
                        list2.Add(c);
                    }
                }
            }

            // Saved before the edits so the next call compares against this set.
            m_ExtraList = controls;

            foreach (ILTControl control in list)
            {
                LTControls.Remove(control);
            }

            foreach(ILTControl control in list2)
            {
                LTControls.Insert(control, 0);
            }
        }

        /// <summary>
        /// True adds back and forward to LTControls, false removes them; each check against
        /// Contains means repeated calls with the same value leave the collection unchanged.
        /// </summary>
        internal void SetNavigationControls(bool set)
        {
            foreach (ILTControl control in m_NavList)
            {
                if (set)
                {
                    if (!LTControls.Contains(control))
                    {
                        LTControls.Add(control);
                    }
                }
                else
                {
                    if (LTControls.Contains(control))
                    {
                        LTControls.Remove(control);
                    }
                }
            }
        }

        /// <summary>
        /// Entering small mode removes each normal-group button not also in the small group, so
        /// only close stays. Leaving it removes and re-adds every normal-group button, which
        /// appends them to LTControls in normal-list order. SmallModeChanged is raised after the
        /// controls are updated.
        /// </summary>
        protected override void OnSmallModeChanged()
        {
            foreach(ILTControl control in m_NormalList)
            {
                if (SmallMode)
                {
                    if( LTControls.Contains(control) && ! m_SmallList.Contains(control))
                    {
                        LTControls.Remove(control);
                    }
                }
                else
                {
                    if (LTControls.Contains(control))
                    {
                        LTControls.Remove(control);
                    }
                    LTControls.Add(control);
                }
            }
            if (SmallModeChanged != null)
            {
                SmallModeChanged(this, EventArgs.Empty);
            }
        }

        // Public Properties
        internal bool ShowTitle
        {
            get { return m_ShowTitle; }
            set
            {
                if (m_ShowTitle == value)
                {
                    return;
                }
                m_ShowTitle = value;
                // Hiding the title collapses the bar to zero height rather than hiding the
                // control.
                Height = m_ShowTitle ? m_TitleHeight : 0;
            }
        }

        public int TitleHeight
        {
            get { return Height; }
            set { Height = value; }
        }

        internal bool ShowPin
        {
            get { return m_PinButton.Visible; }
            set
            {
                // Returns early when the value is unchanged.
                if (value == ShowPin)
                {
                    return;
                }
                m_PinButton.Visible = value;

            }
        }

        internal bool ShowMaximizeButton
        {
            get { return m_MaximizeButton.Visible; }
            set
            {
                m_MaximizeButton.Visible = value;
            }
        }

        internal bool MaximizeButtonEnabled
        {
            get { return m_MaximizeButton.Enabled; }
            set
            {
                m_MaximizeButton.Enabled = value;
            }
        }

        internal bool ShowDockButton
        {
            get { return m_DockButton.Visible; }
            set
            {
                m_DockButton.Visible = value;
            }
        }

        internal bool DockButtonEnabled
        {
            get { return m_DockButton.Enabled; }
            set
            {
                m_DockButton.Enabled = value;
            }
        }

        public Color TitleBackColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public bool ToolButtonEnabled
        {
            get { return m_ToolButton.Enabled; }
            internal set { m_ToolButton.Enabled = value; }
        }

        public bool ToolButtonVisible
        {
            get { return m_ToolButton.Visible; }
            internal set { m_ToolButton.Visible = value; }

        }

        public bool BackButtonEnabled
        {
            get { return m_BackButton.Enabled; }
            internal set { m_BackButton.Enabled = value; }
        }

        public bool ForwardButtonEnabled
        {
            get { return m_ForwardButton.Enabled; }
            internal set { m_ForwardButton.Enabled = value; }
        }

        public bool Maximized
        {
            get
            {
                return m_Maximized;
            }
            set
            {
                m_Maximized = value;
                // Picks the Restore picture while maximized and Maximize otherwise.
                int index = (int)(m_Maximized ? ImageIndex.Restore : ImageIndex.Maximize);
                m_MaximizeButton.Image = m_ImageList.Images[index];
                m_MaximizeButton.ToolTipText = (m_Maximized ? "שחזר חלון" : "הגדל חלון");
                // The close button is hidden while maximized, and the buttons are laid out again
                // because the visible set changed.
                m_CloseButton.Visible = ! m_Maximized;
                mm_LTControlsUpdRect = PositionButtons();
            }
        }

        public bool Docked
        {
            get
            {
                return m_Docked;
            }
            set
            {
                m_Docked = value;
                int index = (int)(m_Docked ? ImageIndex.Undock : ImageIndex.Dock);
                m_DockButton.Image = m_ImageList.Images[index];
                m_DockButton.ToolTipText = (m_Docked ? "שחרר חלון" : m_DockTooltipText);
            }
        }

        public bool ToolsVisible
        {
            get { return m_ToolsVisible; }
            set
            {
                // Returns early when the value is unchanged, so the button image is not swapped
                // for nothing.
                if ( m_ToolsVisible == value )
                {
                    return;
                }
                m_ToolsVisible = value;
                int index = (int) ImageIndex.ToolsHidden;
                if (m_ToolsVisible) 
                { 
                    index = (int) ImageIndex.ToolsVisible; 
                }
                m_ToolButton.Image = m_ImageList.Images[index];
                m_ToolButton.ToolTipText = (ToolsVisible ? "הסתר כלים" : "הראה כלים");
            }
        }

        public bool AutoHide
        {
            get { return m_AutoHide; }
            set
            {
                if (m_AutoHide == value)
                {
                    return;
                }
                m_AutoHide = value;
                int index = (int)ImageIndex.AutoHide;
                // While auto-hide is on, the pin shows the AutoShow picture; with auto-hide off it
                // shows AutoHide.
                if (m_AutoHide) { index = (int)ImageIndex.AutoShow; }
                m_PinButton.Image = m_ImageList.Images[index];
                m_PinButton.ToolTipText = (AutoHide ? "נעץ מאמר נשלף" : "בטל נעיצה");
            }
        }

        public bool BusyIndicator
        {
            get { return m_BusyIndicator; }
            set
            {
                if (value == m_BusyIndicator)
                {
                    return;
                }

                // From another thread the change is queued with BeginInvoke and the field is set
                // at once, so the getter may report the new value before the animation has started
                // or stopped.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(m_BusyIndicatorDelegate, value);
                }
                else
                {
                    InternalSetBusyIndicator(value);
                }
                m_BusyIndicator = value;


            }
        }

        bool m_UseOkBusyIndicator = false;
        public bool UseOkBusyIndicator
        {
            get
            {
                return m_UseOkBusyIndicator;
            }
            set
            {
                if (m_UseOkBusyIndicator == value)
                {
                    return;
                }
                m_UseOkBusyIndicator = value;
            }
        }
        #region Private Methods

        /// <summary>
        /// True inside the 16 by 16 square starting at (1,1); for example (5,5) hits while (17,5)
        /// misses, because the right edge is excluded.
        /// </summary>
        private bool InTopLeftCornertBound(Point p)
        {
            Rectangle r = new Rectangle(1, 1, 16, 16);
            return r.Contains(p);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // A double-click on that corner acts like the close button.
            if (InTopLeftCornertBound(e.Location))
            {
                HandleCloseButtonClick(this, e);
                return;
            }
            bool click;
            // A double-click on empty space or on the title panel raises TitleDoubleClick;
            // double-clicks on buttons are left to the buttons.
            LTControlWithEvents c = GetControlMouseOn(e.Location, out click);
            if (c == null || c is LTTitlePanel)
            {
                if ( TitleDoubleClick != null )
                {
                    TitleDoubleClick(this, e);
                }
                return;
            }

        }

        /// <summary>
        /// Turning on saves the current icon and starts a 50 ms timer, about 20 frames a second;
        /// turning off stops the timer and restores the saved icon.
        /// </summary>
        private void InternalSetBusyIndicator(bool value)
        {

            if (value)
            {
                m_SavedIcon = Icon;
                int CurrIndex = 0;
                BusyAnimTimer.Interval = 50;
                BusyAnimTimer.Start();
                // Detaching the previous handler first keeps only one handler on the timer across
                // repeated busy runs.
                BusyAnimTimer.Tick -= m_BusyTickHandler;
                // CurrIndex is a local captured by this handler, so each run starts at frame 0 and
                // wraps; with four frames the ticks show 0,1,2,3,0. The image list is chosen on
                // each tick, so changing UseOkBusyIndicator takes effect during a run.
                m_BusyTickHandler = delegate(Object se, EventArgs ea)
                {
                    ImageList org = m_UseOkBusyIndicator ? m_BusyOkImageList : m_BusyImageList;
                    if (CurrIndex >= org.Images.Count)
                    {
                        CurrIndex = 0;
                    }
                    Icon = (Bitmap)org.Images[CurrIndex++];

                };
                BusyAnimTimer.Tick += m_BusyTickHandler;
            }
            else
            {
                BusyAnimTimer.Stop();
                Icon = m_SavedIcon;
            }


        }

        #region Event Methods
        private void HandleCloseButtonClick(object sender, EventArgs e)
        {
            if (CloseButtonClick != null)
            {
                CloseButtonClick(this, e);
            }
        }

        private void HandleMaximizeButtonClick(object sender, EventArgs e)
        {
            if (MaximizeButtonClick != null)
            {
                MaximizeButtonClick(this, e);
            }
        }

        private void HandleDockButtonClick(object sender, EventArgs e)
        {
            if (DockButtonClick != null)
            {
                DockButtonClick(this, e);
            }
        }

        private void HandleToolButtonClick(object sender, EventArgs e)
        {
            // The state is flipped before raising the event, so listeners read the new
            // ToolsVisible value.
            ToolsVisible = !ToolsVisible; 

            if (ToolButtonClick != null)
            {
                ToolButtonClick(this, e);
            }
        }

        private void HandlePinButtonClick(object sender, EventArgs e)
        {
            // As with the tool button, AutoHide is flipped before PinButtonClick is raised.
            AutoHide = !AutoHide;

            if (PinButtonClick != null)
            {
                PinButtonClick(this, e);
            }
        }

        private void HandleBackButtonClick(object sender, EventArgs e)
        {
            if (BackButtonClick != null)
            {
                // Navigation events pass EventArgs.Empty, not the click arguments.
                BackButtonClick(this, EventArgs.Empty);
            }
        }

        private void HandleForwardButtonClick(object sender, EventArgs e)
        {
            if (ForwardButtonClick != null)
            {
                ForwardButtonClick(this, EventArgs.Empty);
            }
        }
        #endregion
        #endregion

        #region Other
        /// <summary>
        /// Reads four named draw styles for the active colours and font, inactive colours, tooltip
        /// colours and the selected-icon highlight.
        /// </summary>
        private void ApplySkin()
        {
            DrawStyle s = IxnelixGui.Application.GetDrawStyle("ArticleTitle");
            BackColor = s.BackColor;
            ForeColor = s.ForeColor;
            this.Font = s.Font;

            s = IxnelixGui.Application.GetDrawStyle("InactiveArticleTitle");
            InactiveBackColor = s.BackColor;
            InactiveForeColor = s.ForeColor;

            s = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/Tooltip");
            ToolTipBackColor = s.BackColor;
            ToolTipForeColor = s.ForeColor;

            s = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/SelectedIcon");
            LightColor = s.BackColor;
            LightBorderColor = s.ForeColor;

            // Removing the handler before adding it means the repeated calls from
            // HandleCurrentSkinChanged keep exactly one subscription, since delegates to the same
            // method on the same object compare equal.
            IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler(HandleCurrentSkinChanged);
            IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(HandleCurrentSkinChanged);
        }

        void HandleCurrentSkinChanged(object sender, EventArgs e)
        {
            ApplySkin();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Ends skin updates before tearing down, then empties the button groups and
                // LTControls.
                IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler(HandleCurrentSkinChanged);
                m_NormalList.Clear();
                m_SmallList.Clear();
                m_NavList.Clear();
                LTControls.Clear();
                // The timer is stopped and dropped.
                if (BusyAnimTimer != null)
                {
                    BusyAnimTimer.Stop();
                }
                BusyAnimTimer = null;

                // Each button's Click handler is detached before that button is disposed.
                m_CloseButton.Click -= new System.EventHandler(this.HandleCloseButtonClick);
                m_CloseButton.Dispose();
                m_MaximizeButton.Click -= new System.EventHandler(this.HandleMaximizeButtonClick);
                m_MaximizeButton.Dispose();
                m_DockButton.Click -= new System.EventHandler(this.HandleDockButtonClick);
                m_DockButton.Dispose();
                m_PinButton.Click -= new System.EventHandler(this.HandlePinButtonClick);
                m_PinButton.Dispose();
                m_ToolButton.Click -= new System.EventHandler(this.HandleToolButtonClick);
                m_ToolButton.Dispose();
                m_BackButton.Click -= new System.EventHandler(this.HandleBackButtonClick);
                m_BackButton.Dispose();
                m_ForwardButton.Click -= new System.EventHandler(this.HandleForwardButtonClick);
                m_ForwardButton.Dispose();
            }
            base.Dispose(disposing);
        }

    }

}
