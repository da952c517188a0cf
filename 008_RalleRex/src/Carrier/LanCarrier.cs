/*
 * Implements the carriers that move command bytes and, for LAN, a second data stream to a device,
 * and discovers which carriers are present. LanCarrier opens one TCP connection to a command
 * endpoint and, when it is given a data endpoint, a second connection that background threads pump
 * to or from a caller's stream. ComCarrier sends commands over a serial port and supports no data
 * channel. CarrierFinder builds a CarrierCollection from the USB interfaces that SetupApi reports,
 * the serial port names and a timed LAN scan. A carrier must be opened before its command or data
 * methods do any work.
 */
using ZALLELOR.Extensions;
using ZALLELOR.Win32Api;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RalleRex.Strings;
using static ZALLELOR.Win32Api.SetupApi;

namespace RalleRex.Carrier
{
    //##########################################################################################
    /// <summary>
    /// UDS TCP/IP carrier
    /// </summary>
    public class LanCarrier : ICarrier
    {
        //######################################################################################
        #region private member

        private IPEndPoint EndPointCmd = null;
        /// <summary>
        /// Optional second endpoint: when it is null, only the command connection is opened and the
        /// data methods return without starting a thread.
        /// </summary>
        private IPEndPoint EndPointDat = null;
        private TcpClient TcpClientCmd = null;
        private TcpClient TcpClientDat = null;
        private Stream IOStreamCmd = null;
        private Stream IOStreamDat = null;
        /// <summary>
        /// The pump threads are kept so the matching End methods can abort them. Starting a new run
        /// replaces the reference without stopping the earlier thread.
        /// </summary>
        private Thread ThreadReadToStream = null;
        private Thread ThreadWriteFromStream = null;
        private bool mIsOpen = false;
        /// <summary>
        /// Public and never assigned in this class, so it stays empty unless outside code sets it.
        /// </summary>
        public string SerialNumber = "";

        #endregion

        //######################################################################################
        #region constructor

        public LanCarrier(IPEndPoint oEndPointCmd)
        {
            this.EndPointCmd = oEndPointCmd;
        }

        public LanCarrier(IPEndPoint oEndPointCmd, IPEndPoint oEndPointDat) : this(oEndPointCmd)
        {
            this.EndPointDat = oEndPointDat;
        }

        #endregion

        //######################################################################################
        #region method

        public override string ToString()
        {
            return "LAN";
        }

        /// <summary>
        /// Two LAN carriers match when the command address and port match and the data endpoints
        /// match. Addresses are compared as strings, and a missing data endpoint on both sides
        /// compares equal because both null-conditional results are null. One side with a data
        /// endpoint and the other without gives false.
        /// </summary>
        public bool Equally(ICarrier iCarrier)
        {
            if (!(iCarrier is LanCarrier))
            {
                return false;
            }
            if (this.EndPointCmd.Address.ToString() != (iCarrier as LanCarrier).EndPointCmd.Address.ToString())
            {
                return false;
            }
            if (this.EndPointDat?.Address.ToString() != (iCarrier as LanCarrier).EndPointDat?.Address.ToString())
            {
                return false;
            }
            if (this.EndPointCmd.Port != (iCarrier as LanCarrier).EndPointCmd.Port)
            {
                return false;
            }
            if (this.EndPointDat?.Port != (iCarrier as LanCarrier).EndPointDat?.Port)
            {
                return false;
            }
            return true;
        }

        #endregion

        //######################################################################################
        #region property

        public bool IsOpen
        {
            // Writing this flag alone does not make the carrier open, because the getter also
            // checks the streams.
            private set => this.mIsOpen = value;
            // This is true when the command stream exists, and the data stream too when the carrier
            // has a data endpoint.
            get => this.mIsOpen && this.IOStreamCmd != null && (this.EndPointDat == null || this.IOStreamDat != null);
        }

        #endregion

        //######################################################################################
        #region command interface

        public bool Open()
        {
            // Any exception from either connect ends in a false result. A command client and
            // stream created before a data connect fails stay assigned until Close clears them.
            try
            {
                this.TcpClientCmd = new TcpClient();
                this.TcpClientCmd.Connect(this.EndPointCmd);
                this.IOStreamCmd = this.TcpClientCmd.GetStream();
                if (this.EndPointDat != null)
                {
                    this.TcpClientDat = new TcpClient();
                    // The data connection is only tried after the command connection succeeded.
                    this.TcpClientDat.Connect(this.EndPointDat);
                    this.IOStreamDat = this.TcpClientDat.GetStream();
                }
                // This is set only after every needed stream exists, so the IsOpen getter can
                // report true.
                this.IsOpen = true;
            }
            catch
            {
                this.IsOpen = false;
            }
            return this.IsOpen;
        }

        public void Close()
        {
            try
            {
                // The flag is cleared first, so IsOpen reports false even if a later Close call
                // throws. Streams are closed before their clients, and every field is nulled, so
                // Open can build fresh ones.
                this.IsOpen = false;
                this.IOStreamCmd?.Close();
                this.IOStreamCmd = null;
                this.IOStreamDat?.Close();
                this.IOStreamDat = null;
                this.TcpClientCmd?.Close();
                this.TcpClientCmd = null;
                this.TcpClientDat?.Close();
                this.TcpClientDat = null;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns false when there is no command stream or the write throws. Otherwise it returns
        /// true once Write has returned, which says nothing about whether the device read the
        /// bytes.
        /// </summary>
        public bool WriteCommand(byte[] abyCommand)
        {
            bool bResult = false;
            try
            {
                if (this.IOStreamCmd == null)
                {
                    // The thrown exception is caught just below. It only routes the missing-stream
                    // case to the false result.
                    throw new IOException("Es besteht keine Verbindung für den Kommandokanal.");
                }
                this.IOStreamCmd.Write(abyCommand, 0, abyCommand.Length);
                bResult = true;
            }
            catch
            {
            }
            return bResult;
        }

        /// <summary>
        /// Takes only what the socket already holds, so an empty array means either no pending data
        /// or an error. For example, if Available is 12 and Read returns 8, the result is trimmed
        /// to 8 bytes.
        /// </summary>
        public byte[] ReadCommand()
        {
            byte[] abyResult = new byte[0];
            try
            {
                if (this.TcpClientCmd == null || this.IOStreamCmd == null)
                {
                    throw new IOException("Es besteht keine Verbindung für den Kommandokanal.");
                }
                // Checking Available first keeps Read from waiting when nothing has arrived.
                if (this.TcpClientCmd.Available > 0)
                {
                    abyResult = new byte[this.TcpClientCmd.Available];
                    int nCnt = this.IOStreamCmd.Read(abyResult, 0, abyResult.Length);
                    if (nCnt < abyResult.Length)
                    {
                        abyResult = abyResult.SubArray(0, nCnt);
                    }
                }
            }
            catch
            {

            }
            return abyResult;
        }

        #endregion

        //######################################################################################
        #region data interface

        public void WriteFromStreamRun(System.IO.Stream oStream, bool bRewindFile, bool bStreamAutoClose)
        {
            // With no source stream or no data connection, no thread is started and the call
            // silently does nothing.
            if (oStream == null || this.IOStreamDat == null)
            {
                return;
            }
            BinaryReader oReader = new BinaryReader(oStream, new UTF8Encoding(), true);
            this.ThreadWriteFromStream = new Thread(() =>
            {
                try
                {
                    int nCnt = 0;
                    byte[] abyBuffer = new byte[1024];
                    // The source is copied in 1024-byte chunks from its current position. If
                    // bRewindFile is false, the outer loop ends once the position reaches the end.
                    // If it is true, the seek back to 0 makes the loop condition true again for a
                    // non-empty stream, so the data repeats until the thread is aborted or a write
                    // fails. A zero-length stream ends after one pass in either case.
                    do
                    {
                        while (oStream.Position < oStream.Length)
                        {
                            nCnt = oStream.Read(abyBuffer, 0, abyBuffer.Length);
                            if (nCnt > 0)
                            {
                                this.IOStreamDat.Write(abyBuffer, 0, nCnt);
                            }
                            else
                            {
                                // A zero-byte read while the position is still short of the length
                                // leads to a brief wait instead of a tight spin.
                                Thread.Sleep(50);
                            }
                        }
                        if (bRewindFile)
                        {
                            oStream.Seek(0, SeekOrigin.Begin);
                        }
                    }
                    while (oStream.Position < oStream.Length);
                }
                catch
                {
                }
                // Runs after the loop ends or after any exception, including an abort. The
                // caller's stream is closed only when asked.
                oReader.Close();
                if (bStreamAutoClose)
                {
                    oStream.Close();
                }
            })
            {
                // The thread copies the caller's cultures and runs at the highest priority.
                Name = "write from file",
                Priority = ThreadPriority.Highest,
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
            };
            this.ThreadWriteFromStream.Start();
        }

        /// <summary>
        /// Stops the sending thread by aborting it. Calling this when no thread was started is
        /// harmless.
        /// </summary>
        public void WriteFromStreamEnd()
        {
            if (this.ThreadWriteFromStream != null)
            {
                this.ThreadWriteFromStream.Abort();
                this.ThreadWriteFromStream = null;
            }
        }

        /// <summary>
        /// Received data-channel bytes are appended to oStream on a background thread. The loop has
        /// no normal exit: it ends only when an exception occurs, such as a failed read or write or
        /// the abort from ReadToStreamEnd.
        /// </summary>
        public void ReadToStreamRun(System.IO.Stream oStream, bool bCancelByIdle, bool bStreamAutoClose)
        {
            if (oStream == null || this.IOStreamDat == null)
            {
                return;
            }
            BinaryWriter oWriter = new BinaryWriter(oStream, new UTF8Encoding(), true);
            this.ThreadReadToStream = new Thread(() =>
            {
                try
                {
                    int nCnt = 0;
                    byte[] abyBuffer = new byte[1024];
                    while (true)
                    {
                        // A zero-byte read is followed by a 50 ms pause before the next read.
                        nCnt = this.IOStreamDat.Read(abyBuffer, 0, abyBuffer.Length);
                        if (nCnt > 0)
                        {
                            oStream.Write(abyBuffer, 0, nCnt);
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }
                    }
                }
                catch
                {
                }
                // The writer is closed, and the target stream is closed only when bStreamAutoClose
                // is set, once the loop has been ended by an exception.
                oWriter.Close();
                if (bStreamAutoClose)
                {
                    oStream.Close();
                }
            })
            {
                Name = "read to file",
                Priority = ThreadPriority.Highest,
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
            };
            this.ThreadReadToStream.Start();
        }

        /// <summary>
        /// Aborting the thread is the only way shown to stop the receive loop.
        /// </summary>
        public void ReadToStreamEnd()
        {
            if (this.ThreadReadToStream != null)
            {
                this.ThreadReadToStream.Abort();
                this.ThreadReadToStream = null;
            }
        }

        #endregion
    }

    public class CarrierCollection : ObservableCollection<ICarrier>
    {

    }

    internal class CarrierFinder
    {
        /// <summary>
        /// Flags are checked independently, so results are added in a fixed order: USB first, then
        /// COM, then LAN. The LAN scan waits 100 ms.
        /// </summary>
        public static CarrierCollection GetCarrierCollection(DeviceType oType)
        {
            CarrierCollection oResult = new CarrierCollection();
            if (oType.IsFlag(DeviceType.USB))
            {
                foreach (ICarrier oCarrier in CarrierFinder.GetUsbCarrierCollection())
                {
                    oResult.Add(oCarrier);
                }
            }
            if (oType.IsFlag(DeviceType.COM))
            {
                foreach (ICarrier oCarrier in CarrierFinder.GetComCarrierCollection())
                {
                    oResult.Add(oCarrier);
                }
            }
            if (oType.IsFlag(DeviceType.LAN))
            {
                foreach (ICarrier oCarrier in CarrierFinder.GetLanCarrierCollection(100))
                {
                    oResult.Add(oCarrier);
                }
            }
            return oResult;
        }

        /// <summary>
        /// A null VID or PID accepts any value. Otherwise only interfaces whose parsed ID equals
        /// the given value are returned.
        /// </summary>
        public static CarrierCollection GetUsbCarrierCollection(ushort? oVID = null, ushort? oPID = null)
        {
            CarrierCollection oResult = new CarrierCollection();
            {
                Guid oGuid = GUIDs.GUID_DEVINTERFACE_USB_DEVICE;
                IntPtr hDevInfoSet = SetupApi.SetupDiGetClassDevs(ref oGuid, IntPtr.Zero, IntPtr.Zero, DiGetClassFlags.DIGCF_PRESENT | DiGetClassFlags.DIGCF_DEVICEINTERFACE);
                // SetupDiGetClassDevs signals failure with INVALID_HANDLE_VALUE, which is -1. In
                // that case an empty collection is returned.
                if (hDevInfoSet.ToInt64() != -1)
                {
                    SP_DEVINFO_DATA oInfData = new SP_DEVINFO_DATA();
                    oInfData.cbSize = (uint)Marshal.SizeOf(oInfData);
                    SP_DEVICE_INTERFACE_DATA oInfInfData = new SP_DEVICE_INTERFACE_DATA();
                    oInfInfData.cbSize = (uint)Marshal.SizeOf(oInfInfData);
                    SP_DEVICE_INTERFACE_DETAIL_DATA oInfDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                    // The detail struct's cbSize is set by process bitness rather than by
                    // Marshal.SizeOf. The size check below subtracts it from the struct size to
                    // get the room left for the device path.
                    if (IntPtr.Size == 8)
                    {
                        oInfDetailData.cbSize = 8;
                    }
                    else
                    {
                        oInfDetailData.cbSize = (uint)(4 + Marshal.SystemDefaultCharSize);
                    }
                    // Enumeration runs until SetupDiEnumDeviceInterfaces returns false for the
                    // next index.
                    for (uint nMemberIndex = 0; SetupApi.SetupDiEnumDeviceInterfaces(hDevInfoSet, IntPtr.Zero, ref oGuid, nMemberIndex, ref oInfInfData); nMemberIndex++)
                    {
                        uint uiBuffSize = 0;
                        // The first call passes no buffer and only fills uiBuffSize with the
                        // required size. The detail is then fetched only when that size is
                        // non-zero and fits in the struct's fixed path buffer. Larger interfaces
                        // are skipped.
                        SetupApi.SetupDiGetDeviceInterfaceDetail(hDevInfoSet, ref oInfInfData, IntPtr.Zero, 0, ref uiBuffSize, IntPtr.Zero);
                        if ((uiBuffSize != 0) &&
                            ((long)uiBuffSize <= Marshal.SizeOf(oInfDetailData) - (long)oInfDetailData.cbSize) &&
                            (SetupApi.SetupDiGetDeviceInterfaceDetail(hDevInfoSet, ref oInfInfData, ref oInfDetailData, uiBuffSize, ref uiBuffSize, ref oInfData)))
                        {
                            uint uiLength = 0;
                            StringBuilder oBuilder = null;
                            // This uses the same two-step pattern: a zero-length call reports the
                            // needed length, then a builder of that capacity receives the instance
                            // ID.
                            SetupApi.SetupDiGetDeviceInstanceId(hDevInfoSet, ref oInfData, oBuilder, 0, ref uiLength);
                            oBuilder = new StringBuilder((int)uiLength);
                            SetupApi.SetupDiGetDeviceInstanceId(hDevInfoSet, ref oInfData, oBuilder, uiLength, ref uiLength);
                            {
                                ushort uiVID = 0;
                                ushort uiPID = 0;
                                string szId = oBuilder.ToString();
                                // The four characters after the ID marker are read as hex. For
                                // example, an ID containing "VID_1234&PID_ABCD" gives a VID of
                                // 0x1234 and a PID of 0xABCD. If a parse fails, the value is 0.
                                ushort.TryParse(szId.Substring(szId.IndexOf("VID_", StringComparison.CurrentCultureIgnoreCase) + 4, 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out uiVID);
                                ushort.TryParse(szId.Substring(szId.IndexOf("PID_", StringComparison.CurrentCultureIgnoreCase) + 4, 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out uiPID);
                                {
                                    // The continue skips only this interface; enumeration proceeds
                                    // with the next index.
                                    if ((oVID != null) && (oVID != uiVID)) continue;
                                    if ((oPID != null) && (oPID != uiPID)) continue;
                                    oResult.Add(new UsbCarrier(uiVID, uiPID, oInfDetailData.DevicePath));
                                }
                            }
                        }
                    }
                    // The device information set is released after the loop.
                    SetupApi.SetupDiDestroyDeviceInfoList(hDevInfoSet);
                }
            }
            return oResult;
        }

        /// <summary>
        /// Creates one unopened ComCarrier for each port name the system reports.
        /// </summary>
        public static CarrierCollection GetComCarrierCollection()
        {
            CarrierCollection oResult = new CarrierCollection();
            {
                foreach (string szComPort in System.IO.Ports.SerialPort.GetPortNames())
                {
                    oResult.Add(new ComCarrier(szComPort));
                }
            }
            return oResult;
        }

        /// <summary>
        /// A wait of zero or less returns an empty collection without scanning. Otherwise scanning
        /// is enabled and the thread sleeps for nWaitTime ms. Carriers passed to the callback in
        /// that time are added. The group is disposed when the using block ends.
        /// </summary>
        public static CarrierCollection GetLanCarrierCollection(int nWaitTime)
        {
            CarrierCollection oResult = new CarrierCollection();
            if (nWaitTime > 0)
            {
                using (UdsLanGroup oSearchGroup = new UdsLanGroup(
                    (LanCarrier oCarrier) =>
                    {
                        oResult.Add(oCarrier);
                    },
                    null))
                {
                    oSearchGroup.IsEnableScan = true;
                    Thread.Sleep(nWaitTime);
                }
            }
            return oResult;
        }
    }

    internal class ComCarrier : ICarrier
    {
        private System.IO.Ports.SerialPort mPort = null;

        /// <summary>
        /// Serial carriers match by port name through the stricmp extension. Any other carrier type
        /// never matches.
        /// </summary>
        public bool Equally(ICarrier iCarrier)
        {
            if (!(iCarrier is ComCarrier))
            {
                return false;
            }
            return (bool)this.PortName.stricmp((iCarrier as ComCarrier).PortName);
        }

        public bool IsOpen => this.mPort != null && this.mPort.IsOpen;

        /// <summary>
        /// Each call opens a new SerialPort at 115200 baud, 8 data bits, no parity and one stop
        /// bit. Any exception gives false.
        /// </summary>
        public bool Open()
        {
            try
            {
                this.mPort = new System.IO.Ports.SerialPort(this.PortName, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                this.mPort.Open();
                return true;
            }
            catch { }
            return false;
        }

        public void Close()
        {
            this.mPort?.Close();
        }

        /// <summary>
        /// This assumes Open has succeeded. The true result only means Write returned.
        /// </summary>
        public bool WriteCommand(byte[] abyCommand)
        {
            this.mPort.Write(abyCommand, 0, abyCommand.Length);
            return true;
        }

        /// <summary>
        /// The buffer is sized to the bytes already waiting, and a 100 ms timeout limits the read.
        /// The result is trimmed to the count actually read, so for example 10 waiting bytes with 6
        /// read gives a 6-byte array.
        /// </summary>
        public byte[] ReadCommand()
        {
            byte[] abyBuffer = new byte[this.mPort.BytesToRead];
            this.mPort.ReadTimeout = 100;
            byte[] abyResult = new byte[this.mPort.Read(abyBuffer, 0, abyBuffer.Length)];
            Array.Copy(abyBuffer, abyResult, abyResult.Length);

            return abyResult;
        }

        /// <summary>
        /// The serial carrier has no data channel, so both data-run methods throw and both End
        /// methods do nothing.
        /// </summary>
        public void WriteFromStreamRun(System.IO.Stream oStream, bool bRewindFile, bool bStreamAutoClose)
        {
            throw new NotImplementedException(CarrierError.ComWriteDataChannel);
        }

        public void WriteFromStreamEnd()
        { }

        public void ReadToStreamRun(System.IO.Stream oStream, bool bCancelByIdle, bool bStreamAutoClose)
        {
            throw new NotImplementedException(CarrierError.ComReadDataChannel);
        }

        public void ReadToStreamEnd()
        { }

        public override string ToString()
        {
            return PortName;
        }

        private string mPortName = "";

        /// <summary>
        /// The port name is the identity used by Equally, ToString and Open.
        /// </summary>
        public string PortName
        {
            set => this.mPortName = value;
            get => this.mPortName;
        }

        public ComCarrier(string szPortName)
        {
            this.PortName = szPortName;
        }
    }
}
