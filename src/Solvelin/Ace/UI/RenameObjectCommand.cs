/*
 * Changes one property of a target object through reflection, as an undoable command. The
 * constructor fixes the target and the property name. Execute reads the current value, takes the
 * new one from the constructor or from the dialog, writes it and records the old value. UnExecute
 * writes that old value back. m_Done links the two: a completed Execute sets it, UnExecute clears
 * it, and CanUndo reports it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Sets a named property of an object to a new value; with no value given, Execute asks the
    /// user for one in the rename dialog (a cancelled dialog changes nothing). UnExecute puts
    /// the old value back.
    /// </summary>
    public class RenameObjectCommand : ICommand
    {
        private object m_Target;
        private string m_PropertyName;
        /// <summary>
        /// Stays null until a value is given or entered; once the dialog supplies one it is kept,
        /// so executing again writes the same value without asking.
        /// </summary>
        private object m_NewValue;
        private object m_OldValue;
        private string m_Caption;
        private Image m_Image;
        private bool m_Enabled = true;
        private bool m_Done;

        public RenameObjectCommand(object target, string propertyName, object newValue, string caption)
        {
            if (target == null)
                throw new AceNullParameterException("target");
            if (string.IsNullOrEmpty(propertyName))
                throw new AceNullParameterException("propertyName");
            m_Target = target;
            m_PropertyName = propertyName;
            m_NewValue = newValue;
            m_Caption = caption;
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                // Only an actual change raises EnabledChanged; setting the same value again is
                // silent.
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler EnabledChanged;

        public bool Visible
        {
            get { return true; }
        }

        public event EventHandler VisibleChanged;

        public string Caption
        {
            get { return m_Caption; }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        public bool CanUndo
        {
            get { return m_Done; }
        }

        public List<ICommand> SubCommands
        {
            get { return null; }
        }

        /// <summary>Null: the command is not placed on a toolbar.</summary>
        public string ToolbarName
        {
            get { return null; }
        }

        private PropertyInfo Property
        {
            // Looked up by name on each call against the target's runtime type, so non-public
            // instance properties are found too.
            get { return m_Target.GetType().GetProperty(m_PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
        }

        public void Execute()
        {
            PropertyInfo p = Property;
            object oldValue = p.GetValue(m_Target, null);
            object value = m_NewValue;
            if (value == null)
            {
                // A null current value is shown as an empty text in the dialog.
                value = IxnelixGui.RenameDialogBox(m_Caption, oldValue == null ? string.Empty : oldValue.ToString());
                if (value == null)
                    return;
                m_NewValue = value;
            }
            p.SetValue(m_Target, value, null);
            // The old value is recorded only after SetValue returns, so a setter that throws
            // leaves the previous undo state in place.
            m_OldValue = oldValue;
            m_Done = true;
        }

        public void UnExecute()
        {
            if (!m_Done)
                return;
            Property.SetValue(m_Target, m_OldValue, null);
            // Clearing the flag makes a second UnExecute do nothing until Execute runs again.
            m_Done = false;
        }
    }
}
