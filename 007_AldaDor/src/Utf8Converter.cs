/*
 * Moves single bytes, byte arrays and strings between a property and a text editor as UTF-8 text.
 * Convert first checks the stored value with the held Property's Validation and then decodes bytes
 * into text. ConvertBack encodes the entered text into the shape DataType declares. Failures in
 * either direction are shown in a message box, after which Convert gives an empty string and
 * ConvertBack gives null.
 */
using ZALLELOR.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;
using RalleRex.Data;

namespace AldaDor
{
    public class Utf8Converter : IValueConverter
    {
        private Property mProperty;
        public Utf8Converter(Property oProperty)
        {
            mProperty = oProperty;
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
                // Validation runs on the stored value before display, and a value it rejects is
                // shown as it is, without decoding.
                if (!mProperty.Validation(value, culture).IsValid)
                {
                    return value;
                }
                if (value == null)
                {
                    return "";
                }
                else if (value is byte)
                {
                    // A lone byte is wrapped in a one-element array so that it goes through the
                    // same ToUtf8String decoding as byte arrays.
                    return new byte[] { (byte)value }.ToUtf8String();
                }
                else if (value is string)
                {
                    return value;
                }
                else if (value is byte[])
                {
                    // Only UInt8 and None element types are handled; any other element type ends
                    // in the NotSupportedException.
                    switch (mProperty.MemoryExtension.ArrayInfo.Type)
                    {
                        case Property.DataTypes.UInt8:
                            return ((byte[])value).ToUtf8String();
                        case Property.DataTypes.None:
                            return "";
                    }
                }
                throw new NotSupportedException();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return "";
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
                if (value is string)
                {
                    string sval = value as string;
                    switch (mProperty.DataType)
                    {
                        case Property.DataTypes.UInt8:
                            // A UInt8 property keeps only the first byte of the encoded text, and
                            // any later bytes are dropped.
                            byte[] bs = sval.ToUtf8ByteArray();
                            if (bs.Length != 0)
                            {
                                return bs[0];
                            }
                            // Empty text returns a zero byte, the same type as the non-empty
                            // case.
                            return (byte)0;

                        case Property.DataTypes.Utf8:
                            return sval;
                        // An Array of None elements yields an empty byte array. Array element
                        // types other than None and UInt8 break out to the NotSupportedException,
                        // as do DataTypes with no case and non-string input.
                        case Property.DataTypes.Array:
                            switch (mProperty.MemoryExtension.ArrayInfo.Type)
                            {
                                case Property.DataTypes.None:
                                    return new byte[0];
                                case Property.DataTypes.UInt8:
                                    return sval.ToUtf8ByteArray();
                            }
                            break;

                    }
                }
                throw new NotSupportedException();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return null;
        }
    }
}
