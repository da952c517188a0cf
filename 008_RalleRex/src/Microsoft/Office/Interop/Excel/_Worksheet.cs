/*
 * Declares the subset of Excel's worksheet COM interface this program uses, tied to Excel's type
 * by Guid and TypeIdentifier.
 */
namespace Microsoft.Office.Interop.Excel
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("000208D8-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface _Worksheet
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(117)]
		[LCIDConversion(0)]
		void Delete();

		/// <summary>
		/// Index is read-only here: only a getter is declared.
		/// </summary>
		[DispId(486)]
		int Index
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(486)]
			[LCIDConversion(0)]
			get;
		}

		[DispId(110)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(110)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(110)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Replace is optional; LCIDConversion(1) has the marshaler pass a locale ID as the
		/// unmanaged method's second argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(235)]
		[LCIDConversion(1)]
		void Select([In][Optional][MarshalAs(UnmanagedType.Struct)] object Replace);

		[DispId(1377)]
		Shapes Shapes
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1377)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(238)]
		Range Cells
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(238)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Both collection getters take an optional Index and return an untyped IDispatch object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1060)]
		[LCIDConversion(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object ChartObjects([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(799)]
		[LCIDConversion(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object OLEObjects([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index);

		/// <summary>
		/// The indexer exposes Excel's Range property as this[...]; IndexerName keeps the name
		/// Range, and Cell2 may be omitted to address a single cell or a named range.
		/// </summary>
		[DispId(197)]
		[IndexerName("Range")]
		Range this[[In][MarshalAs(UnmanagedType.Struct)] object Cell1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Cell2]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(197)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
