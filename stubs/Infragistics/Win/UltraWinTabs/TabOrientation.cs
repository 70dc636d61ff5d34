// Stand-in for the Infragistics tab strip types (TabOrientation, TabMoved) used by the tab control stand-in over WinForms TabControl.
using System;
using Infragistics.Win.UltraWinTabControl;

namespace Infragistics.Win.UltraWinTabs
{
	/// <summary>
	/// Side of the tab strip, then where the tabs start on it. The values match src's MultiTabIxnelixControlOrientation.
	/// </summary>
	public enum TabOrientation
	{
		Default = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomLeft = 3,
		BottomRight = 4,
		LeftTop = 5,
		LeftBottom = 6,
		RightTop = 7,
		RightBottom = 8
	}

	public delegate void TabMovedEventHandler(object sender, TabMovedEventArgs e);

	public class TabMovedEventArgs : EventArgs
	{
		public TabMovedEventArgs(UltraTab tab)
		{
			Tab = tab;
		}

		/// <summary>The tab that was moved, already at its new place.</summary>
		public UltraTab Tab { get; }
	}
}
