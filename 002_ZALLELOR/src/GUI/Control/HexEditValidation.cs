/*
 * Checks text typed into a TextBoxHex as a WPF validation rule. The text must parse as an unsigned
 * hexadecimal number, and it must fit in the box's BitCount bits. It must also not exceed the
 * box's MaxValue and must not be below its MinValue. The first check that fails returns an invalid
 * result with a message naming the limit, printed as 0x plus uppercase hex.
 */
using System;
using System.Windows.Controls;



namespace ZALLELOR.GUI.Control
{
    public class HexEditValidation : ValidationRule
    {
        private TextBoxHex mTextBoxHex;
        /// <summary>
        /// Keeps the text box so that each Validate call reads its current BitCount, MinValue and
        /// MaxValue.
        /// </summary>
        public HexEditValidation(TextBoxHex oTextBoxHex) : base()
        {
            mTextBoxHex = oTextBoxHex;
        }

        public override ValidationResult Validate(object oValue, System.Globalization.CultureInfo oCultureInfo)
        {
            ulong lValue;
            if (!ulong.TryParse((string)oValue, System.Globalization.NumberStyles.HexNumber, oCultureInfo, out lValue))
            {
                return new ValidationResult(false, "Die Eingabe ist keine gültige Hexadezimalzahl.");
            }

            // Bereich verlassen?
            ulong lRangeMask = mTextBoxHex.BitCount >= 64 ? ulong.MaxValue : (ulong)Math.Pow(2, mTextBoxHex.BitCount) - 1;
            // The mask has the low BitCount bits set, so any set bit above them means the value
            // does not fit. For example, BitCount 8 gives mask 0xFF, and input 1FF is rejected
            // because bit 8 survives the AND.
            if ((lValue & ~lRangeMask) != 0)
            {
                string szMessage = string.Format("Der angegebene Wert passt nicht in den zur Verfügung stehende Speicherbereich ({0}).", "0x" + lRangeMask.ToString("X"));
                return new ValidationResult(false, szMessage);
            }

            // The bit mask becomes the upper limit, lowered to MaxValue when that is smaller. With
            // mask 0xFF and MaxValue 0x7F, input 80 fails here and the message shows 0x7F.
            if (lRangeMask > mTextBoxHex.MaxValue)
            {
                lRangeMask = mTextBoxHex.MaxValue;
            }
            if (lValue > lRangeMask)
            {
                string szMessage = string.Format("Der angegebene Wert ist größer als der Maximalwert ({0}).", "0x" + lRangeMask.ToString("X"));
                return new ValidationResult(false, szMessage);
            }
            if (lValue < mTextBoxHex.MinValue)
            {
                string szMessage = string.Format("Der angegebene Wert ist kleiner als der Minimalwert ({0}).", "0x" + mTextBoxHex.MinValue.ToString("X"));
                return new ValidationResult(false, szMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
