/*
 * A borderless, untitled form kept out of the taskbar that can fade in from almost transparent to
 * fully opaque. When fading, the constructor sets a low opacity and hooks Load. Load starts a
 * timer whose ticks raise the opacity until it reaches 1. Closing the form stops and disposes the
 * timer.
 */
using System;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    internal class DimForm : Form
    {
        /// <summary>
        /// This form fades in
        /// </summary>
        public DimForm() : this(false)
        {
        }

        /// <summary>
        /// creates a new instance, with control over fade-in
        /// </summary>
        /// <param name="immediate">false - will fade in, true - no fade.</param>
        public DimForm(bool immediate)
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.Text = string.Empty;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            // The form fades only when the environment reports XP or higher and immediate is
            // false. Otherwise it shows at full opacity straight away.
            if (AceEnvironment.Instance.XpOrHigher && (immediate == false))
            {
                this.Opacity = 0.01f;
                this.Load += new EventHandler(DimForm_Load);
            }
        }

        private Timer m_Timer = new Timer();
        protected override void OnClosed(EventArgs e)
        {
            //Lets stop the opacity timer to avoid memory gap
            m_Timer.Stop();
            m_Timer.Dispose();
            base.OnClosed(e);
        }

        void DimForm_Load(object sender, EventArgs e)
        {
            //Lets start the timer so we can change the opacity
             m_Timer.Interval = 50;
             m_Timer.Start();

            m_Timer.Tick += (s, ea) =>
            {
                if (this.Opacity >= 1)
                {
                    m_Timer.Stop();
                    return;
                }

                try
                {
                    this.Opacity += 0.01f;
                }
                catch (Exception)
                {
                    // If raising the opacity throws, the form jumps straight to fully opaque, so
                    // the next tick stops the timer.
                    this.Opacity = 1;
                }
            };
        }
    }
}
