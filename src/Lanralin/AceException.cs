using System;

namespace Lanralin
{
    /// <summary>
    /// The program's own exception. The second constructor formats its message like string.Format.
    /// </summary>
    public class AceException : Exception
    {
        public AceException(string message)
            : base(message)
        {
        }

        public AceException(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
        }
    }
}
