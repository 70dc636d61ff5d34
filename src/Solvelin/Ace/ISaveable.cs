using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace Solvelin.Ace
{
    /// <summary>
    /// Passed by an object to its own GetXmlElement and on to its children; the written form is
    /// the same for every option.
    /// </summary>
    public enum SaveableOption
    {
        None = 0,
        Default = 1,
        Normal = 2,
        Object = 3,
        SaveAll = 4
    }

    /// <summary>
    /// An object that writes itself to an XmlElement and reads itself back from one.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>False when the object should be left out of the saved XML.</summary>
        bool DoSave { get; }
        XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption);
        XmlElement GetXmlElement(XmlDocument doc);
        /// <summary>Raised before the object's element is built.</summary>
        event EventHandler Serializing;
        void LoadFromElement(XmlElement xmlElement);
    }

    /// <summary>
    /// An object of the workspace: it has an id (unique per object, saved with it), a caption,
    /// commands, and it can be saved and cloned.
    /// </summary>
    public interface IIxnelixObject : ISaveable, ICloneable
    {
        string Id { get; }
        string Caption { get; }
        event EventHandler PropertyChanged;
        List<ICommand> GetCurrentCommands(object caller);
    }

    /// <summary>
    /// An action shown as a menu item or button; CanUndo tells whether UnExecute reverses it.
    /// </summary>
    public interface ICommand
    {
        bool Enabled { get; }
        event EventHandler EnabledChanged;
        bool Visible { get; }
        event EventHandler VisibleChanged;
        string Caption { get; }
        Image Image { get; }
        void Execute();
        void UnExecute();
        bool CanUndo { get; }
        List<ICommand> SubCommands { get; }
        string ToolbarName { get; }
    }
}
