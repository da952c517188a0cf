/*
 * Maps a stored integer to combo box text and back, using positions in the held Property's Values
 * list, so the number is the index of the shown item. Convert hands back the item at that index or
 * null, without reporting anything; ConvertBack looks the chosen text up and returns its position
 * in the integer type DataType declares, showing any failure in a message box.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using RalleRex.Data;

namespace AldaDor
{
    public class ComboBoxConverter : IValueConverter
    {
        private Property mProperty;
        public ComboBoxConverter(Property oProperty)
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
                // Null input, a value Convert.ToInt32 rejects and an index at or past Values.Count
                // all end in null through the early return, the count check or the empty catch;
                // e.g. with Values ["Off","On"], 1 shows "On" and 2 shows nothing.
                if (value == null) { return null; }
                int index = System.Convert.ToInt32(value);
                if (index < mProperty.Values.Count)
                    return mProperty.Values[index];
            }
            catch { }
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
            // 値に応じて処理を分岐させます
            try
            {
                if (value is string)
                {
                    string sval = value as string;
                    // The position IndexOf finds is cast to the declared type, e.g. "On" in
                    // ["Off","On"] with UInt16 gives (UInt16)1, mirroring the index Convert reads;
                    // BitField is stored as UInt64 and None gives null.
                    switch (mProperty.DataType)
                    {
                        case Property.DataTypes.None:
                            return null;
                        case Property.DataTypes.Int8:
                            return (SByte)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.Int16:
                            return (Int16)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.Int32:
                            return (Int32)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.Int64:
                            return (Int64)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.UInt8:
                            return (Byte)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.UInt16:
                            return (UInt16)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.UInt32:
                            return (UInt32)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.UInt64:
                            return (UInt64)mProperty.Values.IndexOf(sval);
                        case Property.DataTypes.BitField:
                            return (UInt64)mProperty.Values.IndexOf(sval);
                    }
                }
                // Reached for non-string input or a DataType without a case; after the message
                // box, (SByte)0 is returned regardless of the declared type.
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
