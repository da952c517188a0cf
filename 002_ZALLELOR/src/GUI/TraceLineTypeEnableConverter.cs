/*
 * Answers whether a trace type falls in the category named by a three-letter code parameter, to
 * drive an on/off state for each category; a null value or a missing or non-string parameter gives
 * true.
 */
using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
	public class TraceLineTypeEnableConverter : ConverterBase<TraceLineTypeEnableConverter>
	{
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Value = TraceLine.Type
			// Parameter = Desired enablement
			// Validate
			if (value != null && parameter != null && parameter is string)
			{
				// Resolve
				string szType = parameter as string;
				// An unknown code keeps this all-ones mask, so for example "XYZ" gives true for
				// any type that shares a bit with it.
				TraceTypes eDesired = (TraceTypes)uint.MaxValue;
				TraceTypes eType = (TraceTypes)value;
				// The final test is a bitwise AND, so a type carrying several flags counts as
				// enabled if any one of them matches the chosen code.
				if (szType == "RXD") eDesired = TraceTypes.ReceivedData;
				if (szType == "TXD") eDesired = TraceTypes.TransmitData;
				if (szType == "EHI") eDesired = TraceTypes.ErrorCritical;
				if (szType == "ELO") eDesired = TraceTypes.ErrorHandled;
				if (szType == "NUL") eDesired = TraceTypes.Null;
				if (szType == "INF") eDesired = TraceTypes.Information;
				if (szType == "OBJ") eDesired = TraceTypes.Customer;
				// Check
				return ((eDesired & eType) != 0) ? true : false;
			}
			// Fail safe
			return true;
		}
	}
}
