using System;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Data type for any ucCtrl property
	/// </summary>
	public enum eDataType : byte
		{
		/// <summary>
		/// None/false
		/// </summary>
		None,

		/// <summary>
		/// Signed 8-bit fixed length integer
		/// <para>C# type: sbyte</para>
		/// </summary>
		Int8,

		/// <summary>
		/// Signed 16-bit fixed length integer
		/// <para>C# type: short</para>
		/// </summary>
		Int16,

		/// <summary>
		/// Signed 32-bit fixed length integer
		/// <para>C# type: int</para>
		/// </summary>
		Int32,

		/// <summary>
		/// Signed 64-bit fixed length integer
		/// <para>C# type: long</para>
		/// </summary>
		Int64,

		/// <summary>
		/// Unsigned 8-bit fixed length integer
		/// <para>C# type: byte</para>
		/// </summary>
		UInt8,

		/// <summary>
		/// Unsigned 16-bit fixed length integer
		/// <para>C# type: ushort</para>
		/// </summary>
		UInt16,

		/// <summary>
		/// Unsigned 32-bit fixed length integer
		/// <para>C# type: uint</para>
		/// </summary>
		UInt32,

		/// <summary>
		/// Unsigned 64-bit fixed length integer
		/// <para>C# type: ulong</para>
		/// </summary>
		UInt64,

		/// <summary>
		/// Array of bytes
		/// </summary>
		Array,

		/// <summary>
		/// Array of bits
		/// </summary>
		BitField,

		/// <summary>
		/// 16-bit UTF16 character
		/// <para>C# type: char</para>
		/// </summary>
		Char,

		/// <summary>
		/// String of ascii characters
		/// <para>C# type: string</para>
		/// </summary>
		Ascii,

		/// <summary>
		/// String of utf8 bytes
		/// <para>C# type: string</para>
		/// </summary>
		Utf8,

		/// <summary>
		/// Four bytes, Major.Minor.Patch.Status (status is for example 0xRRBBBBBB, R:release, B:build)
		/// <para>C# type: uint</para>
		/// </summary>
		Version,

		/// <summary>
		/// 8-byte gps map point
		/// </summary>
		GpsPoint,
		}
	}
