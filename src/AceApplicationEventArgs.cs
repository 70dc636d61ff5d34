/*
 * Carries an application event type, fixed at construction, together with up to two data objects
 * that handlers may read or replace.
 */
using System;

namespace Solvelin.Ace.UI
{
    public class AceApplicationEventArgs : EventArgs
    {
        public AceApplicationEventArgs(AceApplicationEventType eventType, Object eventData, Object eventData1)
        {
            m_EventType = eventType;
            m_EventData = eventData;
            m_EventData1 = eventData1;
        }

        /// <summary>
        /// The shorter constructors chain to the three-argument one and leave the unused data slots
        /// null.
        /// </summary>
        public AceApplicationEventArgs(AceApplicationEventType eventType, Object eventData) : this(eventType, eventData, null)
        {
        }

        public AceApplicationEventArgs(AceApplicationEventType eventType)
            : this(eventType, null, null)
        {
        }

        private AceApplicationEventType m_EventType;
        public AceApplicationEventType EventType
        {
            get { return m_EventType; }
        }

        private Object m_EventData;
        public Object EventData
        {
            get { return m_EventData; }
            set { m_EventData = value; }
        }

        private Object m_EventData1;
        /// <summary>
        /// A second payload slot, read and set independently of EventData.
        /// </summary>
        public Object EventData1
        {
            get { return m_EventData1; }
            set { m_EventData1 = value; }
        }
    }
}
