/*
 * Converts between an integer-typed property value and a check box's bool: any non-zero number
 * reads as checked, and a bool written back becomes 1 or 0 in the integer type the held Property
 * declares. Errors in either direction are shown in a message box instead of being thrown, and
 * each direction then returns a fixed fallback.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RalleRex.Data;

namespace AldaDor
{
    public class CheckBoxConverter : IValueConverter
    {
        /// <summary>
        /// Only its DataType is read, and it is read on every ConvertBack call rather than cached.
        /// </summary>
        private Property mProperty;
        public CheckBoxConverter(Property oProperty)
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
                // Convert.ToInt32 turns null into 0 and true into 1, and rounds fractional input,
                // so 0.4 reads as unchecked; input it cannot convert lands in the catch and yields
                // null.
                return (System.Convert.ToInt32(value) != 0);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return null;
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
                if (value is bool)
                {
                    Byte val = (Byte)((System.Convert.ToBoolean(value)) ? 1 : 0);
                    // The boxed result has the declared type, e.g. true with Int16 gives (Int16)1;
                    // BitField shares the UInt64 form and None gives null.
                    switch (mProperty.DataType)
                    {
                        case Property.DataTypes.None:
                            return null;
                        case Property.DataTypes.Int8:
                            return (SByte)val;
                        case Property.DataTypes.Int16:
                            return (Int16)val;
                        case Property.DataTypes.Int32:
                            return (Int32)val;
                        case Property.DataTypes.Int64:
                            return (Int64)val;
                        case Property.DataTypes.UInt8:
                            return (Byte)val;
                        case Property.DataTypes.UInt16:
                            return (UInt16)val;
                        case Property.DataTypes.UInt32:
                            return (UInt32)val;
                        case Property.DataTypes.UInt64:
                            return (UInt64)val;
                        case Property.DataTypes.BitField:
                            return (UInt64)val;
                    }
                }
                // Reached for a non-bool value or a DataType with no case; after the message box
                // the method returns (SByte)0 whatever DataType says.
                throw new NotSupportedException();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return (SByte)0;
        }
    }
}
