/*
 * Builds the toolbars for one object; a view is replaced by its base object first. On each
 * refresh, toolbars that are not user defined are cleared and refilled. Each command from
 * AceCommandsLoader gets a tool strip item, and so does each public property marked with
 * IxnelixPropertyAttribute when the control allows a default toolbar. Toolbars are created by name
 * on demand and take their visibility and edge from ToolBarLayoutAttribute on the type, or from
 * toolbars found as child controls. An optional XML layout file, read once into static state, sets
 * the order of toolbars and their items in ArrangeToolbars.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.IO;
using Solvelin.Ace.UI;

using Reflection = Solvelin.Ace.Util.Reflection;
using Locale = Solvelin.Ace.Util.Locale;
using Window = Solvelin.Ace.Util.Window;

namespace Solvelin.Ace.UI
{
    public class ToolBarsManager
    {
        /// <summary>
        /// Set in the static constructor through Locale.GetString; used for properties whose
        /// toolbar is not named by an attribute.
        /// </summary>
        public static readonly string DefaultToolbarName;
        /// <summary>
        /// Set on every outcome of Initialize, including a missing or unreadable file, so the file
        /// is read at most once.
        /// </summary>
        private static bool m_Initialized = false;
        /// <summary>
        /// Null when no layout file was loaded; ArrangeToolbars then keeps the collection order.
        /// </summary>
        private static XmlDocument m_XmlDocument = null;
        /// <summary>
        /// Empty until ToolbarsLayoutFilename first builds the path.
        /// </summary>
        private static string m_LayoutFilename = string.Empty;
        private IIxnelixObject m_AceObject;
        /// <summary>
        /// Map each property and command to its tool strip item. The command map is cleared on
        /// every fill, while the property map is only overwritten key by key.
        /// </summary>
        Dictionary<PropertyInfo, ToolStripItem> m_PropertyMapping = new Dictionary<PropertyInfo, ToolStripItem>();
        Dictionary<ICommand, ToolStripItem> m_CommandMapping = new Dictionary<ICommand, ToolStripItem>();
        AceToolBarCollection m_ToolBars;
        /// <summary>
        /// Starts true so the constructor's Refresh fills the toolbars; it stays true until a
        /// refresh reaches an active control.
        /// </summary>
        bool m_NeedsRefresh = true;
        /// <summary>
        /// Attributed property lists cached per runtime type; created in the static constructor and
        /// filled by GetAceProperties.
        /// </summary>
        static Dictionary<Type, List<PropertyInfo>> m_AcePropertiesForType;

        public static XmlDocument XmlDocument
        {
            get
            {
                return m_XmlDocument;
            }
            set
            {
                m_XmlDocument = value;
            }
        }

        /// <summary>
        /// The path is toolbars.layout.ace in the run directory, built on the first read.
        /// </summary>
        public static string ToolbarsLayoutFilename
        {
            get
            {
                if (m_LayoutFilename == string.Empty)
                {
                    // generate the file name only once
                    m_LayoutFilename = Path.Combine(Aoc.AceFile.Instance.RunDir, "toolbars.layout.ace");
                }

                return m_LayoutFilename;
            }
        }

        /// <summary>
        /// Loads the layout file into XmlDocument the first time only; later calls return at once.
        /// A missing file or an XmlException is logged and leaves XmlDocument null. Other
        /// exceptions from Load are not caught here.
        /// </summary>
        public static void Initialize()
        {
            if (m_Initialized == true)
            {
                return;
            }

            // Cleared first, so a failed load does not keep a document assigned earlier through
            // the setter.
            m_XmlDocument = null;

            XmlDocument xmlDoc = new XmlDocument();
            if (File.Exists(ToolbarsLayoutFilename) == false)
            {
                Aoc.Logger.WriteInfo("Toolbars layout file ({0}) not found", ToolbarsLayoutFilename);
                m_Initialized = true;
                return;
            }

            try
            {
                xmlDoc.Load(ToolbarsLayoutFilename);
            }
            catch (XmlException e)
            {
                Aoc.Logger.WriteInfo("Error {0} reading {1}", e.Message, ToolbarsLayoutFilename);
                m_Initialized = true;

                return;
            }

            m_XmlDocument = xmlDoc;

            m_Initialized = true;
        }

        public Dictionary<PropertyInfo, ToolStripItem> PropertyMapping
        {
            get
            {
                return m_PropertyMapping;
            }
        }

        public Dictionary<ICommand, ToolStripItem> CommandMapping
        {
            get
            {
                return m_CommandMapping;
            }
        }

        /// <summary>
        /// Both arguments are required. A view type is replaced by its base object, so commands and
        /// properties come from the underlying object; the toolbars are filled at once by Refresh.
        /// </summary>
        public ToolBarsManager(IIxnelixObject aceObject, AceToolBarCollection toolBarCollection)
        {
            if (aceObject == null)
            {
                throw new AceNullParameterException("aceObject");
            }

            if (toolBarCollection == null)
            {
                throw new AceNullParameterException("toolBarCollection");
            }

            Initialize();

            m_ToolBars = toolBarCollection;
            if (AceViewAttribute.IsView(aceObject.GetType()))
            {
                m_AceObject = AceViewAttribute.GetBaseObject(aceObject) as IIxnelixObject;

                Trace.Assert(m_AceObject != null);
            }
            else
            {
                m_AceObject = aceObject;
            }

            Refresh();
        }

        /// <summary>
        /// A control view is replaced by its control, and a null object gives null. The result
        /// lists the public instance properties that carry IxnelixPropertyAttribute. It is cached
        /// per runtime type, so later objects of the same type get the same list instance.
        /// </summary>
        internal static List<PropertyInfo> GetAceProperties(IIxnelixObject aceObject)
        {
            IxnelixControlView ixnelixControlView = aceObject as IxnelixControlView;
            if (ixnelixControlView != null)
            {
                aceObject = ixnelixControlView.IxnelixControl;
            }

            if (aceObject == null)
            {
                return null;
            }

            Type t = aceObject.GetType();

            List<PropertyInfo> aceProperties = null;
            if (m_AcePropertiesForType.TryGetValue(t, out aceProperties) == true)
            {
                return aceProperties;
            }

            aceProperties = new List<PropertyInfo>();

            PropertyInfo[] properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo pi in properties)
            {
                Attribute a = Reflection.GetAttribute(typeof(IxnelixPropertyAttribute), pi);
                if (a == null)
                {
                    continue;
                }

                aceProperties.Add(pi);
            }

            m_AcePropertiesForType[t] = aceProperties;

            return aceProperties;
        }

        /// <summary>
        /// Top, None, Fill and any other value map to Edge.Top.
        /// </summary>
        static Edge EdgeFromDockStyle(DockStyle dockStyle)
        {
            switch (dockStyle)
            {
                case DockStyle.Left:
                    return Edge.Left;
                case DockStyle.Right:
                    return Edge.Right;
                case DockStyle.Bottom:
                    return Edge.Bottom;
                case DockStyle.Top:
                case DockStyle.None:
                case DockStyle.Fill:
                default:
                    return Edge.Top;
            }
        }

        /// <summary>
        /// Returns a new list. Toolbars named by AceToolBar children of this type's layout element
        /// come first, in file order, each with its items arranged by that element. The remaining
        /// toolbars follow in collection order. Without a document, a control object or a matching
        /// element, the list keeps the collection order.
        /// </summary>
        public List<AceToolBar> ArrangeToolbars(AceToolBarCollection toolbars)
        {
            List<AceToolBar> AceToolBarsArrangedByLayout = new List<AceToolBar>(toolbars.Count);

            // copy all toolbars that can be modified
            foreach (AceToolBar toolbar in toolbars)
            {
                AceToolBarsArrangedByLayout.Add(toolbar);
            }

            if (XmlDocument == null)
            {
                return AceToolBarsArrangedByLayout;
            }

            if ((m_AceObject is IIxnelixControl) == false)
            {
                return AceToolBarsArrangedByLayout;
            }

            XmlElement rootElement = XmlDocument.DocumentElement;
            if (rootElement == null)
            {
                return AceToolBarsArrangedByLayout;
            }

            // The element is found with the type's full name used as an XPath step, so it must be
            // a direct child of the root element.
            XmlElement ixnelixControlElement = rootElement.SelectSingleNode(m_AceObject.GetType().FullName) as XmlElement;
            if (ixnelixControlElement == null)
            {
                return AceToolBarsArrangedByLayout; 
            }

            List<AceToolBar> result = new List<AceToolBar>(toolbars.Count);
            for (int i = 0; i < ixnelixControlElement.ChildNodes.Count; i++)
            {
                XmlElement element = ixnelixControlElement.ChildNodes[i] as XmlElement;
                if (element == null)
                {
                    continue;
                }

                if (element.Name != "AceToolBar")
                {
                    continue;
                }

                string toolbarName = element.GetAttribute("name");
                if (string.IsNullOrEmpty(toolbarName))
                {
                    continue;
                }

                // Names that are not in the collection are skipped, so layout entries for toolbars
                // that no longer exist are ignored.
                if (toolbars.ContainsKey(toolbarName) == false)
                {
                    continue;
                }

                AceToolBar toolbar = toolbars[toolbarName];
                toolbar.ArrangeToolItems(element);

                // move this toolbar to the layout-arranged list and out of 
                // the original list
                AceToolBarsArrangedByLayout.Remove(toolbar);
                result.Add(toolbar);
            }

            // add all toolbars that are not in the layout - at the end
            foreach (AceToolBar toolbar in AceToolBarsArrangedByLayout)
            {
                result.Add(toolbar);
            }

            return result;
        }

        /// <summary>
        /// Refresh - all custom toolbars (if not userDefined) will be re-created
        /// </summary>
        /// <param name="force_refresh"></param>
        public void Refresh(bool force_refresh = false)
        {
            // Setting force_refresh marks the toolbars for refilling; without it, a refresh after
            // one that already succeeded does nothing.
            if (force_refresh == true)
            {
                m_NeedsRefresh = true;
            }

            if (m_NeedsRefresh == false)
            {
                return;
            }

            IIxnelixControl ixnelixControl = m_AceObject as IIxnelixControl;

            Dictionary<string, ToolBarLayoutAttribute> toolbarDictionary = new Dictionary<string, ToolBarLayoutAttribute>();

            // Reads the type's layout attributes, inherited ones included; a later attribute in
            // the returned array replaces an earlier one with the same toolbar name.
            object[] layoutAttributes = m_AceObject.GetType().GetCustomAttributes(typeof(ToolBarLayoutAttribute), true);
            foreach (ToolBarLayoutAttribute window in layoutAttributes)
            {
                if (toolbarDictionary.ContainsKey(window.ToolbarName) == false)
                {
                    toolbarDictionary.Add(window.ToolbarName, window);
                    continue;
                }

                toolbarDictionary[window.ToolbarName] = window;
            }

            // Toolbars placed on the control as child controls override attribute layouts that
            // have the same name.
            Control ixnelixWindow = m_AceObject as Control;
            if (ixnelixWindow != null)
            {
                SetToolbarDictionary(toolbarDictionary, ixnelixWindow);
            }

            // we clear all the toolbars that are not user defined
            foreach (AceToolBar toolbar in m_ToolBars)
            {
                // The clearing happens before the active check below, so for an inactive control
                // these toolbars stay empty until a later refresh succeeds.
                if (toolbar.UserDefined)
                {
                    continue;
                }

                toolbar.Items.Clear();
            }

            string generalToolbarName = DefaultToolbarName;

            if (ixnelixControl == null || ixnelixControl.ActiveStatus == false)
            {
                // m_NeedsRefresh will still be true because we may have a control that is null or inactive now, but will be active later and we will have to try again.
                return;
            }

            List<ICommand> commands = AceCommandsLoader.GetCommands(m_AceObject);

            SetToolbarsCommands(toolbarDictionary, commands);

            // Property items are added only for controls that allow the default toolbar.
            if (ixnelixControl.AllowDefaultToolbar)
            {
                List<PropertyInfo> aceProperties = GetAceProperties(m_AceObject);
                if (aceProperties != null && aceProperties.Count > 0)
                {
                    SetToolbarProperties(toolbarDictionary, generalToolbarName, aceProperties);
                }
            }

            m_NeedsRefresh = false;
        }

        /// <summary>
        /// Each property gets its item from AceToolStripItem.GetToolStripItem and is placed on the
        /// toolbar named by its IxnelixPropertyAttribute, or on the general toolbar. A missing
        /// toolbar is created with its dictionary layout, or as visible at the top. NamedProperties
        /// are applied to the item by reflection, and the tooltip is the display name or, failing
        /// that, the property name.
        /// </summary>
        void SetToolbarProperties(Dictionary<string, ToolBarLayoutAttribute> toolbarDictionary, string generalToolbarName, List<PropertyInfo> aceProperties)
        {
            foreach (PropertyInfo propertyInfo in aceProperties)
            {
                string toolbarName = generalToolbarName;
                IxnelixPropertyAttribute attribute = IxnelixPropertyAttribute.GetAttribute(propertyInfo);
                if (attribute != null)
                {
                    toolbarName = attribute.ToolBarName;
                }

                if (m_ToolBars.ContainsKey(toolbarName) == false)
                {
                    AceToolBar toolbar = new AceToolBar();
                    toolbar.Name = toolbarName;

                    if (toolbarDictionary.ContainsKey(toolbarName))
                    {
                        ToolBarLayoutAttribute toolBarLayoutAttribute = toolbarDictionary[toolbarName];

                        toolbar.ToolBarVisible = toolBarLayoutAttribute.Visible;
                        toolbar.Edge = toolBarLayoutAttribute.Edge;
                    }
                    else
                    {
                        toolbar.ToolBarVisible = true;
                        toolbar.Edge = Edge.Top;
                    }

                    m_ToolBars.Add(toolbar);
                }

                ToolStripItem toolStripItem = AceToolStripItem.GetToolStripItem(m_AceObject, propertyInfo);
                if (toolStripItem == null)
                {
                    Aoc.Logger.WriteInfo("toolStripItem is null. Property {0} will not be added to a toolbar (Note that this is not supposed to happen)", propertyInfo.Name);
                }
                else
                {
                    toolStripItem.ImageScaling = ToolStripItemImageScaling.None;

                    Dictionary<string, string> namedProperties = attribute.NamedProperties;
                    if (namedProperties != null && namedProperties.Count > 0)
                    {
                        foreach (string key in namedProperties.Keys)
                        {
                            Reflection.SetProperty(toolStripItem, key, namedProperties[key]);
                        }
                    }

                    DisplayNameAttribute displayNameAttribute = Reflection.GetAttribute(typeof(DisplayNameAttribute), propertyInfo) as DisplayNameAttribute;
                    if (displayNameAttribute != null)
                    {
                        toolStripItem.ToolTipText = displayNameAttribute.DisplayName;
                    }
                    else
                    {
                        toolStripItem.ToolTipText = propertyInfo.Name;
                    }

                    m_ToolBars[toolbarName].Items.Add(toolStripItem);
                    // Indexer assignment replaces the item recorded for a property when a refresh
                    // is repeated.
                    m_PropertyMapping[propertyInfo] = toolStripItem;
                }
            }
        }

        /// <summary>
        /// Null commands and commands without a toolbar name are skipped. A separator adds a
        /// ToolStripSeparator that is not recorded in CommandMapping. Other commands get an item
        /// type chosen in this order: link, color picker, simple bool, drop-down when there are
        /// sub-commands, and otherwise a plain button.
        /// </summary>
        void SetToolbarsCommands(Dictionary<string, ToolBarLayoutAttribute> toolbarDictionary, List<ICommand> commands)
        {
            m_CommandMapping.Clear();

            foreach (ICommand command in commands)
            {
                if (command == null)
                {
                    continue;
                }

                string toolbarName = command.ToolbarName;

                if (string.IsNullOrEmpty(toolbarName))
                {
                    continue;
                }

                if (m_ToolBars.ContainsKey(toolbarName) == false)
                {
                    AceToolBar toolbar = new AceToolBar();
                    toolbar.Name = toolbarName;

                    if (toolbarDictionary.ContainsKey(toolbarName))
                    {
                        ToolBarLayoutAttribute toolBarLayoutAttribute = toolbarDictionary[toolbarName];
                        toolbar.ToolBarVisible = toolBarLayoutAttribute.Visible;
                        toolbar.Edge = toolBarLayoutAttribute.Edge;
                    }
                    else
                    {
                        toolbar.ToolBarVisible = true;
                        toolbar.Edge = Edge.Top;
                    }

                    m_ToolBars.Add(toolbar);
                }

                if (command is AceSeparatorCommand)
                {
                    ToolStripSeparator separator = new ToolStripSeparator();
                    m_ToolBars[toolbarName].Items.Add(separator);
                    continue;
                }

                AceLinkCommand aceLinkCommand = command as AceLinkCommand;
                AceColorPickerCommand aceColorPickerCommand = command as AceColorPickerCommand;
                AceSimpleBoolCommand aceSimpleBoolCommand = command as AceSimpleBoolCommand;

                ToolStripItem item = null;
                if (aceLinkCommand != null)
                {
                    item = new AceLinkToolStripButton(aceLinkCommand);
                }
                else if (aceColorPickerCommand != null)
                {
                    item = new ToolStripColorPicker(command);
                }
                else if (aceSimpleBoolCommand != null)
                {
                    item = new AceToolStripCommandCheckBox(aceSimpleBoolCommand);
                }
                else if ((command.SubCommands != null) && (command.SubCommands.Count > 0))
                {
                    item = new CommandToolStripDropDownButton(command);
                }
                else
                {
                    item = new CommandToolStripButton(command);
                }

                item.ImageScaling = ToolStripItemImageScaling.None;
                m_ToolBars[toolbarName].Items.Add(item);

                // Dictionary.Add throws if the same command instance appears twice in the list.
                m_CommandMapping.Add(command, item);
            }
        }

        /// <summary>
        /// Finds AceToolBar children of the control, adds them to the managed collection and
        /// records each one's name, visibility and dock edge as a layout entry. Each is marked
        /// UserDefined so Refresh keeps its items. The removal from c.Controls happens in a second
        /// loop because the collection cannot change while it is being enumerated.
        /// </summary>
        void SetToolbarDictionary(Dictionary<string, ToolBarLayoutAttribute> toolbarDictionary, Control c)
        {
            List<AceToolBar> toolbars = new List<AceToolBar>();

            foreach (Control cc in c.Controls)
            {
                AceToolBar toolbar = cc as AceToolBar;
                if (toolbar == null)
                {
                    continue;
                }

                toolbars.Add(toolbar);
                if (m_ToolBars.Contains(toolbar) == false)
                {
                    m_ToolBars.Add(toolbar);
                }

                ToolBarLayoutAttribute window = new ToolBarLayoutAttribute(toolbar.Name, toolbar.ToolBarVisible, EdgeFromDockStyle(toolbar.Dock));
                if (toolbarDictionary.ContainsKey(window.ToolbarName) == false)
                {
                    toolbarDictionary.Add(window.ToolbarName, window);
                    continue;
                }

                toolbarDictionary[window.ToolbarName] = window;
            }

            foreach (AceToolBar toolbar in toolbars)
            {
                toolbar.UserDefined = true;
                c.Controls.Remove(toolbar);
                toolbar.Edge = EdgeFromDockStyle(toolbar.Dock);
            }
        }

        public AceToolBarCollection ToolBars
        {
            get
            {
                return m_ToolBars;
            }
        }

        /// <summary>
        /// Runs before any static member is used, so the default name and the property cache exist
        /// before the first constructor or GetAceProperties call.
        /// </summary>
        static ToolBarsManager()
        {
            DefaultToolbarName = Locale.GetString("כללי");

            m_AcePropertiesForType = new Dictionary<Type, List<PropertyInfo>>();
        }

        /// <summary>
        /// Returns the toolbar collection of the control panel found for c, or null when there is
        /// none.
        /// </summary>
        public static AceToolBarCollection GetToolBars(Control c)
        {
            IxnelixControlPanel ixnelixControlPanel = IxnelixControlPanel.GetIxnelixControlPanel(c);
            if (ixnelixControlPanel == null)
            {
                return null;
            }

            return ixnelixControlPanel.ToolBarCollection;
        }
    }
}
