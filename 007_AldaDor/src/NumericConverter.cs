/*
 * Shows integer, bit-field, byte-array and UTF-8 property values as zero-padded text in binary,
 * octal, decimal or hexadecimal, and parses such text back into the property's declared type. The
 * constructor fixes the base and pad width once from the Property's ViewType and DataType. Convert
 * formats each CLR type it meets with that base and width, while ConvertBack first asks the
 * Property to validate the text and then parses it per DataType. Display errors go to a message
 * box; parse errors silently hand the text back. FormatConvertBack holds a separate parse of
 * decimal text scaled by Format, Divisor and Multiplier.
 */
using ZALLELOR.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using RalleRex.Data;

namespace AldaDor
{
    public class NumericConverter : IValueConverter
    {
        /// <summary>
        /// Radix for every System.Convert call: 2, 8, 10 or 16.
        /// </summary>
        private int mViewBase;
        /// <summary>
        /// Minimum digit count for padding; it stays 0 for decimal view and for DataType None, so
        /// those values are never padded.
        /// </summary>
        private int mPedCount;
        private Property mProperty;
        public NumericConverter(Property oProperty)
        {
            mProperty = oProperty;
            // Sets digits per byte: 8 for binary, 3 for octal, 2 for hex, none for decimal. Any
            // other ViewType throws, so the converter can only be built for these four.
            switch (mProperty.ViewType)
            {
                case Property.ViewTypes.Binary:
                    mViewBase = 2;
                    mPedCount = 8;
                    break;
                case Property.ViewTypes.Octal:
                    mViewBase = 8;
                    mPedCount = 3;
                    break;
                case Property.ViewTypes.Decimal:
                    mViewBase = 10;
                    break;
                case Property.ViewTypes.Hexadecimal:
                    mViewBase = 16;
                    mPedCount = 2;
                    break;
                default:
                    throw new ArgumentException();
            }

            // Scales the per-byte count by the type's width in bytes, e.g. hex UInt32 gives 2*4 =
            // 8 digits and octal Int16 gives 3*2 = 6; types without a case here, such as Utf8,
            // keep the one-byte count.
            switch (mProperty.DataType)
            {
                case Property.DataTypes.None:
                    mPedCount = 0;
                    break;
                case Property.DataTypes.Int8:
                case Property.DataTypes.UInt8:
                case Property.DataTypes.Array:
                    break;
                case Property.DataTypes.Int16:
                case Property.DataTypes.UInt16:
                    mPedCount *= 2;
                    break;
                case Property.DataTypes.Int32:
                case Property.DataTypes.UInt32:
                    mPedCount *= 4;
                    break;
                case Property.DataTypes.Int64:
                case Property.DataTypes.UInt64:
                    mPedCount *= 8;
                    break;
                case Property.DataTypes.BitField:
                    // Bit fields size the padding from BitCount, rounding up: binary uses BitCount
                    // itself and octal uses BitCount/3 rounded up, so 10 bits give 3 + 1 = 4 octal
                    // digits; the hexadecimal case divides by 8 and rounds up the same way.
                    // Decimal view matches no case and keeps 0.
                    switch (mProperty.ViewType)
                    {
                        case Property.ViewTypes.Binary:
                            mPedCount = oProperty.MemoryExtension.BitValue.BitCount;
                            break;
                        case Property.ViewTypes.Octal:
                            mPedCount = oProperty.MemoryExtension.BitValue.BitCount / 3 + ((oProperty.MemoryExtension.BitValue.BitCount % 3 == 0) ? 0 : 1);
                            break;
                        case Property.ViewTypes.Hexadecimal:
                            mPedCount = oProperty.MemoryExtension.BitValue.BitCount / 8 + ((oProperty.MemoryExtension.BitValue.BitCount % 8 == 0) ? 0 : 1);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Value Converter
        /// </summary>
        /// <param name="value">パラメータ値</param>
        /// <param name="targetType">Binding先の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A property marked invalid passes its value through unformatted.
                if (mProperty.IsInvalid)
                {
                    return value;
                }
                if (value == null)
                {
                    return "";
                }
                else if (value is byte)
                {
                    return System.Convert.ToString((byte)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is sbyte)
                {
                    // Outside decimal view the sbyte is reinterpreted as its byte bits, so -1
                    // shows as "FF" in hex and "11111111" in binary; decimal view keeps the sign,
                    // "-1".
                    return (mViewBase == 10 ? System.Convert.ToString((SByte)value, mViewBase) : System.Convert.ToString(unchecked((byte)(SByte)value), mViewBase)).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is short)
                {
                    // For bases 2, 8 and 16, System.Convert.ToString writes negative values as
                    // two's complement bits, so Int16 -1 in hex becomes "ffff", upper-cased to
                    // "FFFF".
                    return System.Convert.ToString((Int16)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is ushort)
                {
                    return System.Convert.ToString((UInt16)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is int)
                {
                    return System.Convert.ToString((Int32)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is uint)
                {
                    return System.Convert.ToString((UInt32)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is long)
                {
                    return System.Convert.ToString((Int64)value, mViewBase).PadLeft(mPedCount, '0').ToUpper();
                }
                else if (value is ulong)
                {
                    if (mProperty.DataType == Property.DataTypes.BitField)
                    {
                        ulong d = (ulong)value;
                        // Bit fields start from the low 32 bits only.
                        var result = System.Convert.ToString((UInt32)(d & 0xFFFFFFFF), mViewBase);
                        // When the high half is non-zero, the whole 64-bit value is converted at
                        // once.
                        if (d > 0xFFFFFFFF)
                        {
                            result = UInt64ToString(d, mViewBase);
                        }
                        return result.PadLeft(mPedCount, '0').ToUpper();
                    }
                    else
                    {
                        // This builds non-bitmap ulong text from the whole value padded to the
                        // full width. A zero high half is left out, so values up to 32
                        // bits show only the low half padded to half the width. For example,
                        // UINT64 hex 0x1F shows as "0000001F".
                        ulong d = (UInt64)value;
                        UInt32 dh = (UInt32)((d >> 32) & 0xFFFFFFFF);
                        UInt32 dl = (UInt32)(d & 0xFFFFFFFF);
                        return (dh == 0 ? System.Convert.ToString(dl, mViewBase).PadLeft(mPedCount >> 1, '0').ToUpper() :
                                UInt64ToString(d, mViewBase).PadLeft(mPedCount, '0').ToUpper());
                    }
                }
                else if (value is string)
                {
                    // The text is turned into bytes by ToUtf8ByteArray, and those bytes are
                    // written by the byte-array ToString extension in the view base.
                    return ((string)value).ToUtf8ByteArray().ToString(mViewBase);
                }
                else if (value is byte[])
                {
                    // Only UInt8 and None element types are handled; any other element type falls
                    // through to the NotSupportedException.
                    switch (mProperty.MemoryExtension.ArrayInfo.Type)
                    {
                        case Property.DataTypes.UInt8:
                            return ((byte[])value).ToString(mViewBase);
                        case Property.DataTypes.None:
                            return "";
                    }
                }
                throw new NotSupportedException();
            }
            catch (Exception e)
            {
                // Every display failure is shown to the user, and the binding then gets the int 0
                // rather than a string.
                System.Windows.MessageBox.Show(e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Value Back Convertor
        /// </summary>
        /// <param name="value">Binding先の値</param>
        /// <param name="targetType">パラメータ値の型</param>
        /// <param name="parameter"></param>
        /// <param name="culture">カルチャ</param>
        /// <returns>変換結果</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Text that the Property's Validation rejects is returned as it is, without
                // parsing.
                if (!mProperty.Validation(value, culture).IsValid)
                {
                    return value;
                }
                else if (value is string)
                {
                    string sval = value as string;
                    switch (mProperty.DataType)
                    {
                        case Property.DataTypes.None:
                            return new byte[0];
                        case Property.DataTypes.Int8:
                            // Parsing uses the same base as display. For bases 2, 8 and 16,
                            // System.Convert reads the top bit as the sign, so "FF" for Int8 in
                            // hex gives -1, which matches how Convert writes negatives.
                            return System.Convert.ToSByte(sval, mViewBase);
                        case Property.DataTypes.Int16:
                            return System.Convert.ToInt16(sval, mViewBase);
                        case Property.DataTypes.Int32:
                            return System.Convert.ToInt32(sval, mViewBase);
                        case Property.DataTypes.Int64:
                            return System.Convert.ToInt64(sval, mViewBase);
                        case Property.DataTypes.UInt8:
                            return System.Convert.ToByte(sval, mViewBase);
                        case Property.DataTypes.UInt16:
                            return System.Convert.ToUInt16(sval, mViewBase);
                        case Property.DataTypes.UInt32:
                            return System.Convert.ToUInt32(sval, mViewBase);
                        case Property.DataTypes.UInt64:
                            return System.Convert.ToUInt64(sval, mViewBase);
                        case Property.DataTypes.Utf8:
                            // Utf8 text is read as byte digits in the view base and then decoded
                            // into a string, the reverse of the string case in Convert.
                            return sval.ParseByteArray(mViewBase).ToUtf8String();
                        case Property.DataTypes.Array:
                            switch (mProperty.MemoryExtension.ArrayInfo.Type)
                            {
                                // Inside an Array, None elements give an empty byte array and
                                // UInt8 elements are parsed into bytes; other element types break
                                // out to the NotSupportedException.
                                case Property.DataTypes.None:
                                    return new byte[0];
                                case Property.DataTypes.UInt8:
                                    return sval.ParseByteArray(mViewBase);
                            }
                            break;
                        case Property.DataTypes.BitField:
                            return System.Convert.ToUInt64(sval, mViewBase);
                    }
                }
                throw new NotSupportedException();
            }
            catch { }
            // Because the catch is empty, parse errors, overflow and unsupported types all return
            // the input text itself with no message box, unlike Convert.
            return value;
        }

        /// <summary>
        /// Writes a 64-bit unsigned value in base 2, 8, 10 or 16.
        /// </summary>
        private static string UInt64ToString(ulong value, int radix)
        {
            // For bases 2, 8 and 16 a long's bits are written as unsigned digits.
            return radix == 10 ? value.ToString(CultureInfo.InvariantCulture) : System.Convert.ToString(unchecked((long)value), radix);
        }

        /// <summary>
        /// Parses decimal text into the declared integer type after undoing display scaling; it has
        /// no catch of its own, so conversion and overflow errors reach its caller.
        /// </summary>
        private object FormatConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
            {
                var ni = CultureInfo.CurrentUICulture.NumberFormat;

                // When the text contains the UI culture's currency decimal separator, Remove is
                // applied with both currency separators, and the number is then divided by 10 to
                // the power of Format and rewritten with Format decimals; e.g. if "1234" remains
                // and Format is 2, the text becomes "12.34".
                if (str.IndexOf(ni.CurrencyDecimalSeparator) >= 0)
                {
                    str = str.Remove(ni.CurrencyGroupSeparator, ni.CurrencyDecimalSeparator);
                    str = ((System.Convert.ToDecimal(str) / (decimal)Math.Pow(10, mProperty.Format))).ToString(string.Format("F{0}", mProperty.Format), culture);
                }

                var d = System.Convert.ToDecimal(str);
                // Undoes display scaling: with Multiplier 10 and Divisor 1 the text 123 becomes
                // 12.3, which the Int32 case rounds to 12.
                d = d * (decimal)mProperty.Divisor / (decimal)mProperty.Multiplier;

                // Each integer case rounds the scaled decimal and throws OverflowException when it
                // is outside the target's range. For an Array of UInt8 the decimal's text is
                // parsed as byte digits in the view base.
                switch (mProperty.DataType)
                {
                    case Property.DataTypes.None:
                        return null;
                    case Property.DataTypes.Int8:
                        return System.Convert.ToSByte(d);
                    case Property.DataTypes.Int16:
                        return System.Convert.ToInt16(d);
                    case Property.DataTypes.Int32:
                        return System.Convert.ToInt32(d);
                    case Property.DataTypes.Int64:
                        return System.Convert.ToInt64(d);
                    case Property.DataTypes.UInt8:
                        return System.Convert.ToByte(d);
                    case Property.DataTypes.UInt16:
                        return System.Convert.ToUInt16(d);
                    case Property.DataTypes.UInt32:
                        return System.Convert.ToUInt32(d);
                    case Property.DataTypes.UInt64:
                        return System.Convert.ToUInt64(d);
                    case Property.DataTypes.Utf8:
                        return System.Convert.ToString(d);
                    case Property.DataTypes.Array:
                        switch (mProperty.MemoryExtension.ArrayInfo.Type)
                        {
                            case Property.DataTypes.None:
                                return "";
                            case Property.DataTypes.UInt8:
                                return System.Convert.ToString(d).ParseByteArray(mViewBase);
                        }
                        break;
                    case Property.DataTypes.BitField:
                        return System.Convert.ToUInt64(d);
                }
            }
            // Also reached for non-string input and for Array element types other than None and
            // UInt8.
            throw new NotSupportedException();
        }
    }
}
