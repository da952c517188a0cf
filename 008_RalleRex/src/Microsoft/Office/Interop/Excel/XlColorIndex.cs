/*
 * Holds only the two negative Excel color-index constants, for automatic color and for no color.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System.Runtime.InteropServices;

	[TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlColorIndex")]
	public enum XlColorIndex
	{
		xlColorIndexAutomatic = -4105,
		xlColorIndexNone = -4142,
	}
}
