/*
 * State shared by channels: a settable timeout, packet lengths and an open flag.
 */
namespace ucCtrl.ucCtrl.Carriers
{
    public interface ICarrierChannelBase
    {
        uint Timeout { get; set; }
        uint MaxPacketLen { get; }
        uint PacketLen { get; }
        bool IsOpen { get; }
    }
}
