/*
 * Edits one value of a given type through a borderless text box, an optional painted preview on
 * the left and a drop-down button docked right. Text is parsed through the type's TypeConverter on
 * Enter or when focus leaves. The button opens a chooser that depends on the type. Every route
 * ends by assigning Value, whose setter rewrites the text, repaints and raises ValueChanged only
 * when the value actually changes. Layout places the text box between the preview area and the
 * button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Solvelin.Ace
{
    /// <summary>
    /// A small value editor: the value painted by Editor (a swatch for colors, a sample for pen
    /// styles), its text (typed in when TextEditable) and a button that chooses a value: a color
    /// or font dialog, a calendar for dates, a list of values for an enum.
    /// </summary>
    public class PickerBase : UserControl
    {
        #region Fields

        /// <summary>
        /// Chooses which dialog or list the button opens; types other than Color, Font, DateTime
        /// and enums get no chooser.
        /// </summary>
        private readonly Type m_ValueType;
        private readonly TypeConverter m_Converter;
        private readonly TextBox m_TextBox = new TextBox();
        private readonly Button m_Button = new Button();
        private object m_Value;
        private UITypeEditor m_Editor;
        private bool m_PaintValueFrame = true;
        /// <summary>
        /// Pixel width of the preview rectangle; it moves the text box, so changing it relayouts.
        /// </summary>
        private int m_PaintValueWidth = 20;

        #endregion

        public event EventHandler ValueChanged;

        public PickerBase(Type valueType)
        {
            m_ValueType = valueType;
            // Used both to show the value as text and to parse typed text back.
            m_Converter = TypeDescriptor.GetConverter(valueType);
            // The type's registered editor paints the preview; when the type has none this is null
            // and no preview space is reserved.
            m_Editor = TypeDescriptor.GetEditor(valueType, typeof(UITypeEditor)) as UITypeEditor;
            BackColor = SystemColors.Window;
            Size = new Size(114, 21);
            m_TextBox.BorderStyle = BorderStyle.None;
            m_TextBox.BackColor = SystemColors.Window;
            m_TextBox.Leave += delegate { ParseText(); };
            m_TextBox.KeyDown += HandleTextKeyDown;
            m_Button.Text = "▾";
            m_Button.FlatStyle = FlatStyle.Flat;
            m_Button.FlatAppearance.BorderSize = 0;
            // Docking fixes the button's Left at the right edge; OnLayout reads that to size the
            // text box.
            m_Button.Dock = DockStyle.Right;
            m_Button.Width = 16;
            m_Button.Click += HandleButtonClick;
            Controls.Add(m_TextBox);
            Controls.Add(m_Button);
        }

        #region Properties

        public object Value
        {
            get { return m_Value; }
            set
            {
                // object.Equals also handles null on either side, so reassigning an equal value
                // neither rewrites the text nor raises ValueChanged.
                if (Equals(m_Value, value))
                {
                    return;
                }
                m_Value = value;
                // The text is updated before listeners run, so handlers see matching text and
                // value.
                m_TextBox.Text = m_Converter.ConvertToString(value);
                Invalidate();
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Paints the value; null paints nothing.</summary>
        public UITypeEditor Editor
        {
            get { return m_Editor; }
            set
            {
                m_Editor = value;
                PerformLayout();
                Invalidate();
            }
        }

        public bool TextEditable
        {
            get { return !m_TextBox.ReadOnly; }
            set { m_TextBox.ReadOnly = !value; }
        }

        /// <summary>Whether a frame is drawn around the painted value.</summary>
        public bool PaintValueFrame
        {
            get { return m_PaintValueFrame; }
            set
            {
                m_PaintValueFrame = value;
                Invalidate();
            }
        }

        public int PaintValueWidth
        {
            get { return m_PaintValueWidth; }
            set
            {
                m_PaintValueWidth = value;
                PerformLayout();
                Invalidate();
            }
        }

        private bool PaintsValue
        {
            get { return m_Editor != null && m_Editor.GetPaintValueSupported(); }
        }

        private Rectangle ValueRectangle
        {
            // The preview starts at (2,2) and collapses to zero width when nothing is painted. At
            // the default 21-pixel height it is 16 pixels high.
            get { return new Rectangle(2, 2, PaintsValue ? m_PaintValueWidth : 0, ClientSize.Height - 5); }
        }

        #endregion

        #region Drawing and layout

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // With the defaults, the preview's Right is 2+20=22, so the text box starts at 25. The
            // button starts at 114-16=98, giving the text box a width of 98-25-1=72. Without a
            // preview it starts at 5.
            int left = ValueRectangle.Right + 3;
            // Clamped to zero so a very narrow control does not produce a negative text box width.
            m_TextBox.SetBounds(left, (ClientSize.Height - m_TextBox.Height) / 2, Math.Max(0, m_Button.Left - left - 1), m_TextBox.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            // The border is always drawn, but no preview is painted for a null value.
            if (!PaintsValue || m_Value == null)
            {
                return;
            }
            Rectangle r = ValueRectangle;
            m_Editor.PaintValue(m_Value, e.Graphics, r);
            if (m_PaintValueFrame)
            {
                e.Graphics.DrawRectangle(SystemPens.WindowText, r);
            }
        }

        #endregion

        #region Choosing

        private void HandleTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                ParseText();
            }
        }

        /// <summary>Takes the typed text as the value; text that is no value is put back.</summary>
        private void ParseText()
        {
            try
            {
                // Goes through the Value setter, so a successful parse raises ValueChanged like
                // any other assignment.
                Value = m_Converter.ConvertFromString(m_TextBox.Text);
            }
            catch (Exception)
            {
                // Text the converter rejects is replaced with the current value's text, so an
                // invalid entry leaves the value unchanged.
                m_TextBox.Text = m_Converter.ConvertToString(m_Value);
            }
        }

        private void HandleButtonClick(object sender, EventArgs e)
        {
            if (m_ValueType == typeof(Color))
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    // A value that is not a Color opens the dialog at Color.Empty.
                    dialog.Color = m_Value is Color ? (Color)m_Value : Color.Empty;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Value = dialog.Color;
                    }
                }
            }
            else if (m_ValueType == typeof(Font))
            {
                using (FontDialog dialog = new FontDialog())
                {
                    dialog.Font = m_Value as Font;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Value = dialog.Font;
                    }
                }
            }
            else if (m_ValueType == typeof(DateTime))
            {
                // The calendar lives in a drop-down rather than a modal dialog, so the value is
                // set from its DateSelected event, not after a ShowDialog call.
                MonthCalendar calendar = new MonthCalendar();
                calendar.MaxSelectionCount = 1;
                if (m_Value is DateTime)
                {
                    calendar.SetDate((DateTime)m_Value);
                }
                ToolStripDropDown dropDown = new ToolStripDropDown();
                dropDown.Items.Add(new ToolStripControlHost(calendar));
                calendar.DateSelected += delegate(object s, DateRangeEventArgs de)
                {
                    // The drop-down is closed before Value is assigned, so ValueChanged handlers
                    // run with the calendar already gone.
                    dropDown.Close();
                    Value = de.Start;
                };
                // The drop-down opens just below the control, at its left edge.
                dropDown.Show(this, 0, Height);
            }
            else if (m_ValueType.IsEnum)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                foreach (object v in Enum.GetValues(m_ValueType))
                {
                    // Each handler captures its own copy of the value, whatever the language
                    // version's rules for capturing foreach variables.
                    object choice = v;
                    ToolStripMenuItem item = new ToolStripMenuItem(m_Converter.ConvertToString(v));
                    // Marks the entry equal to the current value; with a null value no entry is
                    // checked.
                    item.Checked = Equals(v, m_Value);
                    // Null when the type has no preview editor, so the entries then show text
                    // only.
                    item.Image = PaintValueImage(v);
                    item.Click += delegate { Value = choice; };
                    menu.Items.Add(item);
                }
                menu.Show(this, 0, Height);
            }
        }

        private Image PaintValueImage(object value)
        {
            if (!PaintsValue)
            {
                return null;
            }
            // The bitmap is never narrower than 16 pixels. For example, the default width gives
            // 20x16 and a width of 8 still gives 16x16.
            Bitmap image = new Bitmap(Math.Max(16, m_PaintValueWidth), 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                // The editor fills the whole bitmap, drawing the menu entry's preview the same way
                // the control draws its own.
                m_Editor.PaintValue(value, g, new Rectangle(0, 0, image.Width, image.Height));
            }
            return image;
        }

        #endregion
    }
}
