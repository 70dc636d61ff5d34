using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Solvelin.Ace
{
    /// <summary>
    /// Base of the workspace's plain (non-control) objects: an Id made of a new Guid on first
    /// use and saved with the object, a caption, change notification, and saving/loading of the
    /// [Saveable] properties through SaveableHelper.
    /// </summary>
    public class IxnelixObject : IIxnelixObject, ISaveable, ICloneable
    {
        #region Fields

        private string m_Id;
        private string m_Caption;

        #endregion

        #region Events

        public event EventHandler PropertyChanged;
        public event EventHandler Serializing;
        /// <summary>Raised by LoadFromElement before the properties are read.</summary>
        public event EventHandler Loading;
        /// <summary>Raised by LoadFromElement after the properties are read.</summary>
        public event EventHandler Loaded;

        protected virtual void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        #endregion

        #region IIxnelixObject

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

        /// <summary>
        /// The caption set, or the object's text (ToString) when none was set.
        /// </summary>
        public virtual string Caption
        {
            get { return m_Caption ?? ToString(); }
            set
            {
                if (m_Caption == value)
                    return;
                m_Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Commands beyond the [AceCommand] methods, which AceCommandsLoader collects itself;
        /// a plain object adds none.
        /// </summary>
        public virtual List<ICommand> GetCurrentCommands(object caller)
        {
            return null;
        }

        #endregion

        #region ISaveable

        public virtual bool DoSave
        {
            get { return true; }
        }

        public virtual XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            SaveableHelper helper = new SaveableHelper(this);
            if (!string.IsNullOrEmpty(Id))
                helper.WhiteList.Add("Id");
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);
            return helper.GetXmlElement(doc);
        }

        public virtual XmlElement GetXmlElement(XmlDocument doc)
        {
            return GetXmlElement(doc, SaveableOption.Default);
        }

        public virtual void LoadFromElement(XmlElement xmlElement)
        {
            if (Loading != null)
                Loading(this, EventArgs.Empty);
            new SaveableHelper(this).LoadProperties(xmlElement);
            if (Loaded != null)
                Loaded(this, EventArgs.Empty);
        }

        #endregion

        #region Cloning

        public virtual object Clone()
        {
            return DeepCopy(this);
        }

        /// <summary>
        /// A new object of the same type (parameterless constructor) with every writable
        /// [Saveable] property but Id copied from o, so the copy gets its own Id. Values that are
        /// ICloneable (nested objects, images, fonts) are cloned, the rest shared. Null gives null.
        /// </summary>
        public static object DeepCopy(object o)
        {
            if (o == null)
                return null;
            object copy = Activator.CreateInstance(o.GetType(), true);
            foreach (PropertyInfo p in SaveableHelper.GetProperties(o.GetType()))
            {
                MethodInfo setter = p.GetSetMethod(true);
                if (p.Name == "Id" || setter == null || !SaveableHelper.IsSaveable(p))
                    continue;
                object value = p.GetValue(o, null);
                ICloneable cloneable = value as ICloneable;
                if (cloneable != null)
                    value = cloneable.Clone();
                setter.Invoke(copy, new object[] { value });
            }
            return copy;
        }

        #endregion
    }

    /// <summary>
    /// An IxnelixObject without identity (singletons and option sets): its Id is empty and is
    /// not saved.
    /// </summary>
    public class IxnelixObjectNoId : IxnelixObject
    {
        public override string Id
        {
            get { return string.Empty; }
        }
    }
}
