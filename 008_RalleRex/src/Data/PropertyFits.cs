namespace RalleRex.Data
{
	/// <summary>
	/// Default is an alias of NotRead, not a separate bit. Setting Default sets NotRead, and a test
	/// for one matches the other.
	/// </summary>
	[System.Flags]
	public enum PropertyFits
	{
		// allgemeine Properties

		/// <summary>
		/// die Property wurde geändert
		/// </summary>
		Changed = 0x0001,

		/// <summary>
		/// die Property enthält unbekannte oder falsche Werte
		/// </summary>
		Invalid = 0x0002,

		/// <summary>
		/// Property für das Senden freigeben
		/// </summary>
		Process = 0x0004,

		/// <summary>
		/// Eigenschaft wurde noch nicht vom Gerät gelesen
		/// </summary>
		NotRead = 0x0008,

		/// <summary>
		/// Default-Property ist zeitgleich auch <see cref="NotRead"/>
		/// </summary>
		Default = NotRead,
	}
}
