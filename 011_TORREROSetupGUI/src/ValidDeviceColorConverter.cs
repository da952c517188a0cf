/*
 * Maps a bool to a Color, giving LightGray for true and Maroon for false. A null or non-bool value
 * throws on the unbox.
 */
using ZALLELOR.GUI;
using System;
using System.Windows.Media;

namespace TORREROSetup.GUI
{
    public class ValidDeviceColorConverter : ConverterBase<ValidDeviceColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? Colors.LightGray : Colors.Maroon;
        }
    }
}
