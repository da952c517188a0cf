/*
 * Displays a ulong divided by 1000 and stores edited text multiplied by 1000.
 */
using System;
using System.Globalization;
using ZALLELOR.GUI;

namespace TORREROReader.GUI
{
    public class SpeedoMileageConverter : ConverterBase<SpeedoMileageConverter>
    {
        /// <summary>
        /// Integer division drops the remainder, so 12345 displays as 12.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (ulong)value / 1000;
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (UInt64.Parse(value as string)) * 1000;
    }
}
