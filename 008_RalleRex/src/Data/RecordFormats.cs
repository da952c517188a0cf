namespace RalleRex.Data
{
	using System;

	using ZALLELOR.Extensions;

	/// <summary>
	/// <para>erkannte Datenformate der Vor- und Nachlaufdaten</para>
	/// </summary>
	[Serializable]
	public enum RecordFormats : byte
	{
		/// <summary>
		/// Das Datenformat der Vor- und Nachlaufdaten ist unbekannt
		/// </summary>
		[EnumExtendedValue((Int32)(-1))]
		[EnumDisplayName("unbekanntes Datenformat")]
		[EnumDescription( "Das Datenformat dit nicht bekannt.")]
		Undefined = 0x00,

		/// <summary>
		/// <para>Vor- und Nachlaufdaten liegen im Absolute-Timestamp-Format vor</para>
		/// <para>dieser wird mit den ersten 4 Bytes des Signals dargestellt</para>
		/// </summary>
		[EnumExtendedValue((Int32)(0x01))]
		[EnumDisplayName("absoluter Zeitstempel")]
		[EnumDescription( "Der Zeitstempel von jedem Datum ist fest vorgegeben.")]
		AbsoluteTimeStamp = 0x01,

		/// <summary>
		/// <para>Vor- und Nachlaufdaten liegen im Relative-Timestamp-Format vor</para>
		/// <para>es muss anhand der Signalrate der Abstand der Messungen berechnet werden</para>
		/// </summary>
		[EnumExtendedValue((Int32)(0x00))]
		[EnumDisplayName("relativer Zeitstempel")]
		[EnumDescription( "Der Zeitstempel von jedem Datum wird Abhängigkeit von seiner Position im Array berechet.")]
		RelativeTimeStamp = 0x02,
	}
}
