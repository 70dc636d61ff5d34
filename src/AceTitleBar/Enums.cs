/*
 * Shared enums and delegates for the title bar code. They cover button styles, item states, layout
 * and text edges, and visual styles. The CollectionChange delegate receives an index with its
 * value, while CollectionClear takes no arguments. OmitEdge has the four edges plus None; TextEdge
 * has only the four edges. PropogateName keeps its spelling as declared.
 */
namespace Solvelin.Ace.UI.AceTitleBar
{
	public enum ButtonStyle
	{
		PushButton,
		ToggleButton
	}

	/// <summary>
	/// Receives the affected position and its object.
	/// </summary>
	public delegate void CollectionChange(int index, object value);
	public delegate void CollectionClear();

	public enum DragFeedbackStyle
	{
		Outline,
		Solid,
		Diamonds,
		Squares
	}

	public enum ItemState
	{
		Normal,
		HotTrack,
		Pressed,
		Open
	}

	public enum LayoutDirection
	{
		Vertical,
		Horizontal
	}

	public enum OmitEdge
	{
		Top,
		Left,
		Bottom,
		Right,
		None
	}

	public enum PropogateName
	{
		Style,
		BackColor,
		ActiveColor,
		ActiveTextColor,
		InactiveTextColor,
		ResizeBarColor,
		ResizeBarVector,
		CaptionFont,
		TabControlFont,
		ZoneMinMax,
		PlainTabBorder,
		FloatingInTaskBar,
		FloatingTaskBarIcon,
		AllowSideCaptions,
		StubsShowAll,
		AllowResize
	}

	public enum TextEdge
	{
		Top,
		Left,
		Bottom,
		Right
	}

	public enum TitleButtonAlignment
	{
		Left,
		Right
	}

	public enum VisualStyle
	{
		Plain,
		Office2003,
		IDE2005
	}
}
