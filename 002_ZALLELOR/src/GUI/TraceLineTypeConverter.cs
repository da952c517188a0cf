/*
 * Maps a trace type to the three-letter code shown in the trace list, and gives "N/A" for any
 * value that matches no case.
 */
using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
	public class TraceLineTypeConverter : ConverterBase<TraceLineTypeConverter>
	{
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Switch
			switch ((TraceTypes)value)
			{
				// These codes are the same strings the enable converter accepts as its parameter,
				// so the two lists must stay in step.
				case (TraceTypes.Null): return "NUL";
				case (TraceTypes.ErrorCritical): return "EHI";
				case (TraceTypes.ErrorHandled): return "ELO";
				case (TraceTypes.Information): return "INF";
				case (TraceTypes.Customer): return "OBJ";
				case (TraceTypes.ReceivedData): return "RXD";
				case (TraceTypes.TransmitData): return "TXD";
			}
			return "N/A";
		}
	}
}
