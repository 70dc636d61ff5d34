/*
 * Contract for a lightweight control that has no window handle. Most appearance and layout
 * properties are paired with change events. LTParent and LTControls link controls into a tree. The
 * container calls OnPaint with its own PaintEventArgs. The interface is disposable, so owners must
 * dispose it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A lightweight control drawn by its container.
	/// </summary>
	public interface ILTControl : IDisposable
	{
		Color BackColor { get; set; }
		event EventHandler BackColorChanged;
		BorderStyle BorderStyle { get; set; }
		/// <summary>
		/// Bounds is read-only; position and size change through Location, Size, Left, Top, Width
		/// and Height.
		/// </summary>
		Rectangle Bounds { get; }
		Font Font { get; set; }
		event EventHandler FontChanged;
		Color ForeColor { get; set; }
		event EventHandler ForeColorChanged;
		Color LightColor { get; set; }
		event EventHandler LightColorChanged;
		Color LightBorderColor { get; set; }
		event EventHandler LightBorderColorChanged;
		int Height { get; set; }
		int Left { get; set; }
		Point Location { get; set; }
		event EventHandler LocationChanged;
		string Name { get; set; }
		void OnPaint(PaintEventArgs e);
		Padding Padding { get; set; }
		event EventHandler ParentChanged;
		ILTControl LTParent { get; set; }
		LTControlsCollection LTControls { get; }
		event EventHandler Resize;
		Size Size { get; set; }
		int TabIndex { get; set; }
		string Text { get; set; }
		RectangleF TextBounds { get; }
		event EventHandler TextChanged;
		int Top { get; set; }
		bool Visible { get; set; }
		event EventHandler VisibleChanged;
		int Width { get; set; }
		/// <summary>
		/// Lets a child report a change, with a flag that separates a full update from a partial
		/// one.
		/// </summary>
		void OnLTControlUpdate(ILTControl c, bool fullUpdate);
		Point PointToScreen(Point p);
	}
}
