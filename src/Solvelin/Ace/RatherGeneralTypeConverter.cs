using System;
using System.ComponentModel;
using System.Globalization;

namespace Solvelin.Ace
{
    /// <summary>
    /// Converter for properties that refer to a workspace object: an object is written as its
    /// Id and read back from it, and the choices are a list of standard values (subclasses
    /// supply the list and the lookup of their own kind of object).
    /// </summary>
    public class RatherGeneralTypeConverter : ExpandableObjectConverter
    {
        private bool m_Exclusive;

        /// <param name="exclusive">Whether only the standard values may be chosen.</param>
        public RatherGeneralTypeConverter(bool exclusive)
        {
            m_Exclusive = exclusive;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return m_Exclusive;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>An Id to the registered object that has it.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string id = value as string;
            if (id != null)
                return SaveableHelper.Resolve(id);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            IIxnelixObject aceObject = value as IIxnelixObject;
            if (destinationType == typeof(string) && aceObject != null)
                return aceObject.Id;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
