using System.Text.RegularExpressions;

namespace Lanralin
{
    /// <summary>
    /// Regular expressions driven by operators:
    /// <c>s == (rx)"p"</c> / <c>s != (rx)"p"</c> match (on success Pre, Post and D1 hold the text
    /// before the match, the text after it and the first group); <c>(rx)(rx_i)"p"</c> ignores case;
    /// <c>(rx)"p" / "r"</c> adds a replacement; <c>s - rx</c> replaces the first match and
    /// <c>s + rx</c> replaces every match. A null string never matches and stays null.
    /// </summary>
    public class rx
    {
        #region Fields

        private readonly string m_Pattern;
        private readonly RegexOptions m_Options;
        private readonly string m_Replacement;

        #endregion

        protected rx(string pattern, bool ignoreCase)
            : this(pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None, null)
        {
        }

        private rx(string pattern, RegexOptions options, string replacement)
        {
            m_Pattern = pattern;
            m_Options = options;
            m_Replacement = replacement ?? string.Empty;
        }

        #region Last match

        /// <summary>Text before the last successful match.</summary>
        public static string Pre { get; private set; }

        /// <summary>Text after the last successful match.</summary>
        public static string Post { get; private set; }

        /// <summary>First group of the last successful match (null when the pattern has none).</summary>
        public static string D1 { get; private set; }

        private bool IsMatch(string s)
        {
            if (s == null)
                return false;
            Match m = Regex.Match(s, m_Pattern, m_Options);
            if (!m.Success)
                return false;
            Pre = s.Substring(0, m.Index);
            Post = s.Substring(m.Index + m.Length);
            D1 = m.Groups.Count > 1 ? m.Groups[1].Value : null;
            return true;
        }

        #endregion

        #region Operators

        public static explicit operator rx(string pattern)
        {
            return new rx(pattern, false);
        }

        public static explicit operator rx(rx_i r)
        {
            return new rx(r.Pattern, true);
        }

        public static bool operator ==(string s, rx r)
        {
            return r.IsMatch(s);
        }

        public static bool operator !=(string s, rx r)
        {
            return !r.IsMatch(s);
        }

        public static rx operator /(rx r, string replacement)
        {
            return new rx(r.m_Pattern, r.m_Options, replacement);
        }

        public static string operator -(string s, rx r)
        {
            return s == null ? null : new Regex(r.m_Pattern, r.m_Options).Replace(s, r.m_Replacement, 1);
        }

        public static string operator +(string s, rx r)
        {
            return s == null ? null : Regex.Replace(s, r.m_Pattern, r.m_Replacement, r.m_Options);
        }

        #endregion
    }

    /// <summary>A pattern to be matched ignoring case: <c>(rx)(rx_i)"pattern"</c>.</summary>
    public class rx_i
    {
        protected rx_i(string pattern)
        {
            Pattern = pattern;
        }

        internal string Pattern { get; private set; }

        public static explicit operator rx_i(string pattern)
        {
            return new rx_i(pattern);
        }
    }
}
