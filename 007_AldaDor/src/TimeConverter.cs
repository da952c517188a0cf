/*
 * Converts stored time values to local time for display or editing, and edited values back to a
 * uint count of seconds, steered by the Property given to the constructor. Convert brings a
 * DateTime, a TimeSpan or a uint of seconds to UTC against mBaseTime and shifts it to the local
 * zone. It then returns the DateTime itself for Time editing, or a string chosen by ViewType.
 * ConvertBack converts to UTC and returns seconds since the same base, so both directions depend
 * on mBaseTime.
 */
using System;
using System.Windows.Data;
using RalleRex.Data;
using System.Windows;
using System.Globalization;

namespace AldaDor
{
    public class TimeConverter : IValueConverter
    {
        private Property mProperty;

        public TimeConverter(Property oProperty)
        {
            mProperty = oProperty;
        }

        /// <summary>
        /// Epoch for TimeSpan and uint values; a uint of 3600 becomes one hour after this base.
        /// </summary>
        static DateTime mBaseTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string stringTime = value as string;
                if (stringTime != null)
                {   // Source is already a string 
                    return stringTime;
                }

                // Null or any unlisted type keeps the base time and is shown as that instant.
                DateTime utc = mBaseTime;
                if (value is DateTime)
                    utc = (DateTime)value;
                else if (value is TimeSpan)
                    utc = mBaseTime + (TimeSpan)value;
                else if (value is uint)
                    utc = mBaseTime + TimeSpan.FromSeconds((uint)value);

                DateTime local = TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);

                if(mProperty.EditType == Property.EditTypes.Time)
                    return local;   // Edit as local date/time 

                switch(mProperty.ViewType)
                {
                    case Property.ViewTypes.Clock:
                        return local.ToString();
                    case Property.ViewTypes.Date:
                        return local.ToShortDateString();
                    case Property.ViewTypes.Time:
                        return local.ToLongTimeString();
                    default:
                        throw new NotSupportedException();
                }
            }
            catch( Exception )
            {
            }

            // Failures in Convert are swallowed silently, unlike ConvertBack, and the binding
            // receives null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Returning 0 maps an empty field to the base time itself.
                if (value == null)
                    return 0;   // Empty (no date/time)

                DateTime utc = mBaseTime;
                if (value is DateTime)
                    utc = (DateTime)value;
                if (value is string)
                { //  Expected to be in string version of local time 
                    utc = DateTime.Parse((string)value);
                }

                if(mProperty.DataType == Property.DataTypes.UInt32)
                { //  Edit local date/time, convert to uint UTC seconds 
                    // A parsed string has unspecified kind, so it is treated here as local time.
                    utc = TimeZoneInfo.ConvertTimeToUtc(utc);
                    // The cast drops the fraction, so 90.7 seconds after the base is stored as 90.
                    return (uint)(utc - mBaseTime).TotalSeconds; 
                }

                throw new NotSupportedException();
            }
            catch( Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }
    }
}
