/*
 * Property page for IxnelixTray objects with two checkboxes linked both ways to ShowClock and
 * ShowSeconds. Checkbox changes are written to the selected tray, and the tray's PropertyChanged
 * event copies both values back. OnSelectedObjectChanged moves the event subscription from the old
 * tray to the new one, and Dispose removes it. SelectedProperty reports the property of whichever
 * checkbox has focus, and hovering over a checkbox focuses it.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    public class AceTrayPropertyPage : AcePropertyPage
    {
        private CheckBox m_ShowClock;
        private CheckBox m_ShowSeconds;
        private IxnelixTray m_SelectedAceTray;
        private readonly PropertyInfo m_ShowClockPI;
        private readonly PropertyInfo m_ShowSecondsPI;

        public AceTrayPropertyPage()
            : base(typeof(IxnelixTray))
        {
            InitializeComponent();
            // Reflected property descriptors kept so ContainsProperty and SelectedProperty can
            // compare by identity.
            m_ShowClockPI = typeof(IxnelixTray).GetProperty("ShowClock");
            m_ShowSecondsPI = typeof(IxnelixTray).GetProperty("ShowSeconds");
            m_ShowClock.CheckedChanged += HandleShowClockCheckedChanged;
            m_ShowClock.MouseHover += HandleShowClockMouseHover;
            m_ShowClock.Focus();
            m_ShowSeconds.CheckedChanged += HandleShowSecondsCheckedChanged;
            m_ShowSeconds.MouseHover += HandleShowSecondsMouseHover;
        }

        private void HandleShowSecondsMouseHover(object sender, System.EventArgs e)
        {
            m_ShowSeconds.Focus();
        }

        private void HandleShowClockMouseHover(object sender, System.EventArgs e)
        {
            m_ShowClock.Focus();
        }

        private void HandleShowSecondsCheckedChanged(object sender, System.EventArgs e)
        {
            // The tray stays null until an object is selected, so earlier checkbox changes are
            // ignored.
            if (m_SelectedAceTray != null)
                m_SelectedAceTray.ShowSeconds = m_ShowSeconds.Checked;
        }

        private void HandleShowClockCheckedChanged(object sender, System.EventArgs e)
        {
            if (m_SelectedAceTray != null)
                m_SelectedAceTray.ShowClock = m_ShowClock.Checked;
        }

        private void HandleSelectedAceTrayPropertyChanged(object sender, System.EventArgs e)
        {
            // Setting Checked raises CheckedChanged only when the value differs, and that handler
            // then writes the same value back to the tray.
            m_ShowClock.Checked = m_SelectedAceTray.ShowClock;
            m_ShowSeconds.Checked = m_SelectedAceTray.ShowSeconds;
        }

        protected override void OnSelectedObjectChanged()
        {
            // The old tray's subscription is removed before the new tray is taken, so only one
            // tray ever drives the checkboxes.
            if (m_SelectedAceTray != null)
                m_SelectedAceTray.PropertyChanged -= HandleSelectedAceTrayPropertyChanged;
            m_SelectedAceTray = m_SelectedObject as IxnelixTray;
            // The base setter already rejects other types, so a null selection is the case this
            // assertion catches.
            System.Diagnostics.Trace.Assert(m_SelectedAceTray != null);
            m_SelectedAceTray.PropertyChanged += HandleSelectedAceTrayPropertyChanged;
            m_ShowClock.Checked = m_SelectedAceTray.ShowClock;
            m_ShowSeconds.Checked = m_SelectedAceTray.ShowSeconds;
            m_ShowClock.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_SelectedAceTray != null)
                m_SelectedAceTray.PropertyChanged -= HandleSelectedAceTrayPropertyChanged;
            base.Dispose(disposing);
        }

        public override bool ContainsProperty(PropertyInfo pi)
        {
            // True only for the two tray properties this page edits.
            if (pi.Equals(m_ShowClockPI) || pi.Equals(m_ShowSecondsPI))
                return true;
            return false;
        }

        public override PropertyInfo SelectedProperty
        {
            get
            {
                // Returns null when neither checkbox has focus.
                if (m_ShowClock.Focused)
                    return m_ShowClockPI;
                else if (m_ShowSeconds.Focused)
                    return m_ShowSecondsPI;
                else
                    return null;
            }
            set
            {
                // Values other than the two tray properties are ignored.
                if (m_ShowClockPI.Equals(value))
                    m_ShowClock.Focus();
                else if (m_ShowSecondsPI.Equals(value))
                    m_ShowSeconds.Focus();
            }
        }

        /// <summary>
        /// Stacks two right-to-left checkboxes at y 3 and y 33 in a control with a minimum size of
        /// 87 by 57.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_ShowClock = new System.Windows.Forms.CheckBox();
            this.m_ShowSeconds = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_ShowClock
            // 
            this.m_ShowClock.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ShowClock.Location = new System.Drawing.Point(3, 3);
            this.m_ShowClock.Name = "m_ShowClock";
            this.m_ShowClock.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.m_ShowClock.Size = new System.Drawing.Size(81, 24);
            this.m_ShowClock.TabIndex = 0;
            this.m_ShowClock.Text = "הצג שעון";
            this.m_ShowClock.UseVisualStyleBackColor = false;
            // 
            // m_ShowSeconds
            // 
            this.m_ShowSeconds.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ShowSeconds.Location = new System.Drawing.Point(3, 33);
            this.m_ShowSeconds.Name = "m_ShowSeconds";
            this.m_ShowSeconds.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.m_ShowSeconds.Size = new System.Drawing.Size(81, 24);
            this.m_ShowSeconds.TabIndex = 1;
            this.m_ShowSeconds.Text = "הצג שניות";
            this.m_ShowSeconds.UseVisualStyleBackColor = true;
            // 
            // AceTrayPropertyPage
            // 
            this.Controls.Add(this.m_ShowSeconds);
            this.Controls.Add(this.m_ShowClock);
            this.MinimumSize = new System.Drawing.Size(87, 57);
            this.Name = "AceTrayPropertyPage";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Size = new System.Drawing.Size(87, 57);
            this.ResumeLayout(false);
        }
    }
}
