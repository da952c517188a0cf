namespace RalleRex.Carrier
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using ZALLELOR.Extensions;

	/// <summary>
	/// enthält den Gerätetyp
	/// </summary>
	[System.Flags]
	enum DeviceType : byte
	{
		/// <summary>
		/// keiner
		/// </summary>
		NONE = 0x00,

		/// <summary>
		/// alle
		/// </summary>
		ALL = 0xFF,

		/// <summary>
		/// serielle RS232-Schnittstelle
		/// </summary>
		COM = 0x01,

		/// <summary>
		/// USB-Verbindung
		/// </summary>
		USB = 0x02,

		/// <summary>
		/// LAN-Verbindung
		/// </summary>
		LAN = 0x04,
	}

	/// <summary>
	/// definiert das Interface für jegliche Trägerimplementierung innerhalb UDS, eines Gerätes
	/// </summary>
	public interface ICarrier
	{
		/// <summary>
		/// prüft auf Gleichheit der Trägerverbindung
		/// </summary>
		/// <param name="iCarrier">das zu prüfende Gerät</param>
		/// <returns>true bei Gleichheit</returns>
		bool Equally(ICarrier iCarrier);

		/// <summary>
		/// ermittelt den Öffnungszustand der Verbindung
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// öffnet die Verbindung
		/// </summary>
		/// <returns>true bei erfolgreicher Öffnung</returns>
		bool Open();

		/// <summary>
		/// schließt die Verbindung
		/// </summary>
		void Close();

		/// <summary>
		/// sendet ein Kommandopaket
		/// </summary>
		/// <param name="abyCommand">das Kommandopaket</param>
		/// <returns>true bei erfolgreichem Senden</returns>
		bool WriteCommand(byte[] abyCommand);

		/// <summary>
		/// empfängt eine Antwort vom DL
		/// </summary>
		/// <returns>die Antwort</returns>
		byte[] ReadCommand();

		/// <summary>
		/// sendet ein ZALLELOR Objekt
		/// </summary>
		/// <param name="oStream">das zu sendende Objekt</param>
		/// <param name="bRewindFile">starte die Datei von Anfang an</param>
		/// <param name="bStreamAutoClose">schließt den Stream automatisch</param>
		void WriteFromStreamRun(Stream oStream, bool bRewindFile, bool bStreamAutoClose);

		/// <summary>
		/// beendet die senden eines Streams
		/// </summary>
		void WriteFromStreamEnd();

		/// <summary>
		/// empfängt ZALLELOR Objekt
		/// </summary>
		/// <param name="oStream">das zu empfange Objekt</param>
		/// <param name="bCancelByIdle">Empfang stoppen wenn Daten einige Zeit nicht empfangen werden</param>
		/// <param name="bStreamAutoClose">Schließt den Datenstream automatisch. Optimal für MemoryStreams</param>
		void ReadToStreamRun(Stream oStream, bool bCancelByIdle, bool bStreamAutoClose);

		/// <summary>
		/// beendet das empfangen von Daten
		/// </summary>
		void ReadToStreamEnd();
	}
}
