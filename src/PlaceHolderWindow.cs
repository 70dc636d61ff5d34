/*
 * Provides a placeholder control that stands in for a maximized control. It paints a gray hatched
 * background and, once a snapshot of the maximized control has been captured, draws the snapshot
 * over it at half opacity, with a clickable label centered above. MaxPlaceHolderControl sets the
 * label text and captures the snapshot when MaximizedControl is assigned. Clicking its label asks
 * IxnelixGui to restore the maximized control. Saving returns a copy of the stored XmlElement
 * rather than building new XML.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
namespace Solvelin.Ace.UI
{
    [IxnelixControl("Place Holder Control", "Dummy holding place for maximized control", "", IxnelixControlUsage.None)]
    [TypeConverter(typeof(Solvelin.Ace.UI.IxnelixControlTypeConverter))]
    public class PlaceHolderControl:IxnelixControlBase
    {
        public PlaceHolderControl()
        {
            // Double buffering with all painting done in WM_PAINT, together with ResizeRedraw,
            // makes the hatch and snapshot repaint as one pass whenever the size changes.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw |    
            ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            m_Label = new Label();
            m_Label.AutoSize = true;
            // Anchor None is used because the label is positioned by hand in m_Label_SizeChanged
            // and OnResize.
            m_Label.Anchor = AnchorStyles.None;
            m_Label.TextAlign = ContentAlignment.MiddleCenter; 
            m_Label.ForeColor = Color.Black;
            m_Label.BackColor = Color.WhiteSmoke;
            m_Label.Font = new Font("Microsoft Sans Serif", 18, FontStyle.Bold, GraphicsUnit.Point, ((byte)(177)));
            m_Label.BorderStyle = BorderStyle.Fixed3D;
            m_Label.Padding = new Padding(10);
            m_Label.Click += new EventHandler(Label_Click);
            m_Label.SizeChanged += new EventHandler(m_Label_SizeChanged);
            this.Controls.Add(m_Label);

        }
        private void m_Label_SizeChanged(object sender, EventArgs e)
        {
            // The label is centered horizontally. The 30 pixels are taken off the free height
            // before halving, so the label sits 15 pixels above center. For a height of 400 and a
            // label height of 50, top = (400-50-30)/2 = 160 rather than 175.
            m_Label.Left = (Width - m_Label.Width) / 2;
            m_Label.Top = (Height - m_Label.Height - 30) / 2;
        }
        void Label_Click(object sender, EventArgs e)
        {
            OnLabelClick();
        }
        /// <summary>
        /// The base does nothing. MaxPlaceHolderControl overrides this to restore the maximized
        /// control.
        /// </summary>
        protected virtual void OnLabelClick()
        {
        }
        public override string ToString()
        {
            return "Dummy Place Holder";
        }
        Label m_Label;
        protected virtual void SetLabelText(string text)
        {
            m_Label.Text = text;
        }
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int
            nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc,
            int nYSrc, int dwRop);
        [DllImport("User32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        HatchBrush m_br = new HatchBrush(HatchStyle.DottedDiamond, Color.LightGray, Color.Gray);
        Image m_BgImage;
        protected void SetBackgroundImage(Control c)
        {
            // A null control leaves any existing snapshot in place.
            if (c == null)
                return;
            IntPtr sourceDC, destDC;
            // Copies the control's current on-screen pixels from its window DC into a new bitmap
            // of the same size. The previous snapshot is disposed and replaced.
            sourceDC = GetDC(c.Handle);
            Bitmap b = new Bitmap(c.Width, c.Height);
            Graphics g = Graphics.FromImage(b);
            destDC = g.GetHdc();
            BitBlt(destDC, 0, 0, b.Width, b.Height, sourceDC, 0, 0, 0x00CC0020);
            ReleaseDC(c.Handle, sourceDC);
            g.ReleaseHdc(destDC);
            g.Dispose();
            if (m_BgImage != null)
                m_BgImage.Dispose();
            m_BgImage = b;
        }
        private void DrawTransparentImage(Graphics g, Rectangle rc, Image image,
    float opacity)
        {
            // The matrix is identity except for the alpha row. Matrix33 is then overwritten with
            // opacity, which scales each pixel's alpha, so 0.5 makes an opaque pixel half
            // transparent.
            float[][] ptsArray ={
    new float[] {1, 0, 0, 0, 0}, 
    new float[] {0, 1, 0, 0, 0}, 
    new float[] {0, 0, 1, 0, 0}, 
    new float[] {0, 0, 0, 0.5f, 0}, 
    new float[] {0, 0, 0, 0, 1}};
            ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
            clrMatrix.Matrix33 = opacity;
            using (ImageAttributes imgAttributes = new ImageAttributes())
            {
                imgAttributes.SetColorMatrix(clrMatrix);
                g.DrawImage(image, rc, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttributes);
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
            Graphics g = e.Graphics;
            // The hatch always fills the client area. The snapshot, if any, is stretched over the
            // whole control at half opacity, so the hatch shows through it.
            g.FillRectangle(m_br, ClientRectangle);
            if (m_BgImage != null)
            {
                Rectangle rc = new Rectangle(0, 0, Width, Height);
                DrawTransparentImage(g, rc, m_BgImage, 0.5f);
            }
        }
        protected override void OnResize(EventArgs e)
        {
            // Applies the same centering as m_Label_SizeChanged whenever the placeholder itself is
            // resized.
            m_Label.Left = (Width - m_Label.Width) / 2;
            m_Label.Top = (Height - m_Label.Height - 30) / 2;
            base.OnResize(e);
        }
        public override string Caption
        {
            get
            {
                return "המאמר הפעיל נמצא בחלון מוגדל";
            }
        }
        public override System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc, SaveableOption saveableOption)
        {
            // Returns null when no XmlElement is stored. Otherwise it returns a copy made for the
            // target document.
            if (XmlElement == null)
                return null;
            return Lanralin.Misc.Misc.CopyXmlElement(XmlElement, doc);
        }
    }
    [TypeConverter(typeof(Solvelin.Ace.UI.IxnelixControlTypeConverter))]
    [IxnelixControl("ממלא מקום לכתבה", "Dummy holding place for maximized control", "", IxnelixControlUsage.None)]
    public class MaxPlaceHolderControl : PlaceHolderControl
    {
        public MaxPlaceHolderControl()
        {
        }
        public override string ToString()
        {
            return "Maximize Dummy Place Holder";
        }
        protected override void OnLabelClick()
        {
            IxnelixGui.RestoreMaximizedIxnelixControl();
        }
        IIxnelixControl m_MaximizedControl;
        public IIxnelixControl MaximizedControl
        {
            get
            {
                return m_MaximizedControl;
            }
            set
            {
                // Setting the control also sets the label text and takes a new snapshot. A null
                // value, or one that is not a Control, keeps the old snapshot.
                m_MaximizedControl = value;
                SetLabelText("החלון הוגדל למסך מלא. לחץ כאן להחזירו");
                SetBackgroundImage(value as Control);
            }
        }
        public override string Caption
        {
            get
            {
                return "המאמר הפעיל נמצא בחלון מוגדל";
            }
        }
        public override System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc, SaveableOption saveableOption)
        {
            if (XmlElement == null)
                return null;
            return Lanralin.Misc.Misc.CopyXmlElement(XmlElement, doc);
        }
    }
}
