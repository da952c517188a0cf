/*
 * Excel axis kinds; the members are not in value order, so keep the explicit numbers.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System.Runtime.InteropServices;

	[TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlAxisType")]
	public enum XlAxisType
	{
		xlCategory = 1,
		xlSeriesAxis = 3,
		xlValue = 2,
	}
}
