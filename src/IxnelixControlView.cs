/*
 * Wraps one control in a panel and ties both to the article that shows them, keeping the control's
 * data registration, the panel, the toolbar layout and a navigation history in step. Setting the
 * control rebuilds the panel in the old panel's parent, registers this view with the control's
 * data entry and refreshes the owning article. Back and forward navigation either asks a control
 * marked with inner links to move itself through reflection, or swaps whole panels held in the
 * history. A toolbar layout read while loading is kept aside until a panel exists, then applied by
 * AdjustToolbars and dropped; saving and cloning prefer that pending layout over the live
 * toolbars.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Solvelin.Ace.UI;
using Aoc;
using System.Xml;
using System.ComponentModel;
using Solvelin.Ace.Util;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Design;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// A class that links a IxnelixControl to an article (when the IIxnelixControl is in the context
    /// of a Maximum article, Solvelin.Ace.UI.MaxAcePage)
    /// </summary>
    [AceView("IxnelixControl")]
    public class IxnelixControlView : IxnelixObject
    {
        private IxnelixControlPanel m_IxnelixControlPanel;
        /// <summary>
        /// Pending toolbar layout from loading or cloning. It stays non-null only until
        /// AdjustToolbars applies it.
        /// </summary>
        private AceToolBarCollection m_ToolBarsFromLayout;
        /// <summary>
        /// Panels shown in the same article, added by NavigateTo and taken back by GoBack and
        /// GoForward.
        /// </summary>
        private ControlHistory m_ControlHistory = new ControlHistory();
        private IIxnelixControl m_IxnelixControl;
        private string m_Caption;
        public event EventHandler CaptionChanged;
        /// <summary>
        /// Forwards mouse events between the panel and another control. DispatchTo and StopDispatch
        /// keep at most one dispatcher at a time.
        /// </summary>
        private MouseEventsDispatcher m_Dispatcher;
        private int m_AddedToPageCount;
        /// <summary>
        /// True between the Loading and Loaded events and during LoadFromElement; only then does
        /// the ToolBarCollection setter keep the incoming layout.
        /// </summary>
        private bool m_IsLoading;

        public IxnelixControlView()
        {
            Loading += delegate { m_IsLoading = true; };
            Loaded += delegate { m_IsLoading = false; };
        }

        /// <summary>
        /// This property is used to deserialize the toolbars. The idea
        /// is that we don't know before the control is loaded how big the
        /// panel needs to be. So the layout is serialized in
        /// some other variable. This way the layout can be serialized into
        /// the panel when all of the elements have been loaded.
        /// </summary>
        internal AceToolBarCollection ToolBarsFromLayout { get { return m_ToolBarsFromLayout; } }

        [AceObject]
        public AceToolBarCollection ToolBarCollection
        {
            get
            {
                // Null until a control has been set and a panel built, for example early in
                // loading.
                if (m_IxnelixControlPanel == null) return null;

                return m_IxnelixControlPanel.ToolBarCollection;
            }
            internal set
            {
                // Outside loading, the incoming value is ignored, and AdjustToolbars only
                // reapplies a layout that is still pending.
                if (m_IsLoading) m_ToolBarsFromLayout = value;
                if (m_IxnelixControlPanel == null) return;

                AdjustToolbars();
            }
        }

        /// <summary>
        /// Applies the pending layout to the panel's live toolbars. Each saved toolbar is matched
        /// to a live one by name; the match gets its visibility, bounds and layout location, and it
        /// is re-added to its edge panel only if visible. Saved toolbars with no live match are
        /// skipped. The pending layout is dropped at the end, so a second call does nothing.
        /// </summary>
        public void AdjustToolbars()
        {
            if (m_IxnelixControlPanel == null) return;
            if (m_ToolBarsFromLayout == null) return;

            // Clear all the control
            foreach (Edge edge in Enum.GetValues(typeof(Edge)))
            {
                // Every edge panel is emptied first, so toolbars that are hidden in the layout or
                // have no entry in it end up undocked.
                Control c = AceToolBar.InternalPanelFromEdge(this.IxnelixControlPanel, edge);
                if (c != null)
                    c.Controls.Clear();
            }

            // Sorting fixes the order in which the toolbars are added to their edge panels.
            m_ToolBarsFromLayout.Sort();
            foreach (AceToolBar toolbarControl in m_ToolBarsFromLayout)
            {
                AceToolBar toolBar = this.ToolBarCollection[toolbarControl.Name];
                if (toolBar == null) continue;
                toolBar.ToolBarVisible = toolbarControl.ToolBarVisible;
                Control p = AceToolBar.InternalPanelFromEdge(this.IxnelixControlPanel, toolbarControl.Edge);

                if (p != null)
                {
                    // The size comes from the saved toolbar's preferred size, not from the live
                    // toolbar's current size.
                    toolBar.SetBounds(
                        toolbarControl.ToolBarLocation.X,
                        toolbarControl.ToolBarLocation.Y,
                        toolbarControl.PreferredSize.Width,
                        toolbarControl.PreferredSize.Height);
                    toolBar.LayoutLocation = toolbarControl.ToolBarLocation;

                    if (toolBar.ToolBarVisible)
                        p.Controls.Add(toolBar);
                }
            }

            m_ToolBarsFromLayout = null;
        }
        [Saveable]
        public IIxnelixControl IxnelixControl
        {
            get { return m_IxnelixControl; }
            // Moves this view's registration from the old control's data entry to the new one,
            // rebuilds the panel, marks the application dirty and refreshes the article holding
            // the control.
            set
            {
                if (m_IxnelixControl == value) return;
                // Remove the attachment tp the previous control
                IxnelixControlData ixnelixControlData;
                // The old control may have no data entry; in that case there is nothing to detach.
                if (m_IxnelixControl != null && AceControlsManager.Instance.IxnelixControlDataDictionary.TryGetValue(m_IxnelixControl, out ixnelixControlData))
                {
                    ixnelixControlData.Views.Remove(this);
                }

                InternalSetIxnelixControl(value);
                // Attach the new one:

                if (value != null
                    && !(value is MaxPlaceHolderControl)
                    && !(value is NewControlsControl)
                    && !(value is NewControlsPlaceholderControl))
                {
                    if (AceControlsManager.Instance.IxnelixControlDataDictionary.TryGetValue(value, out ixnelixControlData))
                    {
                        ixnelixControlData.Views.Add(this);
                    }
                    else
                    {
                        throw new AceException("Very strange. This is not supposed to happen");
                    }
                }
                IxnelixGui.Application.Dirty = true;


                // GetArticle takes a Control, so a control that is not one stops here, after the
                // dirty flag is set.
                if (!(m_IxnelixControl is Control))
                    return;

                IxnelixArticle article = IxnelixArticle.GetArticle((Control)m_IxnelixControl);
                if (article == null) return;

                article.RefreshNavigationButtons();
                article.RefreshText();
            }
        }


        [GlobalizedDisplayName("כותרת")]
        [GlobalizedCategory("Properties")]
        [DefaultValue(null)]
        [Saveable]
        public string Caption
        {
            get { return m_Caption; }
            // CaptionChanged fires after the general property change, and only when the value
            // differs.
            set
            {
                if (m_Caption == value) return;
                m_Caption = value;
                OnPropertyChanged();
                if (CaptionChanged != null)
                    CaptionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A control with inner links runs its own public GoBack, found by reflection. Otherwise
        /// the view takes the previous panel from its history, puts it into the current panel's
        /// parent, moves the property change subscription to that panel's control, copies its tools
        /// visibility and reattaches itself to the article. Without a current panel or parent, it
        /// returns before touching the history.
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack) return;

            if (HasInnerLinks(IxnelixControl))
            {
                MethodInfo methodInfo = IxnelixControl.GetType().GetMethod("GoBack");
                if (methodInfo != null) methodInfo.Invoke(IxnelixControl, Type.EmptyTypes);
                return;
            }

            System.Windows.Forms.Control h = ((System.Windows.Forms.Control)IxnelixControlPanel);
            if (h == null) return;
            System.Windows.Forms.Control p = h.Parent;
            if (p == null) return;

            IxnelixControlPanel mcp = m_ControlHistory.GoBack();
            // Clearing the parent removes the old panel without disposing it.
            p.Controls.Clear();
            p.Controls.Add(mcp);
            m_IxnelixControlPanel = mcp;
            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged -= this.HandleIxnelixControlPropertyChanged;
            // The field is assigned directly rather than through the IxnelixControl setter, so no
            // new panel is built and no data registration changes.
            m_IxnelixControl = mcp.IxnelixControl;
            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged += this.HandleIxnelixControlPropertyChanged;
            ToolsVisible = mcp.ToolsVisible;


            IxnelixArticle article = IxnelixArticle.GetArticle(mcp);
            if (article != null)
            {
                article.AttachIxnelixControlView(this);
                article.RefreshText();
                article.RefreshNavigationButtons();
            }
        }


        private static bool HasInnerLinks(object o)
        {
            if (o == null) return false;

            // True only when the object's type carries InnerLinksAttribute.
            Attribute a = Util.Reflection.GetAttribute(typeof(InnerLinksAttribute), o.GetType());
            return (a != null);
        }

        public bool SupportNavigation
        {
            get
            {
                return HasInnerLinks(IxnelixControl);
            }
        }

        public bool CanGoBack
        {
            get
            {
                // A control with inner links answers through its own CanGoBack property; if it has
                // the attribute but no such property, the view's history decides.
                if (HasInnerLinks(IxnelixControl))
                {
                    System.Reflection.PropertyInfo p = IxnelixControl.GetType().GetProperty("CanGoBack");
                    if (p != null) return (bool)p.GetValue(IxnelixControl, null);
                }
                return m_ControlHistory.CanGoBack;
            }
        }

        /// <summary>
        /// Same steps as GoBack, using GoForward on the control or on the history.
        /// </summary>
        public void GoForward()
        {
            if (!CanGoForward) return;

            if (HasInnerLinks(IxnelixControl))
            {
                MethodInfo methodInfo = IxnelixControl.GetType().GetMethod("GoForward");
                if (methodInfo != null) methodInfo.Invoke(IxnelixControl, Type.EmptyTypes);
                return;
            }

            System.Windows.Forms.Control h = ((System.Windows.Forms.Control)IxnelixControlPanel);
            if (h == null) return;
            System.Windows.Forms.Control p = h.Parent;
            if (p == null) return;
            IxnelixControlPanel mcp = m_ControlHistory.GoForward();
            p.Controls.Clear();
            p.Controls.Add(mcp);
            m_IxnelixControlPanel = mcp;
            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged -= this.HandleIxnelixControlPropertyChanged;
            m_IxnelixControl = mcp.IxnelixControl;
            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged += this.HandleIxnelixControlPropertyChanged;
            ToolsVisible = mcp.ToolsVisible;
            IxnelixArticle article = IxnelixArticle.GetArticle(mcp);
            if (article != null)
            {
                article.AttachIxnelixControlView(this);
                article.RefreshText();
                article.RefreshNavigationButtons();
            }
        }


        public bool CanGoForward
        {
            get
            {
                // Same rule as CanGoBack, using the CanGoForward property.
                if (HasInnerLinks(IxnelixControl))
                {
                    System.Reflection.PropertyInfo p = IxnelixControl.GetType().GetProperty("CanGoForward");
                    if (p != null) return (bool)p.GetValue(IxnelixControl, null);
                }
                return m_ControlHistory.CanGoForward;
            }
        }

        public ToolBarsManager ToolBarsManager
        {
            get
            {
                if (m_IxnelixControlPanel == null) return null;
                return m_IxnelixControlPanel.ToolBarsManager;
            }
        }


        /// <summary>
        /// Builds a fresh panel for every call, even for the same or a null control. The old panel
        /// is disposed, and the new panel is put into the old panel's parent in its place. If the
        /// new panel then sits under a page, the control-added-to-page event goes both to the
        /// application and to the control itself. The property change subscription moves to the new
        /// control last.
        /// </summary>
        private void InternalSetIxnelixControl(IIxnelixControl value)
        {
            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged -= this.HandleIxnelixControlPropertyChanged ;

            m_IxnelixControl = value;

            Control lastParent = null;
            if (m_IxnelixControlPanel != null)
            {
                // The parent is read before Dispose, which takes the panel out of its parent.
                lastParent = m_IxnelixControlPanel.Parent;
                m_IxnelixControlPanel.Dispose();
            }
            m_IxnelixControlPanel = new IxnelixControlPanel(this);
            if (lastParent != null)
            {
                lastParent.Controls.Clear();
                lastParent.Controls.Add(m_IxnelixControlPanel);
            }


            IxnelixPage page = IxnelixPage.GetPage(m_IxnelixControlPanel);
            if (page != null)
            {
                IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlAddedToPage, value, page);
                Trace.Assert(value != null);
                AceApplicationEventArgs e = new AceApplicationEventArgs(
                    AceApplicationEventType.ControlAddedToPage, value, page);
                value.NotifyEvent(e);

            }

            if (m_IxnelixControl != null) m_IxnelixControl.PropertyChanged += this.HandleIxnelixControlPropertyChanged;
            OnPropertyChanged();
        }



        /// <summary>
        /// Tears the view down on removal: it disposes the panel, stops any mouse dispatch, empties
        /// the history and unsubscribes from the control, leaving both the panel and the control
        /// null. The control's data registration is left as it is.
        /// </summary>
        internal void HandleRemoved()
        {
            if (m_IxnelixControlPanel != null) m_IxnelixControlPanel.Dispose();
            if (m_Dispatcher != null) m_Dispatcher.StopDispatch();
            m_Dispatcher = null;
            m_ControlHistory.Clear();
            m_IxnelixControlPanel = null;
            if(m_IxnelixControl!=null) m_IxnelixControl.PropertyChanged -= this.HandleIxnelixControlPropertyChanged;
            m_IxnelixControl = null;
        }


        /// <summary>
        /// Any property change of the control is raised again as a change of this view.
        /// </summary>
        private void HandleIxnelixControlPropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged();
        }

        internal IxnelixControlPanel IxnelixControlPanel
        {
            get { return m_IxnelixControlPanel; }
        }

        public override string ToString()
        {
            // With no control, a localized placeholder string is shown instead of a caption.
            if (IxnelixControl == null) return Locale.GetString(")ריק(");
            return IxnelixControl.Caption;
        }

        public Image Image
        {
            get
            {
                // Without a control, the generic image for the control interface is used.
                if (IxnelixControl == null) return ImageLoader.GetImageForType(typeof(IIxnelixControl));

                return IxnelixControlHelper.GetIxnelixControlImage(IxnelixControl);
            }
        }

        public IxnelixArticle GetCurrentArticle()
        {
            // Gives null when the control is not a Control or is not under any article.
            Control c = IxnelixControl as Control;
            if (c == null) return null;

            return IxnelixArticle.GetArticle(c);
        }

        [DefaultValue(false)]
        [GlobalizedDisplayName("הראה לוח כלים")]
        [GlobalizedCategory("Properties")]
        [Saveable]
        public bool ToolsVisible
        {
            get
            {
                if (m_IxnelixControlPanel == null) return false;
                return m_IxnelixControlPanel.ToolsVisible;
            }
            // The article's tools button is set on every call, even when the value is unchanged;
            // the panel changes only on a real change. With no panel the value is dropped, which
            // is why LoadFromElement sets the control first.
            set
            {
                if (m_IxnelixControlPanel == null) return;

                IxnelixArticle a = IxnelixArticle.GetArticle(m_IxnelixControlPanel);
                if (a != null) a.SetToolsButton(value);
                if (value == ToolsVisible) return;
                m_IxnelixControlPanel.ToolsVisible = value;
            }

        }

        /// <summary>
        /// Replaces any earlier dispatcher, stopping and disposing it first, with one that forwards
        /// the chosen mouse events between the panel and the given control. With no control set, it
        /// only logs and leaves the old dispatcher in place.
        /// </summary>
        public void DispatchTo(Control c, MouseEventsDispatcher.Events events)
        {
            if (IxnelixControl == null)
            {
                Logger.WriteInfo("this.IxnelixControl is null. Very strange");
                return;
            }
            if (m_Dispatcher != null)
            {
                m_Dispatcher.StopDispatch();
                m_Dispatcher.Dispose();
                m_Dispatcher = null;
            }
            m_Dispatcher = new MouseEventsDispatcher(IxnelixControlPanel, (Control)c, events);
        }

        public void StopDispatch()
        {
            // Unlike DispatchTo, this stops the dispatcher without disposing it.
            if (m_Dispatcher != null) m_Dispatcher.StopDispatch();
            m_Dispatcher = null;
        }

        public bool Dispatched
        {
            get { return m_Dispatcher != null; }
        }

        /// <summary>
        /// Goes up from the control to its article and compares each of that article's views by
        /// reference. A control that is not a Control, or is outside any article, gives null.
        /// </summary>
        public static IxnelixControlView GetIxnelixControlView(IIxnelixControl c)
        {
            Control control = c as Control;
            if (control == null) return null;
            IxnelixArticle a = IxnelixArticle.GetArticle(control);
            if (a == null) return null;
            foreach (IxnelixControlView v in a.ControlViewCollection)
            {
                if (v.IxnelixControl == c) return v;
            }
            return null;
        }

        public IIxnelixControl NavigateTo(IxnelixLink aceLink)
        {
            return NavigateTo(aceLink, NavigateOptions.Default);
        }

        /// <summary>
        /// Default becomes NewArticle or SameArticle according to the application option.
        /// SameArticle replaces this view's control with the one created from the link and records
        /// panels in the history. NewArticle puts the new control into an extra panel that the mesh
        /// creates for the current control. Both raise the link-navigated event to the application
        /// and, when the link has a parent control, to that control.
        /// </summary>
        public IIxnelixControl NavigateTo(IxnelixLink aceLink, NavigateOptions navigateOptions)
        {
            if (navigateOptions == NavigateOptions.Default)
            {
                if (IxnelixGui.Application.Options.LinkOpensInNewArticle)
                {
                    navigateOptions = NavigateOptions.NewArticle;
                }
                else
                {
                    navigateOptions = NavigateOptions.SameArticle;
                }
            }
            if (navigateOptions == NavigateOptions.SameArticle)
            {

                // The article is looked up before the control changes, because it is found through
                // the current control.
                IxnelixArticle article = null;
                Control c = IxnelixControl as Control;
                if (c != null)
                {
                    article = IxnelixArticle.GetArticle((Control)c);
                }

                IIxnelixControl link = aceLink.CreateControl();
                // The panel shown so far is kept, undisposed, in the history for GoBack.
                if (!m_ControlHistory.CanGoBack && !m_ControlHistory.CanGoForward) m_ControlHistory.Add(m_IxnelixControlPanel);
                Control shownIn = m_IxnelixControlPanel.Parent;
                // The parent is captured first. Clearing the field means the setter finds no old
                // panel to dispose or take out of its parent, and its new panel, built with no
                // parent, is placed by hand just below.
                m_IxnelixControlPanel = null;
                IxnelixControl = link;
                shownIn.Controls.Clear();
                shownIn.Controls.Add(m_IxnelixControlPanel);
                m_ControlHistory.Add(m_IxnelixControlPanel);
                if (article != null)
                {
                    article.AttachIxnelixControlView(this);
                    article.RefreshText();
                    article.RefreshNavigationButtons();
                }

                IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.LinkNavigated, aceLink, link);
                if (aceLink.ParentControl != null)
                {
                    AceApplicationEventArgs x = new AceApplicationEventArgs(
                        AceApplicationEventType.LinkNavigated, aceLink, link);
                aceLink.ParentControl.NotifyEvent(x);

                }
                return link;
            }
            else
            {
                // Any value other than Default and SameArticle ends up here; the assertion only
                // reports an unexpected value.
                Trace.Assert(navigateOptions == NavigateOptions.NewArticle);

                IxnelixMesh mesh = IxnelixMesh.GetMesh(IxnelixControl as Control);
                // With no mesh above the current control, no control is created and null is
                // returned.
                if (mesh == null) return null;


                IxnelixSplitterPanel msp = mesh.CreateExtraPanel(IxnelixControl);
                IIxnelixControl link = aceLink.CreateControl();

                msp.AddControl(link);

                IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.LinkNavigated, aceLink, link);
                if (aceLink.ParentControl != null)
                {
                    AceApplicationEventArgs x = new AceApplicationEventArgs(
                        AceApplicationEventType.LinkNavigated, aceLink, link);
                aceLink.ParentControl.NotifyEvent(x);
                }
                return link;
            }
        }

       
        /// <summary>
        /// Only stored here; this class never changes the count itself.
        /// </summary>
        internal int AddedToPageCount
        {
            get
            {
                return m_AddedToPageCount;
            }
            set
            {
                m_AddedToPageCount = value;
            }
        }

        /// <summary>
        /// Turns a saved control id into a loaded control. If that control is maximized and the
        /// maximized placeholder is showing exactly it, the placeholder is returned instead. A null
        /// or empty id gives null; an unknown id is logged as an error and gives null.
        /// </summary>
        public static IIxnelixControl GetControl(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            IApplication application = IxnelixGui.Application;

            IxnelixControlCollection mainControls = application.AceControlsManager.LoadedControls;
            foreach (IIxnelixControl control in mainControls)
            {
                if (control.Id == (string)id)
                {
                    // if the control is maximized, return the maximized
                    // placeholder control
                    if (IxnelixGui.IsMaximized(control))
                    {
                        if (IxnelixGui.MaxPlaceHolderControl != null && IxnelixGui.MaxPlaceHolderControl.MaximizedControl == control)
                        {
                            return IxnelixGui.MaxPlaceHolderControl;
                        }
                    }

                    return control;
                }
            }

            Logger.WriteError("IxnelixControlView: Cannot locate control whose id is {0}", id);
            return null;

        }

        /// <summary>
        /// A ToolBarCollection element is always appended after the base save, left empty when
        /// there is no collection. The pending layout wins over the live toolbars because it has
        /// not yet been applied to them.
        /// </summary>
        public override XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            XmlElement result = base.GetXmlElement(doc, saveableOption);

            AceToolBarCollection toolBarCollection;
            if (m_ToolBarsFromLayout != null)
                toolBarCollection = m_ToolBarsFromLayout;
            else
                toolBarCollection = ToolBarCollection;

            XmlElement ToolBarCollectionXmlElement = doc.CreateElement("ToolBarCollection");
            result.AppendChild(ToolBarCollectionXmlElement);
            if (toolBarCollection != null)
            {
                XmlElement xmlElement = toolBarCollection.GetXmlElement(doc, saveableOption);
                ToolBarCollectionXmlElement.AppendChild(xmlElement);
            }
            return result;
        }

        /// <summary>
        /// Reads the attributes in a fixed order: id, control, tools visibility, caption, then
        /// toolbars. The control must come first because ToolsVisible needs a panel. An unknown id,
        /// a missing or unparsable ToolsVisible, or an empty caption leaves the current value as it
        /// is. A toolbar collection is built even when its element is missing, so the setter, with
        /// m_IsLoading true, keeps it as the pending layout.
        /// </summary>
        public override void LoadFromElement(XmlElement xmlElement)
        {
            m_IsLoading = true;
            Id = xmlElement.GetAttribute("Id");
            string v = xmlElement.GetAttribute("IxnelixControl");

            IIxnelixControl ixnelixControl = GetControl(v);
            if (ixnelixControl != null)
            {
                IxnelixControl = ixnelixControl;
            }

            // Handle ToolsVisible only after the ixnelixControl was handled, since changing
            // ToolsVisible depends on m_IxnelixControl being set
            bool b = false;
            if (Boolean.TryParse(xmlElement.GetAttribute("ToolsVisible"), out b))
                ToolsVisible = b;

            string caption = xmlElement.GetAttribute("Caption");
            if (!string.IsNullOrEmpty(caption)) Caption = caption;

            AceToolBarCollection aceToolBarCollection = new AceToolBarCollection();
            XmlElement toolBarCollectionElement =
                xmlElement.SelectSingleNode("ToolBarCollection/Solvelin.Ace.UI.AceToolBarCollection") as XmlElement;
            if (toolBarCollectionElement != null)
            {
                aceToolBarCollection.LoadFromElement(toolBarCollectionElement);
            }
            ToolBarCollection = aceToolBarCollection;
            m_IsLoading = false;
        }

        /// <summary>
        /// Builds a new view with a clone of the control and a fresh panel of the same size,
        /// copying the caption, tools visibility, the control's active status and the toolbar
        /// layout. If there is no control, or its Clone does not give a control, only the caption
        /// is copied. The layout goes into the clone's pending collection and is applied at once by
        /// AdjustToolbars, after the toolbars manager is refreshed and the panel is marked as laid
        /// out.
        /// </summary>
        public IxnelixControlView Clone()
        {
            IxnelixControlView result = new IxnelixControlView();
            result.Caption = Caption;
            if (IxnelixControl == null) return result;
            IIxnelixControl ixnelixControl = IxnelixControl.Clone() as IIxnelixControl;
            if (ixnelixControl == null) return result;
            result.InternalSetIxnelixControl(ixnelixControl);
            // This view's panel must exist here.
            result.IxnelixControlPanel.Size = this.IxnelixControlPanel.Size;

            AceToolBarCollection toolBarCollection;
            if (m_ToolBarsFromLayout != null)
                toolBarCollection = m_ToolBarsFromLayout;
            else
                toolBarCollection = ToolBarCollection;

            result.m_ToolBarsFromLayout = new AceToolBarCollection();
            foreach (AceToolBar aceToolBar in toolBarCollection)
                result.m_ToolBarsFromLayout.Add(aceToolBar);

            result.ToolsVisible = ToolsVisible;
            ixnelixControl.ActiveStatus = IxnelixControl.ActiveStatus;
            result.ToolBarsManager.Refresh(true);
            result.IxnelixControlPanel.ToolBarsLayoutDone = true;
            result.AdjustToolbars();
            result.IxnelixControlPanel.OnSkinChanged();

            return result;
        }
    }
}
