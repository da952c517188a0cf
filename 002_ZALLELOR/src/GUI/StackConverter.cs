/*
 * Supplies WPF value converters for bindings: a chain that applies up to five converters forward
 * and undoes them in reverse, boolean logic over one or several values, truthiness and count tests
 * mapped to bool or Visibility, and integer-to-text conversion in bases 2, 8, 10 and 16. It also
 * covers equality and Version comparison, joining validation messages, and enum texts fetched from
 * EnumHelpers. Most converters read a string parameter and treat any "!" in it as a request to
 * invert the result, and several multi-value ones treat "+" as a switch from OR to AND. Each class
 * derives from ConverterBase of itself and overrides only the single-value or multi-value methods
 * it supports. No state is kept between calls apart from the stage properties of the chain.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ZALLELOR.Extensions;
namespace ZALLELOR.GUI {
    /// <summary>
    /// Chains up to five IValueConverter stages so one binding can apply them in sequence.
    /// Converter1 must be set because it is called without a null check; Converter2 to Converter5
    /// are optional and each null one is skipped, so gaps such as a null Converter3 with a set
    /// Converter4 are allowed.
    /// </summary>
    public class StackConverter : ConverterBase<StackConverter> {
        public IValueConverter Converter1 { get; set; }
        public IValueConverter Converter2 { get; set; }
        public IValueConverter Converter3 { get; set; }
        public IValueConverter Converter4 { get; set; }
        public IValueConverter Converter5 { get; set; }
        /// <summary>
        /// Feeds the bound value to Converter1 and each later non-null stage's output to the next,
        /// e.g. a bool negator then a bool-to-Visibility stage turns true into false and then
        /// Collapsed. Every stage receives the same target type and parameter, so a "!" meant for
        /// one stage is also read by any other stage that honours it.
        /// </summary>
        public override object Convert(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) { 
            object oResult = Converter1.Convert(oValue, oTargetType, oParameter, oCulture);
            if (Converter2 != null) {
                oResult = Converter2.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter3 != null) {
                oResult = Converter3.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter4 != null) {
                oResult = Converter4.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter5 != null) {
                oResult = Converter5.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            return oResult;
        }

        /// <summary>
        /// In the multi-binding form the whole values array is handed to Converter1 as one object,
        /// so Converter1 must accept an object array; its result then passes through the remaining
        /// stages exactly as in the single-value form.
        /// </summary>
        public override object Convert(object [] aValues, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) { 
            object oResult = Converter1.Convert(aValues, oTargetType, oParameter, oCulture);
            if (Converter2 != null) {
                oResult = Converter2.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter3 != null) {
                oResult = Converter3.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter4 != null) {
                oResult = Converter4.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            if (Converter5 != null) {
                oResult = Converter5.Convert(oResult, oTargetType, oParameter, oCulture);
            }
            return oResult;
        }

        /// <summary>
        /// Runs the stages in reverse, Converter5 down to Converter2 with null ones skipped and
        /// Converter1 last, mirroring the order used by Convert.
        /// </summary>
        public override object ConvertBack(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            if (Converter5 != null) {
                oValue = Converter5.ConvertBack(oValue, oTargetType, oParameter, oCulture);
            }
            if (Converter4 != null) {
                oValue = Converter4.ConvertBack(oValue, oTargetType, oParameter, oCulture);
            }
            if (Converter3 != null) {
                oValue = Converter3.ConvertBack(oValue, oTargetType, oParameter, oCulture);
            }
            if (Converter2 != null) {
                oValue = Converter2.ConvertBack(oValue, oTargetType, oParameter, oCulture);
            }
            return Converter1.ConvertBack(oValue, oTargetType, oParameter, oCulture);
        }
    }

    /// <summary>
    /// Negates a bool in both directions; null and any non-bool value count as false and therefore
    /// come out as true. The parameter is ignored.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolInvertConverter : ConverterBase<BoolInvertConverter> {
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) { return value == null || (value is bool) == false || (bool)value == false; }

        public override object ConvertBack(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) { return value == null || (value is bool) == false || (bool)value == false; }
    }

    /// <summary>
    /// Maps bool to Visibility, using Collapsed for the hidden state so the element takes no layout
    /// space.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolVisibilityConverter : ConverterBase<BoolVisibilityConverter> {
        /// <summary>
        /// Only a boxed true counts as visible; null or a non-bool such as the int 1 gives
        /// Collapsed, or Visible when "!" is present.
        /// </summary>
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            bool bIsVisible = value != null && value is bool && (bool)value == true;  
            if (parameter != null && parameter is string && (parameter as string).Contains("!"))  {
                bIsVisible = !bIsVisible;
            }
            return bIsVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Visible maps to true while Hidden and Collapsed map to false, and "!" flips the result,
        /// so a round trip with the same parameter returns the original bool.
        /// </summary>
        public override object ConvertBack(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            bool bVisible = false;
            bool bInvert = parameter != null && parameter is string && (parameter as string).Contains("!");
            if(Enum.IsDefined(typeof(Visibility), value))
                bVisible = (Visibility)value == Visibility.Visible;
            if(bInvert)
                bVisible = !bVisible;
            return bVisible;
        }
    
        /// <summary>
        /// Without "+" the result is true if any entry is true; with "+" only if every entry is
        /// true. "!" inverts the combined result before it becomes Visible or Collapsed, so "+!"
        /// hides the element exactly when all inputs are true.
        /// </summary>
        public override object Convert(object [] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(values == null)
                throw new ArgumentException();

            bool bInvert = false;
            bool bAnd = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
                bAnd = (parameter as string).Contains("+");
            }
            // The accumulator starts at the neutral value of the chosen operation, true for AND
            // and false for OR, so an empty array gives Visible under "+" and Collapsed otherwise,
            // before inversion.
            bool OR = bAnd;  
            foreach (object oValue in values) {
                // Null or non-bool entries are skipped in OR mode but force the AND result to
                // false at once, e.g. {true, null} gives Visible without "+" and Collapsed with
                // it.
                if (oValue == null || (oValue is bool) == false) {
                    if (!bAnd)
                        continue;
                    OR = false;
                    break;
                }
                if(bAnd) {
                    OR &= (bool)oValue;
                } else {
                    OR |= (bool)oValue;
                }
            }
            if (bInvert) OR = !OR;
            return OR ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Writes the same bool into every source slot, one per target type: true for Visible,
        /// false for Hidden or Collapsed, both flipped when "!" is set.
        /// </summary>
        public override object[] ConvertBack(object  value, Type [] targetTypes, object  parameter, System.Globalization.CultureInfo  culture) {
            object [] results = new object [targetTypes.Length];			
            bool bVisible = false;
            bool bInvert = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
            }
            if(Enum.IsDefined(typeof(Visibility), value))
                bVisible = (Visibility)value == Visibility.Visible;
            if(bInvert)
                bVisible = !bVisible;
            for (int i = 0; i < results.Length; i++) {
                results[i] = bVisible;
            }
            return results;
        }
    }

    /// <summary>
    /// Logical AND over a multi-binding returning a bool; "!" turns it into NAND.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolAndConverter : ConverterBase<BoolAndConverter> {
        public override object Convert(object [] values, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            if(values == null)
                throw new ArgumentException();

            bool bInvert = parameter != null && parameter is string && (parameter as string).Contains("!");
            
            // Every entry reached must be a bool, otherwise ArgumentException is thrown; the first
            // false ends the scan early, so later entries are not checked. An empty array yields
            // true, or false with "!".
            foreach (object vValue in values) {
                if((vValue is bool) == false) 
                    throw new ArgumentException();

                if((bool)vValue == false) 
                    return bInvert;
            }
            return !bInvert;
        }

        /// <summary>
        /// Pushes the one bool, inverted under "!", back to all sources alike. The value is unboxed
        /// directly, so it must be a boxed bool.
        /// </summary>
        public override object[] ConvertBack(object  value, Type [] targetTypes, object  parameter, System.Globalization.CultureInfo  culture) {
            object [] results = new object [targetTypes.Length];			
            bool bResult = false;
            bool bInvert = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
            }
            bResult = (bool)value;
            if(bInvert)
                bResult = !bResult;
            for (int i = 0; i < results.Length; i++) {
                results[i] = bResult;
            }
            return results;
        }
    }

    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolOrConverter : ConverterBase<BoolOrConverter> {
        /// <summary>
        /// Logical OR returning a bool: the first true entry ends the scan. Null and non-bool
        /// entries are skipped rather than rejected, so {null, false} and an empty array both give
        /// false, and "!" flips every outcome.
        /// </summary>
        public override object Convert(object [] values, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            if(values == null)
                throw new ArgumentException();

            bool bInvert = parameter != null && parameter is string && (parameter as string).Contains("!");
            
            foreach (object vValue in values) {
                if((vValue is bool) && (bool)vValue == true) 
                    return !bInvert;
            }
            return bInvert;
        }
    }

    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolXOrConverter : ConverterBase<BoolXOrConverter> {
        /// <summary>
        /// Exclusive OR of exactly two values; any other count throws ArgumentException, and both
        /// entries must be boxed bools for the casts to succeed. {true, false} gives true, {true,
        /// true} gives false, and "!" turns it into an equality test.
        /// </summary>
        public override object Convert(object [] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(values == null || values.Length != 2)
                throw new ArgumentException();

            bool bResult = (bool)values[0] ^ (bool)values[1];

            if (parameter != null && parameter is string && (parameter as string).Contains("!"))
                bResult = !bResult;

            return bResult;
        }
    }

    /// <summary>
    /// Tests a value for truthiness: null is false, a boxed built-in integral, floating or decimal
    /// number is true only when non-zero, and any other object is true. "!" inverts, so 0 gives
    /// false, 5 gives true, and with "!" null gives true.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class NullToBoolConverter : ConverterBase<NullToBoolConverter> {
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            bool bResult = false;
            bool bInvert = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
            }

            if(value != null) {
                    // Each numeric type needs its own branch because a boxed value can only be
                    // unboxed to its exact type; casting a boxed short straight to int would
                    // throw. The nullable checks match the same boxed values, since a non-null
                    // nullable boxes as its underlying type.
                    if(value is sbyte || value is sbyte?) 
                        bResult = (sbyte)value != 0;
                else if(value is byte || value is byte?) 
                        bResult = (byte)value != 0;
                else if(value is short || value is short?) 
                        bResult = (short)value != 0;
                else if(value is ushort || value is ushort?) 
                        bResult = (ushort)value != 0;
                else if(value is int || value is int?) 
                        bResult = (int)value != 0;
                else if(value is uint || value is uint?) 
                        bResult = (uint)value != 0;
                else if(value is long || value is long?) 
                        bResult = (long)value != 0;
                else if(value is ulong || value is ulong?) 
                        bResult = (ulong)value != 0;
                else if(value is float || value is float?) 
                        bResult = ((float)value != 0.0f);
                else if(value is double || value is double?) 
                        bResult = ((double)value != 0.0);
                else if(value is decimal || value is decimal?) 
                        bResult = (decimal)value != 0;
                else bResult = true;
            }

            if(bInvert)
                bResult = !bResult;

            return bResult;
        }
    }

    /// <summary>
    /// Applies the same truthiness rules as NullToBoolConverter but returns Visible or Collapsed,
    /// so null or an int 0 hides the element unless "!" is given.
    /// </summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class NullToVisibilityConverter : ConverterBase<NullToVisibilityConverter> {
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            bool bResult = false;
            bool bInvert = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
            }

            if(value != null) {
                    if(value is sbyte || value is sbyte?) 
                        bResult = (sbyte)value != 0;
                else if(value is byte || value is byte?) 
                        bResult = (byte)value != 0;
                else if(value is short || value is short?) 
                        bResult = (short)value != 0;
                else if(value is ushort || value is ushort?) 
                        bResult = (ushort)value != 0;
                else if(value is int || value is int?) 
                        bResult = (int)value != 0;
                else if(value is uint || value is uint?) 
                        bResult = (uint)value != 0;
                else if(value is long || value is long?) 
                        bResult = (long)value != 0;
                else if(value is ulong || value is ulong?) 
                        bResult = (ulong)value != 0;
                else if(value is float || value is float?) 
                        bResult = ((float)value != 0.0f);
                else if(value is double || value is double?) 
                        bResult = ((double)value != 0.0);
                else if(value is decimal || value is decimal?) 
                        bResult = (decimal)value != 0;
                else bResult = true;
            }

            if(bInvert)
                bResult = !bResult;

            return bResult ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    [ValueConversion(typeof(int), typeof(Visibility))]
    public class CountVisibilityConverter : ConverterBase<CountVisibilityConverter> {
        /// <summary>
        /// Only a boxed int counts: any non-zero int, negative ones included, gives Visible, while
        /// null, 0 or another numeric type such as long gives Collapsed, before "!" inversion.
        /// </summary>
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {
            bool bResult = false;
            bool bInvert = false;
            if (parameter != null && parameter is string) {
                bInvert = (parameter as string).Contains("!");
            }

            try {
                if(value != null && value is int && (int)value != 0)
                    bResult = true;
            } catch(Exception) {
            }
            
            if(bInvert)
                bResult = !bResult;

            return bResult ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Uses the same "!" and "+" rules as the multi-value BoolVisibilityConverter, applied to
        /// counts: without "+" any non-zero entry gives Visible, with "+" every entry must be
        /// non-null and non-zero. Non-null entries are unboxed as int, so a value of another type
        /// throws InvalidCastException.
        /// </summary>
        public override object Convert(object [] aValues, Type oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            bool v = true;
            if (aValues == null)
                throw new ArgumentException();

            bool bInvert = false;
            bool bAnd = false;
            if (oParameter != null && oParameter is string) {
                bInvert = (oParameter as string).Contains("!");
                bAnd = (oParameter as string).Contains("+");
            }
            // Starts at true under AND and false under OR; in AND mode only a null or zero entry
            // clears it, and in OR mode each non-zero entry sets it. Counts {3, 0} give Visible
            // without "+" and Collapsed with it.
            bool OR = bAnd;
            foreach (object oValue in aValues) {
                if(oValue == null || (int)oValue == 0) { 
                    if (!bAnd)
                        continue;
                    OR = false;
                    break;
                }
                if (bAnd) {
                    OR = OR;
                } else {
                    OR |= v;
                }
            }
            if (bInvert) OR = !OR;
            return OR ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Maps a bool to the integers 0 and 1: false is 0, true is 1, and "!" swaps them.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(int))]
    public class BoolIndexConverter : ConverterBase<BoolIndexConverter> {
        /// <summary>
        /// Only a boxed bool is inverted and mapped; null or any other type returns 0 whatever the
        /// parameter says.
        /// </summary>
        public override object Convert(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            int iResult = 0;
            bool bInvert = false;
            if (oParameter != null && oParameter is string)
                bInvert = (oParameter as string).Contains("!");

            try {
                if(oValue != null && oValue is bool) {
                    bool bValue = (bool)oValue;
                    if(bInvert)
                        bValue = !bValue;
                    if(bValue)
                        iResult = 1;
                }
                return iResult;
            } catch(Exception) {
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// A positive int maps to true and zero or a negative int to false, then "!" flips that, so
        /// with "!" the value 0 gives true and 1 gives false, matching Convert. A non-int value
        /// returns false.
        /// </summary>
        public override object ConvertBack(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            bool bResult = false;
            bool bInvert = false;
            if (oParameter != null && oParameter is string)
                bInvert = (oParameter as string).Contains("!");

            try {
                if(oValue != null && oValue is int) {
                    bResult = (int)oValue > 0;
                    if(bInvert)
                        bResult = !bResult;
                }
                return bResult;
            } catch(Exception) {
            }

            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Shows integers as text in base 2, 8, 10 or 16 and parses such text back. The parameter has
    /// the form "base,minLength,maxLength", where the last two may be empty or omitted, e.g. "16,4"
    /// pads to four hex digits and "2,,8" keeps at most eight binary digits; without a parameter,
    /// base 10 with no limits is used.
    /// </summary>
    public class RadixConverter : ConverterBase<RadixConverter> {
        /// <summary>
        /// The parameter is parsed before the try block, so a malformed number in it surfaces as
        /// the parse exception itself, while an unsupported base or value type ends in
        /// ArgumentException.
        /// </summary>
        public override object Convert(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            int iBase = 10;
            int iMinLength = 0;
            int iMaxLength = int.MaxValue;
            if (oParameter != null && oParameter is string) {
                string [] sValues = (oParameter as string).Split(',', StringSplitOptions.None);
                iBase = int.Parse(sValues[0]);
                if(sValues.Length > 1 && sValues[1].Length > 0)
                    iMinLength = int.Parse(sValues[1]);
                if(sValues.Length > 2 && sValues[2].Length > 0)
                    iMaxLength = int.Parse(sValues[2]);
            }

            if(iBase != 2 && iBase != 8 && iBase != 10 && iBase != 16)
                throw new ArgumentException();

            try {
                if(oValue != null) {
                    string sResult = null;
                    Type oType = oValue.GetType();
                    // System.Convert.ToString has base overloads only for byte, short, int and
                    // long, so other types are widened first. sbyte goes to short in base 10 to
                    // keep its sign but is reinterpreted as byte otherwise, so -1 prints as "FF"
                    // in base 16 rather than "FFFF". ushort goes to int and uint to long so high
                    // values stay positive; negative short, int and long print as their
                    // two's-complement bits in bases 2, 8 and 16.
                    if(oType == typeof(sbyte))
                        sResult = (iBase == 10 ? System.Convert.ToString((short)((sbyte)oValue), iBase) : System.Convert.ToString(unchecked((byte)(sbyte)oValue), iBase)).PadLeft(iMinLength, '0');
                    if(oType == typeof(byte))
                        sResult = System.Convert.ToString((byte)oValue, iBase).PadLeft(iMinLength, '0');
                    if(oType == typeof(short))
                        sResult = System.Convert.ToString((short)oValue, iBase).PadLeft(iMinLength, '0');
                    if(oType == typeof(ushort))
                        sResult = System.Convert.ToString((int)(ushort)oValue, iBase).PadLeft(iMinLength, '0');
                    if(oType == typeof(int))
                        sResult = System.Convert.ToString((int)oValue, iBase).PadLeft(iMinLength, '0');
                    if(oType == typeof(uint))
                        sResult = System.Convert.ToString((long)(uint)oValue, iBase).PadLeft(iMinLength, '0');
                    if(oType == typeof(long))
                        sResult = System.Convert.ToString((long)oValue, iBase).PadLeft(iMinLength, '0');
                    // ulong goes through a ToString call taking the base, since System.Convert has
                    // no base overload for ulong.
                    if(oType == typeof(ulong))
                        sResult = ((ulong)oValue).ToString(iBase).PadLeft(iMinLength, '0');
                    // A value of any other type, such as decimal, leaves sResult null and falls
                    // through to ArgumentException. Padding happens before trimming, and over-long
                    // text keeps its rightmost digits, so 0x1234 with "16,,2" becomes "34";
                    // ToUpper turns System.Convert's lowercase hex into capitals.
                    if(sResult != null) {
                        if(sResult.Length > iMaxLength)
                            sResult = sResult.Substring(sResult.Length - iMaxLength);
                        return sResult.ToUpper();
                    }
                }
            } catch(Exception) {
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Reads the same parameter format as Convert, so one parameter string serves both
        /// directions of a binding.
        /// </summary>
        public override object ConvertBack(object  oValue, Type  oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            int iBase = 10;
            int iMinLength = 0;
            int iMaxLength = int.MaxValue;
            if (oParameter != null && oParameter is string) {
                string [] sValues = (oParameter as string).Split(',', StringSplitOptions.None);
                iBase = int.Parse(sValues[0]);
                if(sValues.Length > 1 && sValues[1].Length > 0)
                    iMinLength = int.Parse(sValues[1]);
                if(sValues.Length > 2 && sValues[2].Length > 0)
                    iMaxLength = int.Parse(sValues[2]);
            }

            if(iBase != 2 && iBase != 8 && iBase != 10 && iBase != 16)
                throw new ArgumentException();

            // Builds the allowed digits for the base from single hex digits, giving "01" for base
            // 2, "01234567" for base 8 and "0123456789ABCDEF" for base 16.
            string sDigit = "";
            for(int i = 0; i < iBase; i++){
                sDigit += i.ToString("X1"); 
            }
            try {
                string sValue = oValue as string;
                if(sValue != null) {
                    // The text is upper-cased and passed with the digit set to the Accepted
                    // extension, then only its last iMaxLength characters are kept, as in Convert.
                    // Text that ends up empty returns a boxed int 0 whatever the target type.
                    sValue = sValue.ToUpper().Accepted(sDigit.ToUpper());
                    if(sValue.Length > iMaxLength)
                        sValue = sValue.Substring(sValue.Length - iMaxLength);
                    if(sValue.Length == 0)
                        return 0;
                    // The target type picks the parse method. In bases 2, 8 and 16 System.Convert
                    // reads the text as two's complement, so "FF" parsed as sbyte gives -1; a
                    // value too large for the type throws, and the catch turns that into
                    // ArgumentException, as it does for an unsupported target type.
                    if(oTargetType == typeof(sbyte))
                        return System.Convert.ToSByte(sValue, iBase);
                    if(oTargetType == typeof(byte))
                        return System.Convert.ToByte(sValue, iBase);
                    if(oTargetType == typeof(short))
                        return System.Convert.ToInt16(sValue, iBase);
                    if(oTargetType == typeof(ushort))
                        return System.Convert.ToUInt16(sValue, iBase);
                    if(oTargetType == typeof(int))
                        return System.Convert.ToInt32(sValue, iBase);
                    if(oTargetType == typeof(uint))
                        return System.Convert.ToUInt32(sValue, iBase);
                    if(oTargetType == typeof(long))
                        return System.Convert.ToInt64(sValue, iBase);
                    if(oTargetType == typeof(ulong))
                        return System.Convert.ToUInt64(sValue, iBase);
                }
            } catch(Exception) {
            }

            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Returns true when every value equals the first under the first value's Equals, so a boxed
    /// int 1 and a boxed long 1 count as different; "!" inverts. Fewer than two values throw
    /// ArgumentException.
    /// </summary>
    public class IsEquallyConverter : ConverterBase<IsEquallyConverter> {
        public override object Convert(object [] aValues, Type oTargetType, object  oParameter, System.Globalization.CultureInfo  oCulture) {
            if(aValues == null || aValues.Length < 2)
                throw new ArgumentException();
            bool bResult = true;
            object oTestValue = aValues[0];
            foreach(object oValue in aValues) {
                bResult &= oTestValue.Equals(oValue);
            }
            if(oParameter != null && oParameter is string && (oParameter as string).Contains("!"))
                bResult = !bResult;
            return bResult;
        }
    }
    /// <summary>
    /// Returns false only for a boxed double that is non-zero; null, 0.0 and values of any other
    /// type return true. No parameter is read.
    /// </summary>
    public class ProgressWaitConverter : ConverterBase<ProgressWaitConverter> {
        public override object Convert(object  value, Type  targetType, object  parameter, System.Globalization.CultureInfo  culture) {									
            try {
                if(value != null && value is double && (double)value != 0.0)
                    return false;
            } catch(Exception) {
            }

            return true;
        }
    }


    /// <summary>
    /// Returns true when every entry equals the first as a Version, using Version's value equality
    /// operator, so two separate 1.2.3 instances match; "!" inverts. An entry that is not a Version
    /// is treated as null and matches only when the first is not a Version either. A single value
    /// yields true; a null or empty array throws ArgumentException.
    /// </summary>
    public class VersionCompareBoolConverter : ConverterBase<VersionCompareBoolConverter> {
        public override object Convert(object [] aValues, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) {
            if(aValues == null || aValues.Length == 0)
                throw new ArgumentException();

            bool bInvert = false;
            if (oParameter != null && oParameter is string)
                bInvert = (oParameter as string).Contains("!");

            Version v0 = aValues[0] as Version;
            bool bResult = true;
            foreach(object v in aValues) {
                if(v0 != v as Version) {
                    bResult = false;
                    break;
                }
            }

            if(bInvert)
                bResult = !bResult;
            
            return bResult;
        }
    }

    /// <summary>
    /// Runs VersionCompareBoolConverter with the same arguments on a fresh instance and turns its
    /// bool into Visible or Collapsed, so "!" behaves the same way.
    /// </summary>
    public class VersionCompareVisibilityConverter : ConverterBase<VersionCompareVisibilityConverter> {
        public override object Convert(object [] aValues, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) {
            return ((bool)new VersionCompareBoolConverter().Convert(aValues, oTargetType, oParameter, oCulture)) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Joins the messages of a WPF validation error collection into one string, one line per error.
    /// Any other input yields an empty string, and an error whose ErrorContent is not a string
    /// contributes an empty line, because string.Join writes null elements as empty text.
    /// </summary>
    [ValueConversion(typeof(System.Collections.ObjectModel.ReadOnlyObservableCollection<System.Windows.Controls.ValidationError>), typeof(string))]
    public class ValidationErrorsToStringConverter : ConverterBase<ValidationErrorsToStringConverter> {
        public override object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) {
            System.Collections.ObjectModel.ReadOnlyObservableCollection<System.Windows.Controls.ValidationError> aErrors = oValue as System.Collections.ObjectModel.ReadOnlyObservableCollection<System.Windows.Controls.ValidationError>;

            if (aErrors == null)
                return string.Empty;

            return string.Join("\n", aErrors.Select(e => e.ErrorContent as string).ToArray());
        }
    }
    /// <summary>
    /// Returns EnumHelpers.DisplayName for an enum value; null, a non-enum value or any exception
    /// from the lookup gives an empty string.
    /// </summary>
    public class EnumDisplayNameConverter : ConverterBase<EnumDisplayNameConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.DisplayName((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.Description for an enum value, with the same empty-string fallback for
    /// null, non-enum input or a failed lookup.
    /// </summary>
    public class EnumDescriptionConverter : ConverterBase<EnumDescriptionConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.Description((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.ExtendedText for an enum value, falling back to an empty string on null,
    /// non-enum input or any exception.
    /// </summary>
    public class EnumExtendedTextConverter : ConverterBase<EnumExtendedTextConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.ExtendedText((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.ExtendedValue for an enum value, falling back to an empty string on
    /// null, non-enum input or any exception.
    /// </summary>
    public class EnumExtendedValueConverter : ConverterBase<EnumExtendedValueConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.ExtendedValue((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.SerialisationValue for an enum value, falling back to an empty string on
    /// null, non-enum input or any exception.
    /// </summary>
    public class EnumSerialisationValueConverter : ConverterBase<EnumSerialisationValueConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.SerialisationValue((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.Value for an enum value; on failure the binding target receives an empty
    /// string, whatever type the helper normally returns.
    /// </summary>
    public class EnumValueConverter : ConverterBase<EnumValueConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.Value((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
    /// <summary>
    /// Returns EnumHelpers.Position for an enum value; on null, non-enum input or an exception the
    /// target receives an empty string instead of the helper's result.
    /// </summary>
    public class EnumPositionConverter : ConverterBase<EnumPositionConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                if(value != null && value is Enum) {
                    return EnumHelpers.Position((Enum)value);
                }
            } catch {
            }
            return "";
        }
    }
}
