/*
 * Picks the text brush for a trace line from its type: errors in reds, received data in green,
 * transmitted data in blue, customer lines in brown and the rest in black.
 */
using System.Windows.Media;

using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
	public class TraceLineTextColorConverter : ConverterBase<TraceLineTextColorConverter>
	{
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			TraceLine oTrace = value as TraceLine;
			if (oTrace != null)
			{
				// Only exact single values match a case, so a combined or unlisted type value,
				// like a null or non-TraceLine input, falls through to black.
				switch (oTrace.Type)
				{
					case (TraceTypes.ErrorCritical): return Brushes.Red;
					case (TraceTypes.ErrorHandled): return Brushes.DarkRed;
					case (TraceTypes.ReceivedData): return Brushes.DarkGreen;
					case (TraceTypes.TransmitData): return Brushes.DarkBlue;
					case (TraceTypes.Null): return Brushes.Black;
					case (TraceTypes.Customer): return Brushes.SaddleBrown;
					case (TraceTypes.Information): return Brushes.Black;
				}
			}
			return Brushes.Black;
		}
	}
}
