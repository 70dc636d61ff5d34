/*
 * Hosts an IxnelixMesh of splitter panels inside a ToolStripContainer, with a command strip and a
 * strip of drawn panels on its edges. The constructor connects the page to application skin and
 * event notifications. It also hooks MouseDown on every nested control, so a click anywhere closes
 * open auto-hide drawn panels and activates the splitter panel under the cursor. Loading can be
 * deferred: LoadFromElement on an inactive page only stores the XML, and SetActiveStatus(true)
 * applies it later inside an IsLoading bracket, so ShowNeededTools waits until OnPageLoaded.
 * Changes of the active panel or view lead to ShowNeededTools, which shows only the drawn-panel
 * strip items that the active control or the page itself declares as needed. The command strip is
 * built from mesh commands plus print and properties commands, and only while m_NeedRebuildStrip
 * is set.
 */
#region InternalUsings
using System;
using Solvelin.Ace;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Aoc;
using Solvelin.Ace.UI.Properties;
using Aoc.Misc;
using Solvelin.Ace.Util;
#endregion

namespace Solvelin.Ace.UI
{
    /// <summary>Defines a page.</summary>
    [
      Solvelin.Ace.AceObjectImageAttribute("Solvelin.Ace.UI.Resources.page.png;Ixnelix"),
      System.ComponentModel.TypeConverterAttribute(typeof(IxnelixPageTypeConverter)),
      NeededToolAttribute("Solvelin.Ace.UI.ParamChooser"),
      NeededToolAttribute("Solvelin.Ace.UI.ItemChooser"),
      System.ComponentModel.DisplayName("דף"),
      NeededToolAttribute("Solvelin.Ace.UI.FieldChooser")
    ]
    public class IxnelixPage : UserControl, Solvelin.Ace.IIxnelixObject, Solvelin.Ace.ISaveable, ICloneable
    {
        #region Global Variables

        #region Private

        /// <summary>
        /// Mesh supplied by the internal constructor or created by the default one; it is docked
        /// inside the content panel of m_MainPanel.
        /// </summary>
        private IxnelixMesh m_IxnelixMesh;

        private AceSimpleCommand m_ShowPropertiesCommand;
        private DrawnPanelsToolStrip m_DrawnPanelsToolStrip = null;
        /// <summary>
        /// Article shown in the mesh's active panel, if any. The page stays subscribed to its view
        /// collection's SelectedIndexChanged only while it is active.
        /// </summary>
        private IxnelixArticle m_Article = null;

        /// <summary>
        /// Index of m_Image in the static ImageList, or -1 when no image is set.
        /// </summary>
        private int m_ImageIndex = -1;
        private string m_Caption = null;
        private Image m_Image = null;

        /// <summary>
        /// XML stored by LoadFromElement while the page is inactive; InternalLoadFromElement
        /// applies it and clears it. Non-null means loading is still pending.
        /// </summary>
        private XmlElement m_XmlElement = null;
        /// <summary>
        /// Set by SetActiveStatus; it decides whether loading and strip rebuilds happen now or are
        /// deferred.
        /// </summary>
        private bool m_ActiveStatus = false;

        #endregion

        #region Protected

        /// <summary>
        /// Root container added to the page. Its four edge panels hold the strips and its
        /// ContentPanel holds the mesh.
        /// </summary>
        protected ToolStripContainer m_MainPanel = new ToolStripContainer();

        #endregion
 

        #region For private purposes only

        private AceToolBar m_CommandStrip = new AceToolBar();

        private DrawnPanelCollection m_DrawnPanelCollection = new DrawnPanelCollection();

        /// <summary>
        /// Starts true so the first BuildCommandStrip call builds the strip. It is cleared after
        /// each build and set again when the skin changes on an inactive page.
        /// </summary>
        private bool m_NeedRebuildStrip = true;

        /// <summary>
        /// Drives FlashToolStripButtonAndText. Its Tag holds the one FlashSupp instance that every
        /// flash reuses.
        /// </summary>
        private Timer m_FlashButtonTimer = new Timer();

        private bool m_ShowCommands = true;
        /// <summary>
        /// While false, the next Dispose call is skipped and resets this back to true.
        /// </summary>
        private bool m_CanDispose = true;

        // class for transfering flash info in tag of the timer
        class FlashSupp
        {
            internal Image NormalImage = null;
            internal Image CurrentImage = null;
            internal Image InvertedImage = null;
            /// <summary>
            /// Time at which the tick handler stops flashing and restores the normal image and
            /// font.
            /// </summary>
            internal DateTime endTime = DateTime.MinValue;
            internal ToolStripButton Button = null;
            internal Font NormalFont = null;
            internal Font BigFont = null;
            internal LinkLabel InfoLabel = null;
        }

        private static readonly Random m_Random = new Random(DateTime.Now.GetHashCode());
        /// <summary>
        /// Static, so every page adds its images to the same list, and ImageIndex values are
        /// positions in this shared list.
        /// </summary>
        private static ImageList m_ImageList = new ImageList();


        #endregion

        #endregion
 
        #region  constructors

        /// <summary>
        /// Creates a page with its own new mesh through the internal constructor, which replaces a
        /// null mesh.
        /// </summary>
        public IxnelixPage()
            : this((IxnelixMesh)null)
        {
        }

        internal IxnelixPage(IxnelixMesh mesh)
        {
            // Hooked first on the page itself, which has no children yet. The ControlAdded handler
            // attached here then hooks m_MainPanel and its whole subtree when it is added below.
            AddMouseDispatchers(this);
            if (mesh == null)
                mesh = new IxnelixMesh();
            m_IxnelixMesh = mesh;
 
            SetStyle(ControlStyles.ContainerControl, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // Starts at the primary screen size; docking by the parent may change it later.
            this.Size = Screen.PrimaryScreen.Bounds.Size;
            Image = ImageLoader.GetImageForType(this.GetType());
            // Takes a proposed caption from the page collection. Clone overwrites it with the
            // source page's caption.
            Caption = IxnelixGui.Application.PageCollection.GetProposedCaption();
            m_DrawnPanelsToolStrip = new DrawnPanelsToolStrip(this);

            m_IxnelixMesh.Dock = DockStyle.Fill;
            m_IxnelixMesh.ActivePanelChanged += HandleIxnelixMeshActivePanelChanged;

            m_MainPanel.Dock = DockStyle.Fill;
            m_MainPanel.BackColor = Color.WhiteSmoke;
            m_MainPanel.TopToolStripPanel.RightToLeft = RightToLeft.No;

            m_MainPanel.TopToolStripPanelVisible = true;
            m_MainPanel.BottomToolStripPanelVisible = true;
            m_MainPanel.LeftToolStripPanelVisible = true;
            m_MainPanel.RightToolStripPanelVisible = true;
            // Right clicks on any of the four edge panels go to the same handler, which forwards
            // them to the owning notebook.
            m_MainPanel.TopToolStripPanel.MouseDown += TopToolStripPanel_MouseDown;
            m_MainPanel.BottomToolStripPanel.MouseDown += TopToolStripPanel_MouseDown;
            m_MainPanel.LeftToolStripPanel.MouseDown += TopToolStripPanel_MouseDown;
            m_MainPanel.RightToolStripPanel.MouseDown += TopToolStripPanel_MouseDown;

            // The drawn-panel strip starts on the left edge; the DrawnPanelEdge setter can move it
            // later.
            m_MainPanel.LeftToolStripPanel.Join(m_DrawnPanelsToolStrip);
            if (IxnelixGui.PageLeftEdgeToolbars)
                m_MainPanel.LeftToolStripPanel.Join(m_CommandStrip);
            else
                m_MainPanel.TopToolStripPanel.Join(m_CommandStrip);

            // Resize handling of the root panel is suspended while the mesh is parented and the
            // page is assembled, and turned back on after the page holds m_MainPanel.
            m_IxnelixMesh.RootPanel.IgnoreResize = true;
            m_MainPanel.ContentPanel.Controls.Add(m_IxnelixMesh);

            Controls.Add(m_MainPanel);

            m_IxnelixMesh.RootPanel.IgnoreResize = false;
            this.RightToLeft = RightToLeft.No;
            
            // Runs after both strips exist, because ApplySkin sets colors and fonts on them.
            ApplySkin();

            
            IxnelixGui.Application.CurrentSkinChanged += HandleCurrentSkinChanged;
            // Other listeners learn of the page only after it is fully built and skinned.
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.PageCreated, this);
            IxnelixGui.Application.AceApplicationEvent += Application_AceApplicationEvent;

            m_FlashButtonTimer.Tick += new EventHandler(m_FlashButtonTimer_Tick);
            // The tick handler casts this Tag back to FlashSupp, so it must be set before any
            // flash starts.
            m_FlashButtonTimer.Tag = new FlashSupp();
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Walks a control tree recursively. It hooks MouseDown and the ControlAdded and
        /// ControlRemoved events, so children added or removed later are hooked or unhooked too.
        /// For a ToolStrip it also hooks the items it holds now and its ItemAdded and ItemRemoved
        /// events. An argument that is not a Control is ignored.
        /// </summary>
        private void AddMouseDispatchers(object src)
        {
            Control c = src as Control;
            ToolStrip ts = c as ToolStrip;
            if (ts != null)
            {
                ts.MouseDown += HandleMouseDown;
                ts.ItemAdded += HandleItemAdded;
                ts.ItemRemoved += HandleItemRemoved;
                foreach (ToolStripItem tsi in ts.Items)
                    tsi.MouseDown += HandleMouseDown;
            }
            if (c != null)
            {
                c.MouseDown += HandleMouseDown;
                c.ControlAdded += HandleControlAdded;
                c.ControlRemoved += HandleControlRemoved;
                foreach (Control cc in c.Controls)
                    AddMouseDispatchers(cc);
            }

        }

        void HandleControlAdded(object sender, ControlEventArgs e)
        {
            AddMouseDispatchers(e.Control);
        }
        
        void HandleControlRemoved(object sender, ControlEventArgs e)
        {
            RemoveMouseDispatchers(e.Control);
        }

        private void HandleItemRemoved(object sender, ToolStripItemEventArgs e)
        {
            RemoveMouseDispatchers(e.Item);
         }

        private void HandleItemAdded(object sender, ToolStripItemEventArgs e)
        {
            AddMouseDispatchers(e.Item);
        }

        /// <summary>
        /// Mirror of AddMouseDispatchers: it detaches the same handlers from the same tree, so a
        /// removed subtree no longer reaches this page. Dispose calls it on the page itself.
        /// </summary>
        private void RemoveMouseDispatchers(object src)
        {
            Control c = src as Control;
            ToolStrip ts = c as ToolStrip;
            if (ts != null)
            {
                ts.MouseDown -= HandleMouseDown;
                ts.ItemAdded -= HandleItemAdded;
                ts.ItemRemoved -= HandleItemRemoved;
                foreach (ToolStripItem tsi in ts.Items)
                    tsi.MouseDown -= HandleMouseDown;
            }
            if (c != null)
            {
                c.MouseDown -= HandleMouseDown;
                c.ControlAdded -= HandleControlAdded;
                c.ControlRemoved -= HandleControlRemoved;
                foreach (Control cc in c.Controls)
                    RemoveMouseDispatchers(cc);
            }
        }

        /// <summary>
        /// Runs for a mouse press on any hooked control. Presses inside an open drawn panel are
        /// left alone. Any other press closes open auto-hide drawn panels and makes the splitter
        /// panel under the cursor the active one.
        /// </summary>
        protected virtual void HandleMouseDown(object sender, MouseEventArgs e)
        {
            // Mono raises a strip's MouseDown over its items too; Windows raises only the item's.
            ToolStrip strip = sender as ToolStrip;
            if (strip != null && strip.GetItemAt(e.Location) != null)
                return;
            // Screen coordinates are used because the sender can be any nested control, so
            // e.Location is relative to different origins.
            Point mouseLoc = Control.MousePosition;
            foreach (DrawnPanel d in DrawnPanelCollection)
            {
                if (d.Status == DrawnPanelStatus.Open)
                {
                    // A press inside any open drawn panel, including an auto-hide one, returns
                    // before CloseAutoHidePanels, so that panel stays open.
                    if (d.ClientRectangle.Contains(d.PointToClient(mouseLoc)))
                        return;
                }
            }
            CloseAutoHidePanels();
            Point p = this.IxnelixMesh.PointToClient(mouseLoc);
            IxnelixSplitterPanel mzp = this.IxnelixMesh.IxnelixSplitterPanelAtPoint(p);
            if (mzp != null)
                this.IxnelixMesh.ActivePanel = mzp;
        }

        /// <summary>
        /// On application start it shows the needed tools. When a control is added to this page,
        /// and the added object is not a NewControlsControl, it raises ActiveControlChanged. Events
        /// that name another page are ignored.
        /// </summary>
        private void Application_AceApplicationEvent(object sender, AceApplicationEventArgs e)
        {
           switch (e.EventType)
            {
                case AceApplicationEventType.Started:
                    ShowNeededTools();
                    break;
                case AceApplicationEventType.ControlAddedToPage:
                    IxnelixPage page = e.EventData1 as IxnelixPage;
                    if (this != page)
                        return;
                    NewControlsControl ctrp = e.EventData as NewControlsControl;
                    if (ctrp == null)
                        OnActiveControlChanged();
                    break;
            }
        }


        /// <summary>
        /// Raises ActiveControlChanged, then moves the SelectedIndexChanged subscription from the
        /// old article to the article in the new active panel. Unsubscribing first means only one
        /// article's view changes can reach this page.
        /// </summary>
        void HandleIxnelixMeshActivePanelChanged(object sender, EventArgs e)
        {
            OnActiveControlChanged();
            if (m_Article != null)
                m_Article.ControlViewCollection.SelectedIndexChanged -= HandleSelectedIndexChanged;
            m_Article = null;
            // Stays null when the active panel holds something other than an IxnelixArticle; no
            // subscription is made then.
            m_Article = this.IxnelixMesh.ActivePanel.Control as IxnelixArticle;
            if (m_Article != null)
                m_Article.ControlViewCollection.SelectedIndexChanged += HandleSelectedIndexChanged;
        }

        void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            OnActiveControlChanged();
        }

        /// <summary>
        /// Only right clicks are forwarded. The event args are translated from the edge panel's
        /// coordinates into the notebook's before calling its handler. Nothing happens when the
        /// page has no parent form.
        /// </summary>
        void TopToolStripPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            IxnelixNotebook win = (IxnelixNotebook)this.ParentForm;
            if (win == null)
                return;
            MouseEventArgs ee = MouseLocation.Translate(sender as Control, win, e);
            win.HandleMouseDown(sender, ee);
        }

        /// <summary>
        /// An active page calls BuildCommandStrip and refreshes the drawn-panel strip at once. An
        /// inactive page only sets m_NeedRebuildStrip, so the rebuild happens in
        /// SetActiveStatus(true).
        /// </summary>
        void HandleCurrentSkinChanged(object sender, EventArgs e)
        {
            ApplySkin();
            if (m_ActiveStatus)
            {
                BuildCommandStrip();
                m_DrawnPanelsToolStrip.OnSkinChanged();
            }
            else
            {
                m_NeedRebuildStrip = true;
            }
        }

        /// <summary>
        /// Uses two named draw styles: "Page" for the page's own colors, and "PageToolbars" for all
        /// four edge panels and both strips.
        /// </summary>
        private void ApplySkin()
        {
            IApplication app = IxnelixGui.Application;
            DrawStyle style = app.GetDrawStyle("Page");
            this.BackColor = style.BackColor;
            this.ForeColor = style.ForeColor;
            style = app.GetDrawStyle("PageToolbars");
            m_MainPanel.TopToolStripPanel.BackColor = style.BackColor;
            m_MainPanel.TopToolStripPanel.ForeColor = style.ForeColor;
            m_MainPanel.TopToolStripPanel.Font = style.Font;
            m_MainPanel.LeftToolStripPanel.BackColor = style.BackColor;
            m_MainPanel.LeftToolStripPanel.ForeColor = style.ForeColor;
            m_MainPanel.LeftToolStripPanel.Font = style.Font;
            m_MainPanel.RightToolStripPanel.BackColor = style.BackColor;
            m_MainPanel.RightToolStripPanel.ForeColor = style.ForeColor;
            m_MainPanel.RightToolStripPanel.Font = style.Font;
            m_MainPanel.BottomToolStripPanel.BackColor = style.BackColor;
            m_MainPanel.BottomToolStripPanel.ForeColor = style.ForeColor;
            m_MainPanel.BottomToolStripPanel.Font = style.Font;
            m_CommandStrip.BackColor = style.BackColor;
            m_CommandStrip.ForeColor = style.ForeColor;
            m_CommandStrip.Font = style.Font;
            m_DrawnPanelsToolStrip.BackColor = style.BackColor;
            m_DrawnPanelsToolStrip.ForeColor = style.ForeColor;
            m_DrawnPanelsToolStrip.Font = style.Font;
        }

        /// <summary>
        /// Shows properties for the control of the selected view in the active panel's article. It
        /// falls back to the article's first view when none is selected, and to the page itself
        /// when the active panel holds no article.
        /// </summary>
        public void ShowActiveControlProperties()
        {
            object obj = this;
            IxnelixSplitterPanel sta = this.IxnelixMesh.ActivePanel;
            if (sta != null)
            {
                if (sta.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
                {
                    IxnelixArticle ace = sta.Control as IxnelixArticle;
                    if (ace != null)
                    {
                        IxnelixControlView av = ace.ControlViewCollection.SelectedView;
                        // ControlViewCollection[0] assumes the article has at least one view.
                        if (av == null)
                            av = ace.ControlViewCollection[0];
                        obj = av.IxnelixControl;
                    }
                }
            }
            IxnelixGui.Application.ShowPropertiesForObject(obj);
        }

        /// <summary>
        /// Splits the page into four areas with staggered horizontal splits. For Width 1200 and
        /// Height 800, the vertical split is at x 600, the left half splits at y 360 (9/20) and the
        /// right half at y 440 (11/20).
        /// </summary>
        public void SplitNewPage()
        {
            IxnelixSplitterPanel m_Splitter = this.IxnelixMesh.SplitterPanel;
            m_Splitter.InternalSplitAtPoint(new Point(Width / 2, 0), Orientation.Vertical);

            // The sub-splits continue only when the first split left exactly two splitter panels
            // in the root.
            if (this.IxnelixMesh.RootPanel.Controls.Count != 2)
                return;
            IxnelixSplitterPanel m_LeftPanel = this.IxnelixMesh.RootPanel.Controls[0] as IxnelixSplitterPanel;
            IxnelixSplitterPanel m_RightPanel = this.IxnelixMesh.RootPanel.Controls[1] as IxnelixSplitterPanel;
            if (m_LeftPanel == null || m_RightPanel == null)
                return;

            m_LeftPanel.InternalSplitAtPoint(
                new Point(0, (9 * Height) / 20), Orientation.Horizontal);
            m_RightPanel.InternalSplitAtPoint(
                new Point(0, (11 * Height) / 20), Orientation.Horizontal);
        }


        internal void SetDisplayStyle(ToolStripItemDisplayStyle displayStyle)
        {
            if (m_CommandStrip != null)
            {
                m_CommandStrip.SetDisplayStyle(displayStyle);
            }
        }

        /// <summary>
        /// Each time the page becomes visible it calls BuildCommandStrip, which returns at once
        /// unless a rebuild is pending.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
                BuildCommandStrip();
        }

        /// <summary>
        /// Returns the first CommandToolStripButton on the command strip whose Text equals caption
        /// exactly, or null. Separators and drop-down buttons are skipped.
        /// </summary>
        public CommandToolStripButton FindToolStripButton(string caption)
        {
            foreach (ToolStripItem tsi in m_CommandStrip.Items)
            {
                CommandToolStripButton ctsb = tsi as CommandToolStripButton;
                if (ctsb == null)
                    continue;
                if (ctsb.Text == caption)
                    return ctsb;
            }
            return null;
        }

        /// <summary>
        /// Makes a button blink for msecs milliseconds and enlarges the mesh's info label to 1.5
        /// times its font size while it blinks, for example 8pt to 12pt. The blink frame is a copy
        /// of the button image filled entirely with the strip's back color. The timer first fires
        /// after 300 ms and then every 200 ms until endTime passes.
        /// </summary>
        public void FlashToolStripButtonAndText(ToolStripButton button, int msecs)
        {
            if (button == null)
                return;

            ToolStrip tstrip = button.GetCurrentParent();
            if (tstrip == null)
                return;

            Logger.WriteVerbose("Will flush {0} for {1}", button.Text, msecs);

            m_FlashButtonTimer.Interval = 300;
            FlashSupp supp = m_FlashButtonTimer.Tag as FlashSupp;
            // If another flash is still running, its button gets its normal image back before the
            // shared FlashSupp is reused.
            if (supp.Button != null)
                supp.Button.Image = supp.NormalImage;
            supp.endTime = DateTime.Now.AddMilliseconds(msecs);
            supp.NormalImage = button.Image;
            supp.Button = button;
            supp.InfoLabel = IxnelixMesh.GetInfoLinkLabel();
            if (supp.InfoLabel != null)
            {
                supp.NormalFont = supp.InfoLabel.Font;
                supp.BigFont = new Font(supp.NormalFont.FontFamily, supp.NormalFont.Size * 1.5f);
                supp.InfoLabel.Font = supp.BigFont;
            }

            Bitmap bb = new Bitmap(supp.NormalImage);
            using (Graphics gfx = Graphics.FromImage(bb))
            {
                using (SolidBrush brush = new SolidBrush(tstrip.BackColor))
                {
                    gfx.FillRectangle(brush, new Rectangle(0, 0, bb.Width, bb.Height));
                }
                gfx.Flush();
            }

            supp.InvertedImage = bb;
            // Makes the first tick switch to the filled copy, since the tick compares CurrentImage
            // with NormalImage by reference.
            supp.CurrentImage = supp.NormalImage;

            m_FlashButtonTimer.Start();
        }

        /// <summary>
        /// Alternates the button between its normal and filled images until endTime. Then it stops
        /// the timer, restores the image and the label font, and clears the button so a later flash
        /// does not restore it again. For msecs 1000 the toggles fall near 300, 500, 700 and 900
        /// ms, and the stop comes at the tick near 1100 ms.
        /// </summary>
        void m_FlashButtonTimer_Tick(object sender, EventArgs e)
        {
            FlashSupp supp = m_FlashButtonTimer.Tag as FlashSupp;
            if (DateTime.Now >= supp.endTime)
            {
                // done
                m_FlashButtonTimer.Stop();
                supp.Button.Image = supp.NormalImage;
                supp.Button = null;
                supp.NormalImage = supp.CurrentImage = null;
                if (supp.InfoLabel != null)
                {
                    supp.InfoLabel.Font = supp.NormalFont;
                }
            }
            else
            {
                // Change image
                m_FlashButtonTimer.Interval = 200;
                Image newImage = null;
                if (supp.CurrentImage == supp.NormalImage)
                    newImage = supp.InvertedImage;
                else
                    newImage = supp.NormalImage;
                supp.Button.Image = newImage;
                supp.CurrentImage = newImage;
            }
        }

        /// <summary>
        /// Fills the command strip from GetCurrentCommands, then appends a properties button that
        /// calls ShowActiveControlProperties. A separator command becomes a ToolStripSeparator and
        /// a command with sub-commands becomes a drop-down button. It does nothing unless
        /// m_NeedRebuildStrip is set.
        /// </summary>
        private void BuildCommandStrip()
        {
            if (!m_NeedRebuildStrip)
                return;
            m_CommandStrip.Items.Clear();
            List<ICommand> list = GetCurrentCommands(this);
            foreach (ICommand cc in list)
            {
                if (cc is AceSeparatorCommand)
                    m_CommandStrip.Items.Add(new ToolStripSeparator());
                else if (cc.SubCommands != null && cc.SubCommands.Count > 0)
                    m_CommandStrip.Items.Add(new CommandToolStripDropDownButton(cc));
                else
                    m_CommandStrip.Items.Add(new CommandToolStripButton(cc));
            }
            
            m_ShowPropertiesCommand =
                new AceSimpleCommand(
                    Locale.GetString("מאפיינים"),
                    ImageLoader.Load("Solvelin.Ace.UI.Resources.properties.png;Ixnelix"),
                    this, "ShowActiveControlProperties");
            m_CommandStrip.Items.Add(new CommandToolStripButton(m_ShowPropertiesCommand));
            // The strip is sized to its preferred size after the items change, so its size matches
            // the new item set.
            m_CommandStrip.Size = m_CommandStrip.GetPreferredSize(Size.Empty);
            m_NeedRebuildStrip = false;
        }

        #endregion

        #region  PublicMethods

        public DrawnPanelsToolStrip DrawnPanelsToolStrip
        {
            get { return m_DrawnPanelsToolStrip; }
        }

        [
          GlobalizedCategory("Properties"),
          GlobalizedDisplayName("צד מאמרים נשלפים"),
          Saveable
        ]
        public Edge DrawnPanelEdge
        {
            get { return m_DrawnPanelsToolStrip.Edge;  }
            set 
            {
                if (DrawnPanelEdge == value)
                    return; // no change
                m_DrawnPanelsToolStrip.SetDrawnPanelsLocation(value);
                switch (value)
                {
                    case Edge.Top:
                        m_MainPanel.TopToolStripPanel.Join(m_DrawnPanelsToolStrip);
                        break;
                    case Edge.Bottom:
                        m_MainPanel.BottomToolStripPanel.Join(m_DrawnPanelsToolStrip);
                        break;
                    case Edge.Left:
                        m_MainPanel.LeftToolStripPanel.Join(m_DrawnPanelsToolStrip);
                        break;
                    case Edge.Right:
                        m_MainPanel.RightToolStripPanel.Join(m_DrawnPanelsToolStrip);
                        break;
                }
                IxnelixGui.Dirty = true;
            }
        }

        /// <summary>
        /// Asks each splitter panel directly under the root panel to hide its new-controls panel.
        /// Other items the enumerator returns are skipped.
        /// </summary>
        public void HideNewControlsPanel()
        {
            IEnumerator it = this.IxnelixMesh.RootPanel.GetEnumerator();
            while (it.MoveNext())
            {
                IxnelixSplitterPanel p = it.Current as IxnelixSplitterPanel;
                if (p != null)
                {
                    p.HideNewControlsPanel();
                }
            }
        }

        [
            Solvelin.Ace.GlobalizedDisplayName("מיקום מאמרים נשלפים"),
            Solvelin.Ace.GlobalizedCategory("Properties"),
            Saveable
        ]
        public Point DrawnPanelLocation
        {
            get { return m_DrawnPanelsToolStrip.Location; }
            internal set 
            {
                m_DrawnPanelsToolStrip.ToolBarLocation = value;
            }
        }

        internal int ImageIndex
        {
            get { return m_ImageIndex; }
        }

        [
            GlobalizedDisplayName("הראה לוח פקודות"),
            DefaultValue(true),
            GlobalizedCategory("Properties")
        ]
        public virtual bool ShowCommands
        {
            get { return m_ShowCommands; }
            set 
            {
                if (value == m_ShowCommands)
                    return;
                m_ShowCommands = value;
                m_MainPanel.TopToolStripPanelVisible = value;
                m_MainPanel.BottomToolStripPanelVisible = value;
                m_MainPanel.LeftToolStripPanelVisible = value;
                m_MainPanel.RightToolStripPanelVisible = value;
            }
        }

        public static ImageList ImageList
        {
            get { return m_ImageList; }
        }

        public override string ToString()
        {
            return Caption;
        }


        /// <summary>
        /// Returns c itself when it is a page, otherwise the nearest IxnelixPage ancestor found by
        /// Window.GetParent.
        /// </summary>
        public static IxnelixPage GetPage(Control c)
        {
            IxnelixPage ret = c as IxnelixPage;
            if (ret != null)
                return ret;
            ret = Window.GetParent<IxnelixPage>(c);
            return ret;
        }

        #endregion

        #region  Aceps

        [AceObject,Saveable]
        public IxnelixMesh IxnelixMesh
        {
            get { return m_IxnelixMesh; }
        }

        [
            GlobalizedCategory("Properties"),
            GlobalizedDisplayName("כותרת")
        ]
        public string Caption
        {
            get { return m_Caption; }
            set 
            {
                if (m_Caption != null)
                    if (m_Caption.Equals(value))
                        return;
                m_Caption = value;
                OnPropertyChanged();
            }
        }

        [
            GlobalizedCategory("Properties"),
            GlobalizedDisplayName("תמונה")
        ]
        public Image Image
        {
            get { return m_Image; }
            set
            {
                m_Image = value;
                m_ImageIndex = -1;
                if (value != null)
                {
                    m_ImageList.Images.Add(value);
                    m_ImageIndex = m_ImageList.Images.Count - 1;
                }
                OnPropertyChanged();
            }
        }


        [Saveable]
        public DrawnPanelCollection DrawnPanelCollection
        {
            get { return m_DrawnPanelCollection; }
            internal set {}
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Hides the drawn panels that are both auto-hide and open; others keep their state.
        /// </summary>
        public void CloseAutoHidePanels()
        {
            foreach (DrawnPanel o in DrawnPanelCollection)
                if (o.AutoHide)
                    if (o.Status == DrawnPanelStatus.Open)
                        o.Hide();
        }


        /// <summary>
        /// Opens the tool for the description in a drawn panel and returns its control. An existing
        /// panel found by AceControlsManager is shown if it is not open. Otherwise a new article
        /// holding a newly created control at position 0 is wrapped in a new DrawnPanel, added and
        /// shown. A null description returns null.
        /// </summary>
        public IIxnelixControl OpenTool(IxnelixControlDescription aceControlDescription)
        {
            if (aceControlDescription == null)
                return null;
            DrawnPanelCollection coll = DrawnPanelCollection;
            IIxnelixControl mc = null;
            DrawnPanel d = AceControlsManager.GetDrawnPanel(coll, aceControlDescription, ref mc);
            if (d != null)
            {
                if (d.Status != DrawnPanelStatus.Open)
                {
                    coll.SelectedIndex = -1; // avoid two drawns to be opened together
                    d.Show(false);
                }
                return mc;
            }
            IxnelixArticle ixnelixArticle = new IxnelixArticle();
            IIxnelixControl amc = aceControlDescription.CreateControl();
            ixnelixArticle.AddIxnelixControl(amc, 0);
            
            
            d = new DrawnPanel();
            d.AceArticle = ixnelixArticle;
            coll.Add(d);
            coll.SelectedIndex = -1; // avoid two drawns to be opened together
            d.Show(false);
            return amc;
        }

        /// <summary>
        /// Returns the control of an existing drawn panel for the description without opening or
        /// creating one. mc starts null, so the result is whatever GetDrawnPanel stores in it.
        /// </summary>
        public IIxnelixControl GetTool(IxnelixControlDescription aceControlDescription)
        {
            if (aceControlDescription == null)
                return null;
            DrawnPanelCollection coll = DrawnPanelCollection;
            IIxnelixControl mc = null;
            AceControlsManager.GetDrawnPanel(coll, aceControlDescription, ref mc);
            return mc;
        }

        /// <summary>
        /// Collects the notebooks in which some page view shows this page. The break adds each
        /// notebook once even when several of its views show the same page.
        /// </summary>
        public ReadOnlyCollection<IxnelixNotebook> Windows
        {
            get 
            {
                IApplication app = IxnelixGui.Application;
                Collection<IxnelixNotebook> c = new Collection<IxnelixNotebook>();
                foreach (IxnelixNotebook win in app.WindowCollection)
                {
                    foreach (IxnelixPageView av in win.PageViewCollection)
                    {
                        if (av.IxnelixPage == this)
                        {
                            c.Add(win);
                            break;
                        }
                    }
                }
                return new ReadOnlyCollection<IxnelixNotebook>(c);
            }
        }

        [
            GlobalizedCategory("Properties"),
            GlobalizedDisplayName("דפדפות")
        ]
        public string WindowNames
        {
            // Joins notebook captions with a ';' after each, so notebooks "A" and "B" give "A;B;".
            // With no notebooks it returns a localized fixed message.
            get
            {
                ReadOnlyCollection<IxnelixNotebook> ww = Windows;
                if (ww.Count == 0)
                    return Locale.GetString("לא שייך לאף דפדפת");
                StringBuilder sb = new StringBuilder();
                foreach (IxnelixNotebook win in ww) 
                {
                    sb.Append(win.Caption);
                    sb.Append(';');
                }
                return sb.ToString();
            }
        }

        internal bool CanDispose
        {
            get { return m_CanDispose; }
            set { m_CanDispose = value; }
        }

        /// <summary>
        /// Sets the flag directly and skips the work done by SetActiveStatus.
        /// </summary>
        public bool ActiveStatus
        {
            get { return m_ActiveStatus; }
            set { m_ActiveStatus = value; }
        }

        /// <summary>
        /// Activating or deactivating a page applies any pending XML first, so the propagation that
        /// follows sees the loaded layout. It then passes the status to every article in the mesh
        /// and in each open drawn panel. An activated page with no drawn panels asks
        /// AceControlsManager for its needed tools. A strip rebuild postponed by a skin change runs
        /// only on activation.
        /// </summary>
        internal void SetActiveStatus(bool status)
        {
            if (m_ActiveStatus == status)
                return;

            m_ActiveStatus = status;
            if (status && m_XmlElement != null)
                InternalLoadFromElement();
            IEnumerator it = this.IxnelixMesh.GetEnumerator();
            while (it.MoveNext())
            {
                IxnelixSplitterPanel sta = it.Current as IxnelixSplitterPanel;
                if (sta != null)
                {
                    if (sta.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
                    {
                        IxnelixArticle ace = sta.Control as IxnelixArticle;
                        if (ace != null)
                            ace.SetActiveStatus(status);
                    }
                }
            }
            if (status && this.DrawnPanelCollection.Count == 0)
                AceControlsManager.Instance.ShowNeededTools(this, this);
            DrawnPanelCollection coll = this.DrawnPanelCollection;
            foreach (DrawnPanel dp in coll)
            {
                IxnelixArticle ace = dp.AceArticle;
                if (ace != null)
                    if (dp.Status == DrawnPanelStatus.Open)
                        ace.SetActiveStatus(status);
            }
            if (m_NeedRebuildStrip)
                if (status)
                    BuildCommandStrip();
        }

        /// <summary>
        /// Does all its cleanup only while the application's AceBar is not disposed. A page marked
        /// with CanDispose false skips one disposal entirely, without calling base.Dispose, and
        /// resets the flag so the next call disposes normally. Cleanup detaches every handler this
        /// page attached and removes the page from the page collection, closes the mesh, then
        /// disposes the command strip with its buttons and the main panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IxnelixGui.Application.AceBar.IsDisposed)
            {
                if (!CanDispose)
                {
                    CanDispose = true;
                    return;
                }
                RemoveMouseDispatchers(this);
                IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
                IxnelixGui.Application.AceApplicationEvent -= Application_AceApplicationEvent;
                IxnelixPageCollection pages = IxnelixGui.Application.PageCollection;
                if (pages.Contains(this))
                    IxnelixGui.Application.PageCollection.Remove(this);
                if (m_IxnelixMesh != null)
                {
                    m_IxnelixMesh.ActivePanelChanged -= HandleIxnelixMeshActivePanelChanged;
                    m_IxnelixMesh.Close();
                }
                // clear commands
                if (m_CommandStrip != null)
                {
                    // Buttons are copied to a separate list before disposal so that Items is not
                    // enumerated while the disposals change it.
                    List<ToolStripButton> buttons = new List<ToolStripButton>();
                    foreach (object o in m_CommandStrip.Items)
                    {
                        ToolStripButton button = o as ToolStripButton;
                        if (button != null)
                            buttons.Add(button);
                        // no need to dispose separator
                    }
                    foreach (ToolStripButton button in buttons)
                    {
                        button.Dispose();
                    }
                    // remove all the remaining ones
                    m_CommandStrip.Items.Clear();
                    m_CommandStrip.Dispose();
                }
                m_CommandStrip = null;
                if (m_MainPanel != null)
                    m_MainPanel.Dispose();
                m_MainPanel = null;
                m_XmlElement = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region SaveableAce Members

        public bool DoSave
        {
            get { return true; }
        }

        /// <summary>
        /// While loading is still pending, it returns a copy of the stored XML, so an inactive page
        /// saves what it was loaded with. Otherwise SaveableHelper builds the element, with Id,
        /// Image and Caption added to its WhiteList. The Serializing event is raised first, so
        /// handlers can update state before it is read.
        /// </summary>
        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            if (m_XmlElement != null) // loading not complete yet
                return Misc.CopyXmlElement(m_XmlElement, doc);
            SaveableHelper si = new SaveableHelper(this);
            si.WhiteList.Add("Id");
            si.WhiteList.Add("Image");
            si.WhiteList.Add("Caption");
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
            return si.GetXmlElement(doc);
        }

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None);
        }

        public event EventHandler Serializing;

        /// <summary>
        /// An active page loads the properties at once. An inactive page only stores the element
        /// and reads its Id and Caption attributes, so the page can be named and found before
        /// SetActiveStatus(true) loads the rest.
        /// </summary>
        public void LoadFromElement(XmlElement xmlElement)
        {
            if (m_ActiveStatus)
            {
                SaveableHelper sh = new SaveableHelper(this);
                sh.LoadProperties(xmlElement);
                m_XmlElement = null; // helps garbage collection
            }
            else
            {
                // store xml. If this page becomes the active one then we'll 'load' it
                m_XmlElement = xmlElement;
                // but still we have to get some infos such as page id
                m_Id = xmlElement.GetAttribute("Id");
                m_Caption = xmlElement.GetAttribute("Caption");
            }
        }

        #endregion

        #region  Is loading
        private bool m_IsLoading = false;

        /// <summary>
        /// Changing the value from true to false runs OnPageLoaded; setting the same value does
        /// nothing.
        /// </summary>
        public bool IsLoading
        {
            get { return m_IsLoading; }
            set 
            {
                if(m_IsLoading == value)
                    return;
                m_IsLoading = value;
                if(!m_IsLoading)
                    OnPageLoaded();
            }
        }

        /// <summary>
        /// Runs once loading ends. It shows the needed tools and raises ArticleAddedToPage for each
        /// article found in the mesh's splitter panels.
        /// </summary>
        private void OnPageLoaded()
        {
            ShowNeededTools();
            // Raise events for articles loaded
            IEnumerator it = this.IxnelixMesh.GetEnumerator();
            while (it.MoveNext())
            {
                IxnelixSplitterPanel m_Sta = it.Current as IxnelixSplitterPanel;
                if (m_Sta != null)
                {
                    if (m_Sta.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
                    {
                        IxnelixArticle ace = m_Sta.Control as IxnelixArticle;
                        if (ace != null)
                            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ArticleAddedToPage, ace, this);
                    }
                }
            }
        }


        /// <summary>
        /// Clears the drawn panels before loading, so the saved ones replace the current ones
        /// instead of being added to them. The IsLoading bracket keeps ShowNeededTools idle until
        /// every property is set.
        /// </summary>
        private void InternalLoadFromElement()
        {
            if (m_XmlElement == null)
                return;
            SaveableHelper sh = new SaveableHelper(this);
            IsLoading = true;
            this.DrawnPanelCollection.Clear();
            sh.LoadProperties(m_XmlElement);
            IsLoading = false;
            m_XmlElement = null; // helps garbage collection
        }

        #endregion

        #region  Ids

        private string m_Id;

        /// <summary>
        /// When no Id is set or loaded, it builds one from the type name and hash code and keeps
        /// it, for example "Solvelin.Ace.UI.IxnelixPage.12345678".
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                    m_Id = string.Format("{0}.{1}", GetType().FullName, GetHashCode());
                return m_Id;
            }
            protected internal set { m_Id = value; }
        }
        #endregion

        #region  Events
        public event EventHandler PropertyChanged;

        protected void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        public event EventHandler ActiveControlChanged;

        /// <summary>
        /// Updates the needed tools before listeners hear that the active control changed.
        /// </summary>
        protected void OnActiveControlChanged()
        {
            ShowNeededTools();
            if (ActiveControlChanged != null)
                ActiveControlChanged(this, EventArgs.Empty);
        }

        #endregion

        #region  Needed tools

        internal void NeededToolsChanged(IIxnelixControl control)
        {
            ShowNeededTools();
        }

        /// <summary>
        /// Picks the object whose needed tools matter: the current control of the active panel's
        /// article, or the page when the active panel holds no article. It returns early while
        /// loading, when no panel is active, when the article sits in a drawn panel, or when the
        /// article has no current control. A drawn-panel strip item stays visible only if its
        /// ToString text equals a needed-tool description of that object or of the page itself.
        /// </summary>
        internal void ShowNeededTools()
        {
            if (IsLoading)
                return;

            if (this.IxnelixMesh == null || this.IxnelixMesh.ActivePanel == null)
                return;

            Solvelin.Ace.IIxnelixObject aceObject;
            // If article is active see what tool is needed by this
            IxnelixArticle ace = this.IxnelixMesh.ActivePanel.Control as IxnelixArticle;
            if (ace == null) // But if no article is active than see what tool is needed by this page
                aceObject = this;
            else // we don't handle case when a drawn panel is active
            {
                if (DrawnPanel.GetDrawnPanel(ace) != null)
                    return; // no change
                if(ace.CurrentControlView == null || ace.CurrentControlView.IxnelixControl == null)
                    return; // we don't handle case when article doesn't contain controls
                aceObject = ace.CurrentControlView.IxnelixControl;
            }

            AceControlsManager.Instance.ShowNeededTools(aceObject, this);

            Solvelin.Ace.UI.IxnelixControlDescription[] acds =
                NeededToolAttribute.GetNeededTools(aceObject);
            // The page's own NeededToolAttribute list, declared on this class, keeps its tools
            // visible whichever control is active.
            Solvelin.Ace.UI.IxnelixControlDescription[] acds2 =
                NeededToolAttribute.GetNeededTools(this);
            if (acds == null || acds.Length == 0)
            {
                foreach (ToolStripItem tsi in this.DrawnPanelsToolStrip.Items)
                {
                    DrawnPanelToolStripItem dpts = tsi as DrawnPanelToolStripItem;
                    if (dpts != null)
                    {
                        dpts.Visible = false;
                    }
                }
            }
            foreach (ToolStripItem tsi in this.DrawnPanelsToolStrip.Items)
            {
                DrawnPanelToolStripItem dpts = tsi as DrawnPanelToolStripItem;
                if (dpts != null)
                {
                    bool done = false;
                    if (acds != null)
                    {
                        foreach (Solvelin.Ace.UI.IxnelixControlDescription acd in acds)
                        {
                            if (dpts.ToString().Equals(acd.ToString()))
                            {
                                dpts.Visible = true;
                                done = true;
                            }
                        }
                    }
                    foreach (Solvelin.Ace.UI.IxnelixControlDescription acd in acds2)
                    {
                        if (dpts.ToString().Equals(acd.ToString()))
                        {
                            dpts.Visible = true;
                            done = true;
                        }
                    }
                    if (!done)
                        dpts.Visible = false;
                }
            }
        }
        #endregion
        #region Print
        /// <summary>
        /// Prints the mesh's root panel through a new AcePrint instance.
        /// </summary>
        public void Print()
        {
            AcePrint p = new AcePrint();
            p.Print(this.IxnelixMesh.RootPanel);
        }
        #endregion
        #region ICommandProvider Members
        private AceSimpleCommand m_PrintCommand = null;

        /// <summary>
        /// Returns the mesh's commands with a print command appended, using an empty list when the
        /// mesh gives null. The print command is created on the first call and only has its image
        /// refreshed after that.
        /// </summary>
        public List<ICommand> GetCurrentCommands(object caller)
        {
            List<ICommand> commands = m_IxnelixMesh.GetCurrentCommands(caller);
            if (commands == null)
                commands = new List<ICommand>();
            
            if(m_PrintCommand == null)
                m_PrintCommand = new AceSimpleCommand(
                    Locale.GetString("הדפס"),
                    "Solvelin.Ace.UI.Resources.print.png;Ixnelix",
                    this, "Print", null);
            else
                m_PrintCommand.RefreshImage();
            
            commands.Add(m_PrintCommand);

            return commands;
        }
        #endregion



        #region  Clone

        /// <summary>
        /// Gathers the Ids of all pages in the application and draws an Id prefixed with this
        /// type's full name that none of them uses.
        /// </summary>
        private string GetUniquePageId()
        {
            HashSet<string> allids = new HashSet<string>();
            foreach (IxnelixPage p in IxnelixGui.Application.PageCollection)
            {
                allids.Add(p.Id);
            }
            Random rand = new Random();
            return GetUniqueId(rand, this.GetType().FullName, allids);
        }

        /// <summary>
        /// Tries random suffixes from 0 to 99999 until prefix + "_" + suffix is not in allids, for
        /// example "Solvelin.Ace.UI.IxnelixPage_4821". After 10000 failed attempts it logs a
        /// critical error and throws AceException.
        /// </summary>
        private static string GetUniqueId(Random rand, string prefix, HashSet<string> allids)
        {
            int i = 0;
            while (true)
            {
                i++;
                if (i > 10000)
                {
                    AceLogger.WriteCriticalError("Something very wrong! - Unable to find unique id");
                    throw new AceException("Impossible to find unique Id");
                }
                int j = (int) (rand.NextDouble()*100000);
                string s = prefix + "_" + j.ToString();
                if (allids.Contains(s))
                    continue;
                return s;
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Builds a new page around a clone of the mesh and copies the active flag directly,
        /// without running SetActiveStatus. Pending XML is copied into a new document with a new
        /// unique Id, so the clone does not share the source's Id. The caption and ShowCommands are
        /// then copied, and the command strip is built.
        /// </summary>
        public IxnelixPage Clone()
        {
            IxnelixMesh mesh2 = IxnelixMesh.Clone();
            IxnelixPage newIxnelixPage = new IxnelixPage(mesh2);
            newIxnelixPage.m_ActiveStatus = m_ActiveStatus;
            if (m_XmlElement != null)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement el2 = Misc.CopyXmlElement(
                    m_XmlElement, doc);
                // Only the stored XML gets a new Id; a clone of a page without pending XML keeps
                // the Id produced by its own Id getter.
                el2.SetAttribute("Id", GetUniquePageId());
                newIxnelixPage.m_XmlElement = el2;
            }
            newIxnelixPage.Caption = Caption;
            newIxnelixPage.ShowCommands = ShowCommands;
            newIxnelixPage.BuildCommandStrip();
            return newIxnelixPage;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Removes the first item as many times as the collection had items at the start, which
        /// empties it.
        /// </summary>
        private void ClearDrawnPanel(IxnelixPage newAcePage)
        {
            for (int i = newAcePage.DrawnPanelCollection.Count; i > 0; i --)
                newAcePage.DrawnPanelCollection.RemoveAt(0);
    
        }
        #endregion

    }
}
