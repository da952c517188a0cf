namespace RalleRex.Data
{
	/// <summary>
	/// definiert ein Delegat für Fehler beim Interpretieren der Daten
	/// </summary>
	/// <param name="szError">die Fehlerbeschreibung</param>
	public delegate void FailedToInterpretDataDelegate(string szError);
}
