/*
 * Turns a zone id string into the matching zone of the running application by scanning its
 * ZoneCollection, and offers that collection as the standard value list.
 */
using Solvelin.Ace;
using Aoc;
using System.ComponentModel;

namespace Solvelin.Ace.UI
{
    public class IxnelixZoneTypeConverter : RatherGeneralTypeConverter
    {
        public IxnelixZoneTypeConverter() : base(true)
        {
        }

        /// <summary>
        /// Null gives null and any non-string throws; the first zone whose Id equals the string is
        /// returned, and no match throws.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is string == false)
            {
                throw new AceException("Unexpected value type");
            }

            IApplication app = IxnelixGui.Application;
            IxnelixZoneCollection col = app.ZoneCollection;
            foreach (IxnelixZone zone in col)
            {
                if (zone.Id == (value.ToString()))
                {
                    return zone;
                }
            }

            throw new AceException("Cannot find a zone whose id is {0}", value);

        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IApplication app = IxnelixGui.Application;
            IxnelixZoneCollection col = app.ZoneCollection;
            // Lists the current zones each time, so the choices track the live collection.
            return new TypeConverter.StandardValuesCollection(col);
        }
    }
}
