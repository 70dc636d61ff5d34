/*
 * Window lookup by screen point and the ancestor walk come straight from user32, while BitBlt only
 * forwards its arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Aoc
{
    /// <summary>Windows API functions (user32); BitBlt is Lanralin.Windows.Win32's.</summary>
    public static class Win32
    {
        /// <summary>
        /// Two ints in declared order, passed by value to WindowFromPoint as the native POINT.
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT Point);

        /// <summary>gaFlags: 1 parent, 2 root, 3 root owner.</summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        public static bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop)
        {
            return Lanralin.Windows.Win32.BitBlt(hdc, x, y, cx, cy, hdcSrc, x1, y1, rop);
        }
    }
}
