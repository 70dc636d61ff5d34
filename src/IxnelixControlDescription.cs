/*
 * Describes control types and holds the loaded control instances. IxnelixControlAttribute carries
 * a control class's name, description, image, usage, category and toolstrip flag, and
 * IxnelixControlDescription copies these once per type, records the AutoCopy properties, creates
 * instances with the per-type default applied, and looks up optional static hooks by reflection.
 * IxnelixControlCollection rebuilds itself from saved XML, creating each control from a newer
 * upgrade template if one exists, otherwise from its own element, and otherwise as an error
 * placeholder, and it logs timings per element name. CleanOrphans serialises every page to find
 * the referenced control ids and removes and disposes the unreferenced, non-permanent controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using Solvelin.Ace.Util;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing.Design;
using Lanralin.UI.Design;
using Solvelin.Ace.UI.Design;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Allowed on classes only; lookups pass inherit true, so a subclass without its own attribute
	/// uses its base's.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class IxnelixControlAttribute : Attribute
	{
        public const string Tools = "כלים";
        //constructors

        #region constructors

        public IxnelixControlAttribute(string name)
            : this(name, null, null, IxnelixControlUsage.Default, null, false)
        {
        }

        public IxnelixControlAttribute(string name, string description)
            : this(name, description, null, IxnelixControlUsage.Default, null, false)
        {
        }

        public IxnelixControlAttribute(string name, string description, string imageLocationString, IxnelixControlUsage aceControlUsage)
            : this(name, description, imageLocationString, aceControlUsage, null, false)
        {
        }

        public IxnelixControlAttribute(string name, string description, string imageLocationString, IxnelixControlUsage aceControlUsage,
            string category)
            : this(name, description, imageLocationString, aceControlUsage, category, false)
        {
        }

        /// <summary>
        /// True for every constructor except the one that takes a bool.
        /// </summary>
        private bool m_IsIxnelixControl = true;

        /// <summary>
        /// An empty description becomes the name. An empty image string, or one that ImageLoader
        /// cannot load, gives the shared default image, so Image is non-null whenever the static
        /// image loaded.
        /// </summary>
        public IxnelixControlAttribute(string name, string description, string imageLocationString, IxnelixControlUsage aceControlUsage,
            string category, bool toolStripVisible)
        {
            m_Name = name;
            m_ImageName = imageLocationString;

            if (string.IsNullOrEmpty(description))
            {
                m_Description = name;
            }
            else
            {
                m_Description = description;
            }

            if (string.IsNullOrEmpty(m_ImageName))
            {
                m_Image = DefaultControlImage;
            }
            else
            {
                m_Image = ImageLoader.Load(m_ImageName);
                if (m_Image == null)
                    m_Image = DefaultControlImage;
            }

            m_IxnelixControlUsage = aceControlUsage;

            m_Category = category;

            m_ToolStripVisible = toolStripVisible;
        }

        #endregion

        //fields
        private IxnelixControlUsage m_IxnelixControlUsage;
        private string m_Name;
        /// <summary>
        /// Loaded once by the static constructor and shared by all attributes and by descriptions
        /// without an attribute.
        /// </summary>
        private static System.Drawing.Image m_DefaultControlImage;
        public bool m_ToolStripVisible;

        public static System.Drawing.Image DefaultControlImage
        {
            get { return m_DefaultControlImage; }
        }

        //properties
        public IxnelixControlUsage IxnelixControlUsage
        {
            get { return m_IxnelixControlUsage; }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public bool ToolStripVisible 
        {
            get
            {
                return m_ToolStripVisible;
            }
        }

        /// <summary>
        /// Runs before the type is first used, so DefaultControlImage is set before any instance
        /// constructor reads it.
        /// </summary>
        static IxnelixControlAttribute()
        {
            m_DefaultControlImage = ImageLoader.Load("Solvelin.Ace.UI.Resources.control.png;Ixnelix");
        }

        private string m_ImageName;
        private Image m_Image;
        
        public System.Drawing.Image Image
        {
          get
          {
            return m_Image;
          }
        }

        /// <summary>
        /// called from IxnelixControlDescription.OnSkinChanged() so that if image in a resource dll has changed it will be used
        /// </summary>
        internal void ReloadImage()
        {
            if ( ! string.IsNullOrEmpty(m_ImageName) )
            {
                m_Image = ImageLoader.Load(m_ImageName);
                if (m_Image == null)
                    m_Image = DefaultControlImage;
            }
        }

        private string m_Description;
        public string Description
        {
            get { return m_Description; }
        }

		
        //static methods

        public static IxnelixControlAttribute GetIxnelixControlAttribute(Type t)
        {
            object[] array = t.GetCustomAttributes(typeof(IxnelixControlAttribute), true);
            if (array.GetLength(0) == 0)
                return null;
            else
                return (IxnelixControlAttribute)array[0];
        }

        /// <summary>
        /// Leaves name, description, image and category null and usage at its default value.
        /// </summary>
        public IxnelixControlAttribute(bool isIxnelixControl)
        {
            m_IsIxnelixControl = false;
        }

        public bool IsIxnelixControl
        {
            get { return m_IsIxnelixControl; }
        }

		private string m_Category;
		public string Category
		{
			get { return m_Category; }
		}
    }

    #region class IxnelixControlCollection

    [AceObjectImage("Solvelin.Ace.UI.Resources.loadedcontrols.png;Ixnelix")]
    [SaveAsElement()]
    public class IxnelixControlCollection : AceCollectionWithEvents<IIxnelixControl>
    {
        public override string ToString()
        {
            // The display text is resolved through Locale.
            return Locale.GetString("מוטענים");
        }
        
        /// <summary>
        /// Adds the IxnelixControl attribute of each control view found under two fixed paths:
        /// splitter panels of the root MultiSplitter, and splitter panels of frame windows. Views
        /// anywhere else in the page XML are not counted, and the set removes repeats.
        /// </summary>
        public static void SetRequiredControlsFromPage(XmlElement page, HashSet<string> required)
        {           
            XmlNodeList nl = page.SelectNodes("IxnelixMesh/Solvelin.Ace.UI.IxnelixMesh/RootPanel/Solvelin.Ace.UI.MultiSplitter/IxnelixPanelCollection/Solvelin.Ace.UI.IxnelixPanelCollection/Solvelin.Ace.UI.IxnelixSplitterPanel/Control/Solvelin.Ace.UI.IxnelixArticle/ControlViewCollection/Solvelin.Ace.UI.IxnelixControlViewCollection/Solvelin.Ace.UI.IxnelixControlView");
            foreach (XmlNode n in nl)
            {
                XmlElement el = n as XmlElement;
                if (el == null)
                    continue;
                string id = el.GetAttribute("IxnelixControl");
                required.Add(id);

            }
            nl = page.SelectNodes("IxnelixMesh/Solvelin.Ace.UI.IxnelixMesh/AceFrameWinCollection/Solvelin.Ace.UI.IxnelixFrameWinCollection/Solvelin.Ace.UI.IxnelixFrameWin/IxnelixSplitterPanel/Solvelin.Ace.UI.IxnelixSplitterPanel/Control/Solvelin.Ace.UI.IxnelixArticle/ControlViewCollection/Solvelin.Ace.UI.IxnelixControlViewCollection/Solvelin.Ace.UI.IxnelixControlView");
            foreach (XmlNode n in nl)
            {
                XmlElement el = n as XmlElement;
                if (el == null)
                    continue;
                string id = el.GetAttribute("IxnelixControl");
                required.Add(id);
            }
        }

        /// <summary>
        /// Remove and delete from memory all controls that:
        ///   are not marked with the PermanentControlAttribute
        ///   and whose id is not referenced by any visible control on any IxnelixPage.
        /// </summary>
        public void CleanOrphans()
        {
            // Only Instance is read; it is not used in the loop below.
            AceControlsManager acm = AceControlsManager.Instance;
            // Copy the controls first, because controls are removed from the collection while iterating
            IIxnelixControl[] array = new IIxnelixControl[this.Count];
            this.CopyTo(array, 0);

            // Collect all visible controls into a HashSet
            IApplication ixneLixApplication = IxnelixGui.Application;
            HashSet<string> required = new HashSet<string>();
            // One document serves as owner for every page's element; the elements are never
            // appended to it.
            XmlDocument doc = new XmlDocument();
            foreach (IxnelixPage p in ixneLixApplication.PageCollection)
            {
                XmlElement el = p.GetXmlElement(doc);
                SetRequiredControlsFromPage(el, required);
            }
            // foreach control
            //    if doesn't have PermanentControlAttribute and isn't in hashSet
            //       then remove control from list and delete it
            foreach (IIxnelixControl ctrl in array)
            {
                // Looked up on the runtime type, so a control whose class carries
                // PermanentControlAttribute is always kept.
                PermanentControlAttribute pca = Reflection.GetAttribute(typeof(PermanentControlAttribute), ((object)ctrl).GetType()) as PermanentControlAttribute;
                if (pca == null)
                {
                    Control c = ctrl as Control;
                    // Implementations that are not WinForms Controls are never removed; the others
                    // stay only if their Id appears among the page references.
                    if (c != null && ! required.Contains(ctrl.Id))
                    {
                        this.Remove(ctrl);
                        // Disposal follows removal, so a control leaves the collection before it
                        // is torn down.
                        IDisposable d = (ctrl as IDisposable);
                        if (d != null)
                        {
                            d.Dispose();
                        }
                    }
                }
            }

        }
        
        /// <summary>
        /// Per element name: num counts the elements seen, msecs sums the milliseconds spent
        /// creating them.
        /// </summary>
        internal class Counter
        {
            internal Counter()
            {
                num = 0;
                msecs = 0;
            }
            internal int num;
            internal long msecs;
        }

        /// <summary>
        /// m_Timings is never cleared, so each report includes counts from every earlier load of
        /// this collection.
        /// </summary>
        private void PrintTimingResults(long total)
        {
            Lanralin.Logger.WriteInfo("Loaded Controls Timing Results: Total {0}", total);
            Counter c;
            foreach (string s in this.m_Timings.Keys)
            {
                c = m_Timings[s];
                Lanralin.Logger.WriteInfo("{0}, instances: {1}, msecs: {2}", s, c.num, c.msecs);
            }
            Lanralin.Logger.WriteInfo("Loaded Controls Timing Results === DONE");
        }

        Dictionary<string, Counter> m_Timings = new Dictionary<string, Counter>();

        public override string Id
		{
            // Always empty, whatever the contents.
            get { return string.Empty; }
		}

        /// <summary>
        /// Returns a new control only when the template named by the element exists under
        /// Templates/Upgrade and was written at least one second after the saved TemplateTime.
        /// Otherwise it returns null and the caller builds the control from its element. Example:
        /// written 0.5 s after the saved time gives null; 2 s after gives a reload.
        /// </summary>
        private static IIxnelixControl LoadControlFromTemplate(string templateFile, string templateTime, XmlElement el)
        {
            // The stored name is reshaped with Lanralin.rx pattern operations before it is looked
            // up, so the name searched for can differ from the attribute value.
            if (templateFile == (Lanralin.rx)"!$")
            {
                Lanralin.Logger.WriteVerbose("LoadControlFromTemplate - control {0} was loaded from user appdata", templateFile);
                templateFile -= (Lanralin.rx)"!$" / "";
            }
            if (templateFile != (Lanralin.rx)(Lanralin.rx_i)@"__\d+\.template$")
            {
                templateFile -= (Lanralin.rx)(Lanralin.rx_i)@"(\.template)" / "__1$1";
            }

            string tFile = Lanralin.AceFile.Instance.FindFile(null, templateFile, @"Templates/Upgrade");
            if (tFile == null)
            {
                Lanralin.Logger.WriteVerbose("LoadControlFromTemplate() - Template file {0} is not found in Upgrade directory", templateFile);
                return null;
            }

            DateTime _templateTime;
            // An unparsable time becomes MinValue, so any existing upgrade template counts as
            // newer and is loaded.
            if (!Lanralin.DateTimeParser.TryParseExact(templateTime, out _templateTime))
            {
                Lanralin.Logger.WriteWarning("LoadControlFromTemplate() - unable to parse template file {0} time ({1}). (re)loading from template", templateFile, templateTime);
                _templateTime = DateTime.MinValue;
            }

            DateTime ft = File.GetLastWriteTime(tFile);
            // Less than one second of difference counts as the same file, which tolerates rounding
            // of saved times.
            if ((ft - _templateTime).TotalSeconds < 1)
            {
                Lanralin.Logger.WriteVerbose("LoadControlFromTemplate() - no new template file {0} {1} vs {2}", templateFile, _templateTime, ft);
                return null;
            }

            IxnelixObjectTemplate template = null;
            try
            {
                template = IxnelixObjectTemplate.Load(tFile);
            }
            catch (Exception ex)
            {
                Lanralin.Logger.WriteWarning("LoadControlFromTemplate() - Failed to load template from {0}. {1}", tFile, ex.Message); 
                return null;
            }
            if (template == null)
            {
                Lanralin.Logger.WriteWarning("LoadControlFromTemplate() - Failed to load template from {0}", tFile);
                return null;
            }
            XmlElement data = template.Data;
            if (data == null)
            {
                Lanralin.Logger.WriteWarning("LoadControlFromTemplate() - no data in template file {0}. not replacing control from template", tFile);
                return null;
            }

            // An element without an Id passes null rather than an empty string to CreateInstance.
            string id = el.GetAttribute("Id");
            if (id == "")
            {
                id = null;
            }
            IIxnelixControl c = template.CreateInstance(id) as IIxnelixControl;
            if (c == null)
            {
                Lanralin.Logger.WriteError("LoadControlFromTemplate() - Failed to create control from template {0}", template.Name);
                return null;
            }
            // The saved element's values override the template's. TemplateFile and TemplateTime
            // are updated so the same file is not reapplied, and Dirty is cleared.
            c.OverrideFromElement(el);
            c.TemplateFile = template.TemplateFileName;
            if (File.Exists(template.TemplatePath))
            {
                c.TemplateTime = File.GetLastWriteTime(template.TemplatePath);
            }
            c.Dirty = false;

            return c;
        }

        /// <summary>
        /// Tries three sources in order: a newer upgrade template, a bare instance from the element
        /// followed by LoadFromElement, and an IxnelixErrorControl placeholder. It returns null
        /// only for a null element or a NewControlsControl element, and it throws only if the
        /// placeholder itself cannot be created.
        /// </summary>
        public static IIxnelixControl CreateControlFromElement(System.Xml.XmlElement el)
        {
            IIxnelixControl c = null;
            if (el == null)
            {
                return null;
            }
            if (el.Name == "Solvelin.Ace.UI.NewControlsControl")
            {
                return null;
            }
            string failMsg = null;
            // Tells the handler which step failed: before it is set, the failure was in template
            // loading or bare creation; after it, in the control's own LoadFromElement.
            bool inCreate = false;

            try
            {
                string tFile = el.GetAttribute("TemplateFile");
                string tTime = el.GetAttribute("TemplateTime");
                if (!string.IsNullOrEmpty(tFile))
                {
                    c = LoadControlFromTemplate(tFile, tTime, el);
                }
                if (c != null)
                {
                    return c;
                }
                c = SaveableHelper.CreateBareFromElement(el) as IIxnelixControl;
                inCreate = true;
                if (c != null)
                    c.LoadFromElement(el);
            }
            catch (Exception e)
            {
                failMsg = e.Message;
                if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                {
                    // The inner exception's message and stack trace are preferred, since
                    // reflection-based creation wraps constructor errors in an outer exception.
                    failMsg = e.InnerException.Message + "\r\nStackTrace:" + e.InnerException.StackTrace;
                }
                if ( ! inCreate )
                {
                    Lanralin.Logger.WriteException(e, "Failed to create an instance of control: " + el.Name);
                }
                else
                {
                    Lanralin.Logger.WriteException(e, "Control LoadFromElement failed: " + el.Name);
                }
                c = null;
            }
            if (c != null)
            {
                return c;
            }
            IxnelixErrorControl mec = AceObjectsCreator.Create("Solvelin.Ace.UI.IxnelixErrorControl") as IxnelixErrorControl;
            if (mec == null)
                throw new Lanralin.AceException("Failed to create AceErrorControl");
            
            mec.FailedControlName = el.Name;
            // No message means nothing threw, so no instance could be made for the element
            // (NotFound); a message means creation or loading threw (Constructor), and the reason
            // is kept.
            if (string.IsNullOrEmpty(failMsg))
            {
                mec.Problem = IxnelixErrorControl.ProblemType.NotFound;
            }
            else
            {
                mec.Problem = IxnelixErrorControl.ProblemType.Constructor;
                mec.Reason = failMsg;
            }
            mec.LoadFromElement(el);
            return mec;
        }

        /// <summary>
        /// Clears the collection and builds a control for each child element, skipping
        /// non-elements, NewControlsControl elements and repeated Ids, where the first one wins.
        /// The collection's own saved properties are loaded after the children, then the timings
        /// are logged.
        /// </summary>
        public override void LoadFromElement(System.Xml.XmlElement xmlElement)
        {
            SaveableHelper propertyCollection = new SaveableHelper(this);
            this.Clear();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            long last = 0;
            HashSet<string> hs = new HashSet<string>();
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                XmlElement el = node as XmlElement;
                if (el == null || el.Name == "Solvelin.Ace.UI.NewControlsControl")
                {
                    continue;
                }
                string id = el.GetAttribute("Id");
                if (hs.Contains(id))
                {
                    Lanralin.Logger.WriteError("LoadedControls.LoadFromElement() - duplicate Id {0}", id);
                    continue;
                }
                hs.Add(id);
                // Overwritten at the next assignment before it is read; the value used for timing
                // is taken just before creation.
                last = sw.ElapsedMilliseconds;

                Counter c;
                if (this.m_Timings.ContainsKey(el.Name))
                {
                    c = m_Timings[el.Name];
                    c.num++;
                }
                else
                {
                    c = new Counter();
                    c.num = 1;
                    c.msecs = 0;
                    this.m_Timings.Add(el.Name, c);
                }
                last = sw.ElapsedMilliseconds;
                IIxnelixControl ctrl = CreateControlFromElement(el);
                if (ctrl != null)
                {
                    // Added only when not already present, so a control returned twice does not
                    // appear twice.
                    if (!this.Contains(ctrl))
                        this.Add(ctrl);
                    // Controls marked AlwaysActive are activated as soon as they are loaded.
                    if (ctrl.AlwaysActive)
                    {
                        ctrl.ActiveStatus = true;
                    }
                    // Time is added only when a control is returned, while num counts every
                    // element with that name.
                    c.msecs += (sw.ElapsedMilliseconds - last);
                }                
            }

            // Saved properties of the collection itself are applied after all controls exist.
            propertyCollection.LoadProperties(xmlElement);
            sw.Stop();
            this.PrintTimingResults(sw.ElapsedMilliseconds);
        }
	}
	#endregion

    /// <summary>
    /// When this attribute is added to a class then the IxnelixControlCollection does not delete
    /// the control even if it is not referenced by any control
    /// (normally such controls are found only when the desktop is loaded)
    /// Notably IxnelixErrorControl has this attribute
    /// </summary>
    public class PermanentControlAttribute : Attribute
    {
        public PermanentControlAttribute()
        {
        }
    }

    #region class IxnelixControlDescription

    public class IxnelixControlDescription : IxnelixObject
    {
        /// <summary>
        /// Throws AceException for a type that fails IsIxnelixControl. It copies the attribute's
        /// values, or falls back to the type name, the default image and usage All, then records
        /// every property marked AutoCopy.
        /// </summary>
        internal IxnelixControlDescription(Type t)
        {
			if (AceControlsManager.IsIxnelixControl(t) == false)
			{
				throw new Lanralin.AceException("{0} is not an Ace control", t.FullName);
			}
			IxnelixControlAttribute attrib = Reflection.GetAttribute(typeof(IxnelixControlAttribute), t) as IxnelixControlAttribute;
            if (attrib != null)
            {
                m_Name = attrib.Name;
                m_Description = attrib.Description;
                m_Image = attrib.Image;
                m_IxnelixControlUsage = attrib.IxnelixControlUsage;
                m_Category = attrib.Category;
                m_Type = t;
                m_ToolStripVisible = attrib.ToolStripVisible;
			}
			else
			{
                m_Name = t.Name;
				m_Description = t.Name;
				m_Image = IxnelixControlAttribute.DefaultControlImage;
				m_IxnelixControlUsage = IxnelixControlUsage.All;
				m_Type = t;
                m_ToolStripVisible = false;
            }
			// The type's DiscoveryLevelAttribute bounds how deep Reflection.GetProperties looks; a
			// null list leaves AutoProperties empty.
			int lev = DiscoveryLevelAttribute.GetLevel(m_Type);
			List<PropertyInfo> list = Reflection.GetProperties(m_Type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, lev);
			if (list==null)
				return;
			Attribute a;
			foreach(PropertyInfo p in list)
			{
				//get attributes on this property
                a = Reflection.GetAttribute(typeof(AutoCopyAttribute), p);
				if (a != null)
					m_AutoProperties.Add(p.Name);
			}
        }

        /// <summary>
        /// Called from AceControlsManager.OnSkinChanged()
        /// </summary>
        internal void OnSkinChanged()
        {
            IxnelixControlAttribute attrib = Reflection.GetAttribute(typeof(IxnelixControlAttribute), m_Type) as IxnelixControlAttribute;
            if (attrib == null)
                return;
            attrib.ReloadImage();
            m_Image = attrib.Image;
        }

        public override string ToString()
        {
            // Lists and property grids show the control's display name.
            return this.Name;
        }

        //fields
        private Type m_Type;
        private string m_Name;
        private string m_Description;
        private Image m_Image;
                
        private IxnelixControlUsage m_IxnelixControlUsage;
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("אופני שימוש")]
        public IxnelixControlUsage IxnelixControlUsage
        {
            get { return m_IxnelixControlUsage; }
        }

        private string m_Category;
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("קטגוריה")]
        public string Category
        {
            get { return m_Category; }
        }

        private bool m_ToolStripVisible;
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("הראה כלים")]
        public bool ToolStripVisible
        {
            get { return m_ToolStripVisible; }
        }

        //properties
        public Type Type
        {
            get { return m_Type; }
        }

        [GlobalizedDisplayName("שם")]
        [GlobalizedCategory("Properties")]
        public string Name
        {
            get { return m_Name; }
        }
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("תאור")]
        public string Description
        {
            get { return m_Description; }
        }

        [GlobalizedDisplayName("תמונה")]
        [GlobalizedCategory("Properties")]
        public Image Image
        {
            get { return m_Image; }
        }

        /// <summary>
        /// instantiate the control from type description
        /// </summary>
        public IIxnelixControl CreateControl()
        {
            // Passes null arguments, which makes Activator use the public parameterless
            // constructor that IsIxnelixControl requires.
            return CreateControl(null);
        }
        /// <summary>
        /// Creates the instance and applies the saved per-type default to it. Any exception is
        /// logged, preferring the inner message, and null is returned. A created object that is not
        /// an IIxnelixControl also gives null, which ApplyDefault ignores.
        /// </summary>
        public IIxnelixControl CreateControl(object[] args)
        {
            IIxnelixControl c = null;

            try
            {
                
                c = (System.Activator.CreateInstance(m_Type,args) as IIxnelixControl);
                AceControlsManager.Instance.ApplyDefault(c);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                {
                    msg = ex.InnerException.Message;
                }
                Lanralin.Logger.WriteInfo("Failed to initialize control {0}. {1}", m_Type.Name, msg);
                string.Format("{0} - {1}", "שגיאה ביצירה של", m_Type.Name);
                Lanralin.Logger.WriteException(ex);
                return null;
            }
            return c;
        }

        /// <summary>
        /// Gets a list of all commands that are created in controls.
        /// </summary>
        /// <param name="aceSplitterPanel"></param>
        /// <returns></returns>
        public List<ICommand> GetNonCreatedCommands(IxnelixSplitterPanel aceSplitterPanel)
        {
            // Looks for a static method of that name on the control type; more than one overload
            // of that name makes GetMethod throw before the try below.
            System.Reflection.MethodInfo res = 
                Type.GetMethod("GetNonCreatedCommands", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (res == null)
            {
                return null;
            }
            // The method must take exactly one IxnelixSplitterPanel and return List<ICommand>; any
            // other shape is logged and gives null.
            ParameterInfo[] pias = res.GetParameters();
            if (pias.Length != 1)
            {
                Lanralin.Logger.WriteInfo("Control's GetNonCreatedCommands method has a wrong parameter list");
                return null;
            }
            ParameterInfo pi = pias[0];
            if (pi.ParameterType != typeof(IxnelixSplitterPanel))
            {
                Lanralin.Logger.WriteInfo("Control's GetNonCreatedCommands method has a wrong parameter list");
                return null;
            }
            if (res.ReturnType != typeof(List<ICommand>))
            {
                Lanralin.Logger.WriteInfo("Control's GetNonCreatedCommands method has an invalid return type");
                return null;
            }
            try
            {
                // The method's exceptions are logged without details and give null.
                return res.Invoke(null, new object[] { aceSplitterPanel }) as List<ICommand>;
            }
            catch (Exception)
            {
                Lanralin.Logger.WriteInfo("Failed to get list of commands from " + Type.Name);
            }
            return null;
        }

        /// <summary>
        /// Parameter list shared by every CanAcceptObjects lookup.
        /// </summary>
        private static Type[] singleIDataObjectParam = new Type[] { typeof(IDataObject) };

        public bool CanAcceptObjects(IDataObject data)
        {
            //we are looking for a static method that must be valid for the specific type of the control
            for (Type typ = Type; typeof(IIxnelixControl).IsAssignableFrom(typ); typ = typ.BaseType)
            {
                // FlattenHierarchy lets a public static CanAcceptObjects(IDataObject) declared on
                // a base class be found from the control type.
                MethodInfo mi = Type.GetMethod("CanAcceptObjects", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, singleIDataObjectParam, null);
                if (mi != null)
                {
                    // A bool return is required; any other return type is logged and gives false.
                    if (mi.ReturnType != typeof(bool))
                    {
                        Lanralin.Logger.WriteInfo("Control's CanAcceptObjects method has an invalid return type");
                        return false;
                    }

                    // The result comes from the hook; exceptions thrown by it are not caught here.
                    return (bool)mi.Invoke(null, new object[] { data });
                }
            }

            // A type with no hook accepts nothing.
            return false;
        }

        /// <summary>
        /// Names of the properties marked AutoCopy on this type, filled by the constructor; the
        /// setter replaces the whole list.
        /// </summary>
        private List<string> m_AutoProperties = new List<string>();
        public List<string> AutoProperties
        {
            get { return m_AutoProperties; }
            set { m_AutoProperties = value; }
        }
	}

	#endregion

    #region class IxnelixControlDescriptionCollection

    [AceObjectImage("Solvelin.Ace.UI.Resources.controls.png;Ixnelix")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class IxnelixControlDescriptionCollection : AceCollection<IxnelixControlDescription>
    {
        #region Constructors
        #endregion

        #region Overrides

        public override string ToString()
        {
            // The display text is resolved through Locale.
            return Locale.GetString("סוגי כתבות");
        }
        #endregion
    }
	#endregion
}
