/*
 * Holds one zone's notebook views and controls how they are saved and loaded. The owning zone is
 * found by scanning the application's zones for the one whose WindowViewCollection is this very
 * instance, and it is then cached. Saving writes only views that have a notebook that is not a
 * details window. Loading first drops child nodes named Solvelin.Ace.UI.MaxIxnelixNotebookView.
 */
using System.Xml;
using System.Text;
using Solvelin.Ace;
using System.Windows.Forms;
namespace Solvelin.Ace.UI
{
    [AceObjectImage("Solvelin.Ace.UI.Resources.windows.png;Ixnelix")]
    [SaveAsElement()]
    public class IxnelixNotebookViewCollection: AceCollectionWithEvents<IxnelixNotebookView>
    {
        public override string ToString()
        {
            return Util.Locale.GetString("דפדפות");
        }

        IxnelixZone m_IxnelixZone;
        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("אזור")]
        public IxnelixZone IxnelixZone
        {
            get
            {
                if (m_IxnelixZone == null)
                {
                    IApplication a = IxnelixGui.Application;
                    IxnelixZoneCollection zc = a.ZoneCollection;
                    foreach (IxnelixZone z in zc)
                    {
                        if (ReferenceEquals(z.WindowViewCollection, this))
                        {
                            m_IxnelixZone = z;
                            break;
                        }
                    }
                }
                return m_IxnelixZone;
            }
        }

        public override string Id
        {
            get
            {
                return string.Empty;
            }
        }
        public override XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            IxnelixZone zone = IxnelixZone;

            // A collection attached to no zone is saved in full by the base class. This includes
            // the temporary wvc built below: its own GetXmlElement finds no zone and takes this
            // path, so the filter runs only once.
            if (zone == null)
                return base.GetXmlElement(doc, saveableOption);

            IxnelixNotebookViewCollection wvc = new IxnelixNotebookViewCollection();
            foreach (IxnelixNotebookView v in this)
            {
                // Views with a null notebook, or with a DetailsType other than None, are left out
                // of the saved XML.
                if (v.IxnelixNotebook != null &&
                    v.IxnelixNotebook.DetailsType == DetailsWindowType.None)
                    wvc.Add(v);
            }
            return wvc.GetXmlElement(doc, saveableOption);
        }

        public override void LoadFromElement(System.Xml.XmlElement xmlElement)
        {
            XmlNodeList nodes = xmlElement.SelectNodes("Solvelin.Ace.UI.MaxIxnelixNotebookView");
            if (nodes != null && nodes.Count > 0)
            {
                // The matching nodes are removed from the input element itself, so the caller's
                // XML is changed and the base load never sees them. A plain name in SelectNodes
                // matches only direct children, which is what RemoveChild requires.
                foreach (XmlNode node in nodes)
                    xmlElement.RemoveChild(node);
            }
            base.LoadFromElement(xmlElement);            
        }
    }
}
