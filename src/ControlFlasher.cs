/*
 * Flashes a control by laying a borderless, half-transparent, top-most form over it, with a
 * pen-drawn rectangle along its edges, and toggling that form's visibility on a timer. The colors
 * come from the application's Flash draw style. When the count runs out, the form and pen are
 * disposed and the timer is stopped.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Aoc;

namespace Solvelin.Ace.UI
{
	public class ControlFlasher 
	{
		Control m_Control;
		Pen m_Pen;
		
		Color m_FlashColor = Color.Blue;
		Color m_FlashBackColor = SystemColors.Control;
		float m_FlashWidth = 8;
		int m_FlashInterval = 150;
		int m_FlashCount = 5;
		IIxnelixControl m_CallerControl = null;
		bool m_RestoreHidenWin = false;
		Form m_Form = null;
		Size m_NeededSize;

		public ControlFlasher(Control control)
		{
			m_Control = control;
			DrawStyle style = IxnelixGui.Application.GetDrawStyle("Flash");
			FlashColor = style.ForeColor;
			FlashBackColor = style.BackColor;
		}

		public ControlFlasher(IIxnelixControl caller, Control control) : this (control)
		{
			m_CallerControl = caller;
			m_RestoreHidenWin = true;
		}

		public Color FlashColor
		{
			get	{ return m_FlashColor;}
			set	{ m_FlashColor = value;}
		}
		
		public Color FlashBackColor
		{
			get	{ return m_FlashBackColor;}
			set	{ m_FlashBackColor = value;}
		}

		public float FlashWidth
		{
			get	{ return m_FlashWidth;}
			set	{ m_FlashWidth = value;}
		}

		public int FlashInterval
		{
			get	{ return m_FlashInterval;}
			set	
			{
				// Values below 10 milliseconds are ignored and the previous interval stays.
				if (value < 10)
				{
					return;
				}
				m_FlashInterval = value;
				return;
			}
		}

		/// <summary>
		/// Counts timer ticks, not flashes. With the default of 5, the form is hidden on ticks 1, 3
		/// and 5 and shown on ticks 2 and 4, and tick 5 disposes it.
		/// </summary>
		public int FlashCount
		{
			get	{ return m_FlashCount;}
			set	{ m_FlashCount = value;}
		}

		public void Flash()
		{
			if (m_Control == null || !m_Control.Created)
			{
				return;
			}

			m_Form = new Form();

            m_Form.ShowInTaskbar = false;
            m_Form.FormBorderStyle = FormBorderStyle.None;
            m_Form.StartPosition = FormStartPosition.Manual;
			m_Form.BackColor = this.FlashBackColor;
			m_Form.Opacity = 0.5;

			m_NeededSize = m_Control.Size;
			m_Form.Size = m_NeededSize;
			// The form is placed at the control's screen position with the control's size, so it
			// covers the control exactly.
			Point loc = m_Control.PointToScreen(Point.Empty);
			m_Form.Location = loc;
			m_Pen = new System.Drawing.Pen(FlashColor, FlashWidth);
			// The tick handler disposes this local reference to the pen.
			Pen pen = m_Pen;

			m_Form.Paint += new PaintEventHandler(this.HandleControlPaint);
			m_Form.TopMost = true;
			m_Form.Resize += new EventHandler(this.HandleFormResize);
			m_Form.Visible = true; 
			m_Form.BringToFront();
			
			Timer t = new Timer();
			bool showFlash = true;
			int count = this.FlashCount;
			t.Interval = this.FlashInterval;
			t.Enabled = true;
			t.Tick += delegate {
				if (showFlash)
				{
					m_Form.Visible = false;
				}
				else
				{
					m_Form.Visible = true;
				}
				
				showFlash = !showFlash;
				if ( -- count <= 0)
				{
					m_Form.Visible = false;
					m_Form.Dispose();
					t.Stop();
					pen.Dispose();
				}
			};			
			t.Start();
		}
		
		/// <summary>
		/// Puts the form back to the control's size whenever anything resizes it.
		/// </summary>
		private void HandleFormResize(object sender, EventArgs e)
		{
			if (!m_Form.Size.Equals(m_NeededSize))
			{
				m_Form.Size = m_NeededSize;
			}
		}

		private void HandleControlPaint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Inflating by zero only copies the bounds. The offset turns the screen bounds into
			// form client coordinates starting at 0,0.
			Rectangle rect = Rectangle.Inflate(m_Form.Bounds,0,0);
			rect.Offset(-m_Form.Left, -m_Form.Top);
			g.DrawRectangle(m_Pen, rect);
		}

		/// <summary>
		/// Convenience entry point that builds a flasher with the style colors and starts it.
		/// </summary>
		public static void Flash(Control control)
		{
			ControlFlasher flasher = new ControlFlasher(control);
			flasher.Flash();
		}
		
		public static void Flash(IIxnelixControl caller, Control control)
		{
			ControlFlasher flasher = new ControlFlasher(caller, control);
			flasher.Flash();
		}
	}
}
