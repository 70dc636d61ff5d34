/*
 * Converts a string id to a notebook window for property editing. ConvertFrom looks up the window
 * in the application's WindowCollection whose Id equals the given string. GetStandardValues offers
 * that whole collection as the list of choices.
 */
using System.Windows.Forms;
using Solvelin.Ace;
using System.ComponentModel;
using System.Globalization;
namespace Solvelin.Ace.UI
{
    public class IxnelixNotebookTypeConverter : Solvelin.Ace.RatherGeneralTypeConverter
    {
        public IxnelixNotebookTypeConverter()
            : base(true)
        {
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return null;
            // Null converts to null. Any value that is not a string throws, and so does a string
            // that matches no window's Id.
            if (value is string == false)
                throw new Lanralin.AceException("Unexpected value type");
            IApplication a = IxnelixGui.Application;
            IxnelixNotebookCollection windows = a.WindowCollection;

            foreach (IxnelixNotebook window in windows)
                if (window.Id == value.ToString())
                    return window;
            throw new Lanralin.AceException("Cannot find a window whose id is {0}", value);
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IApplication a = IxnelixGui.Application;
            IxnelixNotebookCollection windows = a.WindowCollection;
            return new StandardValuesCollection(windows);
        }

    }
}
