/*
 * Holds a tab's caption and a collection of named properties, both marked saveable; the caption
 * raises a property change only when its value actually differs.
 */
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    public class IxnelixControlTabData : IxnelixObjectNoId
    {
        private string m_Caption;
        private NamedPropertyCollection m_Properties;

        public IxnelixControlTabData()
        {
        }

        public IxnelixControlTabData(string caption, NamedPropertyCollection properties)
        {
            m_Caption = caption;
            // A null collection becomes an empty one here, but the parameterless constructor and
            // the Properties setter can leave the field null.
            m_Properties = properties ?? new NamedPropertyCollection();
        }

        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("כותרת")]
        [Saveable]
        public override string Caption
        {
            get { return m_Caption; }
            set
            {
                if (m_Caption == value) return;
                m_Caption = value;
                OnPropertyChanged();
            }
        }

        [ObjectBrowserUsage(ObjectBrowserUsage.Hidden)]
        [SaveAsElement]
        [Saveable]
        [AceObject]
        public NamedPropertyCollection Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }

        public override string ToString()
        {
            // With no caption set, this returns null.
            return Caption;
        }
    }
}
