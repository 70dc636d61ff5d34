using System;
using System.ComponentModel;
using System.Reflection;
using Solvelin.Ace.Util;

namespace Solvelin.Ace
{
    #region Saving

    /// <summary>
    /// Marks a property that SaveableHelper writes and reads back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class SaveableAttribute : Attribute
    {
    }

    /// <summary>
    /// On a class or a saveable property: the value is written as a child element holding the
    /// value's own element, instead of an attribute (or, for an IIxnelixObject, its Id).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class SaveAsElementAttribute : Attribute
    {
    }

    #endregion

    #region Object browser and property grid

    /// <summary>
    /// The image shown for objects of a class, as an image location ("resource;assembly").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class AceObjectImageAttribute : Attribute
    {
        private string m_LocationString;

        public AceObjectImageAttribute(string location)
        {
            m_LocationString = location;
        }

        public string LocationString
        {
            get { return m_LocationString; }
        }
    }

    /// <summary>
    /// Marks a property whose value is an object of its own (browsed, not edited as text).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class AceObjectAttribute : Attribute
    {
        private bool m_IsAceObject = true;

        public bool IsAceObject
        {
            get { return m_IsAceObject; }
        }
    }

    /// <summary>
    /// Marks a view class; the name is the view's property that holds the object it shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AceViewAttribute : Attribute
    {
        private string m_Name;

        public AceViewAttribute(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public static bool IsView(Type t)
        {
            return t != null && t.IsDefined(typeof(AceViewAttribute), true);
        }

        /// <summary>
        /// The object a view shows: its property named by the attribute or, when it has none of
        /// that name, its first saveable property holding an IIxnelixObject. Null for a non-view.
        /// </summary>
        public static object GetBaseObject(object view)
        {
            if (view == null)
                return null;
            AceViewAttribute a = (AceViewAttribute)Attribute.GetCustomAttribute(view.GetType(), typeof(AceViewAttribute), true);
            if (a == null)
                return null;
            PropertyInfo found = null;
            foreach (PropertyInfo p in SaveableHelper.GetProperties(view.GetType()))
            {
                if (p.Name == a.Name)
                {
                    found = p;
                    break;
                }
                if (found == null && typeof(IIxnelixObject).IsAssignableFrom(p.PropertyType) && SaveableHelper.IsSaveable(p))
                    found = p;
            }
            return found == null ? null : found.GetValue(view, null);
        }
    }

    /// <summary>
    /// The text shown for an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        private string m_EnumDisplayName;

        public EnumDisplayNameAttribute(string name)
        {
            m_EnumDisplayName = name;
        }

        public string EnumDisplayName
        {
            get { return m_EnumDisplayName; }
        }
    }

    public enum ObjectBrowserUsage
    {
        /// <summary>Not shown in the object browser.</summary>
        Hidden = 0,
        /// <summary>Shown and saved, without its children.</summary>
        AceSaveOnlyNoChildren = 1
    }

    /// <summary>
    /// How the object browser treats a class or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class ObjectBrowserUsageAttribute : Attribute
    {
        private ObjectBrowserUsage m_Usage;

        public ObjectBrowserUsageAttribute(ObjectBrowserUsage usage)
        {
            m_Usage = usage;
        }

        public ObjectBrowserUsage Usage
        {
            get { return m_Usage; }
        }
    }

    #endregion

    #region Globalized attributes (text passes through Locale)

    public class GlobalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public GlobalizedDisplayNameAttribute(string s) : base(s)
        {
        }

        public override string DisplayName
        {
            get { return Locale.GetString(DisplayNameValue); }
        }
    }

    public class GlobalizedCategoryAttribute : CategoryAttribute
    {
        public GlobalizedCategoryAttribute(string s) : base(s)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return Locale.GetString(value);
        }
    }

    public class GlobalizedDescriptionAttribute : DescriptionAttribute
    {
        public GlobalizedDescriptionAttribute(string s) : base(s)
        {
        }

        public override string Description
        {
            get { return Locale.GetString(DescriptionValue); }
        }
    }

    #endregion
}
