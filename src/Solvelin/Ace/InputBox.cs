using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace
{
    /// <summary>
    /// A dialog that asks for one line of text: Caption is its title and prompt, Text the value
    /// (the one typed when it closes with OK). It opens at the mouse unless Location is set.
    /// </summary>
    public class InputBox : Form
    {
        #region Fields

        private readonly Label m_Label = new Label();
        private readonly TextBox m_TextBox = new TextBox();

        #endregion

        public InputBox()
        {
            RightToLeft = RightToLeft.Yes;
            RightToLeftLayout = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = Cursor.Position;
            ClientSize = new Size(300, 95);

            m_Label.SetBounds(10, 10, 280, 20);
            m_TextBox.SetBounds(10, 32, 280, 20);
            Button ok = new Button();
            ok.Text = "אישור";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(10, 62, 80, 25);
            Button cancel = new Button();
            cancel.Text = "ביטול";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(96, 62, 80, 25);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { m_Label, m_TextBox, ok, cancel });
        }

        public string Caption
        {
            get { return m_Label.Text; }
            set
            {
                m_Label.Text = value;
                base.Text = value;
            }
        }

        /// <summary>The value in the text box.</summary>
        public new string Text
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value; }
        }
    }

    /// <summary>Second name of InputBox, whose Caption it calls Header.</summary>
    public class InputForm : InputBox
    {
        public string Header
        {
            get { return Caption; }
            set { Caption = value; }
        }
    }
}
