using System;
using System.Windows.Data;
using ZALLELOR;
using RalleRex.Data;
using System.Windows;
using ZALLELOR.Map;

namespace AldaDor
{
    /// <summary>
    /// Shows one coordinate of a GeoSquare or GeoPoint as text; display only, so ConvertBack always
    /// throws.
    /// </summary>
    public class GeoPointConverter : IValueConverter
    {
        private Property mProperty;

        public GeoPointConverter(Property oProperty)
        {
            mProperty = oProperty;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {   // No value set 
                    return "";
                }

                // An Int32 with a ViewType not listed below is not an error here; it falls to the
                // GeoPoint check, fails that, and throws.
                if (value is Int32)
                { //  Int32 holds a GeoSquare 
                    GeoSquare oSquare = new GeoSquare((Int32)value);

                    // The ViewType chooses both the format (hex, decimal, six-place decimal) and
                    // which axis, longitude or latitude, is shown.
                    switch (mProperty.ViewType)
                    {
                        case Property.ViewTypes.GeoPointLongHex:
                            return oSquare.ToString(GeoSquare.Formats.Hex, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLongDecimal:
                            return oSquare.ToString(GeoSquare.Formats.Decimal, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLongDecimal6:
                            return oSquare.ToString(GeoSquare.Formats.Decimal6, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLatHex:
                            return oSquare.ToString(GeoSquare.Formats.Hex, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GeoPointLatDecimal:
                            return oSquare.ToString(GeoSquare.Formats.Decimal, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GeoPointLatDecimal6:
                            return oSquare.ToString(GeoSquare.Formats.Decimal6, GeoSquare.Directions.Latitude);
                    }
                }

                // Reached only when the value is not an Int32, or the Int32 case matched no
                // ViewType.
                GeoPoint oPoint = value as GeoPoint;
                if (oPoint != null)
                { //  Points 
                    switch (mProperty.ViewType)
                    {
                        case Property.ViewTypes.GeoPointLongHex:
                            // Each axis of the point is formatted with the same GeoSquare format
                            // and direction enums as the Int32 case above.
                            return oPoint.Longitude.ToString(GeoSquare.Formats.Hex, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLongDecimal:
                            return oPoint.Longitude.ToString(GeoSquare.Formats.Decimal, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLongDecimal6:
                            return oPoint.Longitude.ToString(GeoSquare.Formats.Decimal6, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GeoPointLatHex:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.Hex, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GeoPointLatDecimal:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.Decimal, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GeoPointLatDecimal6:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.Decimal6, GeoSquare.Directions.Latitude);
                    }
                }

                // Reached for any other value type or for a ViewType without a geo format; the
                // message box shows it and the binding gets null.
                throw new NotSupportedException();  // Unknown value or ViewType 
            }
            catch( Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
