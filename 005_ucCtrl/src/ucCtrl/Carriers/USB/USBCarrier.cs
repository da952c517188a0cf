using USBIO;
using USBIO.API;

namespace ucCtrl.ucCtrl.Carriers.USB
{
    /// <summary>
    /// A carrier over the USBIO driver: the command and data channels run over bulk pipe pairs, the
    /// control channel over the control pipe. An IUSBCarrierFactory supplies the device's own.
    /// </summary>
    public abstract class USBCarrier : Carrier
    {
        public USBIOHandle USBIOHandle { get; }

        protected USBCarrier(USBIOHandle usbIOHandle)
        {
            USBIOHandle = usbIOHandle;
        }

        protected void SetChannels(Pipe cmdWrite, Pipe cmdRead, Pipe dataWrite, Pipe dataRead, ControlPipe control)
        {
            Cmd = new USBCarrierBulkChannel(cmdWrite, cmdRead);
            Data = new USBCarrierBulkChannel(dataWrite, dataRead);
            Control = new USBCarrierControlChannel(control);
        }

        public override bool IsSameCarrier(ICarrierHandle handle) => handle is USBCarrierHandle usb && usb.USBIOHandle == USBIOHandle;
    }

    /// <summary>The handle of a USB carrier that was unplugged.</summary>
    public class USBCarrierHandle : ICarrierHandle
    {
        public USBIOHandle USBIOHandle { get; }

        public USBCarrierHandle(USBIOHandle usbIOHandle)
        {
            USBIOHandle = usbIOHandle;
        }
    }
}
