/*
 * A hexadecimal editor for a CAN identifier that switches between an 11-bit standard and a 29-bit
 * extended range. The text box binding is built in code when the box loads. It ties the box text
 * two-way to CanID through CanIdTextConverter, checks each edit with a shared CanIdEditValidation
 * instance, and ties MaxLength to Extended through NibbleCountConverter. When Extended changes,
 * the bit limit, digit count and stored ID are all brought to the new range, and the text is
 * reformatted.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ZALLELOR.GUI.Control {
    /// <summary>
    /// Interaction logic for canidedit.xaml
    /// </summary>
    public partial class CanIdEdit : System.Windows.Controls.UserControl {
        public static readonly DependencyProperty CanIDProperty = DependencyProperty.Register(
            "CanID", typeof(uint), typeof(CanIdEdit));

        public uint CanID {
            get { return (uint)GetValue(CanIDProperty); }
            set { SetValue(CanIDProperty, value); }
        }

        public static readonly DependencyProperty ExtendedProperty = DependencyProperty.Register(
            "Extended", typeof(bool), typeof(CanIdEdit), new FrameworkPropertyMetadata(false, OnExtendedPropertyChanged));

        public bool Extended {
            get { return (bool)GetValue(ExtendedProperty); }
            set { SetValue(ExtendedProperty, value); }
        }

        /// <summary>
        /// Inside this callback Extended already holds the new value. For example, switching to
        /// standard turns CanID 0x1ABCDEF into 0x1ABCDEF &amp; 0x7FF = 0x5EF, shown as "5EF".
        /// </summary>
        private static void OnExtendedPropertyChanged(DependencyObject oSource, DependencyPropertyChangedEventArgs e) {
            // swap between standard & extended
            CanIdEdit oThis = (CanIdEdit)oSource;
            bool bNewValue = (bool)e.NewValue;

            // The rule instance is the one attached to the text binding, so the new limit applies
            // to the next edit.
            oThis.moValid.MaxBitCount = (UInt64)(bNewValue == false ? 11 : 29);
            oThis.tbCanId.MaxLength = bNewValue == false ? 3 : 8;
            oThis.CanID = oThis.CanID & (oThis.Extended == false ? 2047u : 536870911u);

            CanIdTextConverter oConv = new CanIdTextConverter();
            // The text is set directly so that it is padded to the new digit count (3 or 8) even
            // when the masked ID did not change.
            oThis.tbCanId.Text = (string)oConv.Convert(oThis.CanID, oThis.CanID.GetType(), oThis, null);
        }


        /// <summary>
        /// This rule's MaxBitCount starts at 0, which makes every nonzero value fail, until
        /// LoadedTextBox or the Extended callback sets it.
        /// </summary>
        private CanIdEditValidation moValid = new CanIdEditValidation();

        public CanIdEdit() {
            InitializeComponent();
        }

        /// <summary>
        /// Each typed chunk is parsed as hex on its own, and marking the event handled drops any
        /// chunk that fails, so only 0-9 and A-F (either case) reach the box.
        /// </summary>
        private void CanIdEditPreviewTextInput(object sender, TextCompositionEventArgs e) {
            // text shall consist only of 0-9 or A-F
            UInt64 value;
            if (UInt64.TryParse(e.Text, System.Globalization.NumberStyles.HexNumber, null, out value) == false) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The converter gets this control as its parameter, because it needs Extended to pick the
        /// padding and the mask.
        /// </summary>
        private void LoadedTextBox(object sender, RoutedEventArgs e) {
            if (sender.GetType() == typeof(TextBox)) {
                TextBox tb = (TextBox)sender;
                Binding binding = new Binding();
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CanIdEdit), 1);
                binding.Path = new PropertyPath("CanID");
                binding.Converter = new CanIdTextConverter();
                binding.ConverterParameter = this;
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                binding.ValidatesOnDataErrors = true;
                binding.NotifyOnValidationError = true;
                binding.ValidationRules.Add(moValid);
                tb.SetBinding(TextBox.TextProperty, binding);

                Binding bindNibbles = new Binding();
                bindNibbles.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CanIdEdit), 1);
                bindNibbles.Path = new PropertyPath("Extended");
                bindNibbles.Converter = new NibbleCountConverter();
                tb.SetBinding(TextBox.MaxLengthProperty, bindNibbles);

                // The Extended callback only fires on a change, so the starting limit is set here
                // for a control that keeps the default.
                moValid.MaxBitCount = (UInt64)(Extended ? 29 : 11);
            }
        }

    }

    public class CanIdEditValidation : ValidationRule {
        private UInt64 mdwMaxBitCount;

        public UInt64 MaxBitCount {
            get { return mdwMaxBitCount; }
            set { mdwMaxBitCount = value; }
        }


        public override ValidationResult Validate(object oValue, CultureInfo oCultureInfo) {
            // text shall consist only of 0-9 or A-F
            UInt64 value;
            if (UInt64.TryParse((string)oValue, System.Globalization.NumberStyles.HexNumber, oCultureInfo, out value) == false) {
                return new ValidationResult(false, "Die Eingabe ist keine gültige Hexadezimalzahl.");
            }
            // 2^n - 1 is the largest allowed value, e.g. 11 bits gives 0x7FF. Typing 800 sets bit
            // 11, the AND with ~0x7FF is nonzero, and the input is rejected with a message naming
            // 0x7FF.
            UInt64 maxValue = (UInt64)Math.Pow(2, mdwMaxBitCount) - 1;

            if((value & ~maxValue) != 0) {
                string strErr = string.Format("Der angegebene Wert ist größer als {0}.", ("0x" + maxValue.ToString("X")));
                return new ValidationResult(false, strErr);
            }

            return new ValidationResult(true, null);
        }
    }

    public class CanIdTextConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            String canId = "";
            // Standard IDs are padded to 3 hex digits and extended IDs to 8, matching the
            // MaxLength from NibbleCountConverter.
            if ((parameter as CanIdEdit).Extended) {
                canId = ((uint)value).ToString("X8");
            } else {
                canId = ((uint)value).ToString("X3");
            }
            return canId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            CanIdEdit oThis = parameter as CanIdEdit;
            UInt32 canId = System.Convert.ToUInt32((string)value, 16);
            // The same mask as the Extended callback keeps the stored value inside 11 or 29 bits.
            canId = canId & ((oThis.Extended) == false ? 2047u : 536870911u);
            return canId;
        }
    }

    public class NibbleCountConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Three hex digits hold 12 bits, which is enough for 11, and eight hold 32, which is
            // enough for 29.
            return (bool)value == false ? 3 : 8;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return (int)value == 8;
        }
    }

}
