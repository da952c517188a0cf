using System.Runtime.CompilerServices;

namespace RalleRex.Carrier
{
	/// <summary>
	/// definiert das Handlertyp zum Erfassen von Verbindungsende
	/// </summary>
	/// <param name="oCarrier">Speicherort der Verbindungsende</param>
	public delegate void UdsExitEventHandler(LanCarrier oCarrier);

	/// <summary>
	/// definiert das Handlertyp zum Erfassen von Verbindungseröffnung
	/// </summary>
	/// <param name="oCarrier">Speicherort der Verbindungeröffnung</param>
	public delegate void UdsJoinEventHandler(LanCarrier oCarrier);
}
