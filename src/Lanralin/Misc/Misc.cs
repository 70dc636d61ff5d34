using System;
using System.Xml;

namespace Lanralin.Misc
{
    public static class Misc
    {
        /// <summary>A deep copy of e that belongs to doc (not yet attached to it).</summary>
        public static XmlElement CopyXmlElement(XmlElement e, XmlDocument doc)
        {
            return e == null ? null : (XmlElement)doc.ImportNode(e, true);
        }

        /// <summary>"major.minor.build.revision", or an empty string for no version.</summary>
        public static string GetVersionString(Version v)
        {
            return v == null ? string.Empty : v.ToString();
        }
    }
}
