using System.Xml;

namespace Solvelin.Ace.Util
{
    public static class XmlFileLoader
    {
        /// <summary>Reads the XML file at path; throws when it is missing or not well formed.</summary>
        public static XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>Reads the XML file at path into target from its root element.</summary>
        public static void Load(string path, ISaveable target)
        {
            target.LoadFromElement(Load(path).DocumentElement);
        }
    }
}
