using System.Drawing;
using System.Reflection;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// The check box tool strip item of a bool property of a control: an AceToolStripCommandCheckBox
    /// whose command sets the property (shown with the IxnelixProperty image when true and its
    /// FalseImage when false); it follows the property when the control reports a change.
    /// </summary>
    public class AceToolStripCheckBox : AceToolStripCommandCheckBox
    {
        public AceToolStripCheckBox(IIxnelixControl c, PropertyInfo pi)
            : this(c, pi, CreateCommand(c, pi))
        {
        }

        private AceToolStripCheckBox(IIxnelixControl c, PropertyInfo pi, AceSimpleBoolCommand command)
            : base(command)
        {
            c.PropertyChanged += delegate { command.Checked = (bool)pi.GetValue(c, null); };
        }

        /// <summary>A command that calls the property's setter with its Checked value.</summary>
        private static AceSimpleBoolCommand CreateCommand(IIxnelixControl c, PropertyInfo pi)
        {
            IxnelixPropertyAttribute a = IxnelixPropertyAttribute.GetAttribute(pi);
            Image imageTrue = a == null ? null : a.Image;
            string falseImage;
            Image imageFalse = a != null && a.NamedProperties != null && a.NamedProperties.TryGetValue("FalseImage", out falseImage)
                ? ImageLoader.Load(falseImage) : imageTrue;
            string caption = Util.Reflection.GetDisplayName(pi) ?? pi.Name;
            AceSimpleBoolCommand command = new AceSimpleBoolCommand(caption, null, imageFalse, imageTrue, c, pi.GetSetMethod().Name);
            bool value = (bool)pi.GetValue(c, null);
            command.Parameters = new object[] { value };
            command.Checked = value;
            return command;
        }
    }
}
