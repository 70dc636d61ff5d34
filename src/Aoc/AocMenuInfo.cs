using System.Collections.Generic;

namespace Aoc
{
    /// <summary>One menu item: its attributes as strings (empty when not set) and its sub-items.</summary>
    public class AocMenuInfo
    {
        private readonly AocMenuInfoList m_Items = new AocMenuInfoList();

        public AocMenuInfo()
        {
            Name = Text = Command = Image = Enabled = Checked = Available = string.Empty;
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public string Command { get; set; }
        public string Image { get; set; }
        public string Enabled { get; set; }
        public string Checked { get; set; }
        public string Available { get; set; }

        public AocMenuInfoList Items
        {
            get { return m_Items; }
        }
    }

    /// <summary>A menu item whose sub-items are produced by a call (Call names it).</summary>
    public class AocAutoMenuInfo : AocMenuInfo
    {
        public AocAutoMenuInfo()
        {
            Call = string.Empty;
        }

        public string Call { get; set; }
    }

    public class AocMenuInfoList : List<AocMenuInfo>
    {
    }
}
