/*
 * Drives a device bootloader over the courier's port using frames checked by an 8-bit checksum.
 * Creating an instance starts two background threads. One reads the port, extracts replies and
 * stores them in shared fields: status, page status, work page index, page buffer, version and
 * flash info. The other sends a status request about once a second. Each request method takes the
 * shared Mutex, sends one frame, then polls the matching field in short sleeps until the reader
 * thread fills it or a timeout passes. The constructor waits for IDLE and reads version and flash
 * info; CloseBolo stops both threads by clearing their flags.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Frame;
using RalleRex.Protocol;
using Courier = RalleRex.Protocol.Courier;

namespace RalleRex.Bolo
{
    public sealed class UdsOldBolo : IDisposable
    {
        public void Dispose()
        {
            CloseBolo();
        }

        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Courier mCourier;
        internal Courier Courier
        {
            get { return mCourier; }
            private set { mCourier = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsWatchingReceive;
        /// <summary>
        /// Each time this is set to true a new reader thread starts with the caller's cultures;
        /// setting it to false makes the running thread leave its loop at the next check.
        /// </summary>
        internal bool IsWatchingReceive
        {
            get { return mIsWatchingReceive; }
            private set
            {
                mIsWatchingReceive = value;
                if (value)
                    new Thread(MainWatchingReceive) { Name = "bolo watching receive", CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsPollStatusRequest;
        /// <summary>
        /// Works like IsWatchingReceive, but for the thread that polls the device status.
        /// </summary>
        internal bool IsPollStatusRequest
        {
            get { return mIsPollStatusRequest; }
            set
            {
                mIsPollStatusRequest = value;
                if (value)
                    new Thread(MainSendStatusRequest) { Name = "bolo status request", CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Status mBoloStatus = Status.Invalid;
        /// <summary>
        /// Written by the reader thread from each ReturnStatus reply; StartBolo waits for it to
        /// become IDLE.
        /// </summary>
        public Status BoloStatus
        {
            get { return mBoloStatus; }
            private set { mBoloStatus = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Status mPageStatus = Status.Invalid;
        /// <summary>
        /// Only updated for Success or Faild replies, so it keeps the last write result until
        /// WritePage resets it to Invalid before each attempt.
        /// </summary>
        public Status PageStatus
        {
            get { return mPageStatus; }
            private set { mPageStatus = value; }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mVersion = string.Empty;
        public string Version
        {
            get { return mVersion; }
            private set { mVersion = value; }
        }

        /// <summary>
        /// Page number echoed by the device in a status or page reply; WritePage and ReadPage
        /// compare it with the requested page to match a reply to its request.
        /// </summary>
        private uint WorkPageIndex;

        /// <summary>
        /// Set by a ReturnPage reply; ReadPage clears it to null before each request and treats a
        /// non-null value as the answer.
        /// </summary>
        private byte[] ReadPagePuffer;

        public uint PageSize
        {
            get
            {
                // A reported page size of 0 is replaced by the length of page 0 read from the
                // device. The write goes to mFlashInfo because FlashInfos is a struct and the
                // property returns a copy.
                if (FlashInfo.PageSize == 0)
                    mFlashInfo.PageSize = (ushort)ReadPage(0).Length;
                return FlashInfo.PageSize;
            }
            private set { mFlashInfo.PageSize = (ushort)value; }
        }

        public uint FlashOffset
        {
            // Flash info is requested on first use; AppStartAdr is 0x80000 when the device
            // answered with the short layout.
            get
            {
                if (!IsFlashInfosRead)
                    ReadFlashInfo();
                return FlashInfo.AppStartAdr;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsFlashInfosRead;
        public bool IsFlashInfosRead
        {
            get { return mIsFlashInfosRead; }
            private set { mIsFlashInfosRead = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FlashInfos mFlashInfo;
        public FlashInfos FlashInfo
        {
            get { return mFlashInfo; }
            private set { mFlashInfo = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Serializes every command on the port, including the poll thread's status requests. A
        /// Mutex can be taken again by the thread that owns it, so WritePage can call ComparePage
        /// and ReadPage while holding it.
        /// </summary>
        private Mutex Mutex = new Mutex();

        /// <summary>
        /// 500 ms to get the port lock, 100 ms for a reply, 3 s for the bootloader to report IDLE,
        /// and 5 s of silence before the reader thread stops.
        /// </summary>
        private TimeSpan MutexTimeOut = TimeSpan.FromMilliseconds(500);
        private TimeSpan AnswerTimeOut = TimeSpan.FromMilliseconds(100);
        private TimeSpan BootTimeOut = TimeSpan.FromSeconds(3);
        private TimeSpan DisconnectTimeOut = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The constructor throws if the bootloader does not report IDLE within BootTimeOut, after
        /// clearing both thread flags.
        /// </summary>
        public UdsOldBolo(UdsDevice oDevice)
        {
            Courier = oDevice.Courier;
            StartBolo();
        }
        private void StartBolo()
        {
            try
            {
                BoloStatus = Status.Invalid;
                IsWatchingReceive = true;
                IsPollStatusRequest = true;
                // The poll thread sends its first request at once; this loop checks the status
                // every 10 ms until BootTimeOut runs out.
                for (DateTime UpperLimit = DateTime.Now + BootTimeOut; DateTime.Now < UpperLimit; )
                {
                    Thread.Sleep(10);
                    if (BoloStatus == Status.IDLE)
                    {
                        ReadVersion();
                        ReadFlashInfo();
                        return;
                    }
                }
                throw new Exception(string.Format(Strings.BoloError.NotStarted, BootTimeOut));
            }
            catch
            {
                // Clears both thread flags before rethrowing, so a failed start leaves the threads
                // to end.
                CloseBolo();
                throw;
            }
        }

        /// <summary>
        /// Only clears the flags and the status; each thread ends at its next loop check. The port
        /// itself is not closed here.
        /// </summary>
        public void CloseBolo()
        {
            IsWatchingReceive = false;
            IsPollStatusRequest = false;
            BoloStatus = Status.Invalid;
        }


        /// <summary>
        /// Send errors such as a mutex timeout are ignored so polling goes on. The one-second wait
        /// is split into 10 ms sleeps, so clearing IsPollStatusRequest stops the thread quickly.
        /// </summary>
        private void MainSendStatusRequest()
        {
            try
            {
                TimeSpan oWaitTimeOut = TimeSpan.FromSeconds(1);
                DateTime UpperLimit = DateTime.Now;
                do
                {
                    try { SendStatusRequest(); }
                    catch (Exception ex) { string x = ex.Message; }
                    for (UpperLimit = DateTime.Now + oWaitTimeOut; IsPollStatusRequest && DateTime.Now < UpperLimit;)
                        Thread.Sleep(10);
                } while (IsPollStatusRequest);
            }
            catch { }
        }

        #endregion


        /// <summary>
        /// Request bytes sent to the device and reply bytes it sends back, matched against the
        /// first byte of each frame.
        /// </summary>
        [Flags]
        private enum Commands : byte
        {
            ReturnStatus = 0xb0,
            WritePage = 0xb1,
            GetPage = 0xb2,
            ReturnPage = 0xb3,
            JumpToApp = 0xb4,
            GetStatus = 0xb5,
            GetVersion = 0x80,
            ReturnVersion = 0x81,
            GetFlashInfo = 0x82,
            ReturnFlashInfo = 0x83,
            SignatureControl = 0x86
        }

        /// <summary>
        /// Values 0 to 5 as sent in the second byte of a ReturnStatus frame; Invalid is also set
        /// locally to mean no valid status is known.
        /// </summary>
        public enum Status : byte
        {
            IDLE,
            UndefCmd,
            OutOfRange,
            Success,
            Faild,
            Invalid
        }

        /// <summary>
        /// Appends port bytes to a buffer and tries to extract one checksummed message per pass,
        /// dispatching on its first byte. The thread ends when the flag is cleared, on any
        /// exception, or after 5 s without a message. The finally then calls CloseBolo, which also
        /// stops the poll thread.
        /// </summary>
        private void MainWatchingReceive()
        {
            try
            {
                var oSerialBuffer = new System.Collections.Generic.List<byte>();
                DateTime UpperLimit = DateTime.Now + DisconnectTimeOut;
                while (IsWatchingReceive && DateTime.Now < UpperLimit)
                {
                    oSerialBuffer.AddRange(Courier.Port.ReadCommand());
                    if (oSerialBuffer.Count > 0)
                    {
                        
                        byte[] oCommand = oSerialBuffer.ExtractMsg(CrcTypes.Checksum8).ToArray();
                        if (oCommand.Length > 0)
                        {
                            switch ((Commands)oCommand[0])
                            {
                                case Commands.ReturnStatus:
                                    BoloStatus = (Status)oCommand[1];
                                    if (BoloStatus == Status.Success || BoloStatus == Status.Faild)
                                    {
                                        PageStatus = BoloStatus;
                                        // For example, frame B0 03 05 00 means Success for page 5;
                                        // BitConverter reads bytes 2 and 3 in host byte order.
                                        WorkPageIndex = BitConverter.ToUInt16(oCommand, 2);
                                    }
                                    break;
                                case Commands.ReturnVersion:
                                    // The version is the 8 bytes after the command byte, read as
                                    // ASCII; ReadVersion waits for it to become non-empty.
                                    Version = oCommand.SubArray(1, 8).ToAsciiString();
                                    break;
                                case Commands.ReturnPage:
                                    // Page data starts after the command byte and the 2-byte page
                                    // number. The buffer is set before WorkPageIndex, and ReadPage
                                    // needs both.
                                    ReadPagePuffer = oCommand.SubArray(3);
                                    WorkPageIndex = BitConverter.ToUInt16(oCommand, 1);
                                    break;
                                case Commands.ReturnFlashInfo:
                                    try
                                    {
                                        // With Pack 1, FlashInfos is 14 bytes (five ushorts and a
                                        // uint). A shorter frame is read with the 10-byte old
                                        // layout, and AppStartAdr is set to 0x80000. Both layouts
                                        // start at byte 1; a parse error leaves IsFlashInfosRead
                                        // false, so the requester times out.
                                        if (oCommand.Length < Marshal.SizeOf(typeof(FlashInfos)))
                                        {
                                            var oInfoOld = oCommand.ByteArrayToStruct<FlashInfosOld>(1);
                                            FlashInfo = new FlashInfos()
                                            {
                                                FirstAppPage = oInfoOld.FirstAppPage,
                                                LastAppPage = oInfoOld.LastAppPage,
                                                PageSize = oInfoOld.PageSize,
                                                ConfigPage = oInfoOld.ConfigPage,
                                                CfgPageCnt = oInfoOld.CfgPageCnt,
                                                AppStartAdr = 0x80000
                                            };
                                        }
                                        else
                                            FlashInfo = oCommand.ByteArrayToStruct<FlashInfos>(1);
                                        IsFlashInfosRead = true;
                                    }
                                    catch { }
                                    break;
                            }
                            // Any extracted message, known or not, moves the disconnect deadline
                            // forward.
                            UpperLimit = DateTime.Now + DisconnectTimeOut;
                        }
                        else if (oSerialBuffer.Count > 1024)
                            oSerialBuffer.Clear();
                    }
                    else Thread.Sleep(10);
                }
            }
            catch { }
            finally { CloseBolo(); }
        }

        /// <summary>
        /// Version is cleared first so an earlier answer does not count; on timeout the exception
        /// is thrown after finally releases the mutex.
        /// </summary>
        private void ReadVersion()
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                Version = string.Empty;
                Courier.Port.WriteCommand(new[] { (byte)Commands.GetVersion }.MakeFrame(CrcTypes.Checksum8));
                for (DateTime UpperLimit = DateTime.Now + AnswerTimeOut; DateTime.Now < UpperLimit;)
                {
                    Thread.Sleep(10);
                    if (Version != string.Empty)
                        return;
                }
                throw new Exception(string.Format(Strings.BoloError.VersionTimeOut, AnswerTimeOut));
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Pack 1 keeps the fields byte for byte in the same order as the reply frame.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FlashInfosOld
        {
            public ushort FirstAppPage;
            public ushort LastAppPage;
            public ushort PageSize;
            public ushort ConfigPage;
            public ushort CfgPageCnt;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FlashInfos
        {
            public ushort FirstAppPage;
            public ushort LastAppPage;
            public ushort PageSize;
            public ushort ConfigPage;
            public ushort CfgPageCnt;
            public UInt32 AppStartAdr;
        }

        /// <summary>
        /// Same pattern as ReadVersion, waiting on IsFlashInfosRead instead.
        /// </summary>
        public void ReadFlashInfo()
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                IsFlashInfosRead = false;
                Courier.Port.WriteCommand(new[] { (byte)Commands.GetFlashInfo }.MakeFrame(CrcTypes.Checksum8));
                for (DateTime UpperLimit = DateTime.Now + AnswerTimeOut; DateTime.Now < UpperLimit;)
                {
                    Thread.Sleep(10);
                    if (IsFlashInfosRead)
                        return;
                }
                throw new Exception(string.Format(Strings.BoloError.FlashInfoTimeOut, AnswerTimeOut));
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sends the request without waiting; the reply reaches BoloStatus through the reader
        /// thread.
        /// </summary>
        private void SendStatusRequest()
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                Courier.Port.WriteCommand(new[] { (byte)Commands.GetStatus }.MakeFrame(CrcTypes.Checksum8));
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reads the page back from the device and throws on a length or content mismatch; inside
        /// WritePage that exception leads to another attempt.
        /// </summary>
        public void ComparePage(UdsFWPage oPage)
        {
            byte[] oReadPage = ReadPage(oPage.PageIndex);
            if (oReadPage.Length != oPage.PageData.Length)
                throw new Exception(string.Format(Strings.BoloError.FlashPageLength, oPage.PageIndex));
            else if (!oReadPage.CompareArray(oPage.PageData))
                throw new Exception(string.Format(Strings.BoloError.FlashPageCompare, oPage.PageIndex));
        }

        /// <summary>
        /// The frame is the command byte, the 2-byte page number in host byte order, then the page
        /// data. Up to three attempts each reset PageStatus and poll every 20 ms for a status reply
        /// carrying this page number. Success returns after an optional compare. A Faild reply, a
        /// compare mismatch or a send error is caught by the inner catch and starts the next
        /// attempt; after the third attempt the method throws.
        /// </summary>
        public void WritePage(UdsFWPage oPage, bool bFlashCompare)
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                for (int nI = 0, nJ = 3; nI < nJ; nI++)
                {
                    try
                    {
                        PageStatus = Status.Invalid;
                        Courier.Port.WriteCommand(new[] { (byte)Commands.WritePage }.AddArray(BitConverter.GetBytes((ushort)oPage.PageIndex)).AddArray(oPage.PageData).MakeFrame(CrcTypes.Checksum8));
                        for (DateTime UpperLimit = DateTime.Now + AnswerTimeOut; DateTime.Now < UpperLimit;)
                        {
                            Thread.Sleep(20);
                            if (WorkPageIndex == oPage.PageIndex)
                                switch (PageStatus)
                                {
                                    case Status.Success:
                                        if (bFlashCompare)
                                            ComparePage(oPage);
                                        return;
                                    case Status.Faild:
                                        throw new Exception(string.Format(Strings.BoloError.FlashPageWrite, oPage.PageIndex));
                                }
                        }
                    }
                    catch { }
                }
                throw new Exception(string.Format(Strings.BoloError.FlashPageWriteRepetitions, oPage.PageIndex, 3));
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// The page number goes out low byte first: page 0x0123 is sent as 23 01. Up to three tries
        /// of 100 ms each; the method returns the buffer of the matching reply, or throws after the
        /// third try.
        /// </summary>
        public byte[] ReadPage(uint nIndex)
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                for (int nI = 0, nJ = 3; nI < nJ; nI++)
                {
                    try
                    {
                        ReadPagePuffer = null;
                        Courier.Port.WriteCommand(new[] { (byte)Commands.GetPage, (byte)nIndex, (byte)(nIndex >> 8) }.MakeFrame(CrcTypes.Checksum8));
                        for (DateTime UpperLimit = DateTime.Now + AnswerTimeOut; DateTime.Now < UpperLimit;)
                        {
                            Thread.Sleep(10);
                            if (ReadPagePuffer != null && WorkPageIndex == nIndex)
                                return ReadPagePuffer;
                        }
                    }
                    catch { }
                }
                throw new Exception(string.Format(Strings.BoloError.FlashPageReadRepetitions, nIndex, 3));
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sends SignatureControl with byte 2 and the caller's data; no reply is awaited, only a 10
        /// ms pause before the mutex is released.
        /// </summary>
        public void ActivateFirmware(byte[] aActiveData)
        {
            if (!Mutex.WaitOne(MutexTimeOut))
                throw new TimeoutException(string.Format(Strings.BoloError.MutexTimeOut, MutexTimeOut));
            try
            {
                Courier.Port.WriteCommand(new[] { (byte)Commands.SignatureControl, (byte)2 }.AddArray(aActiveData).MakeFrame(CrcTypes.Checksum8));
                Thread.Sleep(10);
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }
    }
}
