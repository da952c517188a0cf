using System.IO.Ports;

namespace ZALLELOR.IO.Carrier
{
    /// <summary>
    /// Lists the carriers this machine has: its COM ports and its FTDI devices.
    /// </summary>
    public static class CarrierFinder
    {
        public static CarrierCollection GetComCarrierCollection()
        {
            var oResult = new CarrierCollection();
            foreach (string szPortName in SerialPort.GetPortNames())
                oResult.Add(new ComCarrier(szPortName));
            return oResult;
        }

        public static CarrierCollection GetFtdiCarrierCollection()
        {
            var oResult = new CarrierCollection();
            var oFtdi = new Internal.FTDI();
            uint nCount = 0;
            if (oFtdi.GetNumberOfDevices(ref nCount) == Internal.FTDI.FT_STATUS.FT_OK && nCount > 0)
            {
                var aNodes = new Internal.FTDI.FT_DEVICE_INFO_NODE[nCount];
                if (oFtdi.GetDeviceList(aNodes) == Internal.FTDI.FT_STATUS.FT_OK)
                    foreach (var oNode in aNodes)
                        oResult.Add(new FtdiCarrier(oNode.LocId));
            }
            return oResult;
        }
    }
}
