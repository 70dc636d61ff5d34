/*
 * Keeps drawn panels in display order and tracks which one is selected. Add places a panel by the
 * DrawnPanelOrderAttribute on the control in its article's selected view, and panels without one
 * go to the end. Insert and remove events attach and detach a StatusChanged handler, so a panel
 * that finishes opening becomes selected and SelectedIndexChanged fires. Emptying the collection
 * clears the selection. Lookups return the first panel whose article shows a given control or
 * control description.
 */
using System;
using System.Diagnostics;
using System.Text;

using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Represents a collection of DrawnPanel.
    /// </summary>
    [SaveAsElement]
    [AceObjectImage("Solvelin.Ace.UI.Resources.drawnpanel.png;Ixnelix")]
    public class DrawnPanelCollection : AceCollectionWithEvents<DrawnPanel>
    {
        public DrawnPanelCollection()
        {
            // Subscribing here makes every panel inserted later report its status changes to this
            // collection.
            this.AfterInsert += new EventHandler<CollectionEventArgs<DrawnPanel>>(HandleAfterInsert);
            this.AfterRemove += new EventHandler<CollectionEventArgs<DrawnPanel>>(HandleAfterRemove);
        }

        private void HandleAfterRemove(object sender, CollectionEventArgs<DrawnPanel> e)
        {
            // The selection is cleared when the collection becomes empty or the selected panel is
            // removed; any other removal keeps SelectedIndex on the selected panel.
            if (this.Count == 0 || e.Item == m_SelectedItem)
            {
                m_SelectedIndex = -1;
                m_SelectedItem = null;
            }
            else if (m_SelectedItem != null)
            {
                m_SelectedIndex = this.IndexOf(m_SelectedItem);
            }
            // Detaching the handler stops a removed panel from changing this collection's
            // selection.
            e.Item.StatusChanged -= new EventHandler(HandleItemStatusChanged);
        }

        private int GetDrawnPanelOrder(DrawnPanel dp)
        {
            // int.MaxValue marks a panel with no order. It is returned when any link from panel to
            // article, view collection, selected view or attribute is missing.
            if (dp == null)
            {
                return int.MaxValue;
            }

            IxnelixArticle article = dp.AceArticle;
            if (article == null)
            {
                return int.MaxValue;
            }

            IxnelixControlViewCollection viewCol = article.ControlViewCollection;
            if (viewCol == null)
            {
                return int.MaxValue;
            }

            IxnelixControlView selected = viewCol.SelectedView;
            if (selected == null)
            {
                return int.MaxValue;
            }

            DrawnPanelOrderAttribute attribute = DrawnPanelOrderAttribute.GetDrawnPanelOrderAttribute(selected.IxnelixControl);
            if (attribute == null)
            {
                return int.MaxValue;
            }
            return attribute.Order;
        }

        /// <summary>
        /// The new keyword hides the base Add, so only calls typed as DrawnPanelCollection use this
        /// ordering.
        /// </summary>
        public new void Add(DrawnPanel dp)
        {
            int order = GetDrawnPanelOrder(dp);
            // Panels without an order are always appended.
            if (order == int.MaxValue)
            {
                base.Add(dp);
                return;
            }

            // Honour DrawnPanelOrder if implemented by adding it to the appropriate index
            for (int i = 0; i < this.Count; i++)
            {
                // The panel is inserted before the first panel with a higher order, so equal
                // orders keep their insertion order. With orders 1, 3, 3 and none, a 2 goes to
                // index 1 and a 3 goes after both 3s, at index 3.
                int iorder = GetDrawnPanelOrder(this[i]);
                if (order < iorder)
                {
                    this.Insert(i, dp);
                    if (i <= m_SelectedIndex)
                    {
                        m_SelectedIndex++;
                    }
                    return;
                }
            }
            // No panel had a higher order, so this one goes last.
            base.Add(dp);
        }

        private void HandleAfterInsert(object sender, CollectionEventArgs<DrawnPanel> e)
        {
            e.Item.StatusChanged += new EventHandler(HandleItemStatusChanged);
        }

        private void HandleItemStatusChanged(object sender, EventArgs e)
        {
            DrawnPanel dp = sender as DrawnPanel;
            Trace.Assert(dp != null);
            int index = this.IndexOf(dp);
            // Reaching Open selects the panel, and Opening is ignored, so the selection changes
            // only when the panel is fully open.
            switch (dp.Status)
            {
                case DrawnPanelStatus.Open:
                    {
                        this.SelectedIndex = index;
                        break;
                    }

                case DrawnPanelStatus.Closed:
                    // When a closing panel still holds focus, Control.Select is called on the
                    // panel itself.
                    if (dp.ContainsFocus)
                    {
                        dp.Select();
                    }
                    break;

                case DrawnPanelStatus.Opening:
                    break;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return Locale.GetString("מאמרים נשלפים");
        }
        /// <summary>
        /// Indicates weather the SelectedIndex has changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Called when the SelectedIndex has changed.
        /// </summary>
        protected void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A value of -1 means nothing is selected. The setter accepts any value without checking
        /// it against Count.
        /// </summary>
        private int m_SelectedIndex = -1;
        private DrawnPanel m_SelectedItem;
        /// <summary>
        /// Gets or sets the selected index of the collection.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return m_SelectedIndex;
            }
            set
            {
                // Raising the event only on a real change avoids repeated SelectedIndexChanged
                // events when the selected panel reopens.
                if (m_SelectedIndex == value)
                {
                    return;
                }
                m_SelectedIndex = value;
                m_SelectedItem = (value >= 0 && value < this.Count) ? this[value] : null;
                this.OnSelectedIndexChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected DrawnPanel of the collection.
        /// </summary>
        public DrawnPanel SelectedPanel
        {
            get
            {
                if (SelectedIndex < 0)
                {
                    return null;
                }
                return this[this.SelectedIndex];
            }
            internal set
            {
                if (value == this.SelectedPanel)
                {
                    return;
                }
                if (value == null)
                {
                    SelectedIndex = -1;
                    return;
                }

                // A panel that is not in the collection leaves the selection as it was.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i] == value)
                    {
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a DrawnPanel which contains a control with given IxnelixControlDescription in its selected view.
        /// </summary>
        /// <param name="aceControlDescription">IxnelixControlDescription to query for</param>
        /// <returns>Matching DrawnPanel or null if there is no match.</returns>
        public DrawnPanel GetDrawnPanel(IxnelixControlDescription aceControlDescription)
        {
            DrawnPanel result = null;
            IApplication ihp = IxnelixGui.Application;
            AceControlsManager acm = ihp.AceControlsManager;

            // Every view of each article is searched, not only the selected one, and descriptions
            // are compared with ==. The first match in collection order wins.
            foreach (DrawnPanel dp in this)
            {
                IxnelixArticle article = dp.AceArticle;
                if (article == null)
                {
                    continue;
                }
                foreach (IxnelixControlView mcv in article.ControlViewCollection)
                {
                    IIxnelixControl control = mcv.IxnelixControl;
                    if (control == null)
                    {
                        continue;
                    }
                    if (acm.GetIxnelixControlDescription(control) == aceControlDescription)
                    {
                        result = dp;
                        break;
                    }
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a DrawnPanel which contains the given control in its selected view.
        /// </summary>
        /// <param name="aceControl"></param>
        /// <returns>Matching DrawnPanel or null if there is no match.</returns>
        public DrawnPanel GetDrawnPanel(IIxnelixControl aceControl)
        {
            if (aceControl == null)
            {
                return null;
            }
            
            AceControlsManager acm = IxnelixGui.Application.AceControlsManager;
            // The control is first mapped to its description, so any panel showing a control with
            // the same description matches, not only the panel holding this instance.
            IxnelixControlDescription mcd = acm.GetIxnelixControlDescription(aceControl);
            return GetDrawnPanel(mcd);
        }
    }
}
