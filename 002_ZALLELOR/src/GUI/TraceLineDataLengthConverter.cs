/*
 * Shows a byte array's length as text, so 12 bytes show as "12"; a null or non-array value shows
 * as an empty string.
 */
using System;

namespace ZALLELOR.GUI
{
	public class TraceLineDataLengthConverter : ConverterBase<TraceLineDataLengthConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			byte[] aData = value as byte[];
			if (aData != null)
			{
				// Output
				return aData.Length.ToString();
			}
			// Fail
			return "";
		}
	}
}
