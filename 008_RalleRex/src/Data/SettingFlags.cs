namespace RalleRex.Data
{
	using System;

	/// <summary>
	/// Flags welche auf die Eigenschaften der <see cref="Setting"/> zutreffen
	/// </summary>
	[Serializable]
	[System.Flags]
	public enum SettingFlags : byte
	{
		/// <summary>
		/// Setting ist unbekannt, nur Daten werden angezeigt
		/// </summary>
		Default		= 0x00,

		/// <summary>
		/// Einstellung ist vollständig read only
		/// </summary>
		ReadOnly	= 0x01,

		/// <summary>
		/// Einstellung ist vollständig write only
		/// </summary>
		WriteOnly	= 0x02,

		/// <summary>
		/// Einstellung ist ausgeblendet
		/// </summary>
		Hidden		= 0x04,

		/// <summary>
		/// Setting ist erweitert (ausgeklappt)
		/// </summary>
		Expanded	= 0x08,

		/// <summary>
		/// Fehler beim interpretieren der Inhalte aufgetreten
		/// </summary>
		HasError	= 0x20,

		/// <summary>kept for older files: no CRC can be built; never written</summary>
		CompatCrcImpossible = 0x40,

		/// <summary>
		/// Daten wurden von einem Gerät empfangen, aber ein Gerät war nie mit dieser GlbSetting/PropertyID verbunden
		/// </summary>
		CrcPossible = 0x80,
	}
}
