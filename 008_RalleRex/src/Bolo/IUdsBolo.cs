namespace RalleRex.Bolo
{
	/// <summary>
	/// Each state is a single bit, so states combine. For example, SwitchingToBolo | BoloDetecting
	/// gives 0x0A. Test with HasFlag or a mask, not ==.
	/// </summary>
	[System.Flags()]
	public enum BoloStates
	{
		/// <summary>no state: the device runs its application (Init is the state it returns to)</summary>
		None = 0x00,
		Init = None,

		DeviceHallowed = 0x01,

		SwitchingToBolo = 0x02,

		SwitchingToApp = 0x04,

		BoloDetecting = 0x08,

		BoloDetected = 0x10,
	}

	/// <summary>
	/// definiert das Interface für alle BOLO-Implementierung innerhalb der <see cref="UdsDevice"/>
	/// </summary>
	internal interface IUdsBolo
	{
		/// <summary>
		/// stellt auf die DatenLogger-Betriebsart um
		/// </summary>
		void SetToBoloMode();

		/// <summary>
		/// stellt auf die Anwendungs-Betriebsart um
		/// </summary>
		void SetToApplication();

		/// <summary>
		/// Holds a combination of BoloStates bits, not one exclusive state.
		/// </summary>
		BoloStates BoloStatus {get; set;}

		/// <summary>
		/// ermittelt den Öffnungszustand des Interfaces
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// öffnet die Verbindung zum Gerät
		/// </summary>
		/// <returns>true bei Erfolg</returns>
		bool Open();

		/// <summary>
		/// schließt die Verbindung zum Gerät
		/// </summary>
		void Close();

		/// <summary>
		/// sendet ein Kommando ohne Antwort an den Bolo
		/// </summary>
		void WriteCommand(byte[] abyCommand);

		/// <summary>
		/// liefert die Antwort vom UDS
		/// </summary>
		/// <returns>die empfangenen Daten</returns>
		byte[] ReadCommand();
	}

	/// <summary>
	/// delegate schaltet auf den Bolo um
	/// </summary>
	public delegate bool SwitchToBoloDelegate();
}
