/*
 * A local Excel axis-group enum that TypeIdentifier matches to Excel's type by name.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System.Runtime.InteropServices;

	[TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlAxisGroup")]
	public enum XlAxisGroup
	{
		xlPrimary = 1,
		xlSecondary = 2,
	}
}
