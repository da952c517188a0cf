using ZALLELOR.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AldaDor
{
    /// <summary>
    /// Interaktionslogik für PasswordBoxItem.xaml
    /// </summary>
    public partial class PasswordBoxItem : ItemBase
    {
        public PasswordBoxItem()
        {
            InitializeComponent();
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Requires Data to be set; only UString properties restrict input here.
            var iViewType = Data.ViewType;
            switch (iViewType)
            {
                case RalleRex.Data.Property.ViewTypes.Utf8:
                    // Checks the bytes of the existing password plus the new keystroke against the size. For example,
                    // with Size 4 and an empty password, a 4-byte character is rejected and a 3-byte one accepted.
                    if ((ValueControl.Password + e.Text).ToUtf8ByteArray().Length >= Data.MemoryExtension.ValueInfo.Size)
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Password is not a dependency property and cannot be bound, so it is copied on every
            // change.
            Value = ValueControl.Password;
        }
    }
}
