/*
 * Declares the part of Excel's chart COM interface used here, bound by Guid and matched to Excel's
 * own type through TypeIdentifier.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("000208D6-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface _Chart
	{
		/// <summary>
		/// LCIDConversion(2) makes the marshaler pass a locale ID as the third unmanaged argument,
		/// after Type and AxisGroup; Type may be omitted, and the result is an untyped IDispatch
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[LCIDConversion(2)]
		object Axes([In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In] XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary);

		[DispId(53)]
		bool HasLegend
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(53)]
			[LCIDConversion(0)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(53)]
			[LCIDConversion(0)]
			[param: In]
			set;
		}

		[DispId(54)]
		bool HasTitle
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(54)]
			[LCIDConversion(0)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(54)]
			[LCIDConversion(0)]
			[param: In]
			set;
		}

		[DispId(85)]
		PlotArea PlotArea
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(85)]
			[LCIDConversion(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Index is optional; here the locale ID follows it as the second argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(68)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[LCIDConversion(1)]
		object SeriesCollection([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index);
	}
}
