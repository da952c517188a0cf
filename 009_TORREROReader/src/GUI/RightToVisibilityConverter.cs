/*
 * Shows a control only when it is not read-only and its rights mask shares a bit with the granted
 * rights; any other case is Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using ZALLELOR.GUI;

namespace TORREROReader.GUI
{
    public class RightToVisibilityConverter : ConverterBase<RightToVisibilityConverter>
    {
        public override object Convert(object[] aValues, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            try
            {
                if ((aValues == null) || (aValues.Length < 3))
                    return Visibility.Collapsed;

                // Unboxing throws if a value is not exactly bool or ushort (a boxed int, for
                // example), and the catch turns that into Collapsed.
                bool bReadOnly = (bool)aValues[0];
                ushort usDirRight = (ushort)aValues[1];
                ushort usRights = (ushort)aValues[2];

                // Example: 0x0004 & 0x0006 = 4, so the control is visible; 0x0001 & 0x0006 = 0, so
                // it is collapsed.
                if (!bReadOnly && ((usDirRight & usRights) != 0))
                    return Visibility.Visible;
            }
            catch { }

            return Visibility.Collapsed;
        }
    }
}
