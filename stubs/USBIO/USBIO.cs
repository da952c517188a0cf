// Stand-in for the USBIO USB driver library, a device driver that can't be had here. No device is
// ever attached: every pipe is closed, and each transfer fails as a driver error would.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace USBIO.API
{
    /// <summary>The handle of an opened USB device interface.</summary>
    public class USBIOHandle
    {
    }

    public static class USBIOApi
    {
        public class USBIOException : Exception
        {
            /// <summary>The driver's error code; 0xE0000011 and 0xE0007000 mean the device is gone.</summary>
            public uint ui32_ErrorCode { get; }

            public USBIOException(uint errorCode) : base(string.Format("USBIO error 0x{0:X8}", errorCode))
            {
                ui32_ErrorCode = errorCode;
            }
        }

        internal const uint DeviceNotPresent = 0xE0000011;
    }
}

namespace USBIO
{
    /// <summary>A bulk pipe of a USB device.</summary>
    public class Pipe
    {
        public uint MaximumPacketSize { get; } = 64;
        public uint Timeout { get; set; }
        public bool IsOpen => false;

        public Task<uint> ReadAsync(byte[] buffer, int offset, uint length) => ReadAsync(buffer, offset, length, CancellationToken.None);

        public Task<uint> ReadAsync(byte[] buffer, int offset, uint length, CancellationToken token)
        {
            return Task.FromException<uint>(new API.USBIOApi.USBIOException(API.USBIOApi.DeviceNotPresent));
        }

        public Task WriteAsync(byte[] buffer, int offset, uint length) => WriteAsync(buffer, offset, length, CancellationToken.None);

        public Task WriteAsync(byte[] buffer, int offset, uint length, CancellationToken token)
        {
            return Task.FromException(new API.USBIOApi.USBIOException(API.USBIOApi.DeviceNotPresent));
        }
    }

    /// <summary>The control pipe of a USB device.</summary>
    public class ControlPipe
    {
        public uint MaximumPacketSize { get; } = 64;
        public uint Timeout { get; set; }
        public bool IsOpen => false;

        public Task<MemoryStream> InterfaceRequestInAsync(byte request, ushort value, ushort index, ushort length) => InterfaceRequestInAsync(request, value, index, length, CancellationToken.None);

        public Task<MemoryStream> InterfaceRequestInAsync(byte request, ushort value, ushort index, ushort length, CancellationToken token)
        {
            return Task.FromException<MemoryStream>(new API.USBIOApi.USBIOException(API.USBIOApi.DeviceNotPresent));
        }

        public Task<MemoryStream> InterfaceRequestOutAsync(byte request, ushort value, ushort index, ushort length) => InterfaceRequestOutAsync(request, value, index, length, CancellationToken.None);

        public Task<MemoryStream> InterfaceRequestOutAsync(byte request, ushort value, ushort index, ushort length, CancellationToken token)
        {
            return Task.FromException<MemoryStream>(new API.USBIOApi.USBIOException(API.USBIOApi.DeviceNotPresent));
        }
    }
}
