/*
 * Declares native user32 and gdi32 entry points, with the virtual-screen metric indexes and the
 * SRCCOPY raster code they take. The GDI calls fit the usual screen-copy sequence: the desktop
 * window's DC, a compatible memory DC and bitmap, SelectObject, BitBlt, then ReleaseDC, DeleteDC
 * and DeleteObject.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanralin.Windows
{
    /// <summary>GetSystemMetrics indexes of the virtual screen (all monitors).</summary>
    public enum SystemMetric
    {
        /// <summary>
        /// X and Y give the virtual screen's left and top edges, which can be negative when a
        /// monitor sits left of or above the primary one; CX and CY give its width and height.
        /// </summary>
        SM_XVIRTUALSCREEN = 76,
        SM_YVIRTUALSCREEN = 77,
        SM_CXVIRTUALSCREEN = 78,
        SM_CYVIRTUALSCREEN = 79
    }

    /// <summary>Windows API functions of user32 and gdi32.</summary>
    public static class Win32
    {
        /// <summary>BitBlt raster operation: copy the source.</summary>
        public const int SRCCOPY = 0x00CC0020;

        #region user32

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// A DC from GetWindowDC goes back through ReleaseDC with the same window handle; DCs from
        /// CreateCompatibleDC are freed with DeleteDC instead.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// With bRevert false this returns the handle of the window menu, which AppendMenu and
        /// RemoveMenu then take as hMenu.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSystemMenu(int hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int AppendMenu(int hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll")]
        public static extern int RemoveMenu(int hMenu, int uPosition, int uFlags);

        #endregion

        #region gdi32

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int cx, int cy);

        /// <summary>
        /// Returns the object that was selected before; selecting it back before DeleteDC frees the
        /// bitmap for DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

        /// <summary>
        /// Copies a cx by cy block from (x1, y1) in hdcSrc to (x, y) in hdc; with rop SRCCOPY the
        /// pixels are copied unchanged.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr ho);

        #endregion
    }
}
