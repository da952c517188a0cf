/*
 * Shows a standard WPF message box owned by the application's main window and returns the user's
 * choice. Every overload takes the same path: it blocks on the application dispatcher, reads the
 * main window there, runs MessageBox.Show on that window's dispatcher and copies the result out
 * through a captured local.
 */
using System.Windows;

namespace ZALLELOR.GUI
{
    public static class MsgBoxInvoke
    {
        public static MessageBoxResult Show(string szMessage)
        {
            // Cancel is only the starting value; the synchronous Invoke below replaces it with the
            // box's result before the return.
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            // Invoke blocks the caller until the box closes, so the write to eResult inside the
            // lambda is done when the method returns; Application.Current and its MainWindow must
            // both be set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                // Passing the window as owner ties the box to it, and Dispatcher.Invoke runs the
                // call inline when it is already on that dispatcher's thread.
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage));
            });
            return eResult;
        }

        public static MessageBoxResult Show(string szMessage, string szCaption)
        {
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage, szCaption));
            });
            return eResult;
        }

        /// <summary>
        /// The button set limits which results the user can return, e.g. only OK or Cancel for
        /// MessageBoxButton.OKCancel.
        /// </summary>
        public static MessageBoxResult Show(string szMessage, string szCaption, MessageBoxButton eButton)
        {
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage, szCaption, eButton));
            });
            return eResult;
        }

        public static MessageBoxResult Show(string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon)
        {
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage, szCaption, eButton, eIcon));
            });
            return eResult;
        }

        /// <summary>
        /// eDefaultResult picks the button that is focused when the box opens.
        /// </summary>
        public static MessageBoxResult Show(string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon, MessageBoxResult eDefaultResult)
        {
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage, szCaption, eButton, eIcon, eDefaultResult));
            });
            return eResult;
        }
        /// <summary>
        /// eOptions flags, such as right-to-left reading, go straight through to MessageBox.Show.
        /// </summary>
        public static MessageBoxResult Show(string szMessage, string szCaption, MessageBoxButton eButton, MessageBoxImage eIcon, MessageBoxResult eDefaultResult, MessageBoxOptions eOptions)
        {
            MessageBoxResult eResult = MessageBoxResult.Cancel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Window oWindow = Application.Current.MainWindow;
                oWindow.Dispatcher.Invoke(() => eResult = MessageBox.Show(oWindow, szMessage, szCaption, eButton, eIcon, eDefaultResult, eOptions));
            });
            return eResult;
        }
    }
}
