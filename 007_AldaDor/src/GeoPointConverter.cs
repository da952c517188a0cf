/*
 * Turns a bound coordinate value into display text for a WPF binding, with the Property given to
 * the constructor choosing format and axis. Convert accepts null, a boxed Int32 (decoded through
 * GeoSquare) or a GeoPoint (whose Longitude or Latitude is formatted). Any other type, or a
 * ViewType outside the six GPS cases, ends in a NotSupportedException. Exceptions inside Convert
 * are shown in a message box, and the binding then receives null instead of text. Conversion back
 * from text is not supported.
 */
using System;
using System.Windows.Data;
using ZALLELOR;
using RalleRex.Data;
using System.Windows;
using ZALLELOR.Map;

namespace AldaDor
{
    public class GeoPointConverter : IValueConverter
    {
        /// <summary>
        /// Read on every Convert call, so its current ViewType decides the output; if it is null,
        /// each non-null conversion throws and ends in the message box.
        /// </summary>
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

                // An Int32 whose ViewType matches none of the cases below leaves the switch, fails
                // the GeoPoint test further down and reaches the throw.
                if (value is Int32)
                { //  Int32 holds a GeoSquare 
                    GeoSquare oSquare = new GeoSquare((Int32)value);

                    // The ViewType chooses both the format (degrees-minutes-seconds, decimal minutes, decimal degrees) and
                    // which axis, longitude or latitude, is shown.
                    switch (mProperty.ViewType)
                    {
                        case Property.ViewTypes.GpsDmsX:
                            return oSquare.ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDmmX:
                            return oSquare.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDddX:
                            return oSquare.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDmsY:
                            return oSquare.ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GpsDmmY:
                            return oSquare.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GpsDddY:
                            return oSquare.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Latitude);
                    }
                }

                // The as cast yields null for every other type, including a boxed Int32 that fell
                // through above, so only GeoPoint values enter this block.
                GeoPoint oPoint = value as GeoPoint;
                if (oPoint != null)
                { //  Points 
                    switch (mProperty.ViewType)
                    {
                        case Property.ViewTypes.GpsDmsX:
                            return oPoint.Longitude.ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDmmX:
                            return oPoint.Longitude.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDddX:
                            return oPoint.Longitude.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Longitude);
                        case Property.ViewTypes.GpsDmsY:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.DegreeMinutesSeconds, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GpsDmmY:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Latitude);
                        case Property.ViewTypes.GpsDddY:
                            return oPoint.Latitude.ToString(GeoSquare.Formats.Degrees, GeoSquare.Directions.Latitude);
                    }
                }

                throw new NotSupportedException();  // Unknown value or ViewType 
            }
            catch( Exception e)
            {
                // Errors are shown to the user here instead of reaching the binding engine, and
                // execution continues to the null return below.
                MessageBox.Show(e.Message);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: any attempt to write edited text back to the source throws.
            throw new NotSupportedException();
        }
    }
}
