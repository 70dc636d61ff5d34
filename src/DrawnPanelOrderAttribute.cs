/*
 * Defines an attribute for a control class that gives the drawn panel holding it a relative
 * position in a DrawnPanelCollection, where lower orders come first. GetDrawnPanelOrderAttribute
 * reads the attribute from an object's runtime type.
 */
using System;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// This attribute indicates relative order of DrawnPanel within drawn panel collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DrawnPanelOrderAttribute : Attribute
    {
        private int m_Order;

        /// <summary>
        /// Initializes a new instance of DrawnPanelOrderAttribute class.
        /// </summary>
        /// <param name="order"></param>
        public DrawnPanelOrderAttribute(int order)
        {
            m_Order = order;
        }

        /// <summary>
        /// Returns relative order of DrawnPanel.
        /// </summary>
        public int Order
        {
            get
            {
                return m_Order;
            }
        }

        /// <summary>
        /// Returns DrawnPanelOrderAttribute instance if any.
        /// </summary>
        /// <param name="o">Object to evaluate.</param>
        /// <returns>DrawnPanelOrderAttribute instance or null.</returns>
        public static DrawnPanelOrderAttribute GetDrawnPanelOrderAttribute(object o)
        {
            if (o == null)
            {
                return null;
            }
            // Inherited attributes count, so a derived class without its own attribute takes its
            // base class's order. With AllowMultiple set to false at most one attribute is found,
            // and a missing attribute gives null.
            object[] attributes = o.GetType().GetCustomAttributes(typeof(DrawnPanelOrderAttribute), true);
            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }

            return attributes[0] as DrawnPanelOrderAttribute;
        }
    }
}
