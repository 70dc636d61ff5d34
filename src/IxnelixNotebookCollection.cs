/*
 * Keeps the application's notebook windows as a saved, event-raising collection. CleanOrphans
 * removes and disposes windows that belong to no zone. GetWindows builds a fresh collection of one
 * zone's windows that are on a given screen. LoadFromElement rebuilds the set from XML and reuses
 * the application's AceBar as the first window while the static MainNotebook is unset.
 * MainNotebook is static, so every instance of the collection shares it.
 */
using System.Text;
using Solvelin.Ace;
using System.Windows.Forms;
namespace Solvelin.Ace.UI
{
    [AceObjectImage("Solvelin.Ace.UI.Resources.windows.png;Ixnelix")]
    [SaveAsElement()]
    public class IxnelixNotebookCollection : AceCollectionWithEvents<IxnelixNotebook>
    {
        /// <summary>
        /// 5.8.2016
        /// Removes all orphan windows (wiindows that don't belong
        /// to any zone)
        /// </summary>
        public void CleanOrphans()
        {
            // The loop runs over a snapshot array rather than the collection itself, because
            // Remove changes the collection while the loop is running.
            IxnelixNotebook[] windows = new IxnelixNotebook[Count];
            CopyTo(windows, 0);
            foreach (IxnelixNotebook  nb in windows)
            {
                if (nb.Zones.Count == 0)
                {
                    Remove(nb);
                    nb.Dispose();
                }
            }
        }

        public static IxnelixNotebookCollection GetWindows(int screenId, IxnelixZone zone)
        {
            IxnelixNotebookCollection wc = new IxnelixNotebookCollection();
            if (zone == null)
                return wc;
            if (zone.WindowViewCollection == null)
                return wc;
            if (zone.WindowViewCollection.Count == 0)
                return wc;
            foreach (IxnelixNotebookView wv in zone.WindowViewCollection)
            {
                // A window is included only if it is on the requested screen and has at least one
                // page, so empty notebooks are skipped. A null zone, or a zone with no views,
                // gives an empty collection.
                if (screenId == Util.Window.GetScreenId(wv.IxnelixNotebook) &&
                    wv.IxnelixNotebook.PageViewCollection.Count > 0)
                    wc.Add(wv.IxnelixNotebook);
            }
            return wc;
        }

        public override string ToString()
        {
            return Util.Locale.GetString("דפדפות");
        }
        public override string Id
        {
            get
            {
                return string.Empty;
            }
        }

        private static IxnelixNotebook m_MainNotebook;
        internal static IxnelixNotebook MainNotebook
        {
            get
            {
                return m_MainNotebook;
            }
            set
            {
                m_MainNotebook = value;
            }
        }

        public override void LoadFromElement(System.Xml.XmlElement xmlElement)
        {
            foreach (System.Xml.XmlNode node in xmlElement.ChildNodes)
            {
                IxnelixNotebook w = null;
                // The first child node read while MainNotebook is unset reuses the AceBar, and
                // every later node gets a new IxnelixNotebook. If the AceBar is not an
                // IxnelixNotebook, the cast gives null, a new notebook is created, and the next
                // node tries the AceBar again.
                if (m_MainNotebook == null)
                {
                    m_MainNotebook = IxnelixGui.Application.AceBar as IxnelixNotebook;
                    w = m_MainNotebook;
                }
                if (w == null)
                {
                    w = new IxnelixNotebook();
                }
                w.LoadFromElement(node as System.Xml.XmlElement);
                this.Add(w);
            }
        }
    }
}
