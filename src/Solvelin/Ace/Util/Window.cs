using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.Util
{
    public static class Window
    {
        /// <summary>The nearest ancestor of c (not c itself) that is a T; null when there is none.</summary>
        public static T GetParent<T>(Control c) where T : class
        {
            for (Control p = c == null ? null : c.Parent; p != null; p = p.Parent)
            {
                T t = p as T;
                if (t != null)
                    return t;
            }
            return null;
        }

        /// <summary>Index in Screen.AllScreens of the screen that holds p (or is nearest to it).</summary>
        public static int GetScreenId(Point p)
        {
            return IndexOf(Screen.FromPoint(p));
        }

        /// <summary>Index in Screen.AllScreens of the screen that holds most of c; the primary one for null.</summary>
        public static int GetScreenId(Control c)
        {
            return IndexOf(c == null ? Screen.PrimaryScreen : Screen.FromControl(c));
        }

        private static int IndexOf(Screen s)
        {
            Screen[] all = Screen.AllScreens;
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].Bounds == s.Bounds)
                    return i;
            }
            return 0;
        }
    }
}
