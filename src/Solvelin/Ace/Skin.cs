/*
 * Defines the flags that say which parts of a skin changed, and the event arguments and handler
 * delegate that carry them to subscribers.
 */
using System;

namespace Solvelin.Ace
{
    /// <summary>What a skin change touched (flags).</summary>
    [Flags]
    public enum SkinEventType
    {
        None = 0,
        /// <summary>
        /// Each value is its own bit, so one change can name several parts; for example Fonts |
        /// Images is 5.
        /// </summary>
        Fonts = 1,
        Colors = 2,
        Images = 4
    }

    public delegate void SkinEventHandler(object sender, SkinEventArgs e);

    /// <summary>Arguments of the application's CurrentSkinChanged event.</summary>
    public class SkinEventArgs : EventArgs
    {
        private readonly SkinEventType m_ChangeType;

        public SkinEventArgs(SkinEventType changeType)
        {
            m_ChangeType = changeType;
        }

        public SkinEventType ChangeType
        {
            get { return m_ChangeType; }
        }
    }
}
