/*
 * Thin static helpers over the Lanralin.Windows.Win32 wrappers for a form's system menu. They get
 * the menu's handle, remove the item given by mnuPosition with flag 4096, append a text item with
 * a command id, or append a separator using flag 2048. Each returns the wrapper's raw result.
 */
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
    public class SystemMenuAPI
    {
        public static int GetSysMenuHandle(Form form)
        {
            return Lanralin.Windows.Win32.GetSystemMenu(form.Handle.ToInt32(), false);
        }

        public static long RemoveSysMenu(int mnuHandle, int mnuPosition)
        {
            return Lanralin.Windows.Win32.RemoveMenu(mnuHandle, mnuPosition, 4096);
        }

        public static long AppendSysMenu(int mnuHandle, int MenuID, string mnuText)
        {
            return Lanralin.Windows.Win32.AppendMenu(mnuHandle, 0, MenuID, mnuText);
        }

        public static long AppendSeparator(int mnuHandle)
        {
            return Lanralin.Windows.Win32.AppendMenu(mnuHandle, 2048, 0, null);
        }

    }
}
