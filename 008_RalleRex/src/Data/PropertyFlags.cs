namespace RalleRex.Data
{
	using System;

	/// <summary>
	/// Flags welche auf die Eigenschaften der <see cref="Property"/> zutreffen
	/// </summary>
	[Serializable]
	[System.Flags]
	public enum PropertyFlags : byte
	{
		/// <summary>
		/// Eigenschaft ist unbekannt, nur Daten werden angezeigt
		/// </summary>
		Default			= 0x00,

		/// <summary>
		/// Eigenschaft ist vollständig read only
		/// </summary>
		ReadOnly		= 0x01,

		/// <summary>
		/// Eigenschaft ist vollständig write only
		/// </summary>
		WriteOnly		= 0x02,

		/// <summary>
		/// Eigenschaft ist ausgeblendet
		/// </summary>
		Hidden			= 0x04,

		/// <summary>
		/// Eigenschaft wird bei StoreConfiguration gespeichert
		/// </summary>
		AutoSave		= 0x10,

		/// <summary>
		/// Fehler beim interpretieren der Inhalte aufgetreten
		/// </summary>
		HasError		= 0x20,

		/// <summary>
		/// Daten wurden von einem Gerät empfangen, aber ein Gerät war nie mit dieser GlbSetting/PropertyID verbunden
		/// </summary>
		CrcPossible		= 0x80,
	}
}
