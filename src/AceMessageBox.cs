/*
 * Shows a modal right-to-left message dialog and lets "annoying" messages be suppressed on later
 * calls. The dialog's buttons and return value come from AceMessageBoxButtons and
 * AceMessageBoxResult. Every public static Show and ShowAnnoying overload funnels into the private
 * Show, which checks the suppression list in the application options, builds the form, runs it as
 * a dialog and returns the Result that the clicked button recorded. Construction runs in a fixed
 * order: designer setup, skin styling, button creation, sizing, then centering. The Result setter
 * updates the suppression list, which is keyed by a hash of the title and the unformatted message
 * text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solvelin.Ace.Util;
using System.ComponentModel;

namespace Solvelin.Ace.UI
{
    public class AceMessageBox : Form
    {
        /// <summary>
        /// True for ShowAnnoying calls. It shows the "don't show again" checkbox and lets the
        /// Result setter add or remove this message's hash in the suppression list.
        /// </summary>
        private bool m_IsAnnoying;
        private AceMessageBoxButtons m_ButtonsType;
        /// <summary>
        /// Label size taken right after InitializeComponent, before the message text is set.
        /// AdjustSize grows the form height by however much the filled label exceeds it.
        /// </summary>
        private Size m_MessageDefaultSize;
        /// <summary>
        /// Kept unformatted so the suppression hash ignores the format arguments: the same message
        /// with different values is suppressed as one.
        /// </summary>
        private string m_MessageFmt;
        private string[] m_ButtonsText;
        /// <summary>
        /// Stays Cancel unless a button click sets it, so closing the dialog any other way returns
        /// Cancel.
        /// </summary>
        private AceMessageBoxResult m_Result = AceMessageBoxResult.Cancel;

        /// <summary>
        /// Buttons in AceMessageBoxButtons order; index 0 ends up rightmost in the panel.
        /// </summary>
        private List<Button> m_Buttons = new List<Button>();

        private IContainer components;
        private CheckBox m_DontShowAgainCb;
        private Label m_MessageLbl;
        private Panel m_ButtonsPanel;

        /// <summary>
        /// InitializeComponent must run first, because the default label size and the skin styling
        /// both read the controls it creates. The subscription to the application's skin change
        /// event is removed again in Dispose.
        /// </summary>
        private AceMessageBox()
        {
            InitializeComponent();
            m_MessageDefaultSize = m_MessageLbl.Size;
            OnSkinChanged();
            IxnelixGui.Application.CurrentSkinChanged += HandleCurrentSkinChanged;

            // Right-click menu with a single item that opens the style editor for this dialog.
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.RightToLeft = RightToLeft.Yes;
            ToolStripMenuItem mi = new ToolStripMenuItem("סגנון", ImageLoader.Load("Solvelin.Ace.UI.Resources.skin.png;Ixnelix"));
            ContextMenuStrip.Items.Add(mi);
            mi.Click += HandleStyleMIClick;
        }

        private void HandleStyleMIClick(object sender, EventArgs e)
        {
            ICommand c = new ShowStyleEditorCommand(this);
            c.Execute();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls exist and are styled before
        /// text, buttons and size are set here. Because string.Format is used, literal braces in
        /// messageFmt must be doubled even when no args are passed.
        /// </summary>
        private AceMessageBox(bool isAnnoying, AceMessageBoxButtons buttons, string[] buttonsText, string title, string messageFmt, params object[] args) : this()
        {
            m_IsAnnoying = isAnnoying;
            Text = title;
            m_MessageFmt = messageFmt;
            m_MessageLbl.Text = string.Format(messageFmt, args);
            m_ButtonsType = buttons;
            m_ButtonsText = buttonsText;
            m_DontShowAgainCb.Visible = isAnnoying;
            // The checkbox is auto-sized, so clearing its text shrinks the width that AdjustSize
            // adds for it.
            if (!isAnnoying)
                m_DontShowAgainCb.Text = "";

            // The order matters: AdjustSize needs the final panel width from CreateButtons, and
            // SetLocation needs the final Width and Height.
            CreateButtons();
            AdjustSize();
            SetLocation();
        }

        private void HandleCurrentSkinChanged(object sender, EventArgs e)
        {
            OnSkinChanged();
        }

        /// <summary>
        /// Reads the "MessageBox" draw style from the application and applies its back color, fore
        /// color and font to the form and to every button currently in m_Buttons.
        /// </summary>
        private void OnSkinChanged()
        {
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle("MessageBox");
            ApplyDrawStyle(this, ds);
            foreach (Button b in m_Buttons)
                ApplyDrawStyle(b, ds);
        }

        private void ApplyDrawStyle(Control c, DrawStyle ds)
        {
            c.BackColor = ds.BackColor;
            c.ForeColor = ds.ForeColor;
            c.Font = ds.Font;
        }

        /// <summary>
        /// Rebuilds m_Buttons for m_ButtonsType, wires each button to HandleButtonClick and lays
        /// them out in m_ButtonsPanel. Button texts come from m_ButtonsText by position, or are
        /// null, in which case AceMessageBoxButton uses the result's display name. An enum value
        /// not listed in the switch throws.
        /// </summary>
        private void CreateButtons()
        {
            // Unhooks the handlers from buttons already in the panel before the list and panel are
            // cleared, so a rebuild leaves no old buttons wired.
            RemoveButtonClickHandlers();
            m_Buttons.Clear();
            switch (m_ButtonsType)
            {
                case AceMessageBoxButtons.Ok:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Ok, GetButtonText(0)));
                    break;
                case AceMessageBoxButtons.OkSample:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Ok, GetButtonText(0)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Sample, GetButtonText(1)));
                    break;
                case AceMessageBoxButtons.OkShow:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Ok, GetButtonText(0)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Show, GetButtonText(1)));
                    break;
                case AceMessageBoxButtons.OkCancel:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Ok, GetButtonText(0)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Cancel, GetButtonText(1)));
                    break;
                case AceMessageBoxButtons.YesNo:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Yes, GetButtonText(0)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.No, GetButtonText(1)));
                    break;
                case AceMessageBoxButtons.YesNoCancel:
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Yes, GetButtonText(0)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.No, GetButtonText(1)));
                    m_Buttons.Add(new AceMessageBoxButton(AceMessageBoxResult.Cancel, GetButtonText(2)));
                    break;
                default:
                    throw new NotImplementedException(m_ButtonsType.GetType().FullName);
            }
            int minWidth = 20;
            m_ButtonsPanel.Controls.Clear();
            // Walks from the last button to the first, placing each one 4 pixels right of the
            // button after it, so the first button ends up rightmost. Example: two 75-wide buttons
            // put the last at x 0 and the first at x 79, giving a panel width of 154.
            for (int i = m_Buttons.Count-1; i >= 0; i--)
            {
                Button b = m_Buttons[i];
                b.Click += HandleButtonClick;
                if (i < m_Buttons.Count - 1)
                    b.Location = new Point(m_Buttons[i + 1].Right + 4, 0);
                m_ButtonsPanel.Controls.Add(b);
                // Updated on each pass; the final pass handles index 0, the rightmost button, so
                // the panel ends exactly at its right edge.
                m_ButtonsPanel.Width = b.Right;
            }
            // Right-aligns the panel with a 20-pixel margin (minWidth) from the form's Right.
            int bpLeft = Right - m_ButtonsPanel.Width - minWidth;
            m_ButtonsPanel.Location = new Point(bpLeft, m_ButtonsPanel.Location.Y);
        }

        /// <summary>
        /// Returns null when no texts were given at all; otherwise indexes the array directly by
        /// position.
        /// </summary>
        private string GetButtonText(int idx)
        {
            if (m_ButtonsText == null || m_ButtonsText.Length == 0)
                return null;
            return m_ButtonsText[idx];
        }

        private void RemoveButtonClickHandlers()
        {
            foreach (Control c in m_ButtonsPanel.Controls)
            {
                Button b = c as Button;
                if (b == null)
                    continue;
                b.Click -= HandleButtonClick;
            }
        }

        /// <summary>
        /// Only AceMessageBoxButton senders carry a result; any other sender is ignored. Setting
        /// Result also sets DialogResult, which ends the modal dialog.
        /// </summary>
        private void HandleButtonClick(object sender, EventArgs e)
        {
            AceMessageBoxButton mb = sender as AceMessageBoxButton;
            if (mb == null)
                return;
            Result = mb.Result;
        }

        /// <summary>
        /// First widens the form to fit the message label plus 40 pixels. It then widens it to fit
        /// the buttons panel, the checkbox and 60 pixels. Finally it grows the height by the
        /// label's extra height. Example: a 300-wide label needs 340, while a 154-wide panel plus
        /// the 152-wide checkbox needs 366, so Width becomes 366 if it was smaller.
        /// </summary>
        private void AdjustSize()
        {
            if (Width < m_MessageLbl.Width + 40)
                Width = m_MessageLbl.Width + 40;
            if (Width < m_ButtonsPanel.Width + m_DontShowAgainCb.Width + 60)
                Width = m_ButtonsPanel.Width + m_DontShowAgainCb.Width + 60;
            if (m_MessageLbl.Height > m_MessageDefaultSize.Height)
                Height += m_MessageLbl.Height - m_MessageDefaultSize.Height;
            // Right-aligns the message label 20 pixels inside the form's right edge; the checkbox
            // is pinned 20 pixels from the left.
            int mbLeft = Right - m_MessageLbl.Width - 20;
            m_MessageLbl.Location = new Point(mbLeft, m_MessageLbl.Location.Y);
            m_DontShowAgainCb.Left = 20;
        }

        /// <summary>
        /// Centers the dialog on the screen under the mouse cursor, offset by that screen's origin
        /// so it also lands correctly on secondary monitors. Example: a 1920x1080 screen at
        /// (1920,0) and a 400x120 form give (2680, 480).
        /// </summary>
        private void SetLocation()
        {
            Rectangle r = Screen.GetBounds(Cursor.Position);
            int x = (r.Width - Width) / 2 + r.Left;
            int y = (r.Height - Height) / 2 + r.Top;
            Location = new Point(x, y);
        }

        /// <summary>
        /// The suppression key is the hash of the title joined to the unformatted message, so both
        /// must match exactly for a message to count as the same one.
        /// </summary>
        private static int GetMessageHashCode(string title, string messageFmt) 
        {
            return string.Format("{0}{1}", title, messageFmt).GetHashCode();
        }

        /// <summary>
        /// Uses the window's Text, which the constructor set to the title.
        /// </summary>
        private int GetMessageHashCode() 
        {
            return GetMessageHashCode(Text, m_MessageFmt);
        }

        /// <summary>
        /// Returns defaultButton without showing anything when this title and message are in the
        /// suppression list. Desktop alerts are suspended while the dialog is open, and a null
        /// owner falls back to the application's AceBar. Result is read before Dispose, which also
        /// detaches the skin handler.
        /// </summary>
        private static AceMessageBoxResult Show(IWin32Window owner, bool isAnnoying, AceMessageBoxButtons buttons, string[] buttonsText, AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            if (!ShouldShow(title, messageFmt))
                return defaultButton;
            IxnelixGui.Application.SuspendDesktopAlerts = true;
            AceMessageBox mb = new AceMessageBox(isAnnoying, buttons, buttonsText, title, messageFmt, args);
            if (owner == null)
                owner = IxnelixGui.Application.AceBar;
            mb.ShowDialog(owner);
            IxnelixGui.Application.SuspendDesktopAlerts = false;
            AceMessageBoxResult result = mb.Result;
            mb.Dispose();
            return result;
        }

        /// <summary>
        /// The public overloads differ only in which arguments they default. Show passes false for
        /// isAnnoying and ShowAnnoying passes true. An omitted owner or button text list becomes
        /// null, and omitted buttons mean a single Ok button with Ok as the default result.
        /// </summary>
        public static AceMessageBoxResult Show(IWin32Window owner, AceMessageBoxButtons buttons, string[] buttonsText, AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return Show(owner, false, buttons, buttonsText, defaultButton, title, messageFmt, args);
        }

        public static AceMessageBoxResult ShowAnnoying(IWin32Window owner, AceMessageBoxButtons buttons, string[] buttonsText, AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return Show(owner, true, buttons, buttonsText, defaultButton, title, messageFmt, args);
        }

        public static AceMessageBoxResult Show(IWin32Window owner, AceMessageBoxButtons buttons,
           AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return Show(owner, false, buttons, null, defaultButton, title, messageFmt, args);
        }

        public static AceMessageBoxResult ShowAnnoying(IWin32Window owner, AceMessageBoxButtons buttons,
           AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return Show(owner, true, buttons, null, defaultButton, title, messageFmt, args);
        }
        public static AceMessageBoxResult Show(IWin32Window owner, string title, string messageFmt, params object[] args)
        {
            return Show(owner, AceMessageBoxButtons.Ok, AceMessageBoxResult.Ok, title, messageFmt, args);
        }

        public static AceMessageBoxResult ShowAnnoying(IWin32Window owner, string title, string messageFmt, params object[] args)
        {
            return ShowAnnoying(owner, AceMessageBoxButtons.Ok, null, AceMessageBoxResult.Ok, title, messageFmt, args);
        }

        public static AceMessageBoxResult Show(string title, string messageFmt, params object[] args)
        {
            return Show(AceMessageBoxButtons.Ok, AceMessageBoxResult.Ok, title, messageFmt, args);
        }

        public static AceMessageBoxResult ShowAnnoying(string title, string messageFmt, params object[] args)
        {
            return ShowAnnoying(AceMessageBoxButtons.Ok, AceMessageBoxResult.Ok, title, messageFmt, args);
        }

        public static AceMessageBoxResult Show(AceMessageBoxButtons buttons,
            AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return Show(null, buttons, null, defaultButton, title, messageFmt, args);
        }

        public static AceMessageBoxResult ShowAnnoying(AceMessageBoxButtons buttons,
            AceMessageBoxResult defaultButton, string title, string messageFmt, params object[] args)
        {
            return ShowAnnoying(null, buttons, null, defaultButton, title, messageFmt, args);
        }

        /// <summary>
        /// True unless the options' AnnoyingMessages list already holds this message's hash.
        /// </summary>
        private static bool ShouldShow(string title, string messageFmt) 
        {
            int hc = GetMessageHashCode(title, messageFmt);
            return (!IxnelixGui.Application.Options.AnnoyingMessages.Contains(hc));
        }

        /// <summary>
        /// The setter records the clicked result. For any result other than Cancel on an annoying
        /// box, it syncs the suppression list with the checkbox: checked adds the hash once,
        /// unchecked removes every copy of it. A Cancel result leaves the list unchanged, so
        /// cancelling never suppresses a message. The setter then sets DialogResult, ending the
        /// modal loop.
        /// </summary>
        private AceMessageBoxResult Result
        {
            get
            {
                return m_Result; 
            }
            set
            {
                m_Result = value;
                if (value != AceMessageBoxResult.Cancel) 
                {
                    int hashCode = GetMessageHashCode();
                    if (m_IsAnnoying && m_DontShowAgainCb.Checked && !IxnelixGui.Application.Options.AnnoyingMessages.Contains(hashCode))
                        IxnelixGui.Application.Options.AnnoyingMessages.Add(GetMessageHashCode());
                    if (m_IsAnnoying && !m_DontShowAgainCb.Checked)
                        IxnelixGui.Application.Options.AnnoyingMessages.RemoveAll(hc => hc == hashCode);
                    DialogResult = DialogResult.OK;
                }
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Detaching from the application's skin event matters because the application would
        /// otherwise keep a reference to this disposed form and keep restyling it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_DontShowAgainCb = new System.Windows.Forms.CheckBox();
            this.m_MessageLbl = new System.Windows.Forms.Label();
            this.m_ButtonsPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_DontShowAgainCb
            // 
            this.m_DontShowAgainCb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_DontShowAgainCb.AutoSize = true;
            this.m_DontShowAgainCb.Location = new System.Drawing.Point(12, 39);
            this.m_DontShowAgainCb.Name = "m_DontShowAgainCb";
            this.m_DontShowAgainCb.Size = new System.Drawing.Size(152, 17);
            this.m_DontShowAgainCb.TabIndex = 1;
            this.m_DontShowAgainCb.Text = "אל תציג הודעה זאת שוב";
            this.m_DontShowAgainCb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_DontShowAgainCb.UseVisualStyleBackColor = true;
            // 
            // m_MessageLbl
            // 
            this.m_MessageLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_MessageLbl.AutoSize = true;
            this.m_MessageLbl.Location = new System.Drawing.Point(213, 9);
            this.m_MessageLbl.Name = "m_MessageLbl";
            this.m_MessageLbl.Size = new System.Drawing.Size(40, 13);
            this.m_MessageLbl.TabIndex = 2;
            this.m_MessageLbl.Text = "הודעה";
            this.m_MessageLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_ButtonsPanel
            // 
            this.m_ButtonsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ButtonsPanel.Location = new System.Drawing.Point(175, 33);
            this.m_ButtonsPanel.Name = "m_ButtonsPanel";
            this.m_ButtonsPanel.Padding = new System.Windows.Forms.Padding(3);
            this.m_ButtonsPanel.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonsPanel.TabIndex = 3;
            // 
            // AceMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(262, 62);
            this.Controls.Add(this.m_ButtonsPanel);
            this.Controls.Add(this.m_MessageLbl);
            this.Controls.Add(this.m_DontShowAgainCb);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(253, 100);
            this.Name = "AceMessageBox";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AceMessageBox";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    [SaveAsElement]
    public class AceMessageBoxHashCodes: AceList<int> 
    {
        public AceMessageBoxHashCodes(): base()
        {
        }
    }

    /// <summary>
    /// Button that carries the AceMessageBoxResult it reports when clicked; it auto-sizes to its
    /// text.
    /// </summary>
    public class AceMessageBoxButton : Button
    {
        private AceMessageBoxResult m_Result;
        public AceMessageBoxButton(AceMessageBoxResult buttonResult) : this(buttonResult, null)
        {
        }

        public AceMessageBoxButton(AceMessageBoxResult buttonResult, string buttonText) 
        {

            AutoSize = true;
            Padding = new Padding(2,1,2,1);
            m_Result = buttonResult;
            // Null or empty text, which is what GetButtonText returns when no texts were passed,
            // falls back to the display name of the result enum value.
            if (string.IsNullOrEmpty(buttonText))
            {
                Text = Reflection.GetEnumValueDisplayName(buttonResult);
            }
            else
            {
                Text = buttonText;
            }
        }

        public AceMessageBoxResult Result
        {
            get
            {
                return m_Result;
            }
        }
    }

}
