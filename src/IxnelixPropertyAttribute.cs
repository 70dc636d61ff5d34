/*
 * Marks a property with a toolbar entry description. The entry holds a toolstrip item type, which
 * must pass IsAceToolStripItem, and a toolbar name that defaults to the default toolbar and is
 * localized through Locale. It also holds an image, loaded from a location or the default image,
 * and optional named pairs parsed from a "name=value;name=value" string. GetAttribute reads the
 * attribute back from a PropertyInfo. Inherited = false keeps overriding properties from picking
 * it up.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI {

    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public class IxnelixPropertyAttribute:Attribute {

        /// <summary>
        /// string:printname -> string:propname in object
        /// </summary>
        private Dictionary<string, string> m_NamedProperties;
        private Image m_Image;
        private Type m_ToolStripItemType;
        private string m_ToolBarName;
                
        /// <summary>
        /// CTOR
        /// </summary>
        public IxnelixPropertyAttribute()
            : this(null, ToolBarsManager.DefaultToolbarName, null, null) { 
        }

        /// <summary>
        ///Sctor
        /// </summary>
        /// <param name="toolStripItemType"></param>
        public IxnelixPropertyAttribute(Type toolStripItemType)
            : this(toolStripItemType, ToolBarsManager.DefaultToolbarName, null, null) {
        }

        /// <summary>
        /// sctor
        /// </summary>
        /// <param name="toolStripItemType"></param>
        /// <param name="toolbarName"></param>
        public IxnelixPropertyAttribute(Type toolStripItemType, string toolbarName)
            : this(toolStripItemType, toolbarName, null, null) {
                if (toolStripItemType != null && !AceToolStripItem.IsAceToolStripItem(toolStripItemType)) {
                throw new Aoc.AceException("{0} is not an AceToolStripItem", toolStripItemType.FullName);
            }
            m_ToolStripItemType = toolStripItemType;
            if (string.IsNullOrEmpty(toolbarName)) {
                toolbarName = ToolBarsManager.DefaultToolbarName;
            }
            m_ToolBarName = Locale.GetString(toolbarName);
        }

        /// <summary>
        /// sctor
        /// </summary>
        /// <param name="toolStripItemType"></param>
        /// <param name="toolbarName"></param>
        /// <param name="imageLocation"></param>
        public IxnelixPropertyAttribute(Type toolStripItemType, string toolbarName, string imageLocation)
            : this(toolStripItemType, toolbarName, imageLocation, null) {
        }

        /// <summary>
        /// sctor
        /// </summary>
        /// <param name="imageLocation"></param>
        public IxnelixPropertyAttribute(string imageLocation)
            : this(null, ToolBarsManager.DefaultToolbarName, imageLocation, null) {
        }


        /// <summary>
        /// Field initializers run before any constructor body, so these separators are ready for
        /// the parsing below.
        /// </summary>
        private char[] semiColon = new char[] { ';' };
        private char[] equalSign = new char[] { '=' };

        /// <summary>
        /// More CTOR
        /// If empty namedProperties, this object is useles and ignored.
        /// </summary>
        /// <param name="toolStripItemType">Type has to be from AceToolStripItem (thats why sending a type and not an object)</param>
        /// <param name="toolbarName">Locatable string name</param>
        /// <param name="imageLocation">From ImageLoader</param>
        /// <param name="namedProperties">property1=namedvalue;property2=namedvalue2</param>
        public IxnelixPropertyAttribute(Type toolStripItemType, string toolbarName, string imageLocation, string namedProperties) {
            // A type that is not an AceToolStripItem throws as soon as the attribute is
            // instantiated, which happens when attributes are read by reflection.
            if (toolStripItemType != null && !AceToolStripItem.IsAceToolStripItem(toolStripItemType)) {
                throw new Aoc.AceException("{0} is not an AceToolStripItem", toolStripItemType.FullName);
            }
            m_ToolStripItemType = toolStripItemType;
            // Null or empty falls back to the default toolbar name before it is localized.
            if (string.IsNullOrEmpty(toolbarName)) {
                toolbarName = ToolBarsManager.DefaultToolbarName;
            }
            m_ToolBarName = Locale.GetString(toolbarName);
            // An empty location takes ImageLoader.DefaultImage instead of loading anything.
            if (string.IsNullOrEmpty(imageLocation)) {
                m_Image = Util.ImageLoader.DefaultImage;
            } else {
                m_Image = Util.ImageLoader.Load(imageLocation);
            }
            // Without a properties string, NamedProperties stays null rather than becoming an
            // empty dictionary.
            if (string.IsNullOrEmpty(namedProperties)) {
                //This attribute is useless
                return;
            }
            m_NamedProperties = new Dictionary<string, string>();
            string[] split = namedProperties.Split(semiColon);

            //These two are out of the loop for performance
            string[] splitEqual;
            string propName, propValue;

            // Each segment must split into exactly two parts, with a non-empty trimmed name and
            // value. For " a = 1 ; b=; c=2=3 ; a=9" only a→"1" is kept: b has an empty value, c
            // has three parts, and the second a is a duplicate, so the first value wins.
            foreach (string s in split) {
                splitEqual = s.Trim().Split(equalSign);
                if (splitEqual.Length == 2) {
                    propName = splitEqual[0].Trim();
                    if (!string.IsNullOrEmpty(propName)) {
                        propValue = splitEqual[1].Trim();
                        //propName and propValue can't be null because of the previous two checks
                        if (!string.IsNullOrEmpty(propValue)) {
                            if (!m_NamedProperties.ContainsKey(propName)) {
                                m_NamedProperties.Add(propName, propValue);
                            }
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Maps each parsed name to its value string; null when no properties string was given.
        /// </summary>
        public Dictionary<string, string> NamedProperties { 
            get {return m_NamedProperties;} 
        }

        public Image Image {
            get { return m_Image; }
        }

        public Type ToolStripItemType {
            get { return m_ToolStripItemType; }
        }

        public string ToolBarName {
            get { return m_ToolBarName; }
        }

        /// <summary>
        /// The as cast yields null when the lookup finds nothing or returns a different attribute.
        /// </summary>
        public static IxnelixPropertyAttribute GetAttribute(PropertyInfo pi) {
            Attribute a = Reflection.GetAttribute(typeof(IxnelixPropertyAttribute), pi);
            return a as IxnelixPropertyAttribute;
        }
    }
}
