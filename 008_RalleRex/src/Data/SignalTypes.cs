namespace RalleRex.Data
{
	using System;

	using ZALLELOR.Extensions;

	/// <summary>
	/// Stored as a byte. For Bool through UTF8, the numeric value equals its EnumExtendedValue.
	/// Empty is the exception: its value is 0x08 but its extended value is 238. Code that maps
	/// between the two must not assume they are equal. The display names and descriptions come from
	/// attributes, so editing them changes only the text shown.
	/// </summary>
	[Serializable]
	public enum SignalTypes : byte
	{
		/// <summary>
		/// Der Datentyp ist ein Bool
		/// </summary>
		[EnumExtendedValue((Int32)(0x00))]
		[EnumDisplayName( "Bool" )]
		[EnumDescription( "Ein 1 Bit großer Wert welcher, innerhalb eines Bytes, von rechts nach links angeordnet ist.")]
		Bool = 0x00,
		/// <summary>
		/// Der Datentyp ist ein Unsigned-Integer
		/// </summary>
		[EnumExtendedValue((Int32)(0x01))]
		[EnumDisplayName( "Unsigned" )]
		[EnumDescription( "Ein vorzeichenloser Wert.")]
		Unsigned = 0x01,
		/// <summary>
		/// Der Datentyp ist ein Signed-Integer
		/// </summary>
		[EnumExtendedValue((Int32)(0x02))]
		[EnumDisplayName( "Signed" )]
		[EnumDescription( "Ein Wert dessen hochwertigstes Bit das Vorzeichen angibt.")]
		Signed = 0x02,
		/// <summary>
		/// Der Datentyp ist ein ASCII-String
		/// </summary>
		[EnumExtendedValue((Int32)(0x03))]
		[EnumDisplayName( "ASCII" )]
		[EnumDescription( "Ein Array aus Zeichen welche je 1 Byte breit sind. Das Array wird mit 0x00 beendet.")]
		ASCII = 0x03,
		/// <summary>
		/// Der Datentyp ist ein GPS-Punkt
		/// </summary>
		[EnumExtendedValue((Int32)(0x04))]
		[EnumDisplayName( "GPS-Position" )]
		[EnumDescription( "GPS-Position aus Latitude und Longitude (ggmm,mmmmm) zur Positionsbestimmung auf den Erdkugel.")]
		GpsPoint = 0x04,
		/// <summary>
		/// Der Datentyp ist ein Zeit-/Datumsangabe
		/// </summary>
		[EnumExtendedValue((Int32)(0x05))]
		[EnumDisplayName( "Zeitstempel" )]
		[EnumDescription( "Anzahl der Sekunden die seit 01.01.200 00:00:00 vergangen sind.")]
		TimeStamp = 0x05,
		/// <summary>
		/// Der Datentyp ist ein Bit-Wert
		/// </summary>
		[EnumExtendedValue((Int32)(0x06))]
		[EnumDisplayName( "Bit" )]
		[EnumDescription( "Ein Wert aus maximal 64 Bits welcher, innerhalb der Bytes, von links nach rechts angeordnet ist.")]
		Bit = 0x06,
		/// <summary>
		/// Der Datentyp ist ein UTF8-String (^= 2 Bytes/Zeichen)
		/// </summary>
		[EnumExtendedValue((Int32)(0x07))]
		[EnumDisplayName( "String" )]
		[EnumDescription( "Ein Array aus Zeichen mit unterschiedlicher Speichergröße. Vorangestellt wird ein 16Bit Wert welcher die Länge des Speichers in Byte enthält.")]
		UTF8 = 0x07,
		/// <summary>
		/// Der Datentyp ist kein Wert
		/// </summary>
		[EnumExtendedValue((Int32)(238))]
		[EnumDisplayName( "Empty" )]
		[EnumDescription( "Beim Datentyp Empty sind keine Daten erfasst.")]
		Empty = 0x08,
	}
}
