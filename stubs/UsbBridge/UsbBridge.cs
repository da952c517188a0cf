// Stand-in for the Thesycon USB driver wrapper (ZALLELOR.UsbBridge), a USB device driver that
// can't be had here. No device is ever attached: opening fails, there are no configurations or
// pipes, and nothing is read or written.
using System;
using System.Collections.Generic;

namespace ZALLELOR.UsbBridge.Thesycon
{
    public class CUsbDeviceInfo
    {
        public string mszSerialNumber = "";
        public string mszHwPath = "";
    }

    public class CUsbConfig
    {
        public CUsbEndpoint[] maPipes = new CUsbEndpoint[0];
    }

    public class CUsbDevice
    {
        private readonly CUsbDeviceInfo mInfo;

        public CUsbDevice(string szDevicePath)
        {
            mInfo = new CUsbDeviceInfo { mszHwPath = szDevicePath };
        }

        public CUsbDeviceInfo GetDeviceInfo() { return mInfo; }
        public bool IsOpen() { return false; }
        public bool Open(byte byConfigIndex) { return false; }
        public List<CUsbConfig> GetConfigs() { return new List<CUsbConfig>(); }
        public void CancelIo() { }
        public void Close() { }
    }

    public class CUsbEndpoint
    {
        public delegate uint PrepareWriteBufferDelegate(byte[] abyData);
        public delegate void ProcessTransmitDelegate(byte[] abyData);

        public byte mbyAddress;

        public event PrepareWriteBufferDelegate PrepareWriteBuffer;
        public event ProcessTransmitDelegate ProcessTransmitData;
        public event Action<byte[]> ProcessReceivedData;
        public event Action ProcessChangeToIdle;
        public event Action<uint> ProcessReadError;

        public uint WriteSync(byte[] abyData, uint nLength, int nTimeOut) { return 0; }
        public uint ReadSync(byte[] abyData, uint nLength, int nTimeOut) { return 0; }

        /// <summary>With no device, the transfer ends at once.</summary>
        public void WriteCallBack(int nBufferSize, int nBufferCount, int nTimeOut) { }
        public void WriteCallBackCancel() { }
        public void ReadCallBack(int nBufferSize, int nBufferCount, int nTimeOut) { }
        public void ReadCallBackCancel() { }
    }
}
