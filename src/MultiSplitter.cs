/*
 * Hosts child panels of one configurable type as non-overlapping rectangles inside this panel,
 * separated by bars of odd pixel width, and lets the user drag bars, split panels and remove
 * panels with the mouse. Mouse handlers switch between pull, split and remove modes and share drag
 * state kept in fields. RoundToGrid, CalcPullSize and AdjustSize work out which bar segment moves
 * and by how much. On resize, bar positions are rescaled from the saved oldSize. Layout is saved
 * to and loaded from XML, and the children are rebuilt through the IxnelixPanelCollection
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Solvelin.Ace.UI;
using System.Collections;


namespace Solvelin.Ace.UI {
	/// <summary>
	/// Summary description for MultiSplitter.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[SaveAsElement()]
	[AceObjectImage("Solvelin.Ace.UI.Resources.acesplitterv.png;Ixnelix")]
	public class MultiSplitter: IxnelixSplitterPanel, Solvelin.Ace.IIxnelixObject, ISaveable, ICloneable {

		/// <summary>
		/// Hint bar shown during a drag. It is added to Controls only on first use, and Children
		/// skips it because its type is not childType.
		/// </summary>
		SplitLine m_SplitLine;

		/// <summary>
		/// Half the bar width. The real bar is barw = 2*barw2+1 pixels, so it is always odd: barw2
		/// 2 gives 5, barw2 1 gives 3.
		/// </summary>
		int barw2 = 2;
		/// <summary>
		/// Pixels taken by the border, set in InitializeComponent: FixedSingle 2, Fixed3D 4,
		/// otherwise 0.
		/// </summary>
		int borderw;
		/// <summary>
		/// No split, pull or removal may leave a panel smaller than this in the moved direction.
		/// </summary>
		int minWidthHeight = 50;
		/// <summary>
		/// While true, OnSizeChanged leaves children and oldSize untouched.
		/// </summary>
		bool m_IgnoreResize = false;
		/// <summary>
		/// Size that rescaling starts from. It is updated only after OnSizeChanged passes its
		/// guards, and is saved as RestoreSize.
		/// </summary>
		Size oldSize;

		/// <summary>
		/// At most one of removeMode and splitMode is set by SetRemoveMode and SetSplitMode;
		/// MouseUp and Escape clear them.
		/// </summary>
		bool removeMode;
		bool splitMode;
		bool modeHorz;
		/// <summary>
		/// True while a bar is being dragged, from MouseDown on a bar until MouseUp.
		/// </summary>
		bool pullMode;
		/// <summary>
		/// dragFrom is the press point snapped to the bar center. m_OldMouseDownPoint lets MouseUp
		/// tell a click from a drag.
		/// </summary>
		Point dragFrom, m_OldMouseDownPoint;
		/// <summary>
		/// Endpoints of the hint bar. Point.Empty makes DrawHintLine draw nothing.
		/// </summary>
		Point prev1, prev2;
		/// <summary>
		/// Children match this type exactly, so subclasses of it are not treated as panels.
		/// </summary>
		Type childType = typeof(IxnelixSplitterPanel);

		/// <summary>
		/// Replays the last mouse move while a modifier key changes, so pressing Shift updates the
		/// hint without moving the mouse.
		/// </summary>
		Timer repeatMouseMove = new Timer();
		MouseEventArgs prevMouseEventArgs;
		Keys oldModifiers;

		Color[] colors = new Color[] { Color.Wheat, Color.Red, Color.Purple,
			Color.Pink, Color.RosyBrown, Color.Salmon, Color.Sienna, Color.SkyBlue,
			Color.SlateBlue, Color.SpringGreen, Color.YellowGreen, Color.Violet, Color.Wheat, Color.Tan, Color.SeaGreen, Color.RoyalBlue
			};

		/// <summary>
		/// At construction the control holds one child, created by InitializeComponent, and it
		/// subscribes to application skin and layout events that Dispose later removes.
		/// </summary>
		public MultiSplitter() {
			this.SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				 | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer,
				true);


			// Runs while barw2 still has its field value 2, so the first child is inset by a
			// 5-pixel barw.
			InitializeComponent();

			AllowDrop = false;
			var sbw = IxnelixGui.Application.Options.SplitterBarWidth;
			// Normal bars are 5 pixels and Thin bars are 3.
			BarWidth = 5;
			if (sbw == Solvelin.Ace.UI.SplitterBarWidth.Thin)
				BarWidth = 3;
			m_SplitLine = new SplitLine();
			m_SplitLine.Visible = false;
			new MouseEventsDispatcher(m_SplitLine, this, MouseEventsDispatcher.Events.All);

			IxnelixGui.Application.CurrentSkinChanged += HandleCurrentSkinChanged;
			IxnelixGui.Application.AceApplicationEvent += HandleApplicationEvent;
			ApplySkin();
			this.ControlRemoved += MultiSplitter_ControlRemoved;
		}

		/// <summary>
		/// When the last remaining panel is empty, its new-controls panel is hidden. The getter
		/// returns null when Controls is empty, so that case is skipped.
		/// </summary>
		void MultiSplitter_ControlRemoved(object sender, ControlEventArgs e) {
			if (IxnelixPanelCollection != null && IxnelixPanelCollection.Count == 1) {
				var c = IxnelixPanelCollection[0];
				if (c.Status == IxnelixSplitterPanel.PanelStatus.Empty) {
					 c.HideNewControlsPanel();

				}
			}

		}


		/// <param name="id"></param>
		/// <returns>panel from id</returns>
		public IxnelixSplitterPanel GetPanelById(string id) {
			// Searches this panel and its direct children only, and returns null when nothing
			// matches.
			if (Id == id)
				return this;
			foreach (Control c in this.Children) {
				var p = c as IxnelixSplitterPanel;
				if (p != null && p.Id == id) {
					return p;
				}
			}

			return null;
		}

		
		/// <summary>
		/// Yields this panel first if it is empty, then every empty direct child.
		/// </summary>
		public IEnumerator<IxnelixSplitterPanel> GetEmptyPanelsEnumerator() {
			var p = this;
			if (p.Status == IxnelixSplitterPanel.PanelStatus.Empty) {
				yield return p;
			}
			foreach (var w in this.Children) {
				var panel = w as IxnelixSplitterPanel;
				if (panel.Status == IxnelixSplitterPanel.PanelStatus.Empty) {
					yield return panel;
				}
			}
		}

		/// <summary>
		/// After a layout loads, the bar width is re-read from the options and children are shifted
		/// by the change. Resize handling is then switched back on and the control fills its
		/// parent.
		/// </summary>
		void HandleApplicationEvent(object sender, AceApplicationEventArgs e) {
			if (e.EventType == AceApplicationEventType.LayoutLoaded) {
				int b = 5;
				var sbw = IxnelixGui.Application.Options.SplitterBarWidth;
				if (sbw == Solvelin.Ace.UI.SplitterBarWidth.Thin) {
					b = 3;
				}
				// Going from Normal to Thin gives delta = 3 - 5 = -2.
				int delta = b - BarWidth;
				BarWidth = b;
				AdjustChilds(delta);

				m_IgnoreResize = false;
				this.Dock = System.Windows.Forms.DockStyle.Fill;
			}
		}



		void HandleCurrentSkinChanged(object sender, EventArgs e) {
			ApplySkin();
		}



		/// <summary>
		/// Same re-layout as after a layout load, but with a width chosen by the caller.
		/// </summary>
		public void SetBarWidth(Solvelin.Ace.UI.SplitterBarWidth sbw) {
			int a = 5;
			if (sbw == Solvelin.Ace.UI.SplitterBarWidth.Thin) {
				a = 3;
			}
			int delta = a - BarWidth;
			BarWidth = a;
			AdjustChilds(delta);

		}


		/// <summary>
		/// Moves each child edge when the bar width changes by delta. Interior edges, which share a
		/// bar with a neighbour, move by delta/2, and edges within minWidthHeight of the outer
		/// border move by the full delta. With delta -2, a left edge at 5 becomes 3 and an interior
		/// top at 200 becomes 199.
		/// </summary>
		void AdjustChilds(int delta) {
			if (delta == 0) return;

			foreach (Control w in this.Children) {

				var x = w.Left;
				if (w.Left >= minWidthHeight)
					x = w.Left + delta / 2;
				else
					x = w.Left + delta;

				var r2x = w.Right;
				if (w.Right <= this.Width - minWidthHeight)
					r2x = w.Right - delta / 2;
				else
					r2x = w.Right - delta;


				var y = w.Top;
				if (w.Top >= minWidthHeight)
					y = w.Top + delta / 2;
				else
					y = w.Top + delta;

				var i = w.Bottom;
				if (w.Bottom <= this.Height - minWidthHeight)
					i = w.Bottom - delta / 2;
				else
					i = w.Bottom - delta;


				var b = new Rectangle(x, y, r2x - x, i - y);
				w.Bounds = b;


			}

		}

		/// <summary>
		/// The hatch style is optional. Without it, the split line keeps its current hatch colors.
		/// </summary>
		private void ApplySkin() {
			DrawStyle drawStyle = IxnelixGui.Application.GetDrawStyle("SplitterPanelBorder");
			BackColor = drawStyle.BackColor;
			ForeColor = drawStyle.ForeColor;

			var ds = IxnelixGui.Application.GetDrawStyle("SplitterPanelLineHatch");
			if (ds != null) {
				m_SplitLine.BackHatchColor = ds.BackColor;
				m_SplitLine.ForeHatchColor = ds.ForeColor;
			}

		}

		[GlobalizedDisplayName("אוסף תכנים")]
		[Saveable()]
		[AceObject()]

		public IxnelixPanelCollection IxnelixPanelCollection {
			// Builds a new snapshot of the children on every read, so changing the returned
			// collection does not change the layout. Returns null when there are no controls at
			// all.
			get {
				if (Controls.Count == 0)
					return null;
				var co = new IxnelixPanelCollection();
				foreach (var w in this.Children) {
					var c = w as IxnelixSplitterPanel;
					co.Add(c);
				}
				return co;
			}

			// Disposes every existing control before adding the given panels with their own
			// bounds.
			set {
				ClearControls();
				foreach (var c in value) {
					this.Controls.Add(c);
				}

			}
		}

		void ClearControls() {
			// Copies the controls to an array first, because disposing a child removes it from
			// Controls during the loop.
			var cs = new Control[this.Controls.Count];
			this.Controls.CopyTo(cs, 0);
			foreach (var c in cs) {
				c.Dispose();
			}
			this.Controls.Clear();
		}

		/// <summary>
		/// Wires the mouse handlers, works out borderw, and creates one child covering the inner
		/// area inset by barw on every side.
		/// </summary>
		void InitializeComponent() {
			this.SuspendLayout();
			// 
			// MultiSplitter
			// 
			this.Name = "MultiSplitter";
			this.MouseLeave += MultiSplitter_MouseLeave;
			this.MouseMove += MultiSplitter_MouseMove;
			this.MouseDown += MultiSplitter_MouseDown;
			this.MouseUp += MultiSplitter_MouseUp;
			this.VisibleChanged += MultiSplitter_VisibleChanged;

			if (this.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
				borderw = 2;
			if (this.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
				borderw = 4;

			CreateChild(new Rectangle(barw, barw, InWidth - 2 * (barw), InHeight - 2 * (barw)));

			this.ResumeLayout(false);
		}

		public Type SplitChildType {
			get { return childType; }
			set { childType = value; }
		}

		/// <summary>
		/// Lazily enumerates the controls whose runtime type equals childType.
		/// </summary>
		public IEnumerable Children {
			get {
				foreach (Control w in this.Controls) {
					if (w.GetType() == childType)
						yield return w;
				}
			}
		}

		public Control CreateChild(Rectangle r) {
			// childType needs a parameterless constructor and must derive from Control, otherwise
			// child is null.
			var child = Activator.CreateInstance(childType) as Control;
			child.Bounds = r;
			this.Controls.Add(child);
			return child;
		}



		/// <summary>
		/// Only a childType panel with a CanDelete property set to true may be removed; a missing
		/// property means false.
		/// </summary>
		public bool CanRemove(Control w) {
			if (w == null)
				return false;
			if (w.GetType() != childType)
				return false;
			var property = w.GetType().GetProperty("CanDelete");
			if (property == null)
				return false;
			return (bool)property.GetValue(w, null);
		}

		[Saveable()]
		public int BarWidth {
			// Returns the odd real width. The setter halves its value, so setting 4 reads back as
			// 5 and setting 1 reads back as 3.
			get {
				return barw;
			}

			set {
				barw2 = Math.Max(1, value / 2);
			}
		}

		public int MinSplitSize {
			get {
				return minWidthHeight;
			}

			// Values below 20 are raised to 20.
			set {
				minWidthHeight = Math.Max(20, value);
			}

		}

		int barw {
			get {
				return barw2 * 2 + 1;
			}
		}


		/// <summary>
		/// Client width minus the border. Children span barw to InWidth - barw.
		/// </summary>
		int InWidth {
			get {
				return Width - borderw;
			}

		}

		int InHeight {
			get {
				return Height - borderw;
			}

		}

		void MultiSplitter_VisibleChanged(object sender, EventArgs e) {
			// Re-shows the children, which OnSizeChanged and AdjustSize hide while they work.
			if (!Visible) return;
			foreach (IxnelixSplitterPanel c in this.Children) {
				c.Visible = true;
			}
		}

		internal bool IgnoreResize {
			get { return m_IgnoreResize; }
			set { m_IgnoreResize = value; }
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// Skips rescaling while disposing, when the application bar is gone, while resizing is
			// suppressed, or at zero size.
			if (this.IsDisposed || this.Disposing)
				return;

			var bar = IxnelixGui.Application.AceBar;
			if (bar == null || bar.IsDisposed || bar.Disposing)
				return;
			if (m_IgnoreResize)
				return;
			if (Height == 0 && Width == 0)
				return;
			if (this.Controls.Count == 1)
				this.Controls[0].Bounds = new Rectangle(barw, barw, InWidth - 2 * (barw), InHeight - 2 * (barw));
			else if (this.Controls.Count > 1) {
				// Children are hidden while horizontal bars are rescaled by height and then
				// vertical bars by width.
				foreach (IxnelixSplitterPanel c in this.Children) {
					c.Visible = false;
				}
				ApplySplitterWinSizeChanged(true, oldSize.Height - borderw, Height - borderw);
				ApplySplitterWinSizeChanged(false, oldSize.Width - borderw, Width - borderw);
				foreach (IxnelixSplitterPanel c in this.Children) {
					c.Visible = this.Visible;
				}
			}
			oldSize = this.Size;
		}

		/// <summary>
		/// Scales each bar position by to/from. Every line is moved with a forced, full-range
		/// AdjustSize, and the outermost edge is pinned to the new border.
		/// </summary>
		void ApplySplitterWinSizeChanged(bool isHorz, int from, int to) {
			if (from == to || to < 0) return;
			double factor = (double)to / (double)from;

			SortedList<int, int> points = new SortedList<int, int>();
			foreach (Control w in this.Children) {
				int key = isHorz ? w.Bottom + barw2 : w.Right + barw2;
				if (factor > 1)
					key = -key;
				// Midpoint of the last panel on that line across the other axis. It only fills the
				// other coordinate of the point.
				points[key] = isHorz ? w.Left + w.Width / 2 : w.Top + w.Height / 2;
			}
			foreach (var item in points) {
				int p1 = item.Value;
				int _p2 = Math.Abs(item.Key);
				var _p = new Point(p1, _p2);
				if (!isHorz) {
					_p.X = _p2;
					_p.Y = p1;
				}
				int _p3 = (int)(0.5 + _p2 * factor);
				// With from 400 and barw 5, the bottom panel edge 395 gives key 397, which is at
				// least 395, so it goes to to - 3 and the panel ends at to - barw.
				if (_p2 >= from - barw) {
					_p3 = to - barw2 - 1;
				}
				Point _p4 = _p;
				if (isHorz)
					_p4.Y = _p3;
				else
					_p4.X = _p3;

				AdjustSize(isHorz, _p, _p4, true, true);
			}
		}

		/// <summary>
		/// Clamps p into bounds, with Right and Bottom included.
		/// </summary>
		Point CheckLimits(Rectangle bounds, Point p) {
			Point t = p;
			t.X = p.X > bounds.Left ? p.X : bounds.Left;
			t.Y = p.Y > bounds.Top ? p.Y : bounds.Top;
			t.X = t.X < bounds.Right ? t.X : bounds.Right;
			t.Y = t.Y < bounds.Bottom ? t.Y : bounds.Bottom;
			return t;
		}

		/// <summary>
		/// Shows the split line as a bar 2*barw2 thick from p1 to p2, centered on the drag line and
		/// clamped to the display rectangle.
		/// </summary>
		void DrawHintLine(bool isHorz, Point p1, Point p2) {
			// Point.IsEmpty is also true at (0,0), so no hint is drawn from the origin.
			if (p1.IsEmpty || p2.IsEmpty)
				return;

			Rectangle rect = this.DisplayRectangle;
			Point _p1 = p1;
			Point _p2 = p2;
			int w = 0;
			int h = 0;

			if (isHorz) {
				// Orders the endpoints so the width comes out positive.
				if (p2.X < p1.X) {
					_p1 = p2; _p2 = p1;
				}
				_p1.Offset(0, -barw2);
				_p2.Offset(-barw2, barw2);
				w = _p2.X - _p1.X + 1;
				h = 2 * barw2;
			}
			else {
				if (p2.Y < p1.Y) {
					_p1 = p2; _p2 = p1;
				}
				_p1.Offset(-barw2, 0);
				_p2.Offset(barw2, -barw2);
				w = 2 * barw2;
				h = _p2.Y - _p1.Y + 1;
			}
			_p1 = CheckLimits(rect, _p1);
			_p2 = CheckLimits(rect, _p2);
			if (!this.Controls.Contains(m_SplitLine)) {
				this.Controls.Add(m_SplitLine);
			}
			m_SplitLine.Size = new Size(w, h);
			// Once visible, the line gets a Destination rather than a new Location.
			if (m_SplitLine.Visible) {
				m_SplitLine.Destination = _p1;
			}
			else {
				m_SplitLine.Location = _p1;
				m_SplitLine.Visible = true;
				m_SplitLine.BringToFront();
			}
		}

		/// <summary>
		/// True when both axes differ by less than barw.
		/// </summary>
		bool IsNear(Point p1, Point p2) {
			if (Math.Abs(p1.X - p2.X) < barw && Math.Abs(p1.Y - p2.Y) < barw) {
				return true;
			}
			return false;

		}
		void MultiSplitter_MouseUp(object sender, MouseEventArgs e) {
			m_SplitLine.Visible = false;
			repeatMouseMove.Stop();

			// A press and release within barw of each other counts as a click. It ends every mode
			// without splitting, removing or pulling.
			if (IsNear(m_OldMouseDownPoint, e.Location)) {
				Capture = false;
				removeMode = false;
				splitMode = false;
				pullMode = false;
				prev1 = prev2 = dragFrom = Point.Empty;
				Cursor = Cursors.Default;
				return;
			}


			// The cursor set by MouseMove marks whether the release is over a panel: No and
			// Default mean it is not.
			if (removeMode) {
				Capture = false;
				if (Cursor != Cursors.No && Cursor != Cursors.Default)
					RemoveChild(e.Location);
				Cursor = Cursors.Default;
				removeMode = false;
			}

			if (splitMode) {
				Capture = false;
				if (Cursor != Cursors.No && Cursor != Cursors.Default)
					SplitChild(e.Location, modeHorz);
				splitMode = false;
			}

			if (pullMode) {
				// The right button or Shift alone pulls across the whole width instead of only the
				// connected segment.
				bool pullToMaximum = e.Button == MouseButtons.Right ||
									System.Windows.Forms.Control.ModifierKeys == Keys.Shift;
				Point p = CheckLimits(this.Bounds, e.Location);
				// Snaps to a nearby edge but ignores edges near dragFrom, so the bar does not fall
				// back to where it started.
				Point to = RoundToGrid(modeHorz, p, dragFrom);
				// A drag starting in the outer margin creates a panel instead of moving a bar.
				if (modeHorz && (dragFrom.Y < barw
								|| dragFrom.Y >= InHeight - barw))
					ApplyPullEdges(pullToMaximum, to);
				else
					if (!modeHorz && (dragFrom.X < barw
								|| dragFrom.X >= InWidth - barw))
						ApplyPullEdges(pullToMaximum, to);
					else
						AdjustSize(modeHorz, dragFrom, to,
							pullToMaximum, false);
			}

			// Pull state is always cleared on release.
			this.Cursor = Cursors.Default;
			this.Capture = false;
			pullMode = false;
			prev1 = prev2 = dragFrom = Point.Empty;
		}

		/// <summary>
		/// Handles a drag from the outer margin. A plain pull splits the panel under t. A maximum
		/// pull rescales every panel and adds one full-length panel on that side.
		/// </summary>
		void ApplyPullEdges(bool maxPull, Point t) {
			if (!maxPull) {
				SplitChild(t, modeHorz);
				return;
			}
			if (modeHorz) {
				// Pulls that would leave the new panel under minWidthHeight are ignored.
				if (t.Y < minWidthHeight) return;
			}
			else {
				if (t.X < minWidthHeight) return;
			}
			int maxSide = modeHorz ? InHeight : InWidth;

			if (dragFrom.Y < barw || dragFrom.X < barw) {
				//add panel before
				int pt = modeHorz ? t.Y : t.X;
				// With barw 5, barw2 2, InHeight 400 and t.Y 100: h = 92. Content rescales to 308
				// and shifts down 92. The new panel spans 5 to 92 and the old top moves to 97.
				int h = pt - barw2 - barw - 1;
				ApplySplitterWinSizeChanged(modeHorz, maxSide, maxSide - h);
				foreach (Control w in this.Children) {
					if (modeHorz)
						w.Top += h;
					else
						w.Left += h;
				}
				Rectangle r = modeHorz ?
					new Rectangle(barw, barw, InWidth - barw * 2, h - barw) :
					new Rectangle(barw, barw, h - barw, InHeight - barw * 2);
				this.CreateChild(r);
			}
			else {
				//add panel after
				int pt = modeHorz ? t.Y + barw2 + 1 : t.X + barw2 + 1;
				// With t.Y 300: pt = 303. Rescaling to 303 puts the old bottom at 298, and the new
				// panel fills 303 to 395.
				ApplySplitterWinSizeChanged(modeHorz, maxSide, pt);
				Rectangle r = modeHorz ?
					new Rectangle(barw, pt, InWidth - barw * 2, InHeight - barw - pt) :
					new Rectangle(pt, barw, InWidth - barw - pt, InHeight - barw * 2);
				this.CreateChild(r);
			}
		}

		void MultiSplitter_MouseDown(object sender, MouseEventArgs e) {
			// In split or remove mode a press only records its point, and MouseUp acts on it.
			if (!IxnelixGui.AllowSplitters) return;
			m_OldMouseDownPoint = new Point(e.X, e.Y);
			if (splitMode || removeMode)
				return;
			pullMode = CursorPullMode(e.Location, out modeHorz);
			if (pullMode) {
				// Snaps the press to the center of the bar under it, so later moves are measured
				// from the bar line.
				dragFrom = RoundToGrid(modeHorz, e.Location);
				Cursor = modeHorz ? Cursors.HSplit : Cursors.VSplit;
				Capture = true;
				CalcPoints(e);
				DrawHintLine(modeHorz, prev1, prev2);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// Escape stops split and remove modes but not an active pull. The key still goes to
			// the base class.
			if (keyData == Keys.Escape) {
				repeatMouseMove.Stop();
				Capture = false;
				Cursor = Cursors.Default;
				splitMode = false;
				removeMode = false;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		void RepeatMouseMove(object sender, EventArgs ev) {
			// The replay fires only when the modifier set differs from the last real move.
			if (oldModifiers != System.Windows.Forms.Control.ModifierKeys) {
				MultiSplitter_MouseMove(sender, prevMouseEventArgs);
			}
		}

		/// <summary>
		/// Works out the hint endpoints. A maximum pull spans the whole client edge; otherwise the
		/// span is the connected bar segment from CalcPullSize at the current mouse position.
		/// </summary>
		void CalcPoints(MouseEventArgs e) {
			int x1, x2;
			bool pullToMaximum = e.Button == MouseButtons.Right ||
									System.Windows.Forms.Control.ModifierKeys == Keys.Shift;
			if (pullToMaximum) {
				if (modeHorz) {
					x1 = this.ClientRectangle.Left;
					x2 = this.ClientRectangle.Right - 1;
				}
				else {
					x1 = this.ClientRectangle.Top;
					x2 = this.ClientRectangle.Bottom - 1;
				}
			}
			else
				CalcPullSize(modeHorz, dragFrom, e.Location, out x1, out x2);

			if (modeHorz) {
				prev1 = new Point(x1, e.Y);
				prev2 = new Point(x2, e.Y);
			}
			else {
				prev1 = new Point(e.X, x1);
				prev2 = new Point(e.X, x2);
			}
		}
		void MultiSplitter_MouseMove(object sender, MouseEventArgs e) {
			if (!IxnelixGui.AllowSplitters) return;
			// Every move restarts the 200 ms replay timer.
			prevMouseEventArgs = e;
			repeatMouseMove.Interval = 200;
			repeatMouseMove.Start();
			// Removing before adding keeps exactly one Tick handler on the timer.
			repeatMouseMove.Tick -= RepeatMouseMove;
			repeatMouseMove.Tick += RepeatMouseMove;
			oldModifiers = System.Windows.Forms.Control.ModifierKeys;

			// Sets the cursor that MouseUp later checks: the split cursor or Hand over a panel, No
			// over bars, Default outside.
			if (splitMode || removeMode) {
				foreach (Control w in this.Children) {
					var r = w.Bounds;
					if (r.Contains(e.Location)) {
						if (splitMode) {
							Cursor = IxnelixMesh.GetCursor(modeHorz);
						}
						if (removeMode) {
							Cursor = Cursors.Hand;
						}
						return;
					}
				}
				if (this.Bounds.Contains(e.Location)) {
					this.Cursor = Cursors.No;
				}
				else
					Cursor = Cursors.Default;
				return;
			}


			if (pullMode) {
				CalcPoints(e);
				DrawHintLine(modeHorz, prev1, prev2);
				return;
			}


			bool isHorz;
			// With no mode active, the cursor only shows whether a bar is under the mouse.
			if (CursorPullMode(e.Location, out isHorz)) {
				Cursor = isHorz ? Cursors.HSplit : Cursors.VSplit;
				return;
			}

			Cursor = Cursors.Default;

		}

		void MultiSplitter_MouseLeave(object sender, EventArgs e) {
			repeatMouseMove.Stop();
			// In split or pull mode the mouse is captured, so the cursor is kept when it leaves.
			if (splitMode) {
				return;
			}
			if (pullMode) {
				return;
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Counts child edges within barw of p. Top and bottom edges count as horizontal and left
		/// and right edges as vertical, each only inside the child's span on the other axis.
		/// </summary>
		bool CursorPullMode(Point p, out bool isHorz) {
			isHorz = false;
			if (!this.ClientRectangle.Contains(p)) return false;
			int v = 0;
			int h = 0;
			foreach (Control w in this.Children) {
				if (w.Top >= p.Y - barw && w.Top <= p.Y + barw
						&& w.Left <= p.X && p.X <= w.Right)
					h++;
				if (w.Bottom <= p.Y + barw && w.Bottom >= p.Y - barw
						&& w.Left <= p.X && p.X <= w.Right)
					h++;
				if (w.Left >= p.X - barw && w.Left <= p.X + barw
						&& w.Top <= p.Y && p.Y <= w.Bottom)
					v++;
				if (w.Right <= p.X + barw && w.Right > p.X - barw
						&& w.Top <= p.Y && p.Y <= w.Bottom)
					v++;
			}

			// Where both kinds meet, the horizontal bar wins.
			isHorz = h > 0;
			return h > 0 || v > 0;
		}

		/// <summary>
		/// Cursor belongs to splitMode in splitter 
		/// </summary>
		/// <param name="horz">Horizontal split direction</param>
		public void SetSplitMode(bool horz) {
			removeMode = false;
			// Calling with the same direction while active turns the mode off; a different
			// direction switches it. No splitters allowed forces it off.
			splitMode = !splitMode || (modeHorz != horz);
			if (!IxnelixGui.AllowSplitters)
				splitMode = false;
			modeHorz = horz;
			if (splitMode) {
				this.Capture = true;
				Cursor = IxnelixMesh.GetCursor(horz);
			}
			else {
				this.Cursor = Cursors.Default;
			}
		}

		// Ends the split mode that SetSplitMode started, once the mesh is back to normal
		internal void EndSplitMode() {
			splitMode = false;
			Capture = false;
			Cursor = Cursors.Default;
		}

		// Cursor belongs to removeMode in splitter 
		public void SetRemoveMode() {
			splitMode = false;
			// A second call turns remove mode off.
			removeMode = !removeMode;
			if (removeMode) {
				this.Capture = true;
				Cursor = Cursors.Hand;
			}
			else {
				this.Cursor = Cursors.Default;
			}
		}

		Control FindChildAt(int x, int y) {
			return FindChildAt(new Point(x, y));
		}

		/// <summary>
		/// Returns the first child whose bounds contain the point, or null on bars and margins.
		/// </summary>
		Control FindChildAt(Point at) {
			foreach (Control w in this.Children) {
				if (w.Bounds.Contains(at))
					return w;
			}
			return null;
		}

		/// <summary>
		/// Splits the child under at along a bar centered on at. It returns the new panel, or the
		/// original when a piece would be below minWidthHeight, or null when at is not on a panel.
		/// </summary>
		public Control SplitChild(Point at, bool isHorz) {
			Control w = FindChildAt(at);
			Control newChild = null;
			if (w == null)
				return null;
			// Point.Empty as the excluded line stops edges near 0 from being snapped to.
			at = RoundToGrid(isHorz, at, Point.Empty);
			at -= (Size)w.Location;
			Size s1 = w.Size;
			Size s2 = s1;
			if (isHorz) {
				// For a child 200 high split at local y 100 with barw 5: s2 = 97 and s1 = 98, so
				// the bar covers 98 to 102, centered on 100.
				s2.Height = s1.Height - barw2 - at.Y - 1;
				s1.Height -= s2.Height + barw;
			}
			else {
				s2.Width = s1.Width - barw2 - at.X - 1;
				s1.Width -= s2.Width + barw;
			}
			if (s1.Width >= minWidthHeight && s1.Height >= minWidthHeight &&
				 s2.Width >= minWidthHeight && s2.Height >= minWidthHeight) {
				//then split

				Rectangle r1 = w.Bounds;
				Rectangle r2 = r1;
				if (isHorz)
					r2.Y += s1.Height + barw;
				else
					r2.X += s1.Width + barw;
				r1.Size = s1;
				r2.Size = s2;

				// In split mode a horizontal split keeps the original on top, and a vertical split
				// keeps it on the right.
				if (splitMode) {
					if (isHorz) {
						w.Bounds = r1;
						newChild = CreateChild(r2);
					}
					else {
						w.Bounds = r2;
						newChild = CreateChild(r1);
					}
				}
				else {
					// For an edge pull, the child-local offset is compared with dragFrom so the
					// new panel takes the side nearer the edge the drag began at.
					if ((isHorz && at.Y > dragFrom.Y) ||
							(!isHorz && at.X > dragFrom.X)) {
						w.Bounds = r2;
						newChild = CreateChild(r1);
					}
					else {
						w.Bounds = r1;
						newChild = CreateChild(r2);
					}
				}
			}
			return newChild ?? w;
		}
		/// <summary>
		/// Merges the clicked panel into a neighbour that shares its full side, trying right,
		/// above, left and then below. With no such neighbour nothing is removed.
		/// </summary>
		public void RemoveChild(Point at) {
			Control cd = FindChildAt(at);
			if (cd == null)
				return;
			// Right is exclusive, so Right + barw lands on the neighbour's Left.
			Control cdr = FindChildAt(cd.Right + barw, cd.Top + cd.Height / 2);
			if (cdr != null && cd.Top == cdr.Top && cd.Height == cdr.Height) {
				cdr.Left = cd.Left;
				cdr.Width += cd.Width + barw;
				Controls.Remove(cd);
				return;
			}
			// Top - barw - 1 is the last row of the panel above.
			Control cdb = FindChildAt(cd.Left + cd.Width / 2, cd.Top - barw - 1);
			if (cdb != null && cd.Left == cdb.Left && cd.Width == cdb.Width) {
				cdb.Height += cd.Height + barw;
				Controls.Remove(cd);
				return;
			}
			Control cdl = FindChildAt(cd.Left - barw - 1, cd.Top + cd.Height / 2);
			if (cdl != null && cd.Top == cdl.Top && cd.Height == cdl.Height) {
				cdl.Width += cd.Width + barw;
				Controls.Remove(cd);
				return;
			}
			Control cdt = FindChildAt(cd.Left + cd.Width / 2, cd.Bottom + barw);
			if (cdt != null && cd.Left == cdt.Left && cd.Width == cdt.Width) {
				cdt.Top = cd.Top;
				cdt.Height += cd.Height + barw;
				Controls.Remove(cd);
				return;
			}
		}
		/// <summary>
		/// True when edge is within delta of line, both ends included.
		/// </summary>
		bool EdgeOnLine(int edge, int line, int delta) {
			return edge >= line - delta && edge <= line + delta;
		}
		/// <summary>
		/// Accepts edges within 3*delta of line unless they are within delta of notline.
		/// </summary>
		bool EdgeOnLineX(int edge, int line, int notline, int delta) {
			return EdgeOnLine(edge, line, 3 * delta)
				&& !EdgeOnLine(edge, notline, delta);
		}
		/// <summary>
		/// Snaps t to the center of a bar beside any edge in range; a later child overrides an
		/// earlier one.
		/// </summary>
		Point RoundToGrid(bool isHorz, Point t, Point not) {
			foreach (Control w in this.Children) {
				if (isHorz && EdgeOnLineX(w.Top, t.Y, not.Y, barw)) {
					// With barw2 2, a top at 105 snaps to 102, the same center that a bottom at
					// 100 gives (100 + 2).
					t.Y = w.Top - barw2 - 1;
				}
				if (isHorz && EdgeOnLineX(w.Bottom, t.Y, not.Y, barw)) {
					t.Y = w.Bottom + barw2;
				}
				if (!isHorz && EdgeOnLineX(w.Left, t.X, not.X, barw)) {
					t.X = w.Left - barw2 - 1;
				}
				if (!isHorz && EdgeOnLineX(w.Right, t.X, not.X, barw)) {
					t.X = w.Right + barw2;
				}
			}
			return t;
		}
		/// <summary>
		/// Snaps a press point only to edges on the matching side within barw and inside the
		/// child's span.
		/// </summary>
		Point RoundToGrid(bool isHorz, Point p) {
			foreach (Control w in this.Children) {
				if (isHorz && w.Top <= p.Y + barw && w.Top > p.Y
					&& w.Left <= p.X && p.X <= w.Right) {
					p.Y = w.Top - barw2 - 1;
				}
				if (isHorz && w.Bottom > p.Y - barw && w.Bottom <= p.Y
					&& w.Left <= p.X && p.X <= w.Right) {
					p.Y = w.Bottom + barw2;
				}
				if (!isHorz && w.Left <= p.X + barw && w.Left > p.X
					&& w.Top <= p.Y && p.Y <= w.Bottom) {
					p.X = w.Left - barw2 - 1;
				}
				if (!isHorz && w.Right > p.X - barw && w.Right <= p.X
					&& w.Top <= p.Y && p.Y <= w.Bottom) {
					p.X = w.Right + barw2;
				}
			}
			return p;
		}
		bool WinEdgeOnLine(int from, int to, int line, int delta) {
			return (from >= line && from <= (line + delta + 1)
				|| to <= line && to >= (line - delta - 1));
		}
		/// <summary>
		/// Closed intervals [a,b] and [c,d] overlap.
		/// </summary>
		bool LineOverlay(int a, int b, int c, int d) {
			return b >= c && a <= d;
		}
		bool WinEdgeOnline(bool isHorz, Control w, Point p) {
			return (isHorz && WinEdgeOnLine(w.Top, w.Bottom - 1, p.Y, barw2)
				|| !isHorz && WinEdgeOnLine(w.Left, w.Right - 1, p.X, barw2));
		}

		/// <summary>
		/// Moves the bar at p to t for every bordering panel in the pmin to pmax range. Panels
		/// after the bar move and shrink, and panels before it grow.
		/// </summary>
		void AdjustSize(bool isHorz, Point p, Point t, bool maximize, bool forced) {
			int delta;
			if (isHorz) {
				delta = t.Y - p.Y;
			}
			else {
				delta = t.X - p.X;
			}
			int pmin, pmax;
			// maximize covers every panel along the line; otherwise only the connected segment
			// moves.
			if (maximize) {
				pmin = 0;
				pmax = int.MaxValue;
			}
			else {
				CalcPullSize(isHorz, p, t, out pmin, out pmax);
			}
			// Unforced moves first limit delta so no shrinking panel falls below minWidthHeight.
			if (!forced)
				foreach (Control w in this.Children) {
					if (WinEdgeOnline(isHorz, w, p)) {
						int lmin = w.Left, lmax = w.Right - 1, len = w.Height;
						bool pSideLeftTop = w.Top > p.Y;
						if (!isHorz) {
							lmin = w.Top;
							lmax = w.Bottom - 1;
							len = w.Width;
							pSideLeftTop = w.Left > p.X;
						}
						// A panel after the bar shrinks when delta is positive, and one before it
						// when delta is negative.
						if (LineOverlay(lmin, lmax, pmin, pmax))
							if (!pSideLeftTop || delta >= 0)
								if (pSideLeftTop || delta <= 0)
									if (len - (pSideLeftTop ? delta : -delta) < minWidthHeight) {
										// A removable panel spanning exactly the segment is
										// removed, and delta grows to len + barw so its neighbour
										// covers it. Otherwise, with len 80, min 50 and delta 40,
										// delta is cut to 30.
										if (CanRemove(w) &&
											lmin - barw == pmin && lmax + barw == pmax) {
											Controls.Remove(w);
											delta = (len + barw) * (pSideLeftTop ? 1 : -1);
											break;
										}
										else
											delta = (len - minWidthHeight) * (pSideLeftTop ? 1 : -1);
									}
					}
				}
			// Panels are hidden while bounds change and then set back to this control's
			// visibility.
			foreach (Control w in this.Children) {
				w.Visible = false;
			}
			foreach (Control w in this.Children) {
				if (WinEdgeOnline(isHorz, w, p)) {
					if (isHorz && LineOverlay(w.Left, w.Right - 1, pmin, pmax)) {
						if (w.Top > p.Y) {
							w.Top += delta;
							w.Height -= delta;
						}
						else
							w.Height += delta;
					}
					if (!isHorz && LineOverlay(w.Top, w.Bottom - 1, pmin, pmax)) {
						if (w.Left > p.X) {
							w.Left += delta;
							w.Width -= delta;
						}
						else
							w.Width += delta;
					}
				}
			}
			foreach (Control w in this.Children) {
				w.Visible = Visible;
			}

		}
		/// <summary>
		/// Widens the range from the single point p until it covers every panel bordering the bar
		/// that overlaps it, padded by barw. Top panels [5,200) and [205,400) with a bottom panel
		/// [5,400), starting at x 50, give 0 to 204 and then 0 to 404.
		/// </summary>
		void CalcPullSize(bool isHorz, Point p, Point t, out int pmin, out int pmax) {
			if (isHorz)
				pmin = pmax = p.X;
			else
				pmin = pmax = p.Y;

			List<Control> cl = new List<Control>();
			foreach (Control w in this.Children) {
				if ((isHorz && WinEdgeOnLine(w.Top, w.Bottom - 1, p.Y, barw2)
					|| !isHorz && WinEdgeOnLine(w.Left, w.Right - 1, p.X, barw2))
					) {
					cl.Add(w);
				}
			}

			int _pmin, _pmax;
			// Repeats until a pass changes nothing, because a panel added late can bring in one
			// that was skipped earlier.
			do {
				_pmin = pmin;
				_pmax = pmax;
				foreach (Control w in cl) {
					if (isHorz && LineOverlay(w.Left, w.Right - 1, pmin, pmax)) {
						pmin = Math.Min(w.Left - barw, pmin);
						pmax = Math.Max(w.Right + barw - 1, pmax);
					}
					if (!isHorz && LineOverlay(w.Top, w.Bottom - 1, pmin, pmax)) {
						pmin = Math.Min(w.Top - barw, pmin);
						pmax = Math.Max(w.Bottom + barw - 1, pmax);
					}
				}
			}
			while (_pmin != pmin || _pmax != pmax);

		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Unsubscribing stops the application from holding references to this control
				// after disposal.
				IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
				IxnelixGui.Application.AceApplicationEvent -= HandleApplicationEvent;
				this.ControlRemoved -= MultiSplitter_ControlRemoved;
				if (repeatMouseMove != null) {
					repeatMouseMove.Stop();
					repeatMouseMove.Tick -= RepeatMouseMove;
					repeatMouseMove.Dispose();
					repeatMouseMove = null;
				}
			}
			base.Dispose(disposing);
		}

		public bool DoSave {
			get { return true; }
		}

		/// <summary>
		/// Adds oldSize as RestoreSize, so loading can rescale from the size the layout was saved
		/// at.
		/// </summary>
		public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption) {
			var saver = new SaveableHelper(this);
			saver.WhiteList.Add("Size");
			XmlElement de = saver.GetXmlElement(doc);
			var attr = doc.CreateAttribute("RestoreSize");
			var converter = TypeDescriptor.GetConverter(typeof(Size));
			attr.Value = converter.ConvertToInvariantString(oldSize);
			de.Attributes.Append(attr);
			return de;
		}

		public System.Xml.XmlElement GetXmlElement(XmlDocument doc) {
			var e = GetXmlElement(doc, SaveableOption.None);
			return e;
		}

		/// <summary>
		/// Disposes the children, then applies the saved Size with Dock off and resizing suppressed
		/// so loaded panel bounds are not rescaled.
		/// </summary>
		public void LoadFromElement(XmlElement xmlElement) {
			ClearControls();
			string sizeStr = xmlElement.GetAttribute("Size");
			string oldSizeStr = xmlElement.GetAttribute("RestoreSize");
			var converter = TypeDescriptor.GetConverter(typeof(Size));
			Size s = (Size)converter.ConvertFromInvariantString(sizeStr);
			m_IgnoreResize = true;
			var dk = this.Dock;
			this.Dock = System.Windows.Forms.DockStyle.None;
			this.Size = s;
			var l = new SaveableHelper(this);
			l.LoadProperties(xmlElement);
			// Older elements without RestoreSize use Size.
			if (string.IsNullOrEmpty(oldSizeStr))
				oldSize = s;
			else
				oldSize = (Size)converter.ConvertFromInvariantString(oldSizeStr);
			m_IgnoreResize = false;
			// Restoring Dock may resize the control, and OnSizeChanged then rescales from oldSize.
			this.Dock = dk;

		}

		/// <summary>
		/// Copies bar width, child type and bounds, then replaces the default child with clones of
		/// every panel while resizing and docking are off.
		/// </summary>
		public MultiSplitter Clone() {
			var ms = new MultiSplitter();
			ms.BarWidth = this.BarWidth;
			ms.SplitChildType = this.SplitChildType;
			ms.Bounds = Bounds;
			var msc = new IxnelixPanelCollection();
			foreach (var w in this.Children) {
				var p = w as IxnelixSplitterPanel;
				var c = p.Clone();
				msc.Add(c);
			}
			ms.m_IgnoreResize = true;
			var dk = ms.Dock;
			ms.Dock = System.Windows.Forms.DockStyle.None;
			ms.IxnelixPanelCollection = msc;
			ms.m_IgnoreResize = false;
			ms.Dock = dk;
			return ms;
		}

		object ICloneable.Clone() {
			return Clone();
		}
	}
}
