/*
 * Builds USB carriers and carrier handles from a USBIO handle, and exposes a set of GUIDs.
 */
using USBIO.API;

using System;
using System.Collections.Generic;

namespace ucCtrl.ucCtrl.Carriers.USB
{
    public interface IUSBCarrierFactory
    {
        IEnumerable<Guid> GUIDs { get; }

        USBCarrier Carrier(USBIOHandle usbIOHandle);
        USBCarrierHandle CarrierHandle(USBIOHandle usbIOHandle);
    }
}
