/*
 * Every public writer formats its text through Format and hands it to Write, which builds one
 * timestamped line and appends it under a shared lock. Failures to reach the disk end inside
 * Write, so logging does not raise I/O errors into the code that logs.
 */
using System;
using System.IO;
using System.Text;

namespace Lanralin
{
    /// <summary>
    /// Appends lines "time [level] message" to Ixnelix.log in the user's folder of the program
    /// (AceFile.UserAppData), created on demand. A message without arguments is written as it is.
    /// </summary>
    public static class Logger
    {
        #region Private

        private static readonly object m_Lock = new object();

        private static string Format(string format, object[] args)
        {
            // With no arguments the format comes back untouched, so braces in it (a path, an
            // exception text) are never parsed.
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // When placeholders don't fit the arguments, e.g. "{0} {1}" with one argument, the
                // raw format is kept and the arguments follow, joined with ", ".
                return format + " " + string.Join(", ", args);
            }
        }

        private static void Write(string level, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine);
            // One lock for every caller in this process, so lines written at the same time don't
            // interleave in the file.
            lock (m_Lock)
            {
                // Only IOException and UnauthorizedAccessException are swallowed, dropping the
                // line; any other exception reaches the caller.
                try
                {
                    // The folder is created on every write, so logging works before anything else
                    // has made it.
                    Directory.CreateDirectory(AceFile.Instance.UserAppData);
                    File.AppendAllText(LogFile, line, Encoding.UTF8);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private static string LogFile
        {
            get { return Path.Combine(AceFile.Instance.UserAppData, "Ixnelix.log"); }
        }

        #endregion

        public static void WriteInfo(string format, params object[] args)
        {
            Write("Info", Format(format, args));
        }

        /// <summary>
        /// Writes at the same Info level as WriteInfo.
        /// </summary>
        public static void WriteLine(string format, params object[] args)
        {
            Write("Info", Format(format, args));
        }

        public static void WriteVerbose(string format, params object[] args)
        {
            Write("Verbose", Format(format, args));
        }

        public static void WriteWarning(string format, params object[] args)
        {
            Write("Warning", Format(format, args));
        }

        public static void WriteError(string format, params object[] args)
        {
            Write("Error", Format(format, args));
        }

        public static void WriteException(Exception e)
        {
            Write("Error", e.ToString());
        }

        public static void WriteException(Exception e, string format, params object[] args)
        {
            // The formatted message, a line break, then the exception's ToString text (type,
            // message and stack trace).
            Write("Error", Format(format, args) + Environment.NewLine + e);
        }
    }
}
