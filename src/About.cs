/*
 * Shows a borderless, always-on-top, right-to-left about dialog listing every assembly in
 * AceEnvironment.Instance.LoadedAssemblies with its version, plus a data server status line. The
 * constructor builds the controls and fills the list before the form is shown. Load then replaces
 * the title with the running application's caption, and Continue closes the dialog with an OK
 * result. Subclasses can override how the list is filled and how the status text is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Solvelin.Ace;
using Solvelin.Ace.UI;
using Lanralin.Misc;

namespace Solvelin.Ace.UI
{
    public class About : Form
    {
        private System.ComponentModel.IContainer components = null;

        protected Button m_ContinueBtn;
        protected Label label1;
        protected Label label2;
        protected ListView m_LoadedAssembliesLV;
        protected ColumnHeader columnHeader1;
        protected ColumnHeader columnHeader2;
        protected Label m_AceFinanceStatusLbl;
        protected Label m_AceFinanceStatusValueLbl;

        public About()
        {
            InitializeComponent();

            GetLoadedAssebliesVers();

            TopMost = true;
        }

        /// <summary>
        /// Adds one row per loaded assembly, with the name first and then the version string, and
        /// the list view sorts the rows ascending by name. It returns early at design time so the
        /// designer never reads AceEnvironment.
        /// </summary>
        protected virtual void GetLoadedAssebliesVers()
        {
            string ais, vers;

            if (DesignMode)
                return;

            ListViewItem additem;

            foreach (System.Reflection.Assembly ri in AceEnvironment.Instance.LoadedAssemblies)
            {
                ais = ri.GetName().Name;
                vers = Misc.GetVersionString(ri.GetName().Version);
                additem = new ListViewItem(new[] { ais, vers });
                m_LoadedAssembliesLV.Items.Add(additem);
            }
        }

        protected virtual void SetConnectionStatus(String status)
        {
            m_AceFinanceStatusValueLbl.Text = status;
        }

        protected void m_ContinueBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns the text of the DescriptionAttribute on the enum member that value names, or the
        /// member's own name when it has none. The field lookup needs value to be a defined enum
        /// member.
        /// </summary>
        protected string GetEnumValueDescription(Object value)
        {
            System.Type type = value.GetType();
            var fieldInfo = type.GetField(Enum.GetName(type, value));
            var attribs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attribs.GetLength(0) == 0)
                return fieldInfo.Name;
            var description = (DescriptionAttribute)attribs[0];
            return description.Description;
        }


        protected void About_Load(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            // Replaces the designer's fixed title with the same prefix followed by the running
            // application's caption.
            label1.Text = "אודות " + ((IIxnelixObject)IxnelixGui.Application).Caption;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_ContinueBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_LoadedAssembliesLV = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_AceFinanceStatusLbl = new System.Windows.Forms.Label();
            this.m_AceFinanceStatusValueLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_ContinueBtn
            // 
            this.m_ContinueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ContinueBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ContinueBtn.Location = new System.Drawing.Point(168, 268);
            this.m_ContinueBtn.Name = "m_ContinueBtn";
            this.m_ContinueBtn.Size = new System.Drawing.Size(249, 23);
            this.m_ContinueBtn.TabIndex = 0;
            this.m_ContinueBtn.Text = "המשך";
            this.m_ContinueBtn.UseVisualStyleBackColor = true;
            this.m_ContinueBtn.Click += new System.EventHandler(this.m_ContinueBtn_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.label1.Location = new System.Drawing.Point(159, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "אודות מגמה 20/20";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(473, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "רכיבים מוטענים:";
            // 
            // m_LoadedAssembliesLV
            // 
            this.m_LoadedAssembliesLV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_LoadedAssembliesLV.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.m_LoadedAssembliesLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.m_LoadedAssembliesLV.FullRowSelect = true;
            this.m_LoadedAssembliesLV.GridLines = true;
            this.m_LoadedAssembliesLV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_LoadedAssembliesLV.Location = new System.Drawing.Point(12, 81);
            this.m_LoadedAssembliesLV.MultiSelect = false;
            this.m_LoadedAssembliesLV.Name = "m_LoadedAssembliesLV";
            this.m_LoadedAssembliesLV.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.m_LoadedAssembliesLV.Size = new System.Drawing.Size(551, 179);
            this.m_LoadedAssembliesLV.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_LoadedAssembliesLV.TabIndex = 4;
            this.m_LoadedAssembliesLV.UseCompatibleStateImageBehavior = false;
            this.m_LoadedAssembliesLV.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "רכיב";
            this.columnHeader1.Width = 220;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "גירסה";
            this.columnHeader2.Width = 103;
            // 
            // m_AceFinanceStatusLbl
            // 
            this.m_AceFinanceStatusLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_AceFinanceStatusLbl.Location = new System.Drawing.Point(566, 14);
            this.m_AceFinanceStatusLbl.Name = "m_AceFinanceStatusLbl";
            this.m_AceFinanceStatusLbl.Size = new System.Drawing.Size(105, 13);
            this.m_AceFinanceStatusLbl.TabIndex = 5;
            this.m_AceFinanceStatusLbl.Text = "סטטוס שרת נתונים:";
            // 
            // m_AceFinanceStatusValueLbl
            // 
            this.m_AceFinanceStatusValueLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_AceFinanceStatusValueLbl.Location = new System.Drawing.Point(182, 42);
            this.m_AceFinanceStatusValueLbl.Name = "m_AceFinanceStatusValueLbl";
            this.m_AceFinanceStatusValueLbl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.m_AceFinanceStatusValueLbl.Size = new System.Drawing.Size(273, 13);
            this.m_AceFinanceStatusValueLbl.TabIndex = 6;
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.ClientSize = new System.Drawing.Size(575, 301);
            this.Controls.Add(this.m_AceFinanceStatusValueLbl);
            this.Controls.Add(this.m_AceFinanceStatusLbl);
            this.Controls.Add(this.m_LoadedAssembliesLV);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_ContinueBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "About";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "אודות";
            this.Load += new System.EventHandler(this.About_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
