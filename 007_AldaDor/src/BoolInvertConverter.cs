using System;
using System.Globalization;
using ZALLELOR.GUI;

namespace AldaDor
{
    /// <summary>
    /// Negates a bool in both directions and treats null as false.
    /// </summary>
    public class BoolInvertConverter : ConverterBase<BoolInvertConverter>
    {
        /// <summary>
        /// Value Converter
        /// </summary>
        /// <param name="value">パラメータ値</param>
        /// <param name="targetType">Binding先の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives true. A non-bool non-null value throws InvalidCastException, because
            // nothing catches it here.
            return (value == null) || (!(bool)value);
        }

        /// <summary>
        /// Value Back Convertor
        /// </summary>
        /// <param name="value">Binding先の値</param>
        /// <param name="targetType">パラメータ値の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the same logic as Convert, because negation is its own inverse.
            return (value == null) || (!(bool)value);
        }
    }
}
