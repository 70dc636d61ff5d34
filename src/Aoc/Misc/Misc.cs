// Aoc.Misc is a second name of Lanralin.Misc.
using System.Xml;

namespace Aoc.Misc
{
    public static class Misc
    {
        public static XmlElement CopyXmlElement(XmlElement e, XmlDocument doc) { return Lanralin.Misc.Misc.CopyXmlElement(e, doc); }
    }
}
