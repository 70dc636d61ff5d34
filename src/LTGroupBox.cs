/*
 * A WinForms group box that also holds lightweight ILTControl children in its LTControls
 * collection. Whenever that collection gains, loses or clears items, the box pushes its LightColor
 * and LightBorderColor onto every child and repaints. Setting either color pushes it the same way
 * before raising that color's change event. Painting draws the group box frame first, then each
 * visible child that is not itself a Control and whose bounds meet the clip rectangle, onto the
 * same Graphics. The ILTControl members mostly forward to the inherited Control members.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	public class LTGroupBox : GroupBox, ILTControl, IDisposable
	{
		public LTGroupBox()
		{
			// Double buffering, with all painting done in WM_PAINT, reduces flicker when the box
			// and its drawn children repaint after each Invalidate.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			
			// The collection gets this box as its owner; the three handlers are detached again in
			// IDisposable.Dispose.
			m_LTControls = new LTControlsCollection(this);
			m_LTControls.ItemAdded += HandleControlsChange;
			m_LTControls.ItemRemoved += HandleControlsChange;
			m_LTControls.AfterClear += HandleControlsChange;
		}
		
		/// <summary>
		/// Shared handler for add, remove and clear: a new child takes the current colors at once,
		/// and Invalidate makes added or removed windowless children appear or vanish on the next
		/// paint.
		/// </summary>
		void HandleControlsChange(object sender, EventArgs e)
		{
			UpdateControlsLightColor();
			this.Invalidate();
		}
		
		BorderStyle m_BorderStyle;
		public BorderStyle BorderStyle
		{
			get { return m_BorderStyle; }
			set { m_BorderStyle = value; }
		}
		
		/// <summary>
		/// Overwrites both colors on every child, so a color a child set for itself is replaced by
		/// the box's value on the next collection or color change.
		/// </summary>
		void UpdateControlsLightColor()
		{
			foreach(ILTControl c in m_LTControls) {
				c.LightColor = m_LightColor;
				c.LightBorderColor = m_LightBorderColor;
			}
		}
		
		public event EventHandler LightColorChanged;
		Color m_LightColor = Color.Transparent;
		public Color LightColor
		{
			get { return m_LightColor; }
			set {
				// Equal values return early, so assigning the same color neither touches the
				// children nor raises LightColorChanged.
				if (m_LightColor == value)
					return;

				m_LightColor = value;
				UpdateControlsLightColor();
				if (LightColorChanged != null)
					LightColorChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler LightBorderColorChanged;
		Color m_LightBorderColor = Color.Transparent;
		public Color LightBorderColor
		{
			get { return m_LightBorderColor; }
			set {
				if (m_LightBorderColor == value)
					return;

				m_LightBorderColor = value;
				UpdateControlsLightColor();
				if (LightBorderColorChanged != null)
					LightBorderColorChanged(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Lets a containing LT control paint this box through the interface; it runs the full
		/// override, frame and children.
		/// </summary>
		void ILTControl.OnPaint(PaintEventArgs e)
		{
			OnPaint(e);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			foreach (ILTControl c in LTControls) {
				// Real Controls paint in their own window, so only windowless children are drawn
				// here; a child at (200,0,50,20) is skipped when only (0,0,100,100) is being
				// repainted.
				if (e.ClipRectangle.IntersectsWith(c.Bounds) && c.Visible && !(c is Control)) {
					c.OnPaint(e);
				}
			}
		}
		
		/// <summary>
		/// The whole client rectangle, caption area included, widened to RectangleF.
		/// </summary>
		public RectangleF TextBounds {
			get { return ClientRectangle; }
		}

		/*############## ILTControl ###################*/
		#region ILTControl
		
		event EventHandler ILTControl.BackColorChanged
		{
			add { BackColorChanged += value; }
			remove { BackColorChanged -= value; }
		}

		event EventHandler ILTControl.FontChanged
		{
			add { FontChanged += value; }
			remove { FontChanged -= value; }
		}

		int ILTControl.Height
		{
			get { return Height; }
			set { Height = value; }
		}

		int ILTControl.Left
		{
			get { return Left; }
			set { Left = value; }
		}

		System.Drawing.Point ILTControl.Location
		{
			get { return Location; }
			set { Location = value; }
		}

		event EventHandler ILTControl.LocationChanged
		{
			add { LocationChanged += value; }
			remove { LocationChanged -= value; }
		}

		event EventHandler ILTControl.ForeColorChanged
		{
			add { ForeColorChanged += value; }
			remove { ForeColorChanged -= value; }
		}

		string ILTControl.Name
		{
			get { return base.Name; }
			set { base.Name = value; }
		}

		Padding ILTControl.Padding
		{
			get { return base.Padding; }
			set { base.Padding = value; }
		}

		event EventHandler ILTControl.Resize
		{
			add { Resize += value; }
			remove { Resize -= value; }
		}

		Size ILTControl.Size
		{
			get { return Size; }
			set { Size = value; }
		}

		int ILTControl.TabIndex
		{
			get { return TabIndex; }
			set { TabIndex = value; }
		}

		event EventHandler ILTControl.TextChanged
		{
			add { TextChanged += value; }
			remove { TextChanged -= value; }
		}

		int ILTControl.Top
		{
			get { return Top; }
			set { Top = value; }
		}

		bool ILTControl.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		event EventHandler ILTControl.VisibleChanged
		{
			add { VisibleChanged += value; }
			remove { VisibleChanged -= value; }
		}

		int ILTControl.Width
		{
			get { return Width; }
			set { Width = value; }
		}
		
		Point ILTControl.PointToScreen(Point a) {
			return PointToScreen(a);
		}
		
		/// <summary>
		/// This event hides Control.ParentChanged and fires on LTParent changes, not on changes of
		/// the WinForms Parent.
		/// </summary>
		public event EventHandler ParentChanged;
		protected void OnParentChanged()
		{
			if (ParentChanged != null)
				ParentChanged(this, EventArgs.Empty);
		}
		
		ILTControl m_Parent;
		public ILTControl LTParent
		{
			get { return m_Parent; }
			set {
				// Assigning the current parent again returns without raising ParentChanged.
				if (m_Parent == value)
					return;

				m_Parent = value;
				OnParentChanged();
			}
		}
		
		LTControlsCollection m_LTControls;
		public LTControlsCollection LTControls {
			get { return m_LTControls;}
		}

		/// <summary>
		/// Reports this box to its lightweight parent; with no LTParent the call does nothing.
		/// </summary>
		public void UpdateParent(bool fullUpdate)
		{
			var t = LTParent;
			if (t != null)
				t.OnLTControlUpdate(this, fullUpdate);
		}
		
		public void OnLTControlUpdate(ILTControl c, bool fullUpdate)
		{
			LTControl.OnLTControlUpdate(this, LTParent, fullUpdate);
		}
		
		#endregion

		#region IDisposable interface
		/// <summary>
		/// Runs only when disposed through IDisposable, as in a using block; a direct Dispose call
		/// on an LTGroupBox reference binds to Component.Dispose and skips detaching the handlers.
		/// </summary>
		void IDisposable.Dispose()
		{
			m_LTControls.ItemAdded -= HandleControlsChange;
			m_LTControls.ItemRemoved -= HandleControlsChange;
			m_LTControls.AfterClear -= HandleControlsChange;
			base.Dispose();
		}
		#endregion
	}
}
