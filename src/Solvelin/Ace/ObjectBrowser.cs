using System.Collections.Generic;
using System.Windows.Forms;
using Solvelin.Ace.UI;

namespace Solvelin.Ace
{
    /// <summary>
    /// The object browser: a property grid (PropertyGrid) under a strip with the commands of the
    /// object it refers to (ReferencedObject, which the grid sets to the object it shows).
    /// </summary>
    public class ObjectBrowser : UserControl
    {
        #region Fields

        private readonly ToolStrip m_CommandStrip = new ToolStrip();
        private readonly AceSPG m_Grid = new AceSPG();
        private object m_ReferencedObject;

        #endregion

        public ObjectBrowser()
        {
            RightToLeft = RightToLeft.Yes;
            m_Grid.Dock = DockStyle.Fill;
            m_CommandStrip.Dock = DockStyle.Top;
            m_CommandStrip.GripStyle = ToolStripGripStyle.Hidden;
            Controls.Add(m_Grid);
            Controls.Add(m_CommandStrip);
        }

        #region Properties

        /// <summary>The grid that shows an object's properties (set its SelectedObject).</summary>
        public AceSPG PropertyGrid
        {
            get { return m_Grid; }
        }

        /// <summary>The object whose commands the strip offers.</summary>
        public object ReferencedObject
        {
            get { return m_ReferencedObject; }
            set
            {
                m_ReferencedObject = value;
                m_CommandStrip.Items.Clear();
                IIxnelixObject o = value as IIxnelixObject;
                List<ICommand> commands = o == null ? null : o.GetCurrentCommands(this);
                if (commands == null)
                {
                    return;
                }
                foreach (ICommand command in commands)
                {
                    m_CommandStrip.Items.Add(ToolStripItemFromCommand(command));
                }
            }
        }

        #endregion

        /// <summary>A menu item that runs command (with its sub-commands), or a separator.</summary>
        public static ToolStripItem ToolStripItemFromCommand(ICommand command)
        {
            if (AceSeparatorCommand.IsSeparator(command))
            {
                return new ToolStripSeparator();
            }
            return new CommandToolStripMenuItem(command);
        }
    }
}
