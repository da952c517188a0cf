using System;

namespace ZALLELOR.IO.Ethernet
{
	/// <summary>
	///  Stellt externe Kennungen zur Verfügung.
	/// </summary>
	public static class LanCarrierTypeIDs
	{
		/// <summary>
		/// Paket ist undefiniert.
		/// </summary>
		public static readonly Guid Unspecified = Guid.Empty;
		/// <summary>
		/// CubeScan-Paket ist software-seitig wegen geringem Nachrichten-Kontext bei kritischer Verbindung.
		/// </summary>
		public static readonly Guid SWZallelorMCScanner = new Guid("AB282B53-4D31-4AF6-AF0B-A11C0ADC251F");
		/// <summary>
		/// Nachcendes Paket ist software-seitig von einem DeviceNet-Objekt über LAN.
		/// </summary>
		public static readonly Guid SWUdsDeviceDll = new Guid("2C8271F8-FA53-48F8-8CFE-9E941A58B6A4");
		/// <summary>
		/// Nachcendes Paket ist beginnt am DeviceNet / TIMEAUT / RosettaLand und wird an ein DeviceNet-Objekt über LAN weitergeleitet.
		/// </summary>
		public static readonly Guid SWOverEthernet = new Guid("00DF8FD4-82DD-4C05-BF19-C37D4B32BF37");
		/// <summary>
		/// Nachcendes Paket ist software-seitig von von MapsProducer an RosettaLand / TIMEAUT.
		/// </summary>
		public static readonly Guid SWMapsProducer = new Guid("12E7E894-A34C-4463-A210-004D325DD4CF");
		/// <summary>
		/// Nachcendes Paket ist hardware-seitig nach Analyse der DeviceNetFrameID.
		/// </summary>
		public static readonly Guid HWRalleRex1 = new Guid("5AD4B9A0-589D-49B0-AC00-896F5F65F9B1");
	}
}
