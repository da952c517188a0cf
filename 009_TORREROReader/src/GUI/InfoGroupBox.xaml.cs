/*
 * A collapsible group box remembers, per user, whether each group was left expanded. Each change
 * to IsExpanded is written to a current-user registry key as a DWord named after the StringGroup's
 * Name. On load, the stored value is read back, and the control's current state serves as the
 * default when no value exists yet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalleRex;
using RalleRex.Data;


namespace TORREROReader.GUI
{
    /// <summary>
    /// Interaction logic for InfoGroupBox.xaml
    /// </summary>
    public partial class InfoGroupBox : UserControl
    {
        public UdsDevice Device
        {
            get { return (UdsDevice)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(UdsDevice), typeof(InfoGroupBox), new FrameworkPropertyMetadata(null));

        public StringGroup StringGroup
        {
            get { return (StringGroup)GetValue(InfoGroupProperty); }
            set { SetValue(InfoGroupProperty, value); }
        }
        public static readonly DependencyProperty InfoGroupProperty = DependencyProperty.Register("StringGroup", typeof(StringGroup), typeof(InfoGroupBox), new UIPropertyMetadata(null));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Defaults to expanded. The change callback is what saves the state to the registry.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(InfoGroupBox), new UIPropertyMetadata(true, OnIsExpandedChanged));

        /// <summary>
        /// Each instance opens, or creates, the subkey when it is constructed.
        /// </summary>
        private Microsoft.Win32.RegistryKey mRegKeyInfoGroups = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Properties.AppResources.szRegKeyInfoGroups);

        public InfoGroupBox()
        {
            this.InitializeComponent();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A stored 0 collapses the box and any other number expands it. Assigning here
                // fires OnIsExpandedChanged, which writes the same value back. Errors such as a
                // null StringGroup or a non-integer value are ignored.
                this.IsExpanded = (Int32)mRegKeyInfoGroups.GetValue(this.StringGroup.Name, IsExpanded ? 1 : 0) != 0;
            }
            catch
            {
            }
        }
        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InfoGroupBox infogroupBox = d as InfoGroupBox;
            // Changes made before StringGroup is set are not saved.
            if (infogroupBox != null && infogroupBox.StringGroup != null)
            {
                bool value = (bool)e.NewValue;
                infogroupBox.mRegKeyInfoGroups.SetValue(infogroupBox.StringGroup.Name, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
    }
}
