/*
 * Passes a bound value through unless it is null or converts to integer zero, in which case it
 * yields an empty string so the field shows blank.
 */
using System;
using System.Globalization;
using ZALLELOR.GUI;

namespace TORREROReader.GUI
{
    public class CrashForceConverter : ConverterBase<CrashForceConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value != null) &&
                (System.Convert.ToInt32(value) != 0))
            {
                return value;
            }
            else
            {
                return "";
            }
        }
    }
}
