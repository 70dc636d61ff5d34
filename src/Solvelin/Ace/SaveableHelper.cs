using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace Solvelin.Ace
{
    /// <summary>
    /// Writes an object's saveable properties to an XmlElement and reads them back.
    /// <para>
    /// The element is named after the object's full type name (XmlConvert-encoded). Written are
    /// the properties marked [Saveable] plus the names in WhiteList, null values left out:
    /// <list type="bullet">
    /// <item>a value whose property or class is marked [SaveAsElement], or an ISaveable or
    /// XmlElement value with no string form, becomes a child element named after the property,
    /// holding the value's own element;</item>
    /// <item>any other IIxnelixObject with an Id becomes an attribute holding that Id (a
    /// reference), resolved on load to the object that has that Id (see Register);</item>
    /// <item>other values become attributes through their TypeConverter with the invariant
    /// culture (images, which have no string form, as base64; DateTime in round-trip form).</item>
    /// </list>
    /// Loading sets every attribute that names a writable property (so whitelisted ones load
    /// without a whitelist) and the child elements of saveable properties. A child element is
    /// loaded into the property's current value when that is of the saved type, otherwise into a
    /// new object created from the element name, which is then set. An empty Id is not loaded.
    /// </para>
    /// </summary>
    public class SaveableHelper
    {
        private object m_Target;
        private List<string> m_WhiteList = new List<string>();

        private static Dictionary<Type, PropertyInfo[]> s_Properties = new Dictionary<Type, PropertyInfo[]>();
        private static Dictionary<string, WeakReference> s_Known = new Dictionary<string, WeakReference>();
        private static int s_PruneAt = 256;

        public SaveableHelper(object target)
        {
            if (target == null)
                throw new AceNullParameterException("target");
            m_Target = target;
        }

        /// <summary>
        /// Names of properties written although they are not marked [Saveable].
        /// </summary>
        public List<string> WhiteList
        {
            get { return m_WhiteList; }
        }

        #region Writing

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(ElementName(m_Target.GetType()));
            foreach (PropertyInfo p in GetProperties(m_Target.GetType()))
            {
                if (!IsSaveable(p) && !m_WhiteList.Contains(p.Name))
                    continue;
                try
                {
                    object value = p.GetValue(m_Target, null);
                    if (value != null)
                        WriteValue(doc, element, p, value);
                }
                catch (Exception e)
                {
                    Lanralin.Logger.WriteException(e, string.Format("Failed to save property {0} of {1}", p.Name, m_Target.GetType().FullName));
                }
            }
            return element;
        }

        private static void WriteValue(XmlDocument doc, XmlElement element, PropertyInfo p, object value)
        {
            ISaveable saveable = value as ISaveable;
            if (saveable != null && !saveable.DoSave)
                return;
            bool asElement = p.IsDefined(typeof(SaveAsElementAttribute), true)
                || value.GetType().IsDefined(typeof(SaveAsElementAttribute), true);
            IIxnelixObject aceObject = value as IIxnelixObject;
            string text;
            if (!asElement && aceObject != null && !string.IsNullOrEmpty(aceObject.Id))
            {
                element.SetAttribute(p.Name, aceObject.Id);
            }
            else if (!asElement && TryToText(value, out text))
            {
                element.SetAttribute(p.Name, text);
            }
            else
            {
                XmlElement inner = null;
                if (saveable != null)
                    inner = saveable.GetXmlElement(doc);
                else if (value is XmlElement)
                    inner = (XmlElement)doc.ImportNode((XmlElement)value, true);
                if (inner == null)
                    return;
                XmlElement holder = doc.CreateElement(p.Name);
                holder.AppendChild(inner);
                element.AppendChild(holder);
            }
        }

        /// <summary>
        /// The invariant string form of a simple value, or false when it has none.
        /// </summary>
        internal static bool TryToText(object value, out string text)
        {
            text = null;
            if (value is string)
            {
                text = (string)value;
                return true;
            }
            if (value is DateTime)
            {
                text = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
                return true;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(value);
            if (converter is ReferenceConverter || value is ISaveable)
                return false;
            if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
            {
                text = converter.ConvertToInvariantString(value);
                return true;
            }
            if (converter.CanConvertFrom(typeof(byte[])) && converter.CanConvertTo(typeof(byte[])))
            {
                text = Convert.ToBase64String((byte[])converter.ConvertTo(value, typeof(byte[])));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a string written by TryToText back to a value of the given type.
        /// </summary>
        internal static object FromText(Type type, string text)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(text);
            return converter.ConvertFrom(null, CultureInfo.InvariantCulture, Convert.FromBase64String(text));
        }

        #endregion

        #region Loading

        public void LoadProperties(XmlElement element)
        {
            if (element == null)
                return;
            foreach (PropertyInfo p in GetProperties(m_Target.GetType()))
            {
                try
                {
                    XmlAttribute attribute = element.GetAttributeNode(p.Name);
                    if (attribute != null)
                    {
                        LoadAttribute(p, attribute.Value);
                        continue;
                    }
                    if (!IsSaveable(p))
                        continue;
                    XmlElement holder = element[p.Name];
                    if (holder != null)
                        LoadElement(p, holder);
                }
                catch (Exception e)
                {
                    Lanralin.Logger.WriteException(e, string.Format("Failed to load property {0} of {1}", p.Name, m_Target.GetType().FullName));
                }
            }
            Register(m_Target as IIxnelixObject);
        }

        private void LoadAttribute(PropertyInfo p, string text)
        {
            MethodInfo setter = p.GetSetMethod(true);
            if (setter == null || (p.Name == "Id" && text.Length == 0))
                return;
            object value;
            if (typeof(IIxnelixObject).IsAssignableFrom(p.PropertyType))
            {
                value = Resolve(text);
                if (value == null || !p.PropertyType.IsInstanceOfType(value))
                {
                    Lanralin.Logger.WriteWarning("No object with id {0} for property {1} of {2}", text, p.Name, m_Target.GetType().FullName);
                    return;
                }
            }
            else
            {
                value = FromText(p.PropertyType, text);
            }
            setter.Invoke(m_Target, new object[] { value });
        }

        private void LoadElement(PropertyInfo p, XmlElement holder)
        {
            XmlElement inner = null;
            foreach (XmlNode node in holder.ChildNodes)
            {
                inner = node as XmlElement;
                if (inner != null)
                    break;
            }
            if (inner == null)
                return;
            MethodInfo setter = p.GetSetMethod(true);
            if (typeof(XmlElement).IsAssignableFrom(p.PropertyType))
            {
                if (setter != null)
                    setter.Invoke(m_Target, new object[] { inner });
                return;
            }
            object current = p.GetGetMethod(true) == null ? null : p.GetValue(m_Target, null);
            bool intoCurrent = current != null && ElementName(current.GetType()) == inner.Name;
            if (!intoCurrent && setter == null)
                return;
            object value = intoCurrent ? current : CreateBareFromElement(inner);
            ISaveable saveable = value as ISaveable;
            if (saveable == null)
                return;
            saveable.LoadFromElement(inner);
            Register(value as IIxnelixObject);
            if (!intoCurrent)
                setter.Invoke(m_Target, new object[] { value });
        }

        /// <summary>
        /// Creates an object (parameterless constructor, public or not) of the type the element
        /// is named after, without loading it. Throws TypeLoadException for an unknown type.
        /// </summary>
        public static object CreateBareFromElement(XmlElement element)
        {
            if (element == null)
                return null;
            Type type = AceObjectsCreator.GetType(XmlConvert.DecodeName(element.Name));
            return Activator.CreateInstance(type, true);
        }

        #endregion

        #region Object ids

        /// <summary>
        /// Makes an object findable by its current Id when a saved reference is loaded. Called for
        /// every object loaded through a helper and every IIxnelixObject put into an AceCollection;
        /// a later object with the same Id replaces an earlier one.
        /// </summary>
        internal static void Register(IIxnelixObject aceObject)
        {
            if (aceObject == null)
                return;
            string id = aceObject.Id;
            if (string.IsNullOrEmpty(id))
                return;
            s_Known[id] = new WeakReference(aceObject);
            if (s_Known.Count < s_PruneAt)
                return;
            List<string> dead = new List<string>();
            foreach (KeyValuePair<string, WeakReference> pair in s_Known)
            {
                if (!pair.Value.IsAlive)
                    dead.Add(pair.Key);
            }
            foreach (string key in dead)
                s_Known.Remove(key);
            s_PruneAt = Math.Max(256, s_Known.Count * 2);
        }

        /// <summary>
        /// The live registered object whose Id is the given one, or null.
        /// </summary>
        internal static IIxnelixObject Resolve(string id)
        {
            WeakReference reference;
            if (string.IsNullOrEmpty(id) || !s_Known.TryGetValue(id, out reference))
                return null;
            IIxnelixObject aceObject = reference.Target as IIxnelixObject;
            return (aceObject != null && aceObject.Id == id) ? aceObject : null;
        }

        #endregion

        #region Reflection

        internal static string ElementName(Type type)
        {
            return XmlConvert.EncodeName(type.FullName);
        }

        internal static bool IsSaveable(PropertyInfo p)
        {
            return Attribute.IsDefined(p, typeof(SaveableAttribute), true);
        }

        /// <summary>
        /// The instance properties of a type in declaration order, without indexers; of
        /// properties sharing a name (hidden by "new") only the most derived one.
        /// </summary>
        internal static PropertyInfo[] GetProperties(Type type)
        {
            PropertyInfo[] result;
            if (s_Properties.TryGetValue(type, out result))
                return result;
            List<PropertyInfo> list = new List<PropertyInfo>();
            Dictionary<string, int> index = new Dictionary<string, int>();
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (p.GetIndexParameters().Length > 0)
                    continue;
                int at;
                if (!index.TryGetValue(p.Name, out at))
                {
                    index[p.Name] = list.Count;
                    list.Add(p);
                }
                else if (p.DeclaringType.IsSubclassOf(list[at].DeclaringType))
                {
                    list[at] = p;
                }
            }
            result = list.ToArray();
            s_Properties[type] = result;
            return result;
        }

        #endregion
    }
}
