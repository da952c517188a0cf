/*
 * Declares the window's routed commands and a converter that turns a bool into a color. Every
 * command is owned by WndMain and has empty text, so its name string is its only label. The
 * converter gets its shared base behaviour from ConverterBase, with the type passed as its own
 * generic argument.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZALLELOR.GUI;

namespace TORREROReader.GUI {
    /// <summary>
    /// Commands especific from this software worry of TORRERO implantation
    /// </summary>
    public static class Commands {

        /// <summary>
        /// The empty first argument means the command gives no display text, so any visible label
        /// must be set on the control that uses it.
        /// </summary>
        public static RoutedUICommand Setup = new RoutedUICommand("", "Setup", typeof(WndMain));

        public static RoutedUICommand DirectPage = new RoutedUICommand("", "DirectPage", typeof(WndMain));
        public static RoutedUICommand XpsPreView = new RoutedUICommand("", "XpsPreView", typeof(WndMain));
        public static RoutedUICommand XpsDefault = new RoutedUICommand("", "XpsDefault", typeof(WndMain));
        public static RoutedUICommand XpsPrint   = new RoutedUICommand("", "XpsPrint",   typeof(WndMain));
        public static RoutedUICommand XpsSave    = new RoutedUICommand("", "XpsSave",    typeof(WndMain));
        public static RoutedUICommand ToPriFile      = new RoutedUICommand("", "ToPriFile", typeof(WndMain));
        public static RoutedUICommand SaveLongTermLog= new RoutedUICommand("", "SaveLongTermLog", typeof(WndMain));

        /// <summary>
        /// The four erase commands are separate instances, so each can have its own handler and its
        /// own can-execute check.
        /// </summary>
        public static RoutedUICommand EraseAll       = new RoutedUICommand("", "EraseAll",       typeof(WndMain));
        public static RoutedUICommand EraseRecord    = new RoutedUICommand("", "EraseRecord",    typeof(WndMain));    
        public static RoutedUICommand EraseStatistic = new RoutedUICommand("", "EraseStatistic", typeof(WndMain));
        public static RoutedUICommand EraseLongTermLog = new RoutedUICommand("", "EraseLongTermLog", typeof(WndMain));

        public static RoutedUICommand AllRecordsNotified = new RoutedUICommand("", "AllRecordsNotified", typeof(WndMain));
        public static RoutedUICommand AllRecordsDown     = new RoutedUICommand("", "AllRecordsDown", typeof(WndMain));

        public static RoutedUICommand BinFileSave = new RoutedUICommand("", "BinFileSave", typeof(WndMain));
        public static RoutedUICommand BinFileRead = new RoutedUICommand("", "BinFileRead", typeof(WndMain));
        public static RoutedUICommand FilesDelete = new RoutedUICommand("", "FilesDelete", typeof(WndMain));
    }

    /// <summary>
    /// Convert bool to color
    /// </summary>
    public class ValidDeviceColorConverter : ConverterBase<ValidDeviceColorConverter> {
        /// <summary>
        /// A true value gives LightGray and false gives Maroon. The unboxing cast throws on a null
        /// or non-bool value, so the bound source must always supply a bool.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return (bool) value ? Colors.LightGray : Colors.Maroon;
        }
    }
}
