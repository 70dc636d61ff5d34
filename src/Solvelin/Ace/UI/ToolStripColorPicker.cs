using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// The tool strip item of an AceColorPickerCommand: a ColorPicker that runs the command with the
    /// color chosen, and shows the command's color when it changes.
    /// </summary>
    public class ToolStripColorPicker : ToolStripControlHost
    {
        private readonly AceColorPickerCommand m_Command;

        public ToolStripColorPicker(ICommand command)
            : base(new ColorPicker())
        {
            m_Command = (AceColorPickerCommand)command;
            RightToLeft = RightToLeft.No;
            ToolTipText = command.Caption;
            ColorPicker picker = (ColorPicker)Control;
            picker.Value = m_Command.Color.IsEmpty ? m_Command.AutoColor : m_Command.Color;
            picker.ValueChanged += delegate
            {
                m_Command.Color = picker.Value;
                m_Command.Execute();
            };
            m_Command.ColorChanged += delegate { picker.Value = m_Command.Color; };
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            return new Size(114, base.GetPreferredSize(constrainingSize).Height);
        }
    }
}
