/*
 * Shows one shared, topmost, borderless pop-up with a message and a small picture that cycles
 * through progress images while the pop-up is visible. Instance creates the window lazily on first
 * use. Construction loads the images, applies the current skin's MessageBox font and subscribes to
 * skin changes, so the font and layout follow later skin switches. Shown starts the 200 ms timer,
 * each tick shows the next image, and closing or disposing stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;  
using Solvelin.Ace;  

namespace Solvelin.Ace.UI
{
    public class ProgressWin : Form
    {
        /// <summary>
        /// Once created, the window is held here for the rest of the process, and because the
        /// constructor is private, Instance is the only way to obtain it.
        /// </summary>
        private static ProgressWin m_Instance = null;

        private List<System.Drawing.Image> m_ImageList = new List<Image>();
        private int m_ImgIdx = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox m_Picture;
        private System.Windows.Forms.Timer m_Timer;
        private System.Windows.Forms.Label m_MessageLbl;
        private System.Windows.Forms.Panel panel1;

        private ProgressWin()
        {
            InitializeComponent();
            InitImages();
            OnSkinChanged();

            IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(HandleCurrentSkinChanged);
        }

        public static ProgressWin Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ProgressWin();
                }
                return m_Instance;
            }
        }

        // loads a fixed number of progress images from the resources
        private void InitImages()
        {
            // Loads only once. Resource names run from progress1 to progress6, and any image that
            // fails to load is left out, so the list can hold fewer than six.
            if (m_ImageList.Count > 0)
                return;

            for (int i = 0; i < 6; i++)
            {
                string resource = String.Format(@"Solvelin.Ace.UI.Resources.progress{0}.png;Ixnelix", (i + 1));
                Image img = Util.ImageLoader.Load(resource);
                if (img != null)
                {
                    m_ImageList.Add(img);
                }
            }
        }

        private void HandleCurrentSkinChanged(object sender, EventArgs e)
        {
            OnSkinChanged();
        }

        private void OnSkinChanged()
        {
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle("MessageBox");
            ApplyDrawStyle(this, ds);

            // The layout is redone after the font change because the auto-sized label's width
            // depends on the font.
            SetVisibility();
        }

        private void ApplyDrawStyle(Control c, DrawStyle ds)
        {
            c.Font = ds.Font;
        }

        private void ProgressWin_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.IsDisposed)
                return;

            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
        }

        private void ProgressWin_Shown(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;

            SetVisibility();
            if (m_Timer != null)
            {
                m_Timer.Start();
            }
        }

        private void m_Timer_Tick(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;

            // Wraps to the first image once past the end: with six images, ticks show indices 0 to
            // 5 and the seventh tick shows 0 again, giving one full cycle every 1.2 seconds.
            if (m_ImageList.Count == 0)
                return;
            if (m_ImgIdx >= m_ImageList.Count)
                m_ImgIdx = 0;
            m_Picture.Image = m_ImageList[m_ImgIdx];
            m_ImgIdx++;
        }

        private void SetVisibility()
        {            
            // Sizes the form to the label width plus 2 pixels on each side and centres the 62×10
            // picture below the label. For a 101-pixel label the form is 105 wide and the picture
            // sits at x = (105 − 62) / 2 = 21, y = 30.
            m_MessageLbl.Location = new System.Drawing.Point(2, 1);
            Size = new System.Drawing.Size(m_MessageLbl.Size.Width + 4, 50);
            m_Picture.Size = new System.Drawing.Size(62, 10);
        
            int		xLoc = (Size.Width - m_Picture.Width) / 2;
            m_Picture.Location = new Point(xLoc, 30);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                if(m_Timer != null)
                   m_Timer.Stop();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_Timer = new System.Windows.Forms.Timer(this.components);
            this.m_MessageLbl = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_Picture = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_Timer
            // 
            this.m_Timer.Interval = 200;
            this.m_Timer.Tick += new System.EventHandler(this.m_Timer_Tick);
            // 
            // m_MessageLbl
            // 
            this.m_MessageLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_MessageLbl.AutoSize = true;
            this.m_MessageLbl.Location = new System.Drawing.Point(3, 8);
            this.m_MessageLbl.Name = "m_MessageLbl";
            this.m_MessageLbl.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.m_MessageLbl.Size = new System.Drawing.Size(101, 13);
            this.m_MessageLbl.TabIndex = 3;
            this.m_MessageLbl.Text = "מיבא פרישת מגמה";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.m_MessageLbl);
            this.panel1.Controls.Add(this.m_Picture);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(111, 50);
            this.panel1.TabIndex = 4;
            // 
            // m_Picture
            // 
            this.m_Picture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_Picture.Location = new System.Drawing.Point(25, 30);
            this.m_Picture.Name = "m_Picture";
            this.m_Picture.Size = new System.Drawing.Size(62, 10);
            this.m_Picture.TabIndex = 0;
            this.m_Picture.TabStop = false;
            // 
            // ProgressWin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(111, 50);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressWin";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ProgressWin";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressWin_FormClosing);
            this.Shown += new System.EventHandler(this.ProgressWin_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_Picture)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
