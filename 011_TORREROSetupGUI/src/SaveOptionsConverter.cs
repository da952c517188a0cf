/*
 * A two-way converter between the SaveOptions enum and its int value, so a binding can hold the
 * option as an integer and write it back unchanged.
 */
using System;
using ZALLELOR.GUI;

namespace TORREROSetup.GUI
{
    public class SaveOptionsConverter : ConverterBase<SaveOptionsConverter>
    {
        public SaveOptionsConverter()
            : base()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((int)((SaveOptions)value));
        }

        public override object ConvertBack(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
        {
            // An int that matches no SaveOptions member still casts without error and passes
            // through as an unnamed enum value.
            return ((SaveOptions)((int)oValue));
        }
    }
}
