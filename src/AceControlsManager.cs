/*
 * Keeps one shared registry of the control types found in loaded assemblies and of the control
 * instances now loaded, and reacts to application events by placing helper controls into a page's
 * drawn panels. LoadFrom scans assemblies with IsIxnelixControl and stores one description per
 * qualifying type, and AvailableControlTypes and ControlsByCategory filter and group those by
 * ExcludeList and category. Handlers on the loaded-controls collection add and drop per-control
 * data entries. When a page or control is added, its needed-tool descriptions are resolved to
 * drawn panels, and a new article and control are created for any tool no panel holds yet.
 * Templates and per-type defaults are written to and read from the user "Templates" folder as XML.
 */
namespace Solvelin.Ace.UI
{
    using Solvelin.Ace;
    using Aoc;
    using Solvelin.Ace.Util;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// This class holds a collection of controls. It holds all the current
    /// application controls and also a list of controls available to create by
    /// the user.
    /// </summary>
    [SaveAsElement, AceObjectImage("Solvelin.Ace.UI.Resources.control.png;Ixnelix")]
    public class AceControlsManager: IxnelixObjectNoId
    {
        /// <summary>
        /// Single shared instance, created on first read of Instance and returned by every later
        /// read.
        /// </summary>
        static AceControlsManager m_IxnelixControlManager = null;

        /// <summary>
        /// Bound to NotifyEventHandler in the constructor and passed to BeginInvoke, so a
        /// notification raised off the UI thread is delivered on the control's own thread.
        /// </summary>
        private AceControlsManager.NotifyEventDelegate m_NotifyEventHandler = null;

        /// <summary>
        /// Every description registered by LoadFrom, unfiltered. Lookups by type name search this
        /// list, so a type named in ExcludeList can still be resolved to its description.
        /// </summary>
        IxnelixControlDescriptionCollection m_AvailableControlTypes = new IxnelixControlDescriptionCollection();
        /// <summary>
        /// Rebuilt from m_AvailableControlTypes on each read of AvailableControlTypes; it holds the
        /// same description objects, not copies.
        /// </summary>
        IxnelixControlDescriptionCollection m_FilteredControlTypes = new IxnelixControlDescriptionCollection();
        /// <summary>
        /// Semicolon-separated short type names; null or empty excludes nothing.
        /// </summary>
        string m_ExcludeList = "";

        /// <summary>
        /// Its insert and remove events are hooked in the constructor to keep
        /// m_IxnelixControlDataDictionary in step with it.
        /// </summary>
        IxnelixControlCollection m_LoadedControls = new IxnelixControlCollection();
        /// <summary>
        /// A collection of all control instances  that were created and are currently 
        /// loaded. Note that some of the controls in this collection are not used yet. 
        /// We keep item in this collection, because we control their visibility in the
        /// article view.
        /// </summary>
        Dictionary<IIxnelixControl, IxnelixControlData> m_IxnelixControlDataDictionary = new Dictionary<IIxnelixControl,IxnelixControlData>();

        /// <summary>
        /// Private, so Instance is the only way to construct the manager. The application events
        /// are subscribed only if IxnelixGui.Application already exists when Instance is first
        /// read; otherwise this instance never receives them.
        /// </summary>
        AceControlsManager()
        {
            m_LoadedControls.AfterInsert += new EventHandler<Solvelin.Ace.CollectionEventArgs<IIxnelixControl>>(HandleControlInsert);
            m_LoadedControls.AfterRemove += new EventHandler<Solvelin.Ace.CollectionEventArgs<IIxnelixControl>>(HandleControlRemove);
            if (IxnelixGui.Application != null)
            {
                IxnelixGui.Application.AceApplicationEvent += new AceApplicationEventHandler(Application_AceApplicationEvent);
                IxnelixGui.Application.CurrentSkinChanged +=new SkinEventHandler(Application_CurrentSkinChanged);
            }
            // Stored once so NotifyEvent can pass the same delegate to BeginInvoke on every call.
            this.m_NotifyEventHandler = NotifyEventHandler;
        }

        /// <summary>
        /// The loop runs over the unfiltered list, so excluded types get their images refreshed as
        /// well; the filtered collection holds the same objects and sees the new images.
        /// </summary>
        void Application_CurrentSkinChanged(object sender, EventArgs e)
        {
            foreach(IxnelixControlDescription item in m_AvailableControlTypes)
            {
                // notify all controls that the skin has changed
                item.OnSkinChanged();
            }
        }

        /// <summary>
        /// Walks the items of the page's root panel with a non-generic enumerator and collects the
        /// control of each view in each article hosted by a splitter panel. Items that are not
        /// splitter panels, or panels whose control is not an article, add nothing. Throws
        /// AceNullParameterException for a null page.
        /// </summary>
        IxnelixControlCollection GetPageControls(IxnelixPage page)
        {
            if (page == null)
            {
                throw new AceNullParameterException("page");
            }
            IxnelixControlCollection result = new IxnelixControlCollection();
            System.Collections.IEnumerator e = page.IxnelixMesh.RootPanel.GetEnumerator();
            while (e.MoveNext())
            {
                IxnelixSplitterPanel panel = e.Current as IxnelixSplitterPanel;
                if (panel != null)
                {
                    IxnelixArticle article = panel.Control as IxnelixArticle;
                    if (article != null)
                    {
                        foreach (IxnelixControlView view in article.ControlViewCollection)
                        {
                            result.Add(view.IxnelixControl);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reacts only to ControlAddedToPage and PageAddedToWindow, and not at all while the
        /// application is loading. For a page in EventData, the page's own needed tools are made to
        /// exist in its drawn panels. For a control in EventData with its page in EventData1, the
        /// control's tools are shown and selected.
        /// </summary>
        void Application_AceApplicationEvent(object sender, AceApplicationEventArgs e)
        {
            if (IxnelixGui.Application.IsLoading)
            {
                return;
            }
            if(e.EventType!= AceApplicationEventType.ControlAddedToPage &&
                e.EventType!=AceApplicationEventType.PageAddedToWindow)
            {
                return;
            }
            // if ixnelix control with needtool attribute was added to page, insert 
            // instance of the needed controls to the page
            IxnelixPage page = null;
            // A page whose needed-tool list is null or empty ends the handler here. Otherwise
            // execution goes on to the control checks below, which return unless EventData is also
            // a control and EventData1 is a page.
            page = e.EventData as IxnelixPage;
            if(page != null)
            {
                IxnelixControlDescription[] neededTools = NeededToolAttribute.GetNeededTools(page);
                if (neededTools == null || neededTools.Length == 0)
                {
                    return;
                }
                IxnelixControlDescription toolDescription = null;
                // Called only so that missing tools are created; the description it reports back
                // is not used here.
                DrawnPanelByNeededTools(neededTools, page.DrawnPanelCollection, ref toolDescription);
            }
            IIxnelixControl control = e.EventData as IIxnelixControl;
            page = e.EventData1 as IxnelixPage;
            if (control == null || page == null) return;
            // The panel is looked up from the WinForms control, so a control that is not a Control
            // or is not hosted in a splitter panel gets no tools.
            IxnelixSplitterPanel panel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(control as Control);
            // if the control is added as the page drawn panel, don't "show" it
            if (panel == null || panel.Mode== IxnelixSplitterPanel.PanelMode.DrawnPanel)
            {
                return;
            }
            // A page that is still loading gets no tool selection, just as the application-wide
            // loading check above skips everything.
            if (page.IsLoading)
            {
                return;
            }
            ShowNeededTools(control, page);
        }

        /// <summary>
        /// Gets the needed tools of the object, makes sure each exists in the page's drawn panels,
        /// then selects the view of the last resolved tool inside the returned panel's article.
        /// Example: tools [A, B] with neither present creates two drawn panels, returns B's panel
        /// with description B, and selects index 0 there, where B's control was inserted.
        /// </summary>
        public void ShowNeededTools(IIxnelixObject aceObject, IxnelixPage acePage)
        {
            IxnelixControlDescription[] neededTools= NeededToolAttribute.GetNeededTools(aceObject);
            if(neededTools== null || neededTools.Length==0)
            {
                return;
            }
            DrawnPanelCollection drawnPanelCollection = acePage.DrawnPanelCollection;
            // Trace.Assert only reports a null collection; execution continues past it.
            Trace.Assert(drawnPanelCollection != null);
            // selected the relevant tool, creating it if needed
            DrawnPanel drawnPanel = null;
            IxnelixControlDescription description = null;
            // A null result means the last tool could be neither found nor created, and nothing is
            // selected.
            drawnPanel = DrawnPanelByNeededTools(neededTools, drawnPanelCollection, ref description);
            if(drawnPanel==null)
            {
                return;
            }
            IxnelixArticle article = drawnPanel.AceArticle;
            for(int iControl=0; iControl< article.ControlViewCollection.Count; iControl++)
            {
                IxnelixControlView view = article.ControlViewCollection[iControl];
                IIxnelixControl control = view.IxnelixControl;
                if (control == null) continue;
                // Description objects are compared by reference, so a match needs
                // NeededToolAttribute to return the same object that GetIxnelixControlDescription
                // finds first by type name.
                if(GetIxnelixControlDescription(control)==description)
                {
                    // Setting SelectedIndex makes the tool's view the current one in the article;
                    // the loop stops at the first match.
                    article.ControlViewCollection.SelectedIndex = iControl;
                    break;
                }
            }
        }
        /// <summary>
        /// selects the drawn panel that holds an instance of all needed tools. If no panel
        /// can be found an a needed tool, the drawn panel is created
        /// </summary>
        /// <param name="toolDescription">
        /// the description of the last needed tool that was found or created</param>
        DrawnPanel DrawnPanelByNeededTools(IxnelixControlDescription[] neededTools, DrawnPanelCollection drawnPanelCollection, ref IxnelixControlDescription toolDescription)
        {
            // Reassigned for each non-null description, so the result reflects only the last
            // non-null tool: its existing panel, its new panel, or null if its control could not
            // be created, even when earlier tools succeeded.
            DrawnPanel panel = null;
            IIxnelixControl control = null;
            foreach (IxnelixControlDescription description in neededTools)
            {
                if (description == null) continue;
                // The control found is not used here; only the panel and the description matter.
                panel = GetDrawnPanel(drawnPanelCollection, description, ref control);
                if(panel!=null)
                {
                    toolDescription = description;
                    continue;
                }
                // The article is built before the control, and it is simply dropped if
                // CreateControl returns null.
                IxnelixArticle article = new IxnelixArticle();
                IIxnelixControl newControl = description.CreateControl();
                if (newControl != null)
                {
                    panel = new DrawnPanel();
                    panel.AceArticle = article;
                    // Position 0 in a fresh article, so the new control is its only view.
                    article.AddIxnelixControl(newControl, 0);
                    // The panel joins the page before the control is told it was added, and the
                    // event data passed to it is the control itself.
                    drawnPanelCollection.Add(panel);
                    newControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlAddedToPage, newControl));
                    toolDescription = description;
                }
            }
            return panel;
        }

        /// <summary>
        /// Scans each drawn panel's article views for the first control whose description is the
        /// given object. It sets aceControl and returns that panel, or returns null and leaves
        /// aceControl unchanged. Being static, it reads the manager from IxnelixGui.Application
        /// rather than from Instance.
        /// </summary>
        internal static DrawnPanel GetDrawnPanel(DrawnPanelCollection drawnPanelCollection, IxnelixControlDescription aceControlDescription, ref IIxnelixControl aceControl)
        {
            AceControlsManager manager=IxnelixGui.Application.AceControlsManager;
            foreach (DrawnPanel drawnPanel in drawnPanelCollection)
            {
                IxnelixArticle article = drawnPanel.AceArticle;
                if(article != null)
                {
                    foreach (IxnelixControlView view in article.ControlViewCollection)
                    {
                        IIxnelixControl itemControl = view.IxnelixControl;
                        if (itemControl == null) continue;
                        if (manager.GetIxnelixControlDescription(itemControl) == aceControlDescription)
                        {
                            aceControl = itemControl;
                            return drawnPanel;
                        }
                    }
                }
            }
            return null;
        }
        #region event handlers

        /// <summary>
        /// A control inserted again keeps its existing data entry, so its views set is not reset;
        /// ControlCreated is raised on every insert, repeated ones included.
        /// </summary>
        void HandleControlInsert(object sender, CollectionEventArgs<IIxnelixControl> e)
        {
            IIxnelixControl addedControl = e.Item;
            Trace.Assert(addedControl != null);

            // add the control to the controls dictionary.
            if (!(this.m_IxnelixControlDataDictionary.ContainsKey(addedControl)))
            {
                m_IxnelixControlDataDictionary[addedControl] = new IxnelixControlData();
            }
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.ControlCreated, addedControl);
        }

        /// <summary>
        /// Removing the entry discards the control's views set; a later insert starts with an empty
        /// one.
        /// </summary>
        void HandleControlRemove(object sender, CollectionEventArgs<IIxnelixControl> e)
        {
                IIxnelixControl addedControl = e.Item;
                Trace.Assert(addedControl != null);

                // remove the control from the loaded controls collection
                m_IxnelixControlDataDictionary.Remove(addedControl);
        }
        #endregion eventhandlers

        public override string ToString()
        {
            // The display text is resolved through Locale, not shown as written.
            return Locale.GetString("כתבות");
        }


        #region --- Properties ---

        /// <summary>
        /// Singleton accessor
        /// </summary>
        public static AceControlsManager Instance
        {
            get
            {
                // Lazy creation: the first read constructs the manager and hooks its events.
                if (m_IxnelixControlManager == null)
                {
                    m_IxnelixControlManager = new AceControlsManager();
                }
                return m_IxnelixControlManager;
            }
        }

        /// <summary>
        /// Loads aon Assembly a file path to the specific file
        /// </summary>
        /// <param name="path">Path to the file</param>
        public int LoadFrom(string path)
        {
            // Returns the number of control types registered from the file: 0 for a missing file,
            // a load failure, or an assembly that AceAssembly does not accept.
            Logger.WriteInfo("LoadFrom: {0}", path);
            // Check if the file exists before trying to load it
            if (!File.Exists(path))
            {
                Logger.WriteInfo("Unable to load file {0}. File does not exist", path);
                return 0;
            }
            // Loead Assembly
            Assembly assembly = null;
            try
            {
                // Any load exception is logged and swallowed, and the caller sees 0.
                assembly = Assembly.LoadFrom(path);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to load {0}. {1}", path, ex.Message);
                return 0;
            }
            return LoadFrom(assembly);
        }

        /// <summary>
        /// Loads an assembly. Looking for IxnelixControls
        /// </summary>
        /// <param name="assembly">the assembly to load</param>
        public int LoadFrom(Assembly assembly)
        {
            // Assemblies that AceAssembly does not recognise contribute no types.
            if (!AceAssembly.IsAceAssembly(assembly))
            {
                return 0;
            }
            // Iterate through assemply types, looking for IxnelixControls
            Type[] types = assembly.GetTypes();
            int controlCount = 0;
            foreach (Type t in types)
            {
                if (IsIxnelixControl(t))
                {
                    // Create a control description to describe this control
                    // and add it to our collection
                    IxnelixControlDescription description = new IxnelixControlDescription(t);
                    // There is no duplicate check: loading the same assembly twice adds a second
                    // description per type, and lookups by name return the first one.
                    m_AvailableControlTypes.Add(description);
                    controlCount++;
                }
            }
            if(controlCount > 0)
            {
                Logger.WriteInfo("{0} Ace controls found", controlCount);
            }
            return controlCount;
        }

        /// <summary>
        /// A semicolon separated list of control type names that are excluded
        /// from the control types available for creation.
        /// </summary>
        [Saveable, GlobalizedCategory("Properties"),GlobalizedDisplayName("כתבות מוחרמות")]
        public string ExcludeList
        {
            get { return m_ExcludeList; }
            set
            {
                
                // Nothing is refiltered here; the new list takes effect on the next read of
                // AvailableControlTypes.
                m_ExcludeList = value;
            }
        }

        /// <summary>
        /// Splits ExcludeList on ';' and keeps each description whose short type name matches no
        /// piece exactly. Example: "Grid;Chart" drops types named Grid and Chart. With "Grid;
        /// Chart" the second piece is " Chart", so Chart stays, because pieces are not trimmed and
        /// matching is case-sensitive.
        /// </summary>
        void FilterAvailableType()
        {
            List<string> exclude = new List<string>();
            string[] TypeNames = new string[]{};
            if (!string.IsNullOrEmpty(m_ExcludeList))
            {
               TypeNames = m_ExcludeList.Split(';');
            }
            foreach (string name in  TypeNames)
            {
                exclude.Add(name);
            }
            IxnelixControlDescriptionCollection newrestList = new IxnelixControlDescriptionCollection();
            foreach (IxnelixControlDescription description in this.m_AvailableControlTypes)
            {
                if (!exclude.Contains(description.Type.Name))
                    newrestList.Add(description);
            }
            // The reference is replaced rather than refilled, so a collection handed out earlier
            // keeps its old contents.
            m_FilteredControlTypes = newrestList;
        }
        [AceObject()]
        public IxnelixControlDescriptionCollection AvailableControlTypes
        {
            // Each read refilters, so callers get a new collection that reflects the current
            // ExcludeList.
            get 
            {
                this.FilterAvailableType();
                return m_FilteredControlTypes;
            }
        }

        /// <summary>
        /// Groups the filtered types by category into a new dictionary on each read. The
        /// string.Empty key is always present, even if empty, and takes types whose category is
        /// null or empty. Example: categories "A", null and "A" give {"": [second], "A": [first,
        /// third]}.
        /// </summary>
        public Dictionary<string, IxnelixControlDescriptionCollection> ControlsByCategory
        {
            get 
            {
                Dictionary<string, IxnelixControlDescriptionCollection> dictionary = 
                    new Dictionary<string, IxnelixControlDescriptionCollection>();

                // add empty array
                dictionary.Add(string.Empty, new IxnelixControlDescriptionCollection());

                foreach (IxnelixControlDescription controlDescription in this.AvailableControlTypes)
                {
                    string category = controlDescription.Category;
                    if (string.IsNullOrEmpty(category))
                    {
                        dictionary[string.Empty].Add(controlDescription);
                    }
                    else
                    {
                        if (!dictionary.ContainsKey(category))
                        {
                            dictionary.Add(category, new IxnelixControlDescriptionCollection());
                        }
                        dictionary[category].Add(controlDescription);
                    }
                }
                return dictionary; 
            }
        }


        internal Dictionary<IIxnelixControl, IxnelixControlData> IxnelixControlDataDictionary
        {
            get { return m_IxnelixControlDataDictionary;}
        }

        /// <summary>
        /// A collection of all control instances  that were created and are currently 
        /// loaded. Note that some of the controls in this collection are not used yet. 
        /// We keep item in this collection, because we control their visibility in the
        /// article view.
        /// </summary>
        [AceObject(), Saveable()]
        public IxnelixControlCollection LoadedControls
        {
            get { return m_LoadedControls; }
			// Assigning here replaces the collection; the insert and remove handlers hooked in the
			// constructor stay attached to the collection created there.
			internal set {m_LoadedControls=value;}
        }
        #endregion -- Properties --

        /// <summary>
        /// Caches the verdict for each type, positive or negative, so the reflection checks run
        /// once per type.
        /// </summary>
        static private Dictionary<Type, bool> m_IsAceControlsDictionary =
            new Dictionary<Type, bool>();

        /// <summary>
        /// Stores the verdict and returns it, so each check below can end with a single return.
        /// </summary>
        private static bool AddToDictionary(Type t, bool isControl)
        {
            m_IsAceControlsDictionary[t] = isControl;
            return isControl;
        }

        /// <summary>
        /// Checks wether a specific type implements AceIControl interface
        /// </summary>
        /// <param name="t">Type to check</param>
        /// <returns>true if type is a control</returns>
        static public bool IsIxnelixControl(Type t)
        {
            if (t == null)
            {
                return false;
            }
            bool isControl;
            if (m_IsAceControlsDictionary.TryGetValue(t, out isControl))
            {
                return isControl;
            }
            if (!typeof(IIxnelixControl).IsAssignableFrom(t))
            {
                return AddToDictionary(t, false);
            }
            if (!typeof(Control).IsAssignableFrom(t))
            {
                return AddToDictionary(t, false);
            }
            //t is a control, but it may have been excluded using the attribute
            IxnelixControlAttribute attribute = Reflection.GetAttribute(typeof(IxnelixControlAttribute), t) as IxnelixControlAttribute;
            if (attribute == null)
            {
                return AddToDictionary(t, false);
            }
            //Check for a valid parameter-less constructor
            ConstructorInfo c = t.GetConstructor(Type.EmptyTypes);
            if (c == null)
            {
                return AddToDictionary(t, false);
            }
            return AddToDictionary(t, true);
        }

        /// <summary>
        /// Checks wether an object is an Ixnelix control
        /// </summary>
        /// <param name="obj">Object to check</param>
        /// <returns>true if object is an Ixnelix control</returns>
        static public bool IsIxnelixControl(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses the runtime type, so a subclass is judged by its own attribute and constructor.
            return IsIxnelixControl(obj.GetType());
        }
        
        public void SaveAsTemplate(IIxnelixControl aceControl, bool withItems)
        {
            // An empty file name makes the overload below ask the user with a save dialog.
            SaveAsTemplate(aceControl, "", withItems);
        }

        /// <summary>
        /// Saves the current control as a template
        /// </summary>
        public void SaveAsTemplate(IIxnelixControl aceControl, string templateFileName,bool withItems)
        {
            if (aceControl == null)
            {
                return;
            }
            // Get a default template name
            string name = MLRenderer.GetInnerText(aceControl.Caption);
            // Creates the user Templates folder first, since the dialog opens there and the
            // given-name path writes into it.
            AceFile.Instance.CreateUserFolder(null, "Templates");
            // Request a name for this template
            if (string.IsNullOrEmpty(templateFileName))
            {
                SaveFileDialog dlgSave = new SaveFileDialog();
                dlgSave.Filter = "Template files (*.template)|*.template|All files (*.*)|*.*";
                dlgSave.InitialDirectory = Path.Combine(AceFile.Instance.UserAppData, "Templates");
                dlgSave.Title = "בחר שם קובץ לתבנית";
                dlgSave.OverwritePrompt = true;
                dlgSave.FilterIndex = 0;
                dlgSave.RestoreDirectory = true;
                if (dlgSave.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                templateFileName = dlgSave.FileName;
                // A path inside the system folder is refused with a message box, and nothing is
                // written.
                if (AceFile.Instance.IsSysPath(templateFileName))// placed in "program directory root"
                {
                    string message = "לא ניתן לשמור קבצים למחיצת " + AceFile.Instance.RunDir;
                    AceMessageBox.Show(((IIxnelixObject)IxnelixGui.Application).Caption, message);
                    return;
                }
            }
            else
            {
                // A name passed in is resolved to a writable path under the user Templates folder
                // instead of being used as given.
                templateFileName = AceFile.Instance.GetFilePathForWrite(null, "Templates", templateFileName);
            }

            // The template name comes from the chosen file, not the caption:
            // ".../Templates/MyGrid.template" gives "MyGrid".
            name = Path.GetFileNameWithoutExtension(Path.GetFileName(templateFileName));

            AceApplicationEventArgs args = new AceApplicationEventArgs(AceApplicationEventType.SavingControlTemplate, aceControl, name);
            // The control is notified before the template captures it, so it can prepare its
            // state; the event carries the control and the template name.
            aceControl.NotifyEvent(args);
            
            IxnelixObjectTemplate template;
            template = new IxnelixObjectTemplate(name, aceControl,withItems);

            // The template keeps the bare file name and the full path separately.
            template.TemplateFileName = Path.GetFileName(templateFileName);
            template.TemplatePath = templateFileName;

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = template.GetXmlElement(xmlDoc);
            xmlDoc.AppendChild(root);
            // The bool result of TryWriteUserXmlFile is not checked, so a failed write raises
            // nothing here.
            AceFile.Instance.TryWriteUserXmlFile(null, xmlDoc , templateFileName);
        }

        /// <summary>
        /// Applies a template to a control
        /// </summary>
        public bool ApplyTemplate(IxnelixObjectTemplate template, IIxnelixControl control)
        {
            // Returns false for a null argument, or when the control's type is neither the
            // template's object type nor derived from it. Otherwise it loads the saved properties
            // from template.Data onto the control and returns true.
            if (template == null || control == null)
            {
                return false;
            }
            if (!template.ObjectType.IsAssignableFrom(control.GetType()))
            {
                return false;
            }
            SaveableHelper helper = new SaveableHelper(control);
            helper.LoadProperties(template.Data);
            return true;
        }

        /// <summary>
        /// Saves the current control as the default control
        /// </summary>
        public void SaveAsDefault(IIxnelixControl aceControl)
        {
            if (aceControl == null)
            {
                return;
            }
            // Get a default template name
            string name = "ברירת מחדל";
            IxnelixObjectTemplate template = new IxnelixObjectTemplate(name, aceControl,false);
            
            string directory="Templates";
            string templateFilename= string.Format("{0}.default", aceControl.GetType().FullName);
            
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = template.GetXmlElement(xmlDoc);
            xmlDoc.AppendChild(root);
            template.TemplateFileName = templateFilename;

            AceFile.Instance.TryWriteUserXmlFile(null,xmlDoc,  directory, templateFilename);
        }

        /// <summary>
        /// Deletes the per-type default file, so ApplyDefault finds nothing for that type
        /// afterwards. aceControl must not be null.
        /// </summary>
        public void ResetDefault(IIxnelixControl aceControl)
        {
            string templateFilename = string.Format("{0}.default", aceControl.GetType().FullName);
            AceFile.Instance.TryDelUserFile(null, "Templates", templateFilename);
        }

        /// <summary>
        /// Applies the default template of a control (if there is any) 
        /// to a specific control
        /// </summary>
        public void ApplyDefault(IIxnelixControl aceControl)
        {
            if (aceControl == null)
            {
                return;
            }
            // Get a default template name
            string templateFilename = string.Format("{0}.default", aceControl.GetType().FullName);
            string directory = "Templates";
            if (!AceFile.Instance.FileExists(directory, templateFilename))
            {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            if (AceFile.Instance.TryReadUserXmlFile(null, xmlDoc , directory, templateFilename))
            {
                XmlElement root = xmlDoc.DocumentElement;
                // Only the first child of the root's "Data" element is loaded into the control.
                XmlElement data = root.SelectSingleNode("Data") as XmlElement;
                if (data == null)
                {
                    return ;
                }
                XmlElement dataChild = data.FirstChild as XmlElement;
                if (dataChild == null)
                {
                    return;
                }
                aceControl.LoadFromElement(dataChild);
                return ;
            }
            Logger.WriteInfo("Failed to load defaults for {0} from {1}.", aceControl.GetType().FullName, templateFilename);
        }

        /// <summary>
        /// Retrieves an Ixnelix control description by name
        /// </summary>
        public IxnelixControlDescription GetIxnelixControlDescription(string fullTypeName)
        {
            foreach (IxnelixControlDescription description in m_AvailableControlTypes)
            {
                if (string.Compare(fullTypeName, description.Type.FullName, true) == 0)
                {
                    return description;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves the control description by a control instance
        /// </summary>
        /// <param name="control">Control</param>
        /// <returns>the control description</returns>
        public IxnelixControlDescription GetIxnelixControlDescription(IIxnelixControl control)
        {
            // Returns null for a null control or for one whose type does not qualify, before any
            // name lookup.
            if (control == null) return null;
            if (!IsIxnelixControl(control)) return null;
            return GetIxnelixControlDescription(control.GetType().FullName);
        }

        /// <summary>
        /// Retrieves the control description of a specified
        /// </summary>
        /// <param name="t">A control type</param>
        /// <returns>the control description</returns>
        public IxnelixControlDescription GetIxnelixControlDescription(Type t)
        {
            // A null type fails IsIxnelixControl, so null is returned.
            if (!IsIxnelixControl(t))
            {
                return null;
            }
            return GetIxnelixControlDescription(t.FullName);
        }


        private delegate void NotifyEventDelegate(IIxnelixControl c, AceApplicationEventArgs args);
        /// <summary>
        /// Target of the BeginInvoke posted by NotifyEvent; a null control is ignored.
        /// </summary>
        private void NotifyEventHandler(IIxnelixControl c, AceApplicationEventArgs args)
        {
            if (c == null)
            {
                return;
            }
            c.NotifyEvent(args);
        }

        /// <summary>
        /// A WinForms control that needs invoking gets the event posted asynchronously, so this
        /// call returns before delivery. Other controls, including implementations that are not
        /// Controls, are notified at once on the calling thread. A null control only logs.
        /// </summary>
        internal void NotifyEvent(IIxnelixControl control, AceApplicationEventType eventType, object eventData, object eventData1)
        {
            if (control == null)
            {
                Logger.WriteInfo("Note that control is null. No notification will be sent");
                return;
            }
            AceApplicationEventArgs eventArgs = new AceApplicationEventArgs(eventType, eventData, eventData1);
            Control controlAsControl= control as Control;
            if(controlAsControl!=null && controlAsControl.InvokeRequired)
            {
                controlAsControl.BeginInvoke(m_NotifyEventHandler, control, eventArgs);
            }
            else
            {
                control.NotifyEvent(eventArgs);
            }
        }
        /// <summary>
        /// Same as the full overload, with no second data value.
        /// </summary>
        internal void NotifyEvent(IIxnelixControl control, AceApplicationEventType eventType, object eventData)
        {
            NotifyEvent(control, eventType, eventData, null);
        }
        /// <summary>
        /// Same as the full overload, with no event data.
        /// </summary>
        internal void NotifyEvent(IIxnelixControl control, AceApplicationEventType eventType)
        {
            NotifyEvent(control, eventType, null, null);
        }
    }

    /// <summary>
    /// This is a class used for keeping trak of control instances created by the system
    /// </summary>
    class IxnelixControlData
    {
        /// <summary>
        /// Tracks the views that show one loaded control; an entry is created when the control
        /// enters the loaded-controls collection.
        /// </summary>
        public IxnelixControlData()
        {
        }
        /// <summary>
        /// The same set instance is returned on each read, so callers add and remove views in
        /// place.
        /// </summary>
        public Set<IxnelixControlView> Views
        {
            get { return m_Views; }
        }
        Set<IxnelixControlView> m_Views = new Set<IxnelixControlView>();
    }

    /// <summary>
    /// Input box whose caption is set on construction and whose Name reads and writes the box's
    /// Text.
    /// </summary>
    public class TemplateName : InputBox
    {
        public TemplateName()
        {
            this.Caption = "בחר שם לתבנית";
        }
        public string Name
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
