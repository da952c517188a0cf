using System;
using System.Linq;
using System.Windows.Data;
using RalleRex.Data;
using System.Windows;

namespace AldaDor
{
    /// <summary>
    /// Shows versions as text and turns edited text back into whatever form the property's DataType
    /// stores.
    /// </summary>
    public class VersionConverter : IValueConverter
    {
        private Property mProperty;

        public VersionConverter(Property oProperty)
        {
            mProperty = oProperty;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null shows as an empty string instead of raising an error.
                if (value == null)
                {   // No Version set 
                    return "";
                }
                
                if(value is ZALLELOR.Version)
                { //  Already a ZALLELOR.Version, return string version 
                    return ((ZALLELOR.Version)value).ToString();
                }
                else if(value is byte[])
                { //  4 byte array, parse as ZALLELOR.Version, return string version 
                    // The byte array goes straight to ZALLELOR.Version; its length is not checked here.
                    return (new ZALLELOR.Version((byte[])value)).ToString();
                }
                else if(value is String)
                {   // Already a string, hopefully something we understand 
                    // Strings pass through unparsed, so a malformed version still shows as typed.
                    return (string)value;
                }
                
                throw new NotSupportedException();  // Don't recognize 
            }
            catch( Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if( value is string )
                {   // Expecting to convert from a string version 
                    // The edited text is parsed once per target type: kept as a string, a
                    // ZALLELOR.Version, or its Binary bytes.
                    switch( mProperty.DataType )
                    {
                        case Property.DataTypes.Utf8:
                            return (string)value;
                        case Property.DataTypes.Array:
                            return (new ZALLELOR.Version((string)value)).Binary;
                        case Property.DataTypes.Version:
                            return new ZALLELOR.Version((string)value);
                    }
                }

                // Reached for non-string input or any DataType not listed above.
                throw new NotSupportedException();  // Unknown conversion
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }
    }
}
