using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

using Aoc;
using Aoc.Windows;

namespace Solvelin.Ace.UI
{
	public class AcePrint
	{
		private PrintDialog m_PrintDialog;
		private PageSetupDialog m_PageSetupDialog;
		private PrintPreviewDialog m_PreviewDialog;
		private PrintDocument m_Doc;
		private Image m_Image;
		private bool m_PreviewOn = true;
		
		private string m_Header = null;
		private Font m_HeaderFont = null;
		private StringFormat m_HeaderFormat = null;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public AcePrint()
		{
			m_Doc = new PrintDocument();
			
			m_PrintDialog = new PrintDialog();
			m_PrintDialog.UseEXDialog = true;
			m_PreviewDialog= new PrintPreviewDialog();
			m_PageSetupDialog= new PageSetupDialog();
			
			m_Doc.PrintPage += new PrintPageEventHandler(this.m_Doc_PrintPage);
			
			m_HeaderFont = new Font("Arial", 14, FontStyle.Regular);
			m_HeaderFormat = new StringFormat();
			m_HeaderFormat.Alignment = StringAlignment.Center;
			m_HeaderFormat.LineAlignment = StringAlignment.Center;
			m_HeaderFormat.Trimming = StringTrimming.EllipsisCharacter;
		}
		
		/// <summary>
		/// Gets or sets if Print Preview will be shown before print
		/// </summary>
		public bool PreviewOn
		{
			get	{ return m_PreviewOn; }
			set	{ m_PreviewOn = value; }
		}
		
		/// <summary>
		/// Header of the printed Image
		/// </summary>
		public string Header
		{
			get	{ return m_Header; }
			set	{ m_Header = value; }
		}
		
		/// <summary>
		/// Gets or sets the font of the header
		/// </summary>
		public Font HeaderFont
		{
			get	{ return m_HeaderFont; }
			set	{ m_HeaderFont = value; }
		}

		/// <summary>
		/// Gets or sets the header string format when painting it
		/// </summary>
		public StringFormat HeaderFormat
		{
			get	{ return m_HeaderFormat; }
			set	{ m_HeaderFormat = value; }
		}

		/// <summary>
		/// Show a page setup dialog, allowing the user to define the page size and margins
		/// </summary>
		public DialogResult SetupPage()
		{
			m_PageSetupDialog.Document = m_Doc;
			DialogResult rv = m_PageSetupDialog.ShowDialog();
			return rv;
		}

		/// <summary>
		/// Show print dialog, allowing the suer to choose a printer
		/// </summary>
		public DialogResult SetPrinter()
		{
			m_PrintDialog.Document = m_Doc;
			DialogResult rv = m_PrintDialog.ShowDialog();
			
			return rv;
		}

		/// <summary>
		/// Print an image
		/// </summary>
		/// <param name="im">This image to be printed</param>
		public void PrintImage(Image im)
		{
			m_Image = im;
			if (PreviewOn)
			{
				m_PreviewDialog.Document = m_Doc;
				DialogResult dr = m_PreviewDialog.ShowDialog();
				if (dr != DialogResult.OK)
				{
					return;
				}
			}
			m_Doc.Print();
		}
		
		
		/// <summary>
		/// Print a control
		/// </summary>
		/// <param name="c">The control to be printed</param>
		public void Print(Control c)
		{
			if (c == null)
			{
				return;
			}
			Image img = CaptureControl(c);
			if (img == null)
			{
				return;
			}
			try
			{
				PrintImage(img);
			}
			finally
			{
				m_Image = null;
				img.Dispose();
			}
		}

		
		private void m_Doc_PrintPage(object sender, PrintPageEventArgs e)
		{
			if (m_Image == null)
			{
				return;
			}

			if (m_Header != null)
			{
				RectangleF rect = new RectangleF (e.MarginBounds.Left, 0,
					e.MarginBounds.Width, e.MarginBounds.Top);
				e.Graphics.DrawString(m_Header, m_HeaderFont, Brushes.Black, rect, m_HeaderFormat);
			}
			float ratio = (float) m_Image.Width / (float) m_Image.Height;
			int newWidth = Math.Min(e.MarginBounds.Width, m_Image.Width);
			int newHeight = Math.Min(e.MarginBounds.Height, m_Image.Height);
			float newRatio = (float)newWidth / (float) newHeight;
			
			if (newRatio > ratio)
			{
				newWidth = (int)(newHeight * (float) ratio);
			} 
			else
			{
				newHeight = (int)(newWidth / ratio);
			}
			
			Point start = new Point(e.MarginBounds.X, e.MarginBounds.Y);
			Point ptWidth = new Point(newWidth + start.X, start.Y);
			Point ptHeight = new Point(start.X, start.Y + newHeight);
			
			Rectangle srcRect = new Rectangle(0,0, m_Image.Width, m_Image.Height);
			e.Graphics.DrawImage(m_Image, new Point[] {start, ptWidth, ptHeight}, 
				srcRect, GraphicsUnit.Pixel);
		}
		
		/// <summary>
		/// Take a snapshot of the control state
		/// </summary>
		/// <param name="c">The control to be snapshot</param>
		public static Bitmap CaptureControl(Control c)
		{
			Bitmap bmp;
			
			// For Mono: there is no gdi32 to copy the control's pixels with; GDI+ copies them from the screen.
			if (Type.GetType("Mono.Runtime") != null)
			{
				bmp = new Bitmap(c.Width, c.Height);
				using (Graphics shot = Graphics.FromImage(bmp))
					shot.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, c.Size);
				return bmp;
			}

			System.Drawing.Graphics g = c.CreateGraphics();
			bmp = new Bitmap(c.Width,c.Height,g);
			
			Graphics bp = Graphics.FromImage(bmp);
			
			IntPtr srcDC = g.GetHdc();
			IntPtr dstDC = bp.GetHdc();
			// SRCCOPY raster operation
			Win32.BitBlt(dstDC,0,0,c.ClientRectangle.Width,c.ClientRectangle.Height,
				srcDC,0,0,0x00CC0020);
			
			g.ReleaseHdc(srcDC);
			bp.ReleaseHdc(dstDC);
			
			g.Dispose();
			bp.Dispose();
			
			return bmp;
		}
	}
}
