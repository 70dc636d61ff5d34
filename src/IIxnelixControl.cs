/*
 * Contract for a control hosted by the application. It combines captions, lock and active state,
 * template file tracking, a dirty flag and drag-and-drop handling. The application delivers events
 * to it through NotifyEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A control hosted by the application.
	/// </summary>
	[TypeConverter(typeof(IxnelixControlTypeConverter))]
	public interface IIxnelixControl : IIxnelixObject, ISaveable, ICloneable
	{
		/// <summary>
		/// Caption is read-only, while UserCaption can be set; both are declared separately.
		/// </summary>
		string Caption { get; }
		string UserCaption { get; set; }
		event EventHandler CaptionChanged;
		bool Locked { get; set; }
		bool AlwaysActive { get; }
		event EventHandler LockedChanged;
		void NotifyEvent(AceApplicationEventArgs args);
		bool ActiveStatus { get; set; }
		bool AllowAutoClose { get; }
		FrameWinTilePos TilePosition { get; }
		string TemplateFile { get; set; }
		DateTime TemplateTime { get; set; }
		bool Dirty { get; set; }
		bool AllowInSplitter { get; }
		bool AllowDefaultToolbar { get; }
		List<ILTControl> GetControlButtons();
		/// <summary>
		/// CanAcceptDragDrop checks an IDataObject, and DropTheDrag receives the full drag
		/// arguments.
		/// </summary>
		bool CanAcceptDragDrop(IDataObject data);
		void DropTheDrag(object sender, DragEventArgs drgevent);
		void Print();
		void OverrideFromElement(XmlElement xmlElement);
	}
}
