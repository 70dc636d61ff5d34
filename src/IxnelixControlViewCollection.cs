/*
 * Keeps an article's views together with a selected index, and saves them as one element that
 * carries the collection id. Views whose control is a new-controls control are left out of that
 * element.
 */
using System;
using System.Text;
using Solvelin.Ace.UI;
using Aoc;
using System.Drawing.Design;
using Solvelin.Ace.Util;
using System.Xml;
using System.Windows.Forms;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    [SaveAsElement]
    public class IxnelixControlViewCollection : AceCollectionWithEvents<IxnelixControlView>
    {


        private int m_SelectedIndex;

        #region SelectedIxnelixControlItemChanged event
        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Util
        public override string ToString()
        {
            return Locale.GetString("אוסף כתבות");
        }
        #endregion

        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            // Values at or above Count are clamped to the last index; for example, with three
            // views, 5 becomes 2, and on an empty collection any value of 0 or more becomes -1.
            // Negative values are kept as given. SelectedIndexChanged fires only when the stored
            // index changes.
            set
            {
                if (value >= Count) value = Count - 1;
                if (m_SelectedIndex == value) return;

                m_SelectedIndex = value;
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public IxnelixControlView SelectedView
        {
            get
            {
                // A single view is returned whatever the index. Otherwise a negative index or an
                // empty collection gives null, and the stored index is used without being checked
                // against Count again.
                if (Count == 1)
                {
                    return this[0];
                }
                else if (m_SelectedIndex < 0 || Count == 0)
                {
                    return null;
                }
                else
                {
                    return this[m_SelectedIndex];
                }
            }
        }

        public override XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            // The element is named after the runtime type's full name and holds one child per
            // saved view.
            XmlElement xmlElement = doc.CreateElement(GetType().FullName);

            xmlElement.SetAttribute("Id", Id);
            foreach (IxnelixControlView view in this)
            {
                // Skip controls whose ControlView is associated with a NewControlView
                if (view.IxnelixControl is NewControlsControl) continue;


                XmlElement articleXmlElement = view.GetXmlElement(doc, saveableOption);
                xmlElement.AppendChild(articleXmlElement);
            }

            return xmlElement;
        }

    }
}
