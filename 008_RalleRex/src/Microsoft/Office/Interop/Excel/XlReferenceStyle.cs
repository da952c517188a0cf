/*
 * Excel cell reference styles, A1 or R1C1, as the values Excel expects.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System.Runtime.InteropServices;

	[TypeIdentifier("00020813-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.XlReferenceStyle")]
	public enum XlReferenceStyle
	{
		xlA1 = 1,
		xlR1C1 = -4150,
	}
}
