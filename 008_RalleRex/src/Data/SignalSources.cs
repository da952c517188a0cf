namespace RalleRex.Data
{
	using System;

	using ZALLELOR.Extensions;

	/// <summary>
	/// definiert von welchem Datenspeicher die Signale geladen worden
	/// </summary>
	[Serializable]
	public enum SignalSources : Int32
	{
		/// <summary>
		/// die Quelle des eingelesenen Datenspeichers konnte nicht bestimmt werden
		/// </summary>
		[EnumDescription( "Die Quelle der Daten konnte nicht bestimmt werden.")]
		Undefined = 0x00000000,

		/// <summary>
		/// das Signal stammt von dem Vorlauf mit der geringsten Priorität
		/// </summary>
		[EnumDescription( "Die Daten stammen aus dem Vorlauf mit niedriger Priorität.")]
		BaseRecord = 0x00000001,

		/// <summary>
		/// das Signal stammt von dem Vorlauf mit der hoechsten Priorität
		/// </summary>
		[EnumDescription( "Die Daten stammen aus dem Vorlauf mit hoher Priorität.")]
		HighRecord = 0x00000002,

		/// <summary>
		/// das Signal stammt von dem Nachlauf
		/// </summary>
		[EnumDescription( "Die Daten stammen aus dem Nachlauf mit hoher Priorität.")]
		ThenRecord = 0x00000003,

		/// <summary>
		/// das Signal stammt von den 100m-Werten
		/// </summary>
		[EnumDescription( "Die Daten stammen aus dem 100m -Speicher mit absoluten Zeitstempel.")]
		M100Record = 0x00000004,
	}
}
