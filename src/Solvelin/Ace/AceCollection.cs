/*
 * Keeps workspace collections that report their changes and save themselves as XML. Collection<T>
 * sends Add, Insert, indexer sets, Remove and Clear through four overridden hooks. These register
 * new items with SaveableHelper and raise PropertyChanged, and the events subclass adds per-item
 * events after them. Saving writes the collection's own properties through SaveableHelper and then
 * appends one element per saveable item. Loading clears the collection, rebuilds the items from
 * children not named after its properties, and only then reads those properties. AceList and
 * NamedPropertyCollection save plain values as Item or Property children instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml;

namespace Solvelin.Ace
{
    #region CollectionEventArgs<T>

    /// <summary>
    /// Carries the item and index of a single change for AfterInsert and AfterRemove.
    /// </summary>
    public class CollectionEventArgs<T> : EventArgs
    {
        private T m_Item;
        private int m_Index;

        public CollectionEventArgs(T item, int index)
        {
            m_Item = item;
            m_Index = index;
        }

        public T Item
        {
            get { return m_Item; }
        }

        /// <summary>The index the item was inserted at or removed from.</summary>
        public int Index
        {
            get { return m_Index; }
        }
    }

    #endregion

    #region AceCollection<T>

    /// <summary>
    /// A collection that is itself a workspace object: every change raises PropertyChanged, and
    /// it saves as an element holding its saveable properties and one child element per item.
    /// </summary>
    public class AceCollection<T> : Collection<T>, IIxnelixObject, ISaveable, ICloneable
    {
        private string m_Id;
        private string m_Caption;

        public event EventHandler PropertyChanged;
        public event EventHandler Serializing;

        protected virtual void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        #region Changes

        /// <summary>
        /// Collection&lt;T&gt;.Add and Insert both end here, so registration and notification cover
        /// every way an item enters.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // An item that is not an IIxnelixObject reaches Register as null through the as cast.
            SaveableHelper.Register(item as IIxnelixObject);
            OnPropertyChanged();
        }

        /// <summary>
        /// Indexer assignment ends here; the new item is registered the same way as an inserted
        /// one.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            SaveableHelper.Register(item as IIxnelixObject);
            OnPropertyChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnPropertyChanged();
        }

        /// <summary>
        /// Clear raises one PropertyChanged, not one per removed item.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            OnPropertyChanged();
        }

        #endregion

        #region IIxnelixObject

        /// <summary>
        /// Made lazily: the first read of an unset Id creates and keeps a GUID string, so later
        /// reads agree; setting it to null makes the next read create a new one.
        /// </summary>
        public virtual string Id
        {
            get
            {
                if (m_Id == null)
                    m_Id = Guid.NewGuid().ToString();
                return m_Id;
            }
            protected set { m_Id = value; }
        }

        /// <summary>The caption set, or the collection's text (ToString).</summary>
        public virtual string Caption
        {
            // With no caption set this falls back to Object.ToString, the type name, unless a
            // subclass overrides ToString.
            get { return m_Caption ?? ToString(); }
            set
            {
                // Assigning an equal string raises no event.
                if (m_Caption == value)
                    return;
                m_Caption = value;
                OnPropertyChanged();
            }
        }

        public virtual List<ICommand> GetCurrentCommands(object caller)
        {
            // Callers get null here, not an empty list.
            return null;
        }

        #endregion

        #region ISaveable

        public virtual bool DoSave
        {
            get { return true; }
        }

        /// <summary>
        /// The collection's element: its saveable properties (and Id when it has one), then each
        /// saveable item's own element.
        /// </summary>
        public virtual XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            SaveableHelper helper = new SaveableHelper(this);
            // The lazy getter always gives a value here, so Id is saved unless a subclass
            // overrides Id to return empty.
            if (!string.IsNullOrEmpty(Id))
                helper.WhiteList.Add("Id");
            // Raised before the helper reads the properties, so handlers can update state that is
            // about to be written.
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
            XmlElement element = helper.GetXmlElement(doc);
            foreach (T item in this)
            {
                ISaveable saveable = item as ISaveable;
                // Non-saveable items, items with DoSave false and items returning a null element
                // are left out, so the saved children can be fewer than Count.
                if (saveable == null || !saveable.DoSave)
                    continue;
                XmlElement itemElement = saveable.GetXmlElement(doc, saveableOption);
                if (itemElement != null)
                    element.AppendChild(itemElement);
            }
            return element;
        }

        public virtual XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None);
        }

        /// <summary>
        /// Clears the collection, adds one item per child element (created from the element name
        /// and loaded from it; an item that fails is logged and skipped), then loads the
        /// collection's own properties.
        /// </summary>
        public virtual void LoadFromElement(XmlElement xmlElement)
        {
            // Emptied first, even for a null element, so a load never merges with old items; this
            // raises PropertyChanged (and AfterClear in the events subclass).
            Clear();
            if (xmlElement == null)
                return;
            // Children named after the collection's saveable properties hold its own values, not
            // items; these names let the loop skip them.
            HashSet<string> propertyNames = new HashSet<string>();
            foreach (PropertyInfo p in SaveableHelper.GetProperties(GetType()))
                propertyNames.Add(p.Name);
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                XmlElement itemElement = node as XmlElement;
                if (itemElement == null || propertyNames.Contains(itemElement.Name))
                    continue;
                try
                {
                    object item = SaveableHelper.CreateBareFromElement(itemElement);
                    // An object that is not a T, or not ISaveable, is dropped without a log entry.
                    if (!(item is T) || !(item is ISaveable))
                        continue;
                    ((ISaveable)item).LoadFromElement(itemElement);
                    // Add goes through InsertItem, so each loaded item is registered and raises
                    // its own PropertyChanged.
                    Add((T)item);
                }
                catch (Exception e)
                {
                    // An exception while creating or loading one item is logged, and the loop goes
                    // on with the next child.
                    Lanralin.Logger.WriteException(e, "Failed to load collection item " + itemElement.Name);
                }
            }
            // The collection's own properties load last, after the items are in place.
            new SaveableHelper(this).LoadProperties(xmlElement);
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// A new collection of the same type holding the same items.
        /// </summary>
        public virtual object Clone()
        {
            // The true flag allows a non-public parameterless constructor; a subclass with no
            // parameterless constructor makes this throw.
            AceCollection<T> copy = (AceCollection<T>)Activator.CreateInstance(GetType(), true);
            // A shallow copy: the same item references are added, each through InsertItem. Id and
            // Caption are not copied, so the copy makes its own Id on first read.
            foreach (T item in this)
                copy.Add(item);
            return copy;
        }

        #endregion
    }

    #endregion

    #region AceCollectionWithEvents<T>

    /// <summary>
    /// An AceCollection raising AfterInsert and AfterRemove for each item added, set or removed,
    /// and AfterClear (only) when it is cleared.
    /// </summary>
    public class AceCollectionWithEvents<T> : AceCollection<T>
    {
        public event EventHandler<CollectionEventArgs<T>> AfterInsert;
        public event EventHandler<CollectionEventArgs<T>> AfterRemove;
        public event EventHandler AfterClear;

        protected override void InsertItem(int index, T item)
        {
            // The base call runs first, so AfterInsert handlers see the item already in the list,
            // after PropertyChanged has been raised.
            base.InsertItem(index, item);
            OnAfterInsert(item, index);
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is read before the base call overwrites it. A set is reported as a
            // removal followed by an insertion at the same index.
            T old = this[index];
            base.SetItem(index, item);
            OnAfterRemove(old, index);
            OnAfterInsert(item, index);
        }

        protected override void RemoveItem(int index)
        {
            // Read before removal, since the index no longer holds it afterwards.
            T item = this[index];
            base.RemoveItem(index);
            OnAfterRemove(item, index);
        }

        protected override void ClearItems()
        {
            // No AfterRemove is raised per item, so handlers that track items must also handle
            // AfterClear.
            base.ClearItems();
            if (AfterClear != null)
                AfterClear(this, EventArgs.Empty);
        }

        private void OnAfterInsert(T item, int index)
        {
            if (AfterInsert != null)
                AfterInsert(this, new CollectionEventArgs<T>(item, index));
        }

        private void OnAfterRemove(T item, int index)
        {
            if (AfterRemove != null)
                AfterRemove(this, new CollectionEventArgs<T>(item, index));
        }
    }

    /// <summary>
    /// The non-generic form (over object), with the IList view its subclasses work through.
    /// </summary>
    public class CollectionWithEvents : AceCollectionWithEvents<object>
    {
        /// <summary>
        /// The non-generic IList that Collection&lt;T&gt; implements; its Add, Insert and Remove
        /// still pass through the overridden hooks, so the events fire.
        /// </summary>
        protected IList List
        {
            get { return this; }
        }
    }

    #endregion

    #region AceList<T>, Set<T>, NamedPropertyCollection

    /// <summary>
    /// A list of simple values that saves as an element with one Item child per value.
    /// </summary>
    public class AceList<T> : List<T>, ISaveable
    {
        public event EventHandler Serializing;

        public bool DoSave
        {
            get { return true; }
        }

        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
            // SaveableHelper names the element from the runtime type, so a subclass saves under
            // its own name.
            XmlElement element = doc.CreateElement(SaveableHelper.ElementName(GetType()));
            foreach (T item in this)
            {
                string text;
                // Null items and values that TryToText cannot convert are skipped, so loading
                // gives back a shorter list.
                if (item == null || !SaveableHelper.TryToText(item, out text))
                    continue;
                XmlElement itemElement = doc.CreateElement("Item");
                itemElement.SetAttribute("Value", text);
                element.AppendChild(itemElement);
            }
            return element;
        }

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None);
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            Clear();
            // Reads only direct Item children and converts each Value with FromText into T; a
            // missing Value attribute reads as an empty string.
            foreach (XmlNode node in xmlElement.SelectNodes("Item"))
                Add((T)SaveableHelper.FromText(typeof(T), ((XmlElement)node).GetAttribute("Value")));
        }
    }

    /// <summary>
    /// A set of distinct items.
    /// </summary>
    public class Set<T> : HashSet<T>
    {
    }

    /// <summary>
    /// Named string properties, saved as an element with one Property child (Name, Value) each.
    /// </summary>
    public class NamedPropertyCollection : Dictionary<string, string>, ISaveable
    {
        public event EventHandler Serializing;

        public bool DoSave
        {
            get { return true; }
        }

        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
            XmlElement element = doc.CreateElement(SaveableHelper.ElementName(GetType()));
            foreach (KeyValuePair<string, string> pair in this)
            {
                XmlElement property = doc.CreateElement("Property");
                property.SetAttribute("Name", pair.Key);
                // A null value is written with no Value attribute, and loading turns a missing
                // Value back into null, so null survives a save and load.
                if (pair.Value != null)
                    property.SetAttribute("Value", pair.Value);
                element.AppendChild(property);
            }
            return element;
        }

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.None);
        }

        public void LoadFromElement(XmlElement xmlElement)
        {
            Clear();
            foreach (XmlNode node in xmlElement.SelectNodes("Property"))
            {
                XmlElement property = (XmlElement)node;
                // The indexer overwrites, so a repeated Name keeps the last Value; a missing Name
                // attribute gives an empty key.
                this[property.GetAttribute("Name")] = property.HasAttribute("Value") ? property.GetAttribute("Value") : null;
            }
        }
    }

    #endregion
}
