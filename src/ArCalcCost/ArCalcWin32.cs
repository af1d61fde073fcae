/*
 * Wraps three user32 calls so that a missing library or entry point gives zero or false instead of
 * an exception. The ref RECT overload of SendMessage first calls the native function. When that is
 * unavailable or returns 0 for LVM_GETSUBITEMRECT, it computes the rectangle from the WinForms
 * ListView behind the handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArCalcCost
{
    /// <summary>
    /// Sequential layout lets it marshal by reference as four native ints; for LVM_GETSUBITEMRECT
    /// the caller puts the sub-item index in top.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// user32-Aufrufe; wo user32 fehlt oder nichts tut (Mono), wirft keiner, und LVM_GETSUBITEMRECT
    /// liefert das Rechteck aus den Grenzen der ListView selbst
    /// </summary>
    public static class ArCalcWin32
    {
        /// <summary>
        /// The list-view message numbers are offsets from LVM_FIRST; the LVS_EX values are
        /// extended-style bit flags that can be combined with |.
        /// </summary>
        public const int LVM_FIRST = 0x1000;
        public const int LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54;
        public const int LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55;
        public const int LVM_GETSUBITEMRECT = LVM_FIRST + 56;
        public const int LVS_EX_SUBITEMIMAGES = 0x00000002;
        public const int LVS_EX_TRACKSELECT = 0x00000008;
        public const int LVS_EX_FULLROWSELECT = 0x00000020;
        public const int LVS_EX_DOUBLEBUFFER = 0x00010000;
        public const int LVS_EX_AUTOAUTOARRANGE = 0x01000000;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr NativeSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int NativeSendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam);

        [DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
        private static extern bool NativeLockWindowUpdate(IntPtr hWndLock);

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                return NativeSendMessage(hWnd, msg, wParam, lParam);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Zero is returned when user32 or the entry point is missing; other exceptions are
                // not caught.
                return IntPtr.Zero;
            }
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam)
        {
            int result = 0;
            try
            {
                result = NativeSendMessage(hWnd, msg, wParam, ref lParam);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
            // The fallback runs both when the native call was unavailable and when it ran and
            // returned 0.
            if (result == 0 && msg == LVM_GETSUBITEMRECT)
                result = GetSubItemRect(hWnd, wParam, ref lParam);
            return result;
        }

        /// <summary>
        /// Rechteck des Subitems lParam.top der Zeile item aus den Grenzen der ListView
        /// </summary>
        private static int GetSubItemRect(IntPtr hWnd, int item, ref RECT rect)
        {
            // FromHandle finds only a control created in this process; any other handle yields
            // null and the result 0.
            ListView listView = Control.FromHandle(hWnd) as ListView;
            // The sub-item index arrives in rect.top, as the message expects; rect.left is not
            // read.
            int subItem = rect.top;
            if (listView == null || item < 0 || item >= listView.Items.Count || subItem < 0 || subItem >= listView.Columns.Count)
                return 0;
            ListViewItem lvi = listView.Items[item];
            Rectangle bounds = lvi.Bounds;
            // Sub-item 0 keeps the whole item bounds.
            if (subItem > 0 && subItem < lvi.SubItems.Count)
                bounds = lvi.SubItems[subItem].Bounds;
            else if (subItem > 0)
            {
                // Sub-items beyond the item's SubItems get a rectangle built from column widths in
                // Columns order. With widths 100, 80 and 60, the item at left 0 and sub-item 2,
                // this gives left 180 and width 60.
                int left = bounds.Left;
                for (int i = 0; i < subItem; i++)
                    left += listView.Columns[i].Width;
                bounds = new Rectangle(left, bounds.Top, listView.Columns[subItem].Width, bounds.Height);
            }
            rect.left = bounds.Left;
            rect.top = bounds.Top;
            rect.right = bounds.Right;
            rect.bottom = bounds.Bottom;
            // Nonzero, like a successful native call.
            return 1;
        }

        public static bool LockWindowUpdate(IntPtr hWndLock)
        {
            try
            {
                return NativeLockWindowUpdate(hWndLock);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Also false when user32 is not available.
                return false;
            }
        }

        /// <summary>
        /// gibt den geladenen Katalog frei
        /// </summary>
        public static void UnloadEKP()
        {
            // Clears the elements loaded in CostElementBroker.
            CostElementBroker.Unload();
        }
    }
}
