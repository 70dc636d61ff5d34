/*
 * Keeps a borderless strip holding an IxnelixTray with a clock, pinned just below its owner's
 * title bar. The owner's move, resize and size events recompute the strip's location, and showing
 * is deferred through a one-shot timer. Hiding the owner hides the strip at once, while showing
 * the owner or restoring it from minimised schedules a delayed show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	public class IxnelixTrayForm : Form
	{
		FormWindowState m_PrevState;
		IxnelixTray m_Tray = new IxnelixTray();
		Timer m_Timer = new Timer();

		public IxnelixTrayForm(IxnelixNotebook owner)
		{
			FormBorderStyle = FormBorderStyle.None;
			Color backColor = Color.FromArgb(0xcc, 0x8f, 0xf3);
			this.BackColor = backColor;
			// The back colour doubles as the transparency key, so the strip's background,
			// including the tray's, is see-through.
			TransparencyKey = backColor;
			Owner = owner;
			StartPosition = FormStartPosition.Manual;

			int h = SystemInformation.MenuHeight + 4;
			this.Location = new Point(0, 0);
			this.MinimumSize = new Size(150, h);
			this.ShowInTaskbar = false;
			this.Size = this.MinimumSize;
			this.Visible = false;
			owner.VisibleChanged += owner_VisibleChanged;
			owner.Move += owner_Move;
			owner.Resize += owner_Resize;
			owner.SizeChanged += owner_SizeChanged;

			m_Tray.FlowDirection = FlowDirection.LeftToRight;
			m_Tray.Padding = new Padding(2);
			m_Tray.ShowClock = true;
			m_Tray.ShowSeconds = true;
			m_Tray.Size = new Size(this.Width, this.Height);
			m_Tray.Dock = DockStyle.Fill;
			m_Tray.BackColor = this.BackColor;
			this.Controls.Add(m_Tray);

			m_Timer.Interval = 1000;
			m_Timer.Tick += m_Timer_Tick;
		}

		void owner_SizeChanged(object sender, EventArgs e)
		{
			Form form = sender as Form;
			if (form == null)
				return;

			if (m_PrevState != form.WindowState)
			{
				if (m_PrevState == FormWindowState.Minimized)
				{
					// When the owner leaves the minimised state, the strip is parked off-screen
					// until the half-second delayed show.
					Location = new Point(-10000, -10000);
					ShowDelayed(500);
				}
				m_PrevState = form.WindowState;
			}



		}

		void m_Timer_Tick(object sender, EventArgs e)
		{
			if (Owner != null && Owner.Visible) // a layout load disposes the owner while a tick is pending
			{
				UpdateLocation((Form)Owner);

				bool ownerFocused = Owner.ContainsFocus;
				Show();
				// showing a form gives it the keys, which the strip does not take; they go back to the notebook
				if (ownerFocused)
					(((Form)Owner).ActiveControl ?? Owner).Focus();
			}
			m_Timer.Stop();

		}


		public IxnelixTray IxnelixTray
		{
			get
			{
				return m_Tray;
			}
		}


		private void UpdateLocation(Form f)
		{
			// For example, an owner 816 wide with a client width of 800 gives a border of 8. A
			// height of 639 with a client height of 600 gives a caption of 639 - 600 - 16 = 23.
			// The strip then sits at Left + 8, Top + 32.
			int border = (f.Width - f.ClientSize.Width) / 2;
			int caption = f.Height - f.ClientSize.Height - 2 * border;
			this.Location = new Point(f.Left + border, f.Top + caption + border + 1);
		}

		void owner_Resize(object sender, EventArgs e)
		{
			Form form = sender as Form;
			if (form == null)
				return;
			UpdateLocation(form);
		}

		public void ShowDelayed(int interval = 1000)
		{
			// Restarting the timer resets any pending show, and because the tick stops the timer,
			// it fires only once.
			m_Timer.Stop();
			m_Timer.Interval = interval;
			m_Timer.Start();
		}

		void owner_Move(object sender, EventArgs e)
		{
			Form form = sender as Form;
			if (form == null)
				return;
			UpdateLocation(form);
		}

		void owner_VisibleChanged(object sender, EventArgs e)
		{
			Form form = sender as Form;
			if (form.Visible)
			{
				ShowDelayed();
			}
			else
			{
				this.Visible = false;
			}

		}


	}
}
