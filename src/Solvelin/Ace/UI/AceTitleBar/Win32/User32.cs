using System.Runtime.InteropServices;

namespace Solvelin.Ace.UI.AceTitleBar.Win32
{
    /// <summary>GetSysColor indexes.</summary>
    public enum SysColors
    {
        COLOR_GRADIENTACTIVECAPTION = 27,
        COLOR_GRADIENTINACTIVECAPTION = 28
    }

    /// <summary>Direction of the title bar gradient; the value is the brush angle in degrees.</summary>
    public enum GradientDirection
    {
        None = 0,
        TopToBottom = 90
    }

    public static class User32
    {
        /// <summary>The system color as a COLORREF (0x00BBGGRR).</summary>
        [DllImport("user32.dll")]
        public static extern uint GetSysColor(SysColors nIndex);
    }
}
