using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ZALLELOR.IO.Carrier
{
    /// <summary>
    /// ICarrier over a TCP connection to a LAN device.
    /// </summary>
    public class LanCarrier : ICarrier
    {
        private TcpClient mClient;
        private Stream mStream;

        public IPEndPoint EndPoint { get; private set; }

        public LanCarrier(IPEndPoint oEndPoint)
        {
            EndPoint = oEndPoint;
        }

        public override string ToString()
        {
            return "LAN " + EndPoint;
        }

        public bool Equally(ICarrier iCarrier)
        {
            return iCarrier is LanCarrier oOther && EndPoint.Equals(oOther.EndPoint);
        }

        public bool IsOpen
        {
            get { return mClient != null && mClient.Connected; }
        }

        /// <summary>Connects; any failure leaves the carrier closed and returns false.</summary>
        public bool Open()
        {
            try
            {
                mClient = new TcpClient();
                mClient.Connect(EndPoint);
                mStream = mClient.GetStream();
            }
            catch
            {
                Close();
            }
            return IsOpen;
        }

        public void Close()
        {
            mStream?.Close();
            mStream = null;
            mClient?.Close();
            mClient = null;
        }

        public bool Write(byte[] aData)
        {
            try
            {
                mStream.Write(aData, 0, aData.Length);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Reads only what has arrived, so it never blocks.</summary>
        public byte[] Read()
        {
            try
            {
                int nAvailable = mClient.Available;
                if (nAvailable > 0)
                {
                    byte[] aData = new byte[nAvailable];
                    int nRead = mStream.Read(aData, 0, nAvailable);
                    Array.Resize(ref aData, nRead);
                    return aData;
                }
            }
            catch
            {
            }
            return new byte[0];
        }
    }
}
