/*
 * Keeps a back/forward history of control panels as a list plus a cursor. m_Location is -1 when
 * the list is empty and otherwise indexes the current panel.
 */
using System.Collections.Generic;

namespace Solvelin.Ace.UI {
    public class ControlHistory {
        private List<IxnelixControlPanel> m_List = new List<IxnelixControlPanel>();
        private int m_Location = -1;

        public ControlHistory() {
        }


        internal bool CanGoBack {
            get {
                return (m_Location > 0);
            }
        }
        internal bool CanGoForward {
            get {
                return (m_Location < (m_List.Count - 1));
            }
        }

        internal IxnelixControlPanel GoBack() {
            if (!CanGoBack) {
                return null;                
            }
            // The cursor is decremented before indexing, so the cursor and the returned panel move
            // together.
            return m_List[--m_Location];
        }
        internal IxnelixControlPanel GoForward() {
            if (!CanGoForward) {
                return null;
            }
            return m_List[++m_Location];
        }

        internal void Add(IxnelixControlPanel aceControlPanel) {
            // Adding after going back drops every entry past the cursor. With 4 entries and
            // m_Location 1, RemoveRange(2, 2) leaves 2 entries, and the new panel becomes index 2.
            m_List.RemoveRange(m_Location + 1, m_List.Count - m_Location - 1);
            m_List.Add(aceControlPanel);
            m_Location = m_List.Count - 1;
        }

        internal void Clear() { 
            m_List.Clear();
            m_Location = -1;
        }
    }
}
