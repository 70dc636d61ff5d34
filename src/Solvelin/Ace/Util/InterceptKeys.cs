using System;
using System.Windows.Forms;

namespace Solvelin.Ace.Util
{
    /// <summary>
    /// Raises EscapeKeyDown when Esc is pressed in any window of the program's message loop
    /// (a message filter, added when the class is first used; the key still reaches its window).
    /// </summary>
    public static class InterceptKeys
    {
        private const int WM_KEYDOWN = 0x0100;

        public static event EventHandler EscapeKeyDown;

        static InterceptKeys()
        {
            Application.AddMessageFilter(new EscapeFilter());
        }

        private class EscapeFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_KEYDOWN && ((int)(long)m.WParam & 0xFFFF) == (int)Keys.Escape)
                {
                    EventHandler handler = EscapeKeyDown;
                    if (handler != null)
                        handler(null, EventArgs.Empty);
                }
                return false;
            }
        }
    }
}
