/*
 * Describes how to create a control for a link: a control description, optional drag-and-drop
 * data, named property values and a parent. CreateControl builds the control from the description
 * and assigns each named property by reflection. It sets them directly, or queues them with
 * BeginInvoke when the new control requires marshaling to its thread. If data is present, it then
 * replays the data through the control's non-public OnDragDrop method, as if it had been dropped
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;


namespace Solvelin.Ace.UI {
    /// <summary>
    /// Holds an ace control the way it is needed for the links
    /// </summary>
    public class IxnelixLink {
        
        private IxnelixControlDescription m_IxnelixControlDescription;
        private IDataObject m_Data;
        private Dictionary<string, object> m_NamedProperties;
        private IIxnelixControl m_ParentControl;
        /// <summary>
        /// Defaults to true; this class only stores it.
        /// </summary>
        private bool m_CreateBridge = true; //default is true        

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="aceControlDescription"></param>
        /// <param name="data">Drag and Drop C# Tree data</param>
        /// <param name="namedProperties">Properties to set on the created control</param>
        /// <param name="parentControl"></param>
        public IxnelixLink(IxnelixControlDescription aceControlDescription, IDataObject data, Dictionary<string, object> namedProperties, IIxnelixControl parentControl) {
            m_IxnelixControlDescription = aceControlDescription;
            m_Data = data;
            if (namedProperties == null) {
                m_NamedProperties = new Dictionary<string, object>();
            } else {
                m_NamedProperties = namedProperties;
            }
            m_ParentControl = parentControl;
        }


        public IxnelixLink(IxnelixControlDescription aceControlDescription, IDataObject data, Dictionary<string, object> namedProperties)
            :
            this(aceControlDescription, data, namedProperties, null) {
        }


        public IxnelixLink(IxnelixControlDescription aceControlDescription, IDataObject data)
            : this(aceControlDescription, data, null) { 
        }

        /// <summary>
        /// Description only: no data, empty properties and no parent, so CreateControl returns the
        /// control after the property step.
        /// </summary>
        public IxnelixLink(IxnelixControlDescription aceControlDescription)
            : this(aceControlDescription, null, null) {
        }

                

        public IxnelixControlDescription IxnelixControlDescription {
            get { return m_IxnelixControlDescription; }
        }

        public IDataObject Data {
            get { return m_Data; }
        }

        public Dictionary<string, object> NamedProperties {
            get { return m_NamedProperties; }
        }

        public IIxnelixControl CreateControl() {
            // Without a description no control can be built, so this throws rather than returning
            // null.
            if (m_IxnelixControlDescription == null) {
                throw new Aoc.AceException("Invalid AceLink object. Both XmlElement and description are empty");
            }
            IIxnelixControl control = m_IxnelixControlDescription.CreateControl();
            if (m_NamedProperties != null) {
                Control aceControlAsControl = control as Control;

                InternalSetPropertyDelegate del2call = new InternalSetPropertyDelegate(InternalSetProperty);
                // InvokeRequired is read once, so every property takes the same path.
                bool isInvokeRequired = aceControlAsControl.InvokeRequired;
                PropertyInfo pi;
                foreach (string k in m_NamedProperties.Keys) {
                    if (!isInvokeRequired) {
                        // Public and non-public instance properties are matched by the dictionary
                        // key. An unknown name is logged and skipped, and creation continues.
                        pi = aceControlAsControl.GetType().GetProperty(k, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (pi != null) {
                            pi.SetValue(aceControlAsControl, m_NamedProperties[k], null);
                        } else {
                            Aoc.Logger.WriteInfo("Cannot find a property {0}", k);
                        }
                    } else { 
                        // it is important in this case to recheck the handle and the created property of the control
                        if (aceControlAsControl.Handle != IntPtr.Zero && aceControlAsControl.Created) {
                            aceControlAsControl.BeginInvoke(del2call, new object[] { control, k, m_NamedProperties[k] });
                        } else {
                            Aoc.Logger.WriteInfo("That's a bit strange. New control is not really created");
                        }
                    }
                }
            }


            // With no drag data, creation ends here with the configured control.
            if (m_Data == null) {
                return control;
            }
            // OnDragDrop is looked up by name among non-public instance methods. A control type
            // without one makes CreateControl return null.
            MethodInfo onDragDropMethod = ((object)control).GetType().GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
            if (onDragDropMethod == null) {
                return null;
            }
            // The drag arguments carry the stored data, zero key state and coordinates, all
            // effects allowed, and no current effect.
            DragEventArgs e = new DragEventArgs(m_Data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            onDragDropMethod.Invoke(control, new object[] { e });
            return control;
        }


        private delegate void InternalSetPropertyDelegate(Control c, string propName, object propValue);

        /// <summary>
        /// Runs on the control's thread through BeginInvoke, with the same lookup and logging as
        /// the direct path in CreateControl.
        /// </summary>
        private static void InternalSetProperty(Control c, string propName, object propValue) {
            PropertyInfo pi = c.GetType().GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (pi != null) {
                pi.SetValue(c, propValue, null);
            } else {
                Aoc.Logger.WriteInfo("Cannot find a property {0}", propName);
            }
        }

        public IIxnelixControl ParentControl {
            get { return m_ParentControl; }
            set { m_ParentControl = value; }
        }

        public bool CreateBridge {
            get { return m_CreateBridge; }
            set { m_CreateBridge = value; }
        }
    }
}
