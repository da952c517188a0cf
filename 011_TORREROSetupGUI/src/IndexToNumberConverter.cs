/*
 * Turns a zero-based int index into a one-based display number, so 0 shows as 1.
 */
using ZALLELOR.GUI;
using System;

namespace TORREROSetup.GUI
{
    public class IndexToNumberConverter : ConverterBase<IndexToNumberConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value + 1;
        }
    }
}
