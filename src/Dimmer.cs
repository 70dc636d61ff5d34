/*
 * Covers the whole virtual screen, or one control's screen area, with a topmost form whose
 * background is a screenshot taken just before it opens, greyed unless FadeToGray is off. Start
 * captures the pixels, builds and shows the DimForm. Stop closes it. The FormClosed handler then
 * clears the one static reference, so a later Stop does nothing. FadeToGray and Immediate are
 * static settings read at each Start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lanralin.Windows;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Solvelin.Ace.UI
{
  public class Dimmer
  {
    #region Private Methods
    /// <summary>
    /// Copies the given screen rectangle from the desktop window's device context into a memory
    /// bitmap and returns it as a managed Bitmap. Returns null when the compatible bitmap cannot be
    /// created.
    /// </summary>
    private static Bitmap CaptureImage(Rectangle rect)
    {
      IntPtr hWnd;
      IntPtr hDC;
      IntPtr hMemDC;
      IntPtr hBitmap;
      IntPtr hOld;

      hWnd = Win32.GetDesktopWindow();
      hDC = Win32.GetWindowDC(hWnd);
      hMemDC = Win32.CreateCompatibleDC(hDC);

      hBitmap = Win32.CreateCompatibleBitmap(hDC, rect.Width, rect.Height);
      if (hBitmap != IntPtr.Zero)
      {
        hOld = Win32.SelectObject(hMemDC, hBitmap);

        // The source offset is the rectangle's own screen position, so its top-left pixel lands at
        // (0, 0) of the bitmap even when that position is negative.
        Win32.BitBlt(hMemDC, 0, 0, rect.Width, rect.Height, hDC, rect.X, rect.Y, Win32.SRCCOPY);

        Win32.SelectObject(hMemDC, hOld);
        Win32.DeleteDC(hMemDC);
        Win32.ReleaseDC(Win32.GetDesktopWindow(), hDC);

        // FromHbitmap makes its own copy, which is why the GDI bitmap can be deleted right after.
        Bitmap bmp = Bitmap.FromHbitmap(hBitmap);

        Win32.DeleteObject(hBitmap);

        GC.Collect();

        return bmp;
      }

      // For Mono: there is no gdi32 to copy the screen with; GDI+ copies it.
      if (Type.GetType("Mono.Runtime") != null && rect.Width > 0 && rect.Height > 0)
      {
        Bitmap shot = new Bitmap(rect.Width, rect.Height);
        using (Graphics g = Graphics.FromImage(shot))
          g.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
        return shot;
      }

      return null;
    }

    private static bool m_FadeToGray = true;
    public static bool FadeToGray
    {
      get { return m_FadeToGray; }
      set { m_FadeToGray = value; }
    }
    private static bool m_Immediate = false;
    public static bool Immediate
    {
      get { return m_Immediate; }
      set { m_Immediate = value; }
    }
    #endregion

    #region Public Methods
    public static void Start(Control c, Form owner = null)
    {
      Image image = null;
      Point location = new Point(0, 0);

      // With no control, the capture spans the virtual screen. Its origin can be negative when
      // monitors sit left of or above the primary one.
      if (c == null)
      {
        location.X = Win32.GetSystemMetrics((int)SystemMetric.SM_XVIRTUALSCREEN);
        location.Y = Win32.GetSystemMetrics((int)SystemMetric.SM_YVIRTUALSCREEN);
        int width = Win32.GetSystemMetrics((int)SystemMetric.SM_CXVIRTUALSCREEN);
        int height = Win32.GetSystemMetrics((int)SystemMetric.SM_CYVIRTUALSCREEN);
        // For Mono: there is no user32 to measure the virtual screen; WinForms measures it.
        if (width == 0 && Type.GetType("Mono.Runtime") != null)
        {
          location = SystemInformation.VirtualScreen.Location;
          width = SystemInformation.VirtualScreen.Width;
          height = SystemInformation.VirtualScreen.Height;
        }

        image = CaptureImage(new Rectangle(location.X, location.Y, width, height));
      }
      else
      {
        if (c is Form)
        {
          location = c.Location;
        }
        else
        {
          location = c.Parent.PointToScreen(c.Location);
        }

        image = CaptureImage(new Rectangle(location, c.Size));
      }

      // A failed capture shows nothing and leaves m_DimForm as it was.
      if (image == null)
      {
        return;
      }

      m_DimForm = new DimForm(m_Immediate);
      m_DimForm.BackgroundImageLayout = ImageLayout.None;
      m_DimForm.BackgroundImage = image;
      m_DimForm.Location = location;
      m_DimForm.Size = image.Size;
      m_DimForm.TopMost = true;
      m_DimForm.Owner = owner;  
      m_DimForm.FormClosed += new FormClosedEventHandler(DimForm_FormClosed);


      // Each output colour channel becomes 0.3 R + 0.59 G + 0.11 B of the captured pixel, with
      // alpha kept, so pure red (255,0,0) turns into a grey of about 76.
      if (m_FadeToGray == true)
      {
        Bitmap grayScale = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);

        Graphics g = Graphics.FromImage(grayScale);

        ColorMatrix colorMatrix = new ColorMatrix(
           new float[][]{
            new float[]{.3f, .3f, .3f, 0, 0},
            new float[]{.59f,.59f,.59f,0, 0},
            new float[]{.11f,.11f,.11f,0, 0},
            new float[]{0,0,0,1,0,0},
            new float[]{0,0,0,0,1,0},
            new float[]{0,0,0,0,0,1}
        });

        ImageAttributes attributes = new ImageAttributes();
        attributes.SetColorMatrix(colorMatrix);
        attributes.SetGamma(1.0f);

        g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height,
         GraphicsUnit.Pixel, attributes);

        g.Dispose();

        m_DimForm.BackgroundImage = grayScale;
        m_DimForm.Size = grayScale.Size;
        image.Dispose();
      }

      // The capture happens before Show, so the dim form never appears in its own screenshot.
      m_DimForm.Show();
    }

    static void DimForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      m_DimForm = null;
    }

    public static void Stop()
    {
      if (m_DimForm != null)
      {
        m_DimForm.Close();
      }
    }

    private static DimForm m_DimForm;
    public static Form DimForm
    {
      get { return m_DimForm; }
    }

    #endregion
  }
}
