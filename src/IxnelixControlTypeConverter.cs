/*
 * Converts a control id string into the loaded control carrying that id, and offers every loaded
 * control as the standard values for a property editor.
 */
using System.ComponentModel;
using System.Globalization;
using Aoc;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    public class IxnelixControlTypeConverter : RatherGeneralTypeConverter
    {
        public IxnelixControlTypeConverter()
            : base(true)
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null) return null;
            // A null value gives null, any value that is not a string throws, and a string that
            // matches no loaded control is logged and gives null.
            if (!(value is string)) throw new AceException("Unexpected value type");

            IApplication application = IxnelixGui.Application;
            IxnelixControlCollection loadedControls = application.AceControlsManager.LoadedControls;
            foreach (IIxnelixControl control in loadedControls)
            {
                // The first control with an equal Id is returned, so when ids are duplicated the
                // earlier one in the loaded collection wins.
                if (control.Id == value.ToString()) return control;
            }

            Logger.WriteInfo("Cannot find a control whose id is {0}", value);
            return null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IApplication application = IxnelixGui.Application;
            IxnelixControlCollection loadedControls = application.AceControlsManager.LoadedControls;
            return new StandardValuesCollection(loadedControls);
        }
    }
}
