/*
 * Hosts a Label in a tool strip and refreshes it every second. The label shows either the time or,
 * after a double-click toggles the mode, the process's private memory in kilobytes. Hovering sets
 * the tooltip to the long date, colour and font changes are copied onto the label, and Stop, Start
 * and Dispose control the refresh timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Aoc;

namespace Solvelin.Ace.UI
{
	public class ToolStripClock : ToolStripControlHost
	{
		Timer m_Timer;
		bool m_DisplayMem;

		public ToolStripClock()
			: base(new Label())
		{
			// Mono's ToolStripControlHost disposes its control from the finalizer too, after the
			// window system is gone; the clock holds nothing that needs finalizing.
			GC.SuppressFinalize(this);
			TimeFormat = null;
			Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			m_Timer = new System.Windows.Forms.Timer();
			m_Timer.Interval = 1000;
			m_Timer.Tick += OnTimeTick;
			m_Timer.Enabled = true;
			m_Timer.Start();

			ShowText();

			this.MouseHover += OnMouseHover;
			// Mono's ToolStripControlHost does not pass on its control's DoubleClick
			Label.DoubleClick += new EventHandler(HandleDoubleClick);
		}

		void HandleDoubleClick(object sender, EventArgs e)
		{
			m_DisplayMem = !m_DisplayMem;
		}

		public string TimeFormat { get; set; }

		public Label Label
		{
			get
			{
				return Control as Label;
			}
		}

		void ShowText()
		{
			if (m_DisplayMem)
			{
				long privateMemory;
				using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
					privateMemory = p.PrivateMemorySize64;
				// For example, 52,428,800 bytes divide to 51200 and are shown as "51,200", using
				// the culture's group separator.
				this.Control.Text = string.Format("{0:0,0}", privateMemory / 1024);
				return;
			}


			// A null or empty TimeFormat, which is what the constructor sets, falls back to the
			// culture's long time pattern. Any other value is used as a DateTime format string.
			if (string.IsNullOrEmpty(TimeFormat))
				this.Control.Text = DateTime.Now.ToLongTimeString();
			else
				this.Control.Text = DateTime.Now.ToString(TimeFormat);
		}

		private void OnTimeTick(object sender, EventArgs e)
		{
			ShowText();
		}

		void OnMouseHover(object sender, EventArgs e)
		{
			this.ToolTipText = DateTime.Now.ToLongDateString();
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				Label.BackColor = value;
			}
		}

		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				Label.ForeColor = value;
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				Label.Font = value;
			}
		}



		public void Stop()
		{
			// Stop and Start both do nothing once the item is disposed.
			if (IsDisposed)
				return;
			m_Timer.Stop();
		}

		public void Start()
		{
			if (IsDisposed)
				return;
			m_Timer.Start();
		}



		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The timer is stopped here so it no longer ticks against the label being
				// disposed.
				m_Timer.Stop();
			}
			base.Dispose(disposing);
		}

	}
}
