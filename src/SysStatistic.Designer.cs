namespace Solvelin.Ace.UI
{
    partial class SysStatistic
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.aceToolBar1 = new AceToolBar();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.updcountLabel = new System.Windows.Forms.ToolStripLabel();
            this.m_AssembliesList = new System.Windows.Forms.ListBox();
            this.aceToolBar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // aceToolBar1
            // 
            this.aceToolBar1.Caption = "סרגל כלים לא ידוע";
            this.aceToolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.updcountLabel});
            this.aceToolBar1.Location = new System.Drawing.Point(0, 0);
            this.aceToolBar1.Name = "aceToolBar1";
            this.aceToolBar1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.aceToolBar1.Size = new System.Drawing.Size(510, 25);
            this.aceToolBar1.TabIndex = 2;
            this.aceToolBar1.Text = "aceToolBar1";
            this.aceToolBar1.ToolBarLocation = new System.Drawing.Point(0, 0);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // updcountLabel
            // 
            this.updcountLabel.Name = "updcountLabel";
            this.updcountLabel.Size = new System.Drawing.Size(0, 22);
            // 
            // m_AssembliesList
            // 
            this.m_AssembliesList.FormattingEnabled = true;
            this.m_AssembliesList.Location = new System.Drawing.Point(30, 55);
            this.m_AssembliesList.Name = "m_AssembliesList";
            this.m_AssembliesList.Size = new System.Drawing.Size(144, 186);
            this.m_AssembliesList.TabIndex = 3;
            // 
            // SysStatistic
            // 
            this.Controls.Add(this.m_AssembliesList);
            this.Controls.Add(this.aceToolBar1);
            this.Name = "SysStat";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Size = new System.Drawing.Size(510, 291);
            this.aceToolBar1.ResumeLayout(false);
            this.aceToolBar1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private AceToolBar aceToolBar1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel updcountLabel;
        private System.Windows.Forms.ListBox m_AssembliesList;
    }
}
