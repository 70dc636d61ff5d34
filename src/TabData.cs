/*
 * Keeps an ordered list of tab data along with the index of the selected tab, and passes each
 * item's property changes on as the collection's own change notice. Inserting an item subscribes
 * to its PropertyChanged event and removing it unsubscribes, so items no longer in the list stop
 * reaching the collection. SelectedTabData converts between an item and its index. Setting the
 * selection raises SelectedIndexChanging before the change and SelectedIndexChanged after it.
 * TabChangeEventArgs carries an index and tab data pair for handlers.
 */
using System;
using System.Windows.Forms;
namespace Solvelin.Ace.UI
{
    [SaveAsElementAttribute]
    public class IxnelixControlTabDataCollection : AceCollectionWithEvents<IxnelixControlTabData>
    {
        public IxnelixControlTabDataCollection()
        {
            this.AfterInsert += new EventHandler<CollectionEventArgs<IxnelixControlTabData>>(HandleAfterInsert);
            this.AfterRemove += new EventHandler<CollectionEventArgs<IxnelixControlTabData>>(HandleAfterRemove);
        }

        void HandleAfterRemove(object sender, CollectionEventArgs<IxnelixControlTabData> e)
        {
            // Removing the handler with a new delegate works because delegates compare equal when
            // their target and method match.
            e.Item.PropertyChanged -= new EventHandler(HandleItemPropertyChanged);
        }

        void HandleAfterInsert(object sender, CollectionEventArgs<IxnelixControlTabData> e)
        {
            e.Item.PropertyChanged += new EventHandler(HandleItemPropertyChanged);
            // The first item added to an empty list becomes selected at index 0 directly, without
            // raising either selection event.
            if (this.Count == 1)
            {
                m_SelectedIndex = 0;
            }
        }

        void HandleItemPropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged();
        }
        /// <summary>
        /// Returns the locale string for a fixed key, so the display text follows the current
        /// locale.
        /// </summary>
        public override string ToString()
        {
            return Solvelin.Ace.Util.Locale.GetString("לשוניות");
        }
        private int m_SelectedIndex = -1;
        public int SelectedIndex
        {
            get
            {
                // An empty list always reports -1 and resets the stored field, which drops any old
                // index left after the last item is removed.
                if (this.Count == 0)
                {
                    m_SelectedIndex = -1;
                }
                return m_SelectedIndex;
            }

            set
            {
                // Setting the current value again raises neither event.
                if (m_SelectedIndex == value) return;
                OnSelectedIndexChanging();
                m_SelectedIndex = value;
                OnSelectedIndexChanged();
                
            }
        }


        public event EventHandler SelectedIndexChanged;
        protected void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedIndexChanging;
        protected void OnSelectedIndexChanging()
        {
            if (SelectedIndexChanging != null)
            {
                SelectedIndexChanging(this, EventArgs.Empty);
            }
        }

        public void Add(IxnelixControlTabData tabData,bool selectNewTab)
        {
            // A tab that is already in the list is not added a second time, but it is still
            // selected when selectNewTab is true.
            int index = this.IndexOf(tabData);
            if (index < 0)
            {
               this.Add(tabData);
            }

            if (selectNewTab)
            {
                SelectedTabData = tabData;
            }
        }


        /// <summary>
        /// The stored index is not shifted, except that it moves back to the last item when it would
        /// point past the end. For example, with three tabs and index 1 selected,
        /// removing item 0 keeps index 1, which now names the former third tab. Listeners are still
        /// told about the change.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (m_SelectedIndex >= this.Count)
            {
                m_SelectedIndex = this.Count - 1;
            }
            OnSelectedIndexChanged();
        }


        public IxnelixControlTabData SelectedTabData
        {
            get
            {
                // Returns null when nothing is selected, including when the list is empty.
                if (SelectedIndex < 0) return null; 
                return this[SelectedIndex];
            }
            set
            {
                if (value == SelectedTabData) return;

                int index = this.IndexOf(value);
                // A tab that is not in the collection is logged and ignored, and the selection
                // stays as it was.
                if (index < 0)
                {
                    Lanralin.Logger.WriteInfo("Given IxnelixControlTabData is not part of this collection");
                    return;
                }

                this.SelectedIndex = index;
                
            }
        }

        /// <summary>
        /// Id always reads as empty, and the setter throws away any value it is given.
        /// </summary>
        public override string Id
        {
            get
            {
                return string.Empty;
            }
            protected set
            {
            }
        }
    }

    /// <summary>
    /// An immutable pair of values set once in the constructor. The index and the tab data are not
    /// checked against each other.
    /// </summary>
    public class TabChangeEventArgs : EventArgs
    {
        public TabChangeEventArgs(int index, IxnelixControlTabData tabData)
        {
            m_TabIndex = index;
            m_TabData = tabData;
        }

        /// <summary>
        /// Index of the recently selected tab
        /// </summary>
        private int m_TabIndex;
        public int TabIndex
        {
            get
            {
                return m_TabIndex;
            }
        }

        
        /// <summary>
        /// The IxnelixControlTabData of the recently selected tab
        /// </summary>
        private IxnelixControlTabData m_TabData;
        public IxnelixControlTabData TabData
        {
            get
            {
                return m_TabData;
            }
        }
    }
}
