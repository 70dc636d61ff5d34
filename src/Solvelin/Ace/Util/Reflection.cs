using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace Solvelin.Ace.Util
{
    public static class Reflection
    {
        #region Attributes

        /// <summary>The first attribute of attributeType on member (inherited ones included); null if none.</summary>
        public static Attribute GetAttribute(Type attributeType, MemberInfo member)
        {
            if (member == null)
                return null;
            Attribute[] attributes = Attribute.GetCustomAttributes(member, attributeType, true);
            return attributes.Length > 0 ? attributes[0] : null;
        }

        /// <summary>The DisplayName of the property; null when it has none.</summary>
        public static string GetDisplayName(PropertyInfo pi)
        {
            DisplayNameAttribute a = GetAttribute(typeof(DisplayNameAttribute), pi) as DisplayNameAttribute;
            return a == null ? null : a.DisplayName;
        }

        private static Attribute GetEnumValueAttribute(Type attributeType, object enumValue)
        {
            string name = Enum.GetName(enumValue.GetType(), enumValue);
            return name == null ? null : GetAttribute(attributeType, enumValue.GetType().GetField(name));
        }

        /// <summary>The Description of the enum value; its name when it has none.</summary>
        public static string GetEnumValueDescription(object enumValue)
        {
            DescriptionAttribute a = GetEnumValueAttribute(typeof(DescriptionAttribute), enumValue) as DescriptionAttribute;
            return a == null ? enumValue.ToString() : a.Description;
        }

        /// <summary>The EnumDisplayName of the enum value; its name when it has none.</summary>
        public static string GetEnumValueDisplayName(object enumValue)
        {
            EnumDisplayNameAttribute a = GetEnumValueAttribute(typeof(EnumDisplayNameAttribute), enumValue) as EnumDisplayNameAttribute;
            return a == null ? enumValue.ToString() : a.EnumDisplayName;
        }

        /// <summary>The image named by the AceObjectImage of the enum value; null when it has none.</summary>
        public static Image GetEnumValueImage(object enumValue)
        {
            AceObjectImageAttribute a = GetEnumValueAttribute(typeof(AceObjectImageAttribute), enumValue) as AceObjectImageAttribute;
            return a == null ? null : ImageLoader.Load(a.LocationString);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The properties (matching flags) declared by t and by at most level of its base
        /// classes (0: t alone).
        /// </summary>
        public static List<PropertyInfo> GetProperties(Type t, BindingFlags flags, int level)
        {
            List<PropertyInfo> list = new List<PropertyInfo>();
            for (int i = 0; t != null && i <= level && i >= 0; t = t.BaseType, i++)
            {
                list.AddRange(t.GetProperties(flags | BindingFlags.DeclaredOnly));
            }
            return list;
        }

        /// <summary>
        /// Sets target's public property propertyName to value, converted to the property's type
        /// (a string names an image for an Image property, otherwise it goes through the type's converter).
        /// </summary>
        public static void SetProperty(object target, string propertyName, object value)
        {
            PropertyInfo pi = FindProperty(target, propertyName);
            if (pi == null || !pi.CanWrite)
            {
                Lanralin.Logger.WriteWarning("SetProperty: {0} has no writable property {1}", target.GetType().FullName, propertyName);
                return;
            }
            if (value != null && !pi.PropertyType.IsInstanceOfType(value))
            {
                string s = value as string;
                if (s != null && typeof(Image).IsAssignableFrom(pi.PropertyType))
                    value = ImageLoader.Load(s);
                else
                    value = TypeDescriptor.GetConverter(pi.PropertyType).ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);
            }
            pi.SetValue(target, value, null);
        }

        /// <summary>Copies the value of property propertyName from source to target.</summary>
        public static void CopyValue(object source, string propertyName, object target)
        {
            object value = FindProperty(source, propertyName).GetValue(source, null);
            FindProperty(target, propertyName).SetValue(target, value, null);
        }

        /// <summary>The public property name of o, the most derived one when a class hides another.</summary>
        private static PropertyInfo FindProperty(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null)
                    return pi;
            }
            return null;
        }

        #endregion
    }
}
