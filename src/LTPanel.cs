/*
 * A WinForms panel that hosts lightweight ILTControl children in its LTControls collection and
 * draws the ones without a window of their own. Adding, removing or clearing children reapplies
 * the panel's LightColor and LightBorderColor to every child and invalidates the panel; setting
 * either color does the same before raising its change event. Children are drawn first and base
 * painting follows. The ILTControl members forward to the inherited Panel members, and child
 * updates go to LTControl.OnLTControlUpdate with this panel as parent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	public class LTPanel : Panel, ILTControl, IDisposable
	{
		public LTPanel()
		{
			// Double buffering, with all painting done in WM_PAINT, reduces flicker when the panel
			// and its drawn children repaint after each Invalidate.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			
			m_LTControls = new LTControlsCollection(this);
			m_LTControls.ItemAdded += HandleControlsChange;
			m_LTControls.ItemRemoved += HandleControlsChange;
			m_LTControls.AfterClear += HandleControlsChange;
			this.DoubleClick += HandleDoubleClick;
		}
		
		void HandleDoubleClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Shared handler for add, remove and clear: new children receive the current colors
		/// immediately, and Invalidate redraws so added or removed windowless children show up or
		/// disappear.
		/// </summary>
		void HandleControlsChange(object sender, EventArgs e)
		{
			UpdateControlsLightColor();
			this.Invalidate();
		}
		
		LTControlsCollection m_LTControls;
		public LTControlsCollection LTControls {
			get { return m_LTControls;}
		}
		
		/// <summary>
		/// Runs only when disposed through IDisposable, such as a using block; calling Dispose on
		/// an LTPanel reference binds to Component.Dispose and leaves the handlers attached.
		/// </summary>
		void IDisposable.Dispose()
		{
			m_LTControls.ItemAdded -= HandleControlsChange;
			m_LTControls.ItemRemoved -= HandleControlsChange;
			m_LTControls.AfterClear -= HandleControlsChange;
			this.DoubleClick -= HandleDoubleClick;
			base.Dispose();
		}
		
		void ILTControl.OnPaint(PaintEventArgs e)
		{
			OnPaint(e);
		}
		
		/// <summary>
		/// Children are drawn before base.OnPaint, so handlers of the panel's Paint event draw over
		/// them; only visible windowless children meeting the clip rectangle are drawn, because
		/// real Controls paint in their own window.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			foreach (ILTControl c in LTControls) {
				if (e.ClipRectangle.IntersectsWith(c.Bounds) && c.Visible && !(c is Control))
					c.OnPaint(e);
			}
			base.OnPaint(e);
		}
		
		/// <summary>
		/// Every child's colors are overwritten, replacing any color a child set for itself on the
		/// next collection or color change.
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
				// Same value returns early, so neither the children nor LightColorChanged
				// subscribers are touched.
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
				// As with LightColor, an unchanged value skips both the child update and the
				// event.
				if (m_LightBorderColor == value)
					return;

				m_LightBorderColor = value;
				UpdateControlsLightColor();
				if (LightBorderColorChanged != null)
					LightBorderColorChanged(this, EventArgs.Empty);
			}
		}
		
		/*############## ILTControl ###################*/
		#region ILTControl
				
		event EventHandler ILTControl.BackColorChanged
		{
			add { BackColorChanged += value; }
			remove { BackColorChanged -= value; }
		}

		/// <summary>
		/// Forwards to Panel.BorderStyle, so setting it through the interface changes the border
		/// the panel draws.
		/// </summary>
		BorderStyle ILTControl.BorderStyle
		{
			get { return BorderStyle; }
			set { BorderStyle = value; }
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

		Point ILTControl.Location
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
			get { return Name; }
			set { Name = value; }
		}

		Padding ILTControl.Padding
		{
			get { return Padding; }
			set { Padding = value; }
		}

		/// <summary>
		/// Interface subscribers get the WinForms Control.ParentChanged, which fires when Parent
		/// changes, not LTParent.
		/// </summary>
		event EventHandler ILTControl.ParentChanged
		{
			add { base.ParentChanged += value; }
			remove { base.ParentChanged -= value; }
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
		/// A private event hiding Control.ParentChanged; it is raised on LTParent changes but only
		/// code inside this class can subscribe.
		/// </summary>
		private event EventHandler ParentChanged;
		protected void OnParentChanged()
		{
			if (ParentChanged != null)
				ParentChanged(this, EventArgs.Empty);
		}
		
		ILTControl m_LTParent;
		public ILTControl LTParent
		{
			get { return m_LTParent; }
			set {
				// Assigning the current parent again returns without raising ParentChanged.
				if (m_LTParent == value)
					return;

				OnParentChanged();
				m_LTParent = value;
			}
		}

		/// <summary>
		/// The whole client rectangle widened to RectangleF; the panel's Padding is not subtracted.
		/// </summary>
		public RectangleF TextBounds {
			get { return ClientRectangle; }
		}

		/// <summary>
		/// Passes the reporting child c and this panel as its parent to the shared static handler.
		/// </summary>
		void ILTControl.OnLTControlUpdate(ILTControl c, bool fullUpdate)
		{
			LTControl.OnLTControlUpdate(c, this, fullUpdate);
		}
		#endregion
	}
}
