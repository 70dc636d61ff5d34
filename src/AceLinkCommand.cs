/*
 * Wraps navigation to a target control description as a command. Each read of AceLink builds a new
 * link that carries the source control and the values of the listed properties, read by reflection
 * from it. The values go either into the link's named properties or into a data object keyed by
 * property type. Caption, Image and Execute each build a fresh link. Execute finds the view
 * hosting the source control and navigates there, while Enabled and Visible raise their events
 * only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using AocCore;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Command which executes a link
    /// </summary>
    public class AceLinkCommand: ICommand
    {
        private IxnelixControlDescription m_Target;
        private IIxnelixControl m_IxnelixControl;
        private List<string> m_Properties;
        private bool m_UseDataObject;
        private bool m_Enabled = true;
        private bool m_Visible = true;
        private string m_ToolbarName = ToolBarsManager.DefaultToolbarName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aceControl"></param>
        /// <param name="target"></param>
        /// <param name="properties"></param>
        /// <param name="useDataObject"></param>
        public AceLinkCommand(IIxnelixControl aceControl, IxnelixControlDescription target, List<string> properties, bool useDataObject)
        {
            // Only the target is required; the source control and property list may be null.
            if (target == null)
                throw new AceNullParameterException("target");
            m_Target = target;
            m_IxnelixControl = aceControl;
            m_Properties = properties;
            m_UseDataObject = useDataObject;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aceControl"></param>
        /// <param name="target"></param>
        /// <param name="properties"></param>
        public AceLinkCommand(IIxnelixControl aceControl, IxnelixControlDescription target, List<string> properties)
            : this(aceControl, target, properties, false)
        { }

        /// <summary>
        /// Aquire link for transffering it to another control
        /// </summary>
        public IxnelixLink AceLink
        {
            get
            {
                IDataObject data = null;
                // A data object is created only in that mode; otherwise the link gets null data.
                if (m_UseDataObject)
                    data = new DataObject();
                IxnelixLink link = new IxnelixLink(m_Target, data);
                link.ParentControl = m_IxnelixControl;
                // Without properties or a source control, the link carries no values.
                if (m_Properties != null && m_Properties.Count > 0 && m_IxnelixControl != null)
                {
                    Dictionary<string, object> nprops = link.NamedProperties;

                    foreach (string prop in m_Properties)
                    {
                        // Names already in the link's properties are skipped, so an existing value
                        // is kept and Dictionary.Add never meets a duplicate key.
                        if (!nprops.ContainsKey(prop))
                        {
                            // Looks up public and non-public instance properties on the control's
                            // runtime type, not on the interface.
                            System.Reflection.PropertyInfo pi = m_IxnelixControl.GetType().GetProperty(prop, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            if (pi != null)
                            {
                                object val = pi.GetValue(m_IxnelixControl, null);
                                if (m_UseDataObject)
                                    data.SetData(pi.PropertyType, val);
                                else
                                    nprops.Add(prop, val);
                            }
                            else
                            {
                                // A missing property is logged and skipped without stopping the
                                // rest.
                                Aoc.Logger.WriteInfo("Cannot find a property {0}", prop);
                            }
                        }

                    }
                }
                return link;
            }
        }

        #region ICommand Members

        /// <summary>
        /// Return source
        /// </summary>
        public IIxnelixControl Source
        {
            get { return m_IxnelixControl; }
        }

        /// <summary>
        /// If command is enabled ... is always should be
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                // The event fires only on a real change, so setting the same value is silent.
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    if (this.EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fake notification event for completion
        /// </summary>
        public event EventHandler EnabledChanged;


        /// <summary>
        /// If visible .. sure it is
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_Visible;
            }
            set
            {
                if (m_Visible != value)
                {
                    m_Visible = value;
                    if (this.VisibleChanged != null)
                        VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fake notification event for completion
        /// </summary>
        public event EventHandler VisibleChanged;


        /// <summary>
        /// Provide a caption - what else?
        /// </summary>
        public string Caption
        {
            get
            {
                // Builds a whole link, including the reflection reads, just to get the target's
                // name.
                return this.AceLink.IxnelixControlDescription.Name;
            }
        }

        /// <summary>
        /// Provide image - what else?
        /// </summary>
        public Image Image
        {
            get
            {
                return this.AceLink.IxnelixControlDescription.Image;
            }
        }

        /// <summary>
        /// Execute navigate to link
        /// </summary>
        public virtual void Execute()
        {
            // The link is built at execution time, so the property values are those of that
            // moment.
            IxnelixControlView ixnelixView = IxnelixControlView.GetIxnelixControlView(m_IxnelixControl);
            Trace.Assert(ixnelixView != null);
            if (ixnelixView != null)
                ixnelixView.NavigateTo(this.AceLink);
        }

        /// <summary>
        /// Nope not implemented yet.
        /// </summary>
        public void UnExecute()
        {
            // Always throws; CanUndo reports false so callers need not call it.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Nope we cannot
        /// </summary>
        public bool CanUndo
        {
            get { return false; }
        }

        /// <summary>
        /// This one is not a mean command ...
        /// </summary>
        public List<ICommand> SubCommands
        {
            // Returns null rather than an empty list.
            get { return null; }
        }

        /// <summary>
        /// Name of toolbar where the thing belongs
        /// </summary>
        public string ToolbarName
        {
            get
            {
                return m_ToolbarName;
            }
            set
            {
                m_ToolbarName = value;
            }
        }

        #endregion
    }
}
