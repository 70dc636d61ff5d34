using System;
using System.Globalization;

namespace Lanralin
{
    /// <summary>
    /// Reads the times the program writes in its XML files: the ISO round-trip form
    /// (SaveableHelper writes DateTime.ToString("o"); fewer fraction digits and no zone are also read).
    /// A time with a zone is given in local time, to compare with file times.
    /// </summary>
    public static class DateTimeParser
    {
        private const string Format = "yyyy-MM-ddTHH:mm:ss.FFFFFFFK";

        public static bool TryParseExact(string s, out DateTime result)
        {
            return DateTime.TryParseExact(s, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }
    }
}
