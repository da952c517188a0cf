/*
 * Edits a Property's value in a text box. Keystrokes are filtered by Data.ViewType before WPF
 * inserts them: decimal and hexadecimal digits, a single leading minus, a decimal separator with
 * at most Data.Format fraction digits, and a UTF-8 size limit. Float properties bind through
 * Input, which keeps the typed text. Every other type binds to Value through a converter. Edits
 * flow into Value, and ItemBase writes them into Data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using ZALLELOR.Extensions;
using System.Globalization;
using RalleRex.Data;

namespace AldaDor
{
    /// <summary>
    /// Interaktionslogik für TextBoxItem.xaml
    /// </summary>
    public partial class TextBoxItem : ItemBase
    {
        /// <summary>
        /// Last text typed through Input, kept even when it does not parse.
        /// </summary>
        private string mInput = "";
        public string Input
        {
            get
            {
                try
                {
                    // When the stored text parses to the same decimal as Value, the text as typed
                    // is returned. For example, "007" parses to 7, so "007" stays in the box
                    // instead of being replaced by "7". When anything throws or the numbers
                    // differ, Value's own text is shown.
                    var iValue = (decimal)Value;
                    var iInput = System.Convert.ToDecimal(mInput);
                    if (iValue == iInput)
                    {
                        return mInput;
                    }
                }
                catch { }
                return Value.ToString();
            }
            set
            {
                try
                {
                    // The text is stored before parsing, so an unparsable entry is kept while
                    // Value keeps its last good number.
                    mInput = value;
                    Value = System.Convert.ToDecimal(value);
                }
                catch { }
            }
        }

        public TextBoxItem()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshData();
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var iViewType = Data.ViewType;
            switch (iViewType)
            {
                case RalleRex.Data.Property.ViewTypes.Decimal:
                    // Each keystroke must be a digit of the base GetViewTypeBaseNumber returns for
                    // Data.
                    if (!e.Text.IsNumberStyle(Data.GetViewTypeBaseNumber()))
                    {
                        e.Handled = true;
                    }
                    break;

                case RalleRex.Data.Property.ViewTypes.Hexadecimal:
                    try
                    {
                        // For signed values, a minus is accepted only at caret position 0 when the
                        // text has no minus yet.
                        if (Data.IsSignableValue)
                        {
                            var o = sender as TextBox;
                            var cnf = CultureInfo.CurrentUICulture.NumberFormat;
                            if (e.Text == cnf.NegativeSign)
                            {
                                if (o.Text.IndexOf(cnf.NegativeSign) >= 0 || o.SelectionStart != 0)
                                {
                                    e.Handled = true;
                                }
                                break;
                            }
                        }

                        if (!e.Text.IsNumberStyle(Data.GetViewTypeBaseNumber()))
                        {
                            e.Handled = true;
                        }
                    }
                    catch
                    {
                        // Any exception while checking rejects the keystroke.
                        e.Handled = true;
                    }
                    break;

                case RalleRex.Data.Property.ViewTypes.Float:
                    try
                    {
                        var o = sender as TextBox;
                        var cnf = CultureInfo.CurrentUICulture.NumberFormat;
                        // The minus follows the same single-leading rule as in hexadecimal, using
                        // the current UI culture's sign.
                        if (e.Text == cnf.NegativeSign)
                        {
                            if (o.Text.IndexOf(cnf.NegativeSign) >= 0 || o.SelectionStart != 0)
                            {
                                e.Handled = true;
                            }
                            break;
                        }

                        var iIndex = o.Text.IndexOf(cnf.NumberDecimalSeparator);
                        // A second decimal separator is rejected.
                        if (e.Text == cnf.NumberDecimalSeparator)
                        {
                            if (iIndex >= 0)
                            {
                                e.Handled = true;
                            }
                            break;
                        }

                        if (e.Text.IsNumberStyle(10))
                        {
                            var iCount = 0;
                            if (iIndex >= 0)
                            {
                                // Counts the digits after the separator. For example, "1.25" has
                                // the separator at index 1, giving 4 - 1 - 1 = 2.
                                iCount = o.Text.Length - iIndex - 1;
                            }

                            // A digit typed after the separator is rejected when the fraction
                            // already holds Data.Format digits, less any that the selection would
                            // replace. For example, "1.25" with Format 2 and the caret at the end
                            // gives 2 - 0 >= 2, so the digit is rejected.
                            if (iIndex < o.SelectionStart && (iCount - o.SelectionLength) >= Data.Format)
                            {
                                e.Handled = true;
                            }
                            break;
                        }

                        // Anything other than a minus, a separator or a decimal digit is rejected.
                        e.Handled = true;
                    }
                    catch
                    {
                        e.Handled = true;
                    }
                    break;

                case RalleRex.Data.Property.ViewTypes.Utf8:
                    // Checks the bytes of the text as it would be after the keystroke against the
                    // size.
                    var iBox = sender as TextBox;
                    // The selected text is removed before the input is inserted. For example,
                    // "abc" with selection start 1, length 1 and input "x" becomes "axc".
                    var iNewText = iBox.Text.Remove(iBox.SelectionStart, iBox.SelectionLength).Insert(iBox.SelectionStart, e.Text);
                    if (iNewText.ToUtf8ByteArray().Length >= Data.MemoryExtension.ValueInfo.Size)
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus makes the first keystroke replace the whole value.
            ValueControl.SelectAll();
        }

        /// <summary>
        /// Aktualisiert alle Daten der Registerkarte
        /// </summary>
        public override void RefreshData()
        {
            try
            {
                if (Data != null)
                {
                    var Binding = new Binding();
                    Binding.Source = this;
                    Binding.Mode = BindingMode.TwoWay;
                    Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    // Float binds to Input without a converter so partial text survives typing;
                    // other types bind Value through the converter PropertyControl.GetConverter
                    // picks for Data.
                    if (Data.ViewType == Property.ViewTypes.Float)
                    {
                        Binding.Path = new PropertyPath(nameof(Input));
                    }
                    else
                    {
                        Binding.Path = new PropertyPath(nameof(Value));
                        Binding.Converter = PropertyControl.GetConverter(Data);
                    }

                    ValueControl.SetBinding(TextBox.TextProperty, Binding);
                }
            }
            catch { }

            // Runs even if building the binding threw, and resyncs Value from Data.
            base.RefreshData();
        }
    }
}
