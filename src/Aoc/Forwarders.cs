// Aoc is a second name of the Lanralin library: these types only hand on to Lanralin.
using System;

namespace Aoc
{
    /// <summary>
    /// Adds no members. Each constructor passes its arguments unchanged to the Lanralin base, so a
    /// catch of Lanralin.AceException also catches this type.
    /// </summary>
    public class AceException : Lanralin.AceException
    {
        public AceException(string message)
            : base(message)
        {
        }

        public AceException(string format, params object[] args)
            : base(format, args)
        {
        }
    }

    /// <summary>
    /// Each method passes its format and arguments unchanged to the Lanralin.Logger method of the
    /// same name. Nothing is formatted here.
    /// </summary>
    public static class Logger
    {
        public static void WriteInfo(string format, params object[] args) { Lanralin.Logger.WriteInfo(format, args); }

        public static void WriteLine(string format, params object[] args) { Lanralin.Logger.WriteLine(format, args); }

        public static void WriteVerbose(string format, params object[] args) { Lanralin.Logger.WriteVerbose(format, args); }

        public static void WriteWarning(string format, params object[] args) { Lanralin.Logger.WriteWarning(format, args); }

        public static void WriteError(string format, params object[] args) { Lanralin.Logger.WriteError(format, args); }

        public static void WriteException(Exception e) { Lanralin.Logger.WriteException(e); }

        public static void WriteException(Exception e, string format, params object[] args) { Lanralin.Logger.WriteException(e, format, args); }
    }

    public class rx : Lanralin.rx
    {
        /// <summary>
        /// The constructor is private, so instances come only from the two explicit casts.
        /// </summary>
        private rx(string pattern, bool ignoreCase)
            : base(pattern, ignoreCase)
        {
        }

        public static explicit operator rx(string pattern) { return new rx(pattern, false); }

        /// <summary>
        /// The cast from rx_i keeps the pattern and turns on ignoreCase. For example, (rx)(rx_i)"a"
        /// gives pattern "a" with ignoreCase true.
        /// </summary>
        public static explicit operator rx(rx_i r) { return new rx(r.Pattern, true); }
    }

    public class rx_i : Lanralin.rx_i
    {
        /// <summary>
        /// Private, so the explicit cast from string is the only way to make one.
        /// </summary>
        private rx_i(string pattern)
            : base(pattern)
        {
        }

        public static explicit operator rx_i(string pattern) { return new rx_i(pattern); }
    }

    /// <summary>Aoc.AceFile.Instance is Lanralin.AceFile.Instance.</summary>
    public class AceFile : Lanralin.AceFile
    {
        /// <summary>
        /// The private constructor stops any Aoc.AceFile from being built outside this class.
        /// </summary>
        private AceFile()
        {
        }
    }
}
