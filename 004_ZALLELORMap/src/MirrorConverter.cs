/*
 * Converts a bool into a sign factor for bindings: true gives -1 and false gives +1. A null or
 * non-bool value throws at the cast, and conversion works in one direction only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZALLELOR.Map
{
    public class MirrorConverter : IValueConverter
    {
        public object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
        {
            return ((bool)oValue == true) ? -1 : +1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
