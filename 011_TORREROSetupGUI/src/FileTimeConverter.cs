/*
 * Turns a bound DateTime into its short date string in the current thread culture, ignoring
 * oCulture.
 */
using ZALLELOR.GUI;
using System;

namespace TORREROSetup.GUI
{
    public class FileTimeConverter : ConverterBase<FileTimeConverter>
    {
        public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture)
        {
            return ((DateTime)oValue).ToShortDateString();
        }
    }
}
