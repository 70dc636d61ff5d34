/*
 * Records which tool controls a class of objects needs. There are two sources: NeededTool
 * attributes on the class, each naming a control type, and a static per-type registry filled at
 * run time by AddNeededTool. GetNeededTools merges both into one array without duplicates,
 * resolving names through the application's AceControlsManager. AddNeededTool also posts a refresh
 * to the page holding the given control on the AceBar's thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solvelin.Ace.UI {
    /// <summary>
    /// AllowMultiple lets one class list several tools.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class NeededToolAttribute:Attribute {
        private string m_IxnelixControlFullTypeName;

        public NeededToolAttribute( string aceControlFullTypeName) {
            m_IxnelixControlFullTypeName = aceControlFullTypeName;
        }

        /// <summary>
        /// Resolved through the controls manager on each read, not cached.
        /// </summary>
        public IxnelixControlDescription IxnelixControlDescription {
            get {
                AceControlsManager acm = IxnelixGui.Application.AceControlsManager;
                return acm.GetIxnelixControlDescription(m_IxnelixControlFullTypeName);
            }
        }

        /// <summary>
        /// Called by ACE when the object is loaded from XML/Template/File
        /// or by a user who dropped/pasted the object despite missing tool.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="neededToolFullTypeName"></param>
        public static void AddNeededTool(IIxnelixObject control, string neededToolFullTypeName) {
            if (control == null) {
                throw new AceNullParameterException("control");
            }
            // Registration is keyed by the object's runtime type, so a tool added for one instance
            // applies to every object of that type.
            Type objectType = control.GetType();
            AceControlsManager acm = IxnelixGui.Application.AceControlsManager;
            IxnelixControlDescription aceControlDescription = acm.GetIxnelixControlDescription(neededToolFullTypeName);
            // An unknown type name throws before anything is registered.
            if (aceControlDescription == null) {
                throw new Aoc.AceException("Bad type name: " + neededToolFullTypeName);
            }
            if (!m_ProgramaticNeededTools.ContainsKey(objectType)) {
                m_ProgramaticNeededTools.Add(objectType, new IxnelixControlDescriptionCollection());
            }
            IxnelixControlDescriptionCollection coll;
            if (!m_ProgramaticNeededTools.TryGetValue(objectType, out coll)) {
                throw new Aoc.AceException("cant happen?");
            }
            // Contains keeps one entry per description when the same tool is added again.
            if (!coll.Contains(aceControlDescription)) {
                coll.Add(aceControlDescription);
            }

            // Without an application bar only the registry is updated and no page refresh is
            // posted.
            if (IxnelixGui.Application == null || IxnelixGui.Application.AceBar == null) {
                return;
            }
            UpdatePageNeededToolsDelegate changeDel =
                    new UpdatePageNeededToolsDelegate(UpdatePageNeededTools);
                // BeginInvoke queues the refresh on the bar's thread and returns immediately. An
                // object that is not an IIxnelixControl arrives as null and is ignored.
                IxnelixGui.Application.AceBar.BeginInvoke(changeDel, new object[] { control as IIxnelixControl });

        }
        private delegate void UpdatePageNeededToolsDelegate(IIxnelixControl control);
        private static void UpdatePageNeededTools(IIxnelixControl control) {
            Control c = control as Control;
            if (c == null) {
                return;
            }
            // Only a control placed on a page triggers NeededToolsChanged.
            IxnelixPage page = IxnelixPage.GetPage(c);
            if (page != null) {
                page.NeededToolsChanged(control);
            }
        }

        public static IxnelixControlDescription[] GetNeededTools(IIxnelixObject aceObject) {
            // Passing true also collects NeededTool attributes declared on base classes.
            const bool inherit = true;
            if (aceObject == null) {
                return null;
            }
            System.Attribute[] attributes =
                   aceObject.GetType().GetCustomAttributes(typeof(NeededToolAttribute), inherit) as Attribute[];
            if (attributes == null) {
                return null;
            }
            List<IxnelixControlDescription> lst = new List<IxnelixControlDescription>();
            foreach (Attribute a in attributes) {
                NeededToolAttribute atr = (NeededToolAttribute)a;
                IxnelixControlDescription aceControlDescription = atr.IxnelixControlDescription;
                // Names that resolve to no description are skipped, and duplicates are dropped.
                if (aceControlDescription != null && !lst.Contains(aceControlDescription)) {
                    lst.Add(aceControlDescription);
                }
            }
            IxnelixControlDescriptionCollection coll;
            // Run-time registrations follow the attribute-declared tools in the result, and a
            // non-null object with neither gets an empty array.
            if (m_ProgramaticNeededTools.TryGetValue(aceObject.GetType(), out coll)) {
                if (coll != null) {
                    foreach (IxnelixControlDescription d in coll) {
                        if (!lst.Contains(d)) {
                            lst.Add(d);
                        }
                    }
                }
            }
            return lst.ToArray();
        }


        /// <summary>
        /// Static and shared across all instances, keyed by runtime type; entries are only ever
        /// added here.
        /// </summary>
        private static Dictionary<Type, IxnelixControlDescriptionCollection> m_ProgramaticNeededTools =
            new Dictionary<Type, IxnelixControlDescriptionCollection>();
    }
}
