using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Solvelin.Ace.UI;
using Solvelin.Ace.Util;

namespace Solvelin.Ace
{
    /// <summary>
    /// The object browser: a property grid (PropertyGrid) under a strip with the commands of the
    /// object it refers to (ReferencedObject, which the grid sets to the object it shows), and
    /// above the grid the property page that the object's class names by [AcePropertyPage].
    /// </summary>
    public class ObjectBrowser : UserControl
    {
        #region Fields

        private readonly ToolStrip m_CommandStrip = new ToolStrip();
        private readonly AceSPG m_Grid = new AceSPG();
        private object m_ReferencedObject;
        private AcePropertyPage m_PropertyPage;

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
                ShowPropertyPage(value);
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

        /// <summary>Selects the property pi of the object shown, in its property page or in the grid.</summary>
        public void SelectProperty(PropertyInfo pi)
        {
            if (m_PropertyPage != null && m_PropertyPage.ContainsProperty(pi))
                m_PropertyPage.SelectedProperty = pi;
            else
                m_Grid.SelectAndFocusProperty(pi);
        }

        /// <summary>Shows the property page of o's class (none when it names none) for o.</summary>
        private void ShowPropertyPage(object o)
        {
            AcePropertyPageAttribute a = o == null ? null : Reflection.GetAttribute(typeof(AcePropertyPageAttribute), o.GetType()) as AcePropertyPageAttribute;
            if (m_PropertyPage != null && (a == null || m_PropertyPage.GetType() != a.AcePropertyPageType))
            {
                Controls.Remove(m_PropertyPage);
                m_PropertyPage.Dispose();
                m_PropertyPage = null;
            }
            if (a == null)
                return;
            if (m_PropertyPage == null)
            {
                m_PropertyPage = (AcePropertyPage)Activator.CreateInstance(a.AcePropertyPageType);
                m_PropertyPage.Dock = DockStyle.Top;
                Controls.Add(m_PropertyPage);
                Controls.SetChildIndex(m_PropertyPage, 1);
            }
            m_PropertyPage.SelectedObject = o;
        }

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
