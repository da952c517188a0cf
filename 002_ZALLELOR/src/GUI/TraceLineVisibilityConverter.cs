using System.Windows;

using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
	/// <summary>
	/// Multi-binding converter: hides a line whose type shares no bit with the enabled types.
	/// </summary>
	public class TraceLineVisibilityConverter : ConverterBase<TraceLineVisibilityConverter>
	{
		public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Values as follows
			// [0] = Trace line
			// [1] = Enabled types
			// Validate
			if (values != null && values.Length >= 2)
			{
				// Resolve
				TraceLine oTrace = values[0] as TraceLine;
				// Anything other than a TraceTypes mask leaves the line visible.
				if (!(values[1] is TraceTypes)) return Visibility.Visible;
				TraceTypes eTypes = (TraceTypes)values[1];
				// Check
				if (oTrace != null) return ((oTrace.Type & eTypes) != 0) ? Visibility.Visible : Visibility.Collapsed;
			}
			// Fail, visible by default
			return Visibility.Visible;
		}
	}
}
