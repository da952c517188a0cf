/*
 * A WPF validation rule that parses the input as a 64-bit integer, hexadecimal when IsHexInput is
 * set and decimal otherwise, and accepts it only inside the inclusive Min–Max range. By default
 * that range covers every long value.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace ZALLELOR.GUI
{
    public class MinMaxRule : ValidationRule
    {
        private long mMin = Int64.MinValue;
        internal long Min { get { return mMin; } set { mMin = value; } }

        private long mMax = Int64.MaxValue;
        internal long Max { get { return mMax; } set { mMax = value; } }

        private bool mIsHexInput = false;
        internal bool IsHexInput { get { return mIsHexInput; } set { mIsHexInput = value; } }

        public override ValidationResult Validate(object oValue, CultureInfo oCulture)
        {
            long nRetValue = 0;

            try
            {
                string szValue = oValue as string;
                if ((szValue == null) || (szValue.Length == 0))
                {
                    return new ValidationResult(false, "In der Eingabe befindet sich kein gültiger Wert.");
                }

                if (IsHexInput)
                {
                    // AllowHexSpecifier accepts bare digits only: "FF" gives 255,
                    // "FFFFFFFFFFFFFFFF" gives -1, and "0xFF" fails with the parse message as the
                    // error.
                    nRetValue = Int64.Parse(szValue, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else
                {
                    // Parses using the current thread culture, not the oCulture argument.
                    nRetValue = Int64.Parse(szValue);
                }
            }
            catch (Exception oExc)
            {
                return new ValidationResult(false, oExc.Message);
            }

            if ((nRetValue < Min) || (nRetValue > Max))
            {
                return new ValidationResult(false, "Please enter a value in the range: " + Min + " - " + Max + ".");
            }

            return new ValidationResult(true, null);
        }
    }
}
