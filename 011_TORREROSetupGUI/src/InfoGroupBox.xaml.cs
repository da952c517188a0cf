using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using RalleRex;
using RalleRex.Data;

namespace TORREROSetup.GUI
{
    /// <summary>
    /// Interaction logic for InfoGroupBox.xaml
    /// </summary>
    public partial class InfoGroupBox : UserControl
    {
        /// <summary>
        /// Creates an instance of <see cref="InfoGroupBox"/>.
        /// </summary>
        public InfoGroupBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The device whose information is going to be displayed.
        /// </summary>
        public UdsDevice Device
        {
            get { return (UdsDevice)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        /// <summary>A synthesized string group containing all the information 
        /// for a group of data displayed in this control.</summary>
        public StringGroup StringGroup
        {
            get { return (StringGroup)GetValue(InfoGroupProperty); }
            set { SetValue(InfoGroupProperty, value); }
        }

        /// <summary>Gets or sets a value indicating whether this control displays the group in expanded or collapsed mode.</summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>Identifies the <see cref="InfoGroupBox.Device"/> dependency property.</summary>
        public static readonly DependencyProperty DeviceProperty =
            DependencyProperty.Register("Device", typeof(UdsDevice), typeof(InfoGroupBox), new FrameworkPropertyMetadata());

        /// <summary>Identifies the <see cref="InfoGroupBox.StringGroup"/> dependency property.</summary>
        public static readonly DependencyProperty InfoGroupProperty =
            DependencyProperty.Register("StringGroup", typeof(StringGroup), typeof(InfoGroupBox), new UIPropertyMetadata(null));

        /// <summary>Identifies the <see cref="InfoGroupBox.IsExpanded"/> dependency property.</summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(InfoGroupBox), new UIPropertyMetadata(true, OnIsExpandedChanged));

        /// <summary>
        /// Opened, or created if absent, under the current user's hive, so each user keeps separate
        /// expand states, with one value per group name.
        /// </summary>
        private RegistryKey mRegKeyInfoGroups = Registry.CurrentUser.CreateSubKey(Properties.AppResources.szRegKeyInfoGroups);

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current value is the fallback, so a group with no stored entry keeps its
                // state. A null StringGroup or a stored value that is not an int throws here and
                // leaves the state unchanged.
                this.IsExpanded = (int)this.mRegKeyInfoGroups.GetValue(this.StringGroup.Name, (this.IsExpanded) ? 1 : 0) != 0;
            }
            catch
            {
                // swallow
            }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so the default of true is not
        /// stored until it is toggled.
        /// </summary>
        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InfoGroupBox igb = d as InfoGroupBox;
            if((igb != null) && (igb.StringGroup != null))
            {
                bool isExpanded = (bool)e.NewValue;
                // Stored as a DWord 1 or 0 so that OnLoaded's int cast can read it back.
                igb.mRegKeyInfoGroups.SetValue(igb.StringGroup.Name, (isExpanded) ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
