/*
 * WPF validation rule that passes any non-empty string and fails everything else with a range
 * message.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.GUI.Control
{
    public class ByteBoxRule:ValidationRule
    {
        public override ValidationResult Validate(object oValue, CultureInfo cultureInfo)
        {
            try
            {
                // A null or non-string value throws here, and the empty catch turns that into a
                // failed result.
                if (((string) oValue).Length > 0)
                    return new ValidationResult(true, null);
            }
            catch { }
            return new ValidationResult(false, "Please enter an value in the range: 0 - 255.");
        }
    }
}
