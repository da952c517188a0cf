using System;

using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
	/// <summary>
	/// The text of a trace line at the level given as parameter (TraceLine.Interpret). A line
	/// without data shows its text or its object at the transmitted level.
	/// </summary>
	public class TraceLineInterpretConverter : ConverterBase<TraceLineInterpretConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			TraceLine oTrace = value as TraceLine;
			if (oTrace == null)
				return "";
			if (oTrace.Data == null && TraceLevels.Transmitted == (TraceLevels)parameter)
				return oTrace.Text ?? oTrace.CustomerObject?.ToString() ?? "";
			return oTrace.Interpret((TraceLevels)parameter) ?? "";
		}
	}
}
