/*
 * Extends a WPF window with Win32 features that need its native handle: extending the DWM glass
 * frame into the client area, adding custom items to the system menu and running an action when
 * one is chosen, and saving and restoring position, size, state and topmost flag under an HKCU
 * registry key. The handle and HwndSource are captured in the Loaded handler, so the glass and
 * system menu methods must be called after the window has loaded. Each added menu item is stored
 * in a shared list, and the message hook searches that list whenever a WM_SYSCOMMAND arrives.
 * After a restore, the window is clamped to the virtual screen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interop;

namespace ZALLELOR.GUI
{
    /// <summary>
    /// Klasse, die von <see cref="System.Windows.Window"/> abgeleitet ist und zusätzliche Funktionalität bereithält.
    /// </summary>
    public class MainWnd : Window
    {
        #region Constructor / Event Handling

        public IntPtr Handle { get { return moHandle; } }

        public HwndSource HwndSrc { get { return moHwndSrc; } }

        public List<SysCommandItem> SysCommandItems { get { return maSysCommandItems; } }

        /// <summary>
        /// Stays IntPtr.Zero until the Loaded handler sets it.
        /// </summary>
        private IntPtr moHandle = IntPtr.Zero;

        private HwndSource moHwndSrc;

        /// <summary>
        /// AddSysMenuItem appends here and derives each new command ID from the list's current
        /// count.
        /// </summary>
        private List<SysCommandItem> maSysCommandItems = new List<SysCommandItem>();

        /// <summary>
        /// The native handle exists only after the window has been created, so all handle-based
        /// setup waits for Loaded.
        /// </summary>
        public MainWnd()
        {
            Loaded += OnMainWindowLoaded;
        }

        private void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            moHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            moHwndSrc = HwndSource.FromHwnd(Handle);

            // Routes the window's native messages through WndProc so that system menu commands
            // reach the registered delegates.
            HwndSrc.AddHook(new HwndSourceHook(WndProc));

            try
            {
                // Without this, WPF formats bound numbers and dates as en-US; if the tag cannot be
                // resolved, the exception is swallowed and the default language stays.
                Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only WM_SYSCOMMAND is inspected: the first item with a matching ID runs its delegate and
        /// marks the message handled, so default processing is skipped. Every other message, and
        /// any unknown command, is left with bHandled false and passes through.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        {
            if (nMsg == WM_SYSCOMMAND)
            {
                // wParam carries the ID that was passed to InsertMenu in AddSysMenuItem.
                int nSysID = (wParam.ToInt32());
                foreach (SysCommandItem oSysCommandItem in SysCommandItems)
                {
                    if (nSysID == oSysCommandItem.SysID)
                    {
                        oSysCommandItem.Delegate();
                        bHandled = true;
                        break;
                    }
                }
            }

            return IntPtr.Zero;
        }

        #endregion
        #region Window-Methods

        /// <summary>
        /// DwmExtendFrameIntoClientArea returns its HRESULT; with PreserveSig false a failing
        /// HRESULT of DwmIsCompositionEnabled is thrown as an exception, which is why the
        /// callers wrap these calls in try blocks.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// Matches the native MARGINS layout (left, right, top, bottom); sequential layout keeps
        /// this field order for the interop call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        /// <summary>
        /// Makes the whole window glass when DWM composition is on. The HwndSource background must
        /// be transparent, or WPF paints over the extended frame. Without composition nothing
        /// changes, and any exception (for example when called before Loaded) is swallowed.
        /// </summary>
        public void SetWindowTransparent()
        {
            try
            {
                if (DwmIsCompositionEnabled())
                {
                    MARGINS oMargin = new MARGINS();

                    // A margin of -1 on every side extends the frame over the entire client area.
                    oMargin.Top = oMargin.Left = oMargin.Right = oMargin.Bottom = -1;

                    HwndSrc.CompositionTarget.BackgroundColor = Colors.Transparent;
                    DwmExtendFrameIntoClientArea(HwndSrc.Handle, ref oMargin);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Extends the glass only by the given margins. These are WPF device-independent units of
        /// 1/96 inch, so they are scaled to physical pixels using the DPI of a GDI+ Graphics
        /// created on the window handle.
        /// </summary>
        public void SetWindowMargins(Thickness oMargin)
        {
            try
            {
                if (DwmIsCompositionEnabled())
                {
                    HwndSrc.CompositionTarget.BackgroundColor = Colors.Transparent;

                    Graphics g = Graphics.FromHwnd(Handle);

                    var dpiScalingX = g.DpiX;
                    var dpiScalingY = g.DpiY;

                    MARGINS Margin = new MARGINS();

                    // At 144 DPI the factor is 1.5, so a Top of 10 becomes 15 pixels;
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // neighbour.
                    Margin.Top = Convert.ToInt32(oMargin.Top * (dpiScalingY / 96f));
                    Margin.Left = Convert.ToInt32(oMargin.Left * (dpiScalingX / 96f));
                    Margin.Right = Convert.ToInt32(oMargin.Right * (dpiScalingX / 96f));
                    Margin.Bottom = Convert.ToInt32(oMargin.Bottom * (dpiScalingY / 96f));

                    DwmExtendFrameIntoClientArea(HwndSrc.Handle, ref Margin);
                }
            }
            catch (Exception) { }
        }

        #endregion
        #region SystemMenu

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem);

        [DllImport("user32.dll")]
        private static extern uint CheckMenuItem(IntPtr hMenu, int wPosition, int wChecked);

        /// <summary>
        /// WM_SYSCOMMAND is the message Windows sends when a system menu command is chosen; the MF_
        /// values are the standard Win32 menu flags.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int MF_INSERT = 0x0000;
        private const int MF_CHANGE = 0x0080;
        private const int MF_APPEND = 0x0100;
        private const int MF_DELETE = 0x0200;
        private const int MF_REMOVE = 0x1000;
        private const int MF_BYCOMMAND = 0x0000;
        private const int MF_BYPOSITION = 0x0400;
        private const int MF_SEPARATOR = 0x0800;
        private const int MF_ENABLED = 0x0000;
        private const int MF_GRAYED = 0x0001;
        private const int MF_DISABLED = 0x0002;
        private const int MF_UNCHECKED = 0x0000;
        private const int MF_CHECKED = 0x0008;
        private const int MF_USECHECKBITMAPS = 0x0200;
        private const int MF_STRING = 0x0000;
        private const int MF_BITMAP = 0x0004;
        private const int MF_OWNERDRAW = 0x0100;
        private const int MF_POPUP = 0x0010;
        private const int MF_MENUBARBREAK = 0x0020;
        private const int MF_MENUBREAK = 0x0040;
        private const int MF_UNHILITE = 0x0000;
        private const int MF_HILITE = 0x0080;

        /// <summary>
        /// Pairs a system menu command ID with the action WndProc runs when that ID arrives.
        /// </summary>
        public class SysCommandItem
        {
            public int SysID;
            public Action Delegate;
            public SysCommandItem(int nSysID, Action oDelegate)
            {
                SysID = nSysID;
                Delegate = oDelegate;
            }
        }

        /// <summary>
        /// MF_BYPOSITION makes nPosition a zero-based index into the system menu rather than a
        /// command ID; the ID and text are not used for a separator.
        /// </summary>
        public void AddSysMenuSeparator(int nPosition)
        {
            InsertMenu(GetSystemMenu(Handle, false), nPosition, MF_BYPOSITION | MF_SEPARATOR, 0, string.Empty);
        }

        public void AddSysMenuItem(int nPosition, string szTitle, Action oDelegate)
        {
            // IDs start at 1001 and grow with each added item, so the third item added gets 1003.
            // The item is registered before the menu entry exists, so WndProc can find it as soon
            // as the entry can be clicked.
            SysCommandItem oSysCommandItem = new SysCommandItem(1001 + maSysCommandItems.Count, oDelegate);
            maSysCommandItems.Add(oSysCommandItem);

            // Without further flags this is a plain, enabled string item (MF_STRING is zero).
            // GetSystemMenu with false returns the window's own modifiable copy of the menu.
            InsertMenu(GetSystemMenu(Handle, false), nPosition, MF_BYPOSITION, oSysCommandItem.SysID, szTitle);
        }

        public void SetSysMenuCheck(int nPosition, bool bChecked)
        {
            // Addresses the item by index, not by command ID, so nPosition must be the item's
            // current position, which shifts when items are inserted before it; false adds no
            // flag, which equals MF_UNCHECKED.
            CheckMenuItem(GetSystemMenu(Handle, false), nPosition, MF_BYPOSITION | (bChecked ? MF_CHECKED : 0));
        }

        #endregion
        #region Extra-Dialoge

        /// <summary>
        /// Den WindowsState des Hauptfensters in der Registry sichern.
        /// </summary>
        /// <param name="szRegKeyWinPos">
        /// Name des SubKeys unter HKCU\
        /// </param>
        public void SafeLastWindowPos(string szRegKeyWinPos)
        {
            // CreateSubKey opens the key for writing, or creates it if absent, so saving also
            // works on the first run.
            RegistryKey oRgWinState = Registry.CurrentUser.CreateSubKey(szRegKeyWinPos);

            // WindowState is stored as its enum number and Topmost as 0 or 1; RestoreLastWindowPos
            // reads both back as ints.
            oRgWinState.SetValue("State", WindowState, RegistryValueKind.DWord);
            oRgWinState.SetValue("TopMost", Topmost, RegistryValueKind.DWord);

            // Bounds are written only in the Normal state, so a maximized or minimized window
            // leaves the last normal bounds in place. If a value cannot become a DWORD, for
            // example a Width of NaN when none was set, the remaining bounds are skipped.
            if (WindowState == System.Windows.WindowState.Normal)
            {
                try
                {
                    oRgWinState.SetValue("Top", this.Top, RegistryValueKind.DWord);
                    oRgWinState.SetValue("Left", this.Left, RegistryValueKind.DWord);
                    oRgWinState.SetValue("Width", this.Width, RegistryValueKind.DWord);
                    oRgWinState.SetValue("Height", this.Height, RegistryValueKind.DWord);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Die Dimensionen so korrigieren, dass das Fenster innerhalb ds virtuellen Schirmbereichs liegt.
        /// </summary>
        public void WindowSizeToFit()
        {
            // Caps the size at the virtual screen, which spans all monitors; the position is left
            // unchanged.
            if (Height > SystemParameters.VirtualScreenHeight)
            {
                Height = SystemParameters.VirtualScreenHeight;
            }

            if (Width > SystemParameters.VirtualScreenWidth)
            {
                Width = SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// Die Dimensionen so korrigieren, dass das Fenster innerhalb ds virtuellen Schirmbereichs liegt.
        /// </summary>
        public void WindowMoveIntoView()
        {
            // Liegt das Fenster außerhalb des Sichtbaren Bereichs am unteren bzw. rechten Rand. verschieben!
            if (Top + 30 > SystemParameters.VirtualScreenHeight)
            {
                // Keeps at least 30 units inside the screen: with a virtual height of 1080, a Top
                // of 1200 becomes 1050.
                Top = SystemParameters.VirtualScreenHeight - 30;
            }

            if (Left + 30 > SystemParameters.VirtualScreenWidth)
            {
                Left = SystemParameters.VirtualScreenWidth - 30;
            }

            if (Top < 0)
            {	// Verschiebung korrigieren, falls Wert außerhalb des Bildschirmbereichs gerät.
                Top = 0;
            }

            if (Left < 0)
            {	// Verschiebung korrigieren, falls Wert außerhalb des Bildschirmbereichs gerät.
                Left = 0;
            }
        }

        /// <summary>
        /// Den letzten WindowsState des Hauptfensters aus der Registry holen und setzen.
        /// </summary>
        /// <param name="szRegKeyWinPos">
        /// Name des SubKeys unter HKCU\
        /// </param>
        public void RestoreLastWindowPos(string szRegKeyWinPos)
        {
            try
            {
                // Creates the key if it is missing, so on a first run every GetValue returns its
                // default, which is the current property value.
                RegistryKey oRgWinState = Registry.CurrentUser.CreateSubKey(szRegKeyWinPos);

                // Values come back as int because they were saved as DWORDs; when a value is
                // absent, the current Top or Left, truncated to int, is kept.
                Top = (int)oRgWinState.GetValue("Top", (int)Top);
                Left = (int)oRgWinState.GetValue("Left", (int)Left);

                // Size is restored only for resizable windows, which then fall through to the
                // state restore. CanMinimize restores only the state, and NoResize restores
                // neither.
                switch (ResizeMode)
                {
                    case ResizeMode.CanResize:
                    case ResizeMode.CanResizeWithGrip:
                        {
                            this.Width = (int)oRgWinState.GetValue("Width", (int)this.Width);
                            this.Height = (int)oRgWinState.GetValue("Height", (int)this.Height);
                        }
                        goto case ResizeMode.CanMinimize;
                    case ResizeMode.CanMinimize:
                        {
                            WindowState oWinState = (WindowState)oRgWinState.GetValue("State", WindowState);
                            // A saved Minimized state is ignored, so the window never reopens
                            // minimized.
                            if (WindowState.Minimized != oWinState)
                            {
                                WindowState = oWinState;
                            }
                        }
                        break;
                }

                // Any nonzero stored value means topmost; if the value is absent, the current flag
                // is kept.
                Topmost = (int)oRgWinState.GetValue("TopMost", (Topmost ? 1 : 0)) == 0 ? false : true;

                // Clamping runs after every value is applied, so saved bounds that no longer fit
                // the screen are pulled back into view. Any exception, such as a value of an
                // unexpected kind, silently stops the rest of the restore.
                WindowSizeToFit();
                WindowMoveIntoView();
            }
            catch (Exception) { }
        }

        #endregion
    }
}
