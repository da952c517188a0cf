/*
 * Formats a DateTime as 24-hour time with milliseconds, e.g. 14:05:09,042; null or a non-DateTime
 * value gives a blank placeholder with the same layout.
 */
using System;

namespace ZALLELOR.GUI
{
	public class TraceLineTimeStampConverter : ConverterBase<TraceLineTimeStampConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try { if (value != null) { DateTime oDateTime = (DateTime)value; return oDateTime.ToString(@"HH:mm:ss,fff"); } } catch (Exception) { }
			return @"  :  :  ,   ";
		}
	}
}
