/*
 * Extends the hosted control contract with a tab set. It adds tab adding, removing, copying and
 * pasting, a selected index, and the tab orientation. Each kind of change has its own event.
 */
using System;
using System.ComponentModel;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A hosted control that shows its content on several tabs.
	/// </summary>
	public interface IMultiTabIxnelixControl : IIxnelixControl
	{
		/// <summary>
		/// Tab data is marked for saving, so it persists with the layout.
		/// </summary>
		[Saveable]
		[AceObject]
		IxnelixControlTabDataCollection TabsData { get; }
		int TabCount { get; }
		void AddTab(bool select, object list, string caption);
		event TabChangeEventHandler TabAdded;
		void RemoveTab(int index);
		event TabChangeEventHandler TabRemoved;
		void CopyTab(int index);
		void PasteTab(int index);
		bool CanPasteTab();
		event TabChangeEventHandler TabCaptionChanged;
		int SelectedIndex { get; set; }
		event EventHandler SelectedIndexChanged;

		/// <summary>
		/// The default is RightTop, whose value is 7; the orientation enum has no member with value
		/// 0.
		/// </summary>
		[Saveable]
		[GlobalizedDisplayName("מיקום הלשוניות")]
		[DefaultValue(MultiTabIxnelixControlOrientation.RightTop)]
		[GlobalizedCategory("Properties")]
		MultiTabIxnelixControlOrientation Orientation { get; set; }
		event EventHandler OrientationChanged;
	}
}
