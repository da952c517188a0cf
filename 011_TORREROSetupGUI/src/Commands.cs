/*
 * Declares the routed UI commands that the setup GUI's command bindings can refer to, all as
 * public static fields owned by WndMain. They fall into four groups: window and file actions,
 * jumps to install, config and test plus import, setup actions and flashing, and step navigation.
 * Each command carries empty display text, so any label must come from the control that uses it.
 */
using System.Windows.Input;

namespace TORREROSetup.GUI
{
    public static class Commands
    {
        /// <summary>
        /// The name string passed to each command matches its field name, which keeps the command's
        /// Name equal to the member XAML refers to.
        /// </summary>
        public static RoutedUICommand WindowClose = new RoutedUICommand("", "WindowClose", typeof(WndMain));
        public static RoutedUICommand SetupFromFile = new RoutedUICommand("", "SetupFromFile", typeof(WndMain));

        public static RoutedUICommand JumpToInstall = new RoutedUICommand("", "JumpToInstall", typeof(WndMain));
        public static RoutedUICommand JumpToConfig = new RoutedUICommand("", "JumpToConfig", typeof(WndMain));
        public static RoutedUICommand JumpToTest = new RoutedUICommand("", "JumpToTest", typeof(WndMain));
        public static RoutedUICommand ImportConfig = new RoutedUICommand("", "ImportConfig", typeof(WndMain));

        public static RoutedUICommand RunSetup = new RoutedUICommand("", "RunSetup", typeof(WndMain));
        public static RoutedUICommand SaveSetup = new RoutedUICommand("", "SaveSetup", typeof(WndMain));
        public static RoutedUICommand FWFlash = new RoutedUICommand("", "FWFlash", typeof(WndMain));
        public static RoutedUICommand ExtentionFlash = new RoutedUICommand("", "ExtentionFlash", typeof(WndMain));

        public static RoutedUICommand JumpToRun = new RoutedUICommand("", "JumpToRun", typeof(WndMain));
        public static RoutedUICommand JumpToPrev = new RoutedUICommand("", "JumpToPrev", typeof(WndMain));
        public static RoutedUICommand JumpToNext = new RoutedUICommand("", "JumpToNext", typeof(WndMain));
        public static RoutedUICommand JumpToEnd = new RoutedUICommand("", "JumpToEnd", typeof(WndMain));
    }
}
