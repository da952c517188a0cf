// Stand-in for FTDI's D2XX driver wrapper (a USB device driver that can't be had here),
// in the namespace 003's FtdiCarrier names. No device is ever attached: the device list is
// empty, opening fails and nothing is read or written.
namespace ZALLELOR.IO.Carrier.Internal
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint LocId;
        }

        public bool IsOpen { get; private set; }

        public FT_STATUS GetNumberOfDevices(ref uint nDevices)
        {
            nDevices = 0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] aDevices) { return FT_STATUS.FT_DEVICE_NOT_FOUND; }
        public FT_STATUS OpenByLocation(uint nLocation) { return FT_STATUS.FT_DEVICE_NOT_FOUND; }
        public FT_STATUS Close() { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetTimeouts(uint nReadTimeout, uint nWriteTimeout) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetBaudRate(uint nBaudRate) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetDataCharacteristics(byte byDataBits, byte byStopBits, byte byParity) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }

        public FT_STATUS Write(byte[] aData, int nCount, ref uint nWritten)
        {
            nWritten = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint nAvailable)
        {
            nAvailable = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] aData, uint nCount, ref uint nRead)
        {
            nRead = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }
    }
}
