using System;

namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Describes the view type to visualize a ucCtrl property of a device
	/// </summary>
	public enum eViewType : byte
		{
		/// <summary>
		/// Means that 'unknown' was queried from device
		/// </summary>
		Unknown = 0xFF,

		/// <summary>
		/// 0, 1
		/// </summary>
		Binary = 0,

		/// <summary>
		/// 0-7
		/// </summary>
		Octal,

		/// <summary>
		/// 0-9
		/// </summary>
		Decimal,

		/// <summary>
		/// 0x00-0xff
		/// </summary>
		Hexadecimal,

		/// <summary>
		/// 0.0 .. 999.999
		/// </summary>
		Float,

		/// <summary>
		/// utf text start
		/// </summary>
		Utf8,

		/// <summary>
		/// Show time part of a real time clock
		/// </summary>
		Time,

		/// <summary>
		/// Show date part of a real time clock
		/// </summary>
		Date,

		/// <summary>
		/// Same as time
		/// </summary>
		Clock,

		/// <summary>
		/// Show useful version number
		/// </summary>
		Version,

		/// <summary>
		/// Show coordinates as degrees and seconds only
		/// </summary>
		GpsDmsX,

		/// <summary>
		/// Show coordinates as degrees and seconds only
		/// </summary>
		GpsDmsY,

		/// <summary>
		/// Show coordinates as degrees and minutes only
		/// </summary>
		GpsDmmX,

		/// <summary>
		/// Show coordinates as degrees and minutes only
		/// </summary>
		GpsDmmY,

		/// <summary>
		/// Show coordinates as fractials DDD only
		/// </summary>
		GpsDddX,

		/// <summary>
		/// Show coordinates as fractials DDD only
		/// </summary>
		GpsDddY,
		}
	}
