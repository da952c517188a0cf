namespace RalleRex.Data
{
	using System;

	/// <summary>
	/// Typen der Datenköpfe
	/// </summary>
	[Serializable]
	internal enum HeaderTypes : byte
	{
		/// <summary>
		/// Header types occupy the high nibble in steps of 0x10.
		/// </summary>
		Global		= 0x00,

		/// <summary>the global header of a record as the device writes it</summary>
		Original	= Global,

		SignalFix	= 0x10,

		SignalVar	= 0x20,

		Option		= 0x30,

		M100		= 0x40,
	}
}
