using System;
using System.Globalization;
using System.Windows.Data;
using RalleRex.Data;

namespace AldaDor
{
    /// <summary>
    /// Shows FLOATING view properties as a decimal. The constructor rejects every other view type.
    /// </summary>
    public class FloatConverter : IValueConverter
    {
        private Property mProperty;
        public FloatConverter(Property oProperty)
        {
            mProperty = oProperty;
            if (mProperty.ViewType != Property.ViewTypes.Float)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Value Converter
        /// </summary>
        /// <param name="value">パラメータ値</param>
        /// <param name="targetType">Binding先の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (mProperty.IsInvalid)
                {
                    return value;
                }
                if (value == null)
                {
                    return "";
                }
                else
                {
                    var d = System.Convert.ToDecimal(value);
                    // The editors get fixed-point text with Format decimal places, for example
                    // Format 2 shows 3.14159 as "3.14".
                    switch (mProperty.EditType)
                    {
                        default:
                            return d.ToString(string.Format("F{0}", mProperty.Format), culture);
                    }
                }
            }
            catch { }
            // This is returned when ToDecimal fails. No message box is shown.
            return 0;
        }

        /// <summary>
        /// Value Back Convertor
        /// </summary>
        /// <param name="value">Binding先の値</param>
        /// <param name="targetType">パラメータ値の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Non-numeric input is returned unchanged, so the binding keeps the edited text.
                return System.Convert.ToDecimal(value, culture);
            }
            catch { }
            return value;
        }
    }
}
