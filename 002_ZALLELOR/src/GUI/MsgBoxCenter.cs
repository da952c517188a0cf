/*
 * Shows standard WPF message boxes centered over their owner window. Each overload first installs
 * a one-shot CBT hook on the current thread and then calls MessageBox.Show. When a window is
 * activated, the hook moves it to the owner's center and removes itself. The hook must be
 * installed before Show, because Show blocks until the box is closed.
 */
using System.Windows;
using System.Windows.Interop;
using System;
using System.Runtime.InteropServices;
using ZALLELOR.Win32Api;

namespace ZALLELOR.GUI
{
    public class MsgBoxCenter
    {
        public static MessageBoxResult Show(Window oOwner, string szMessage)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage);
        }

        public static MessageBoxResult Show(Window oOwner, string szMessage, string szCaption)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage, szCaption);
        }

        public static MessageBoxResult Show(Window oOwner, string szMessage, string szCaption, MessageBoxButton eButton)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage, szCaption, eButton);
        }

        public static MessageBoxResult Show(Window oOwner, string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage, szCaption, eButton, eIcon);
        }

        public static MessageBoxResult Show(Window oOwner, string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon, MessageBoxResult eDefaultResult)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage, szCaption, eButton, eIcon, eDefaultResult);
        }

        public static MessageBoxResult Show(Window oOwner, string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon, MessageBoxResult eDefaultResult, MessageBoxOptions eOptions)
        {
            MsgBoxCenterHelper.CenterNextMsgBoxOnWindow(oOwner);
            return MessageBox.Show(oOwner, szMessage, szCaption, eButton, eIcon, eDefaultResult, eOptions);
        }

        private class MsgBoxCenterHelper
        {
            #region Static msgbox-Helpers / Event Handling

            internal static void CenterNextMsgBoxOnWindow(Window oWindow)
            {
                new MsgBoxCenterHelper(oWindow);
            }

            #endregion
            #region Members / Constructor / Callback / Event Handling

            private int mHookHandle;

            private IntPtr mParentHandle;

            private MsgBoxCenterHelper(Window oWindow)
            {
                User32.HookProcedureDelegate oCallback = new User32.HookProcedureDelegate(CenterMessageProcedure); // Unmanaged callback must be pinned to prevent garbage collection when invoked
                GCHandle.Alloc(oCallback);

                mParentHandle = new WindowInteropHelper(oWindow).Handle;
                // Hooks only the current thread, using the owner's module instance; WH_CBT reports
                // window activation, which lets the callback reach the message box once it is
                // created.
                mHookHandle = User32.SetWindowsHookEx(User32.HookIDs.WH_CBT, oCallback, new IntPtr(User32.GetWindowLong(mParentHandle, User32.GWL_HINSTANCE)), Kernel32.GetCurrentThreadId()).ToInt32();
            }

            /// <summary>
            /// Called for every CBT event on this thread until unhooked; returning 0 lets each
            /// operation proceed.
            /// </summary>
            private int CenterMessageProcedure(int nMessageID, int wParam, int lParam)
            {
                // wParam is the handle of the window being activated, here taken to be the message
                // box.
                if (nMessageID == User32.HCBT_ACTIVATE)
                {
                    RECT oParentRect;
                    User32.GetWindowRect(mParentHandle, out oParentRect);

                    RECT oMessageBoxRect;
                    User32.GetWindowRect(new IntPtr(wParam), out oMessageBoxRect);

                    // For an owner spanning 100 to 900 and a box 300 wide, x = 100 + 400 − 150 =
                    // 350, in screen coordinates.
                    int x = (oParentRect.Left + (oParentRect.Right - oParentRect.Left) / 2) - ((oMessageBoxRect.Right - oMessageBoxRect.Left) / 2);
                    int y = (oParentRect.Top + (oParentRect.Bottom - oParentRect.Top) / 2) - ((oMessageBoxRect.Bottom - oMessageBoxRect.Top) / 2);

                    User32.SetWindowPos(wParam, 0, x, y, 0, 0, User32.FlagsSetWindowPos.SWP_NOSIZE | User32.FlagsSetWindowPos.SWP_NOZORDER | User32.FlagsSetWindowPos.SWP_NOACTIVATE);

                    // Removed after the first activation, so later windows on this thread are not
                    // moved.
                    User32.UnhookWindowsHookEx(mHookHandle);
                }
                return 0;
            }

            #endregion
        }
    }
}
