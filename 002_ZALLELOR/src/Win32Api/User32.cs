using System;
using System.Runtime.InteropServices;

namespace ZALLELOR.Win32Api
{
    /// <summary>
    /// Window rectangle in screen coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// The user32 declarations used to hook and move windows.
    /// </summary>
    public static class User32
    {
        public delegate int HookProcedureDelegate(int nCode, int wParam, int lParam);

        public enum HookIDs
        {
            WH_CBT = 5
        }

        [Flags]
        public enum FlagsSetWindowPos : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010
        }

        public const int GWL_HINSTANCE = -6;
        public const int HCBT_ACTIVATE = 5;

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowsHookEx(HookIDs eHookId, HookProcedureDelegate oCallback, IntPtr hInstance, int nThreadId);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int hHook);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT oRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, FlagsSetWindowPos eFlags);
    }

    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();
    }
}
