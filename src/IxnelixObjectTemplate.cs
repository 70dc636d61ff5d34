using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.IO;

using Solvelin.Ace.Util; // for XmlFileLoader

namespace Solvelin.Ace.UI {
    [AceObjectImage("Solvelin.Ace.UI.Resources.templates.png;Ixnelix")]
    public class AceObjectTemplateCollection:AceCollection<IxnelixObjectTemplate> {
        public AceObjectTemplateCollection() : base() { }
    }

    /// <summary>
    /// This class knows how to load a template file and how to save itself into a template file
    /// </summary>
    public class IxnelixObjectTemplate : IxnelixObject {

        /*
            <ObjectTemplate Version ="1.0" Name ="">
	            <Data>
		            ...All the rest go here
	            </Data>
            </ObjectTemplate>
         * 
         * 
         * There are two ways to create a template, through XmlElement or through IIxnelixObject
         * If doen by XmlElement - FullTypeName is checked to get the type of the object.
         *      the data element can not be editted in a property grid. If we want to supply such non-basic
         *      data conversion routines, we have to add a type converter and not let ObjectTemplate use
         *      the property grid.
         * If created through IIxnelixObject, the type of the object is known and we copy the xmlelements data.
         *      the data element can be editted in the property grid and saved to file.
         * To load from file, we need to take each XmlElement and construct m_Data, m_FullTypeName
         *      and the type of the object.
         * To save to file, we parse XmlDocument and save m_Data, m_FullTypeName
         */

        private string m_FullTypeName;
        private XmlElement m_Data;
        private Type m_ObjectType;
        private string m_Name;
        private string m_TemplatePath;
        private string m_TemplateFileName; //either this or m_TemplatePath
        private Image m_Image;

        /// <summary>
        /// For loading from file
        /// </summary>
        public IxnelixObjectTemplate() {
        }

        /// <summary>
        /// Create a template from an object. 
        /// Object template will have data and type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="aceObject"></param>
        public IxnelixObjectTemplate(string name, IIxnelixObject aceObject, bool withItems) {
            if (string.IsNullOrEmpty(name)) {
                throw new AceNullParameterException("name");
            }
            if (aceObject == null) {
                throw new AceNullParameterException("aceObject");
            }
            m_Name = name;
            m_ObjectType = aceObject.GetType();
            
            XmlDocument doc = new XmlDocument();
            XmlElement elem = aceObject.GetXmlElement(doc);
            if (!withItems) {
                XmlElement elemItems = elem.SelectSingleNode("//ItemCluster") as XmlElement;
                if (elemItems != null) {
                    XmlNode parent = elemItems.ParentNode;
                    if (parent != null) {
                        parent.RemoveChild(elemItems);
                    }
                }
            
            }
            elem.SetAttribute("Id", string.Empty);
            Data = elem;

            if (AceControlsManager.IsIxnelixControl(m_ObjectType)) {
                m_Image = IxnelixControlHelper.GetIxnelixControlImage(m_ObjectType);
            } else {
                m_Image = ImageLoader.GetImageForType(m_ObjectType);
            }
        }

        #region ISaveable implementation

        [SaveableAttribute]
        [GlobalizedCategoryAttribute("Properties")]
        [System.ComponentModel.DisplayName("שם")]
        public string Name {
            get { return m_Name; }
            set { m_Name = value; }
        }

        [SaveableAttribute]
        [SaveAsElement]
        public XmlElement Data {
            get { 
                // For saving purpose when it is created programatically:
                // Note! if we access m_Data directly we cannot use the getter because m_FullTypeName might be null
                if (m_Data != null) {
                    return m_Data;
                }
                if (string.IsNullOrEmpty(m_TemplatePath)) {
                    return null;
                }
                // For displaying purpose in the GUI (execute the data element as a message box):
                // If m_TemplatePath is not empty, that means this template was loaded from file,
                // and so its data member is empty, and so we need to load the file again in order
                // to get a writable/readable data member
                
                //load from file:
                XmlDocument doc = XmlFileLoader.Load(m_TemplatePath);
                XmlElement root = doc.DocumentElement.SelectSingleNode("Data") as XmlElement;
                if (root == null) {
                    throw new Aoc.AceException("Cannot find a Data element");
                }
                XmlElement data = root.FirstChild as XmlElement;
                
                return data;
            }
            internal set {
                if (m_Data == value) {
                    return;
                }
                // initialize every time set is called
                m_Data = null;
                if (value == null) {
                    return;
                }
                m_FullTypeName = value.Name;
                if (!string.IsNullOrEmpty(m_TemplatePath)) {
                    return;                    
                }
                m_Data = value;
            }
        }


        #endregion

        public Type ObjectType {
            get {
                if (m_ObjectType != null) {
                    return m_ObjectType;
                }
                m_ObjectType = AceObjectsCreator.GetType(m_FullTypeName);
                return m_ObjectType;
            }
        }

        public string TemplatePath {
            get { return m_TemplatePath; }
            internal set { m_TemplatePath = value; }
        }

        public string TemplateFileName {
            get {
                if (m_TemplateFileName == null) {
                    if (string.IsNullOrEmpty(m_TemplatePath)) {
                        return null;
                    } else {
                        FileInfo fi = new FileInfo(m_TemplatePath);
                        m_TemplateFileName = fi.Name;
                    }
                }
                return m_TemplateFileName;
            }
            internal set { m_TemplateFileName = value; }
        }

        public override string ToString() {
            return Name;
        }

        public Image Image {
            get {
                if (m_Image == null) {
                    if (AceControlsManager.IsIxnelixControl(this.ObjectType)) {
                        m_Image = IxnelixControlHelper.GetIxnelixControlImage(this.ObjectType);
                    } else {
                        m_Image = ImageLoader.GetImageForType(this.ObjectType);
                    }
                }
                return m_Image;
            }
        }

        #region ISaveable members

        public static IxnelixObjectTemplate Load(string filePath) {
            if (!Aoc.AceFile.Instance.FileExists(null, filePath)) {
                return null;                
            }
            IxnelixObjectTemplate templ = new IxnelixObjectTemplate();
            try {
                templ.TemplatePath = filePath;
                XmlFileLoader.Load(filePath, templ);

                // This will check that type is valid, otherwise it throws an exception                
                Type objectType = templ.ObjectType;
            } catch (Exception ex) {
                Aoc.Logger.WriteInfo("Failed to load file {0}. {1}", filePath, ex.Message);
                return null;
            }
            return templ;
        }

        #endregion

        /// <summary>
        /// ISaveable implemntation:
        /// This function doesnt use the Saveable attribute but implements the ISaveable interface since we 
        /// want it to load as an object with attributes but save as an element because SaveAsElement in the Data member
        /// will not work with an attribute.
        /// </summary>
        /// <param name="xmlElement"></param>
        public override void LoadFromElement(XmlElement xmlElement) {            
            m_Name = xmlElement.GetAttribute("Name");
            XmlElement xmlData = xmlElement.SelectSingleNode("Data") as XmlElement;
            if (xmlData == null) {
                throw new Aoc.AceException("Cannot find a Data element");
            }
            Data = xmlData.FirstChild as XmlElement;
        }

        public IIxnelixObject CreateInstance(string id = null) {
            // Create is a static method. in order to clone we can't give an instance to an object
            IIxnelixObject obj = AceObjectsCreator.Create(m_FullTypeName);
            if (obj == null) {
                return null;
            }
            XmlElement elem = Data;
            if (elem != null && id != null) {
                elem = (XmlElement)elem.CloneNode(true);
                elem.SetAttribute("Id", id);                
            }
            obj.LoadFromElement(elem);
            return obj;
        }

        public void Delete() {
            string templatePath = Aoc.AceFile.Instance.FindUserFile(null, TemplateFileName, "Templates");
            if (Aoc.AceFile.Instance.FileExists( null, templatePath)) {
                Aoc.AceFile.Instance.TryDelUserFile(null, templatePath);
            }
        }

        /// <summary>
        /// These are the commands, push buttons that get placed at the bottom of the property browser
        /// </summary>
        /// <param name="caller"></param>
        /// <returns></returns>
        private AceSimpleCommand m_DeleteCommand;
        public override List<ICommand> GetCurrentCommands(object caller) {
            List<ICommand> list = base.GetCurrentCommands(caller);
            if (list == null) {
                list = new List<ICommand>();
            }
            if (m_DeleteCommand == null) {
                m_DeleteCommand = new AceSimpleCommand("מחק", @"Solvelin.Ace.UI.Resources.delete.png;Ixnelix", this, "Delete", null);
            } else {
                m_DeleteCommand.RefreshImage();
            }
            list.Add(m_DeleteCommand);
            return list;
        }
    }
}
