/*
 * Shows a fixed-size, always-on-top, right-to-left dialog with one text box for the new title, a
 * checkbox, and OK and Cancel buttons whose DialogResult closes it. While the dialog is open it
 * switches the keyboard input language to Hebrew, or to English when Hebrew is false at load. It
 * restores the language saved at construction when it closes, and failures in either switch are
 * ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    public class ChangeTitleForm : Form
    {
        private TextBox m_TextBox1;
        private Button btnCancel;
        private Button btnOk;
        private IContainer components;
        private InputLanguage m_CurrentInputLanguage;
        private CheckBox m_CheckBox;

        public ChangeTitleForm()
        {
            InitializeComponent();
            // Defaults to true; callers can change it after construction and before showing, since
            // it is read only in the Load handler.
            Hebrew = true;


            DrawStyle style = IxnelixGui.Application.GetDrawStyle(this);
            DrawStyle.ApplyDrawStyle(this, style);
            // Captured before Load changes it, so Closed can restore the user's original input
            // language.
            m_CurrentInputLanguage = InputLanguage.CurrentInputLanguage;
            this.Load += new EventHandler(ChangeTitleForm_Load);
            this.Closed += new EventHandler(ChangeTitleForm_Closed);
        }

        void ChangeTitleForm_Load(object sender, EventArgs e)
        {
            try
            {
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("he-IL");
                if (!Hebrew)
                    cultureInfo = new System.Globalization.CultureInfo("en-US");
                InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(cultureInfo);
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
           
            }
        }

        void ChangeTitleForm_Closed(object sender, EventArgs e)
        {
            try
            {
                InputLanguage.CurrentInputLanguage = m_CurrentInputLanguage;
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
            
            }
        }

        public string Header
        {
            get { return base.Text; }
            set 
            {
                if (value == null) 
                {
                    base.Text = string.Empty;
                }
                else 
                    base.Text = value;
            }
        }

        /// <summary>
        /// Shadows Form.Text to mean the text box contents, while Header reaches the window
        /// caption; in both, null becomes an empty string.
        /// </summary>
        public string Text
        {
            get { return m_TextBox1.Text; }
            set
            {
                if (value == null)
                {
                    m_TextBox1.Text = string.Empty;
                }
                else
                    m_TextBox1.Text = value;
            }
        }

        public bool AppendHierAccountTitle
        {
            get { return m_CheckBox.Checked; }
            set { m_CheckBox.Checked = value; }
        }

        public bool Hebrew
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_TextBox1 = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.m_CheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_TextBox1
            // 
            this.m_TextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_TextBox1.Location = new System.Drawing.Point(12, 12);
            this.m_TextBox1.Multiline = true;
            this.m_TextBox1.Name = "m_TextBox1";
            this.m_TextBox1.Size = new System.Drawing.Size(260, 19);
            this.m_TextBox1.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.btnCancel.Location = new System.Drawing.Point(111, 65);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "בטל";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (177)));
            this.btnOk.Location = new System.Drawing.Point(197, 65);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "אשר";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // m_CheckBox
            // 
            this.m_CheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CheckBox.AutoSize = true;
            this.m_CheckBox.Location = new System.Drawing.Point(18, 37);
            this.m_CheckBox.Name = "m_CheckBox";
            this.m_CheckBox.Size = new System.Drawing.Size(254, 17);
            this.m_CheckBox.TabIndex = 4;
            this.m_CheckBox.Text = "הוסף פרטי אוכלוסיה/חשבון באופן אוטומטי";
            this.m_CheckBox.UseVisualStyleBackColor = true;
            // 
            // ChangeTitleForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 95);
            this.Controls.Add(this.m_CheckBox);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.m_TextBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeTitleForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            base.Text = "שנה שם";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
