using System.Resources;

namespace Solvelin.Ace.Util
{
    /// <summary>
    /// Translates display texts. The keys are the program's own (Hebrew) texts; a translation is
    /// looked up in the resources "Solvelin.Ace.UI.Locale" (src/Locale.resx and its culture
    /// files) for the current UI culture, and the key itself is the text when none exists.
    /// </summary>
    public static class Locale
    {
        private static ResourceManager m_Resources = new ResourceManager("Solvelin.Ace.UI.Locale", typeof(Locale).Assembly);

        public static string GetString(string key)
        {
            ResourceManager resources = m_Resources;
            if (string.IsNullOrEmpty(key) || resources == null)
                return key;
            try
            {
                return resources.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                m_Resources = null; // the program ships no translations
                return key;
            }
        }
    }
}
