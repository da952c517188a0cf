/*
 * Drives a USB device over four fixed endpoints. Open selects a configuration, binds the data and
 * command pipes by endpoint address, then starts a background reader that forwards incoming data
 * to whatever stream ReadToStreamRun has attached. Short command packets go through WriteCommand
 * and ReadCommand, which share one mutex so only one command transfer runs at a time.
 * WriteFromStreamRun feeds a stream to the data-out pipe on its own thread through the pipe's
 * buffer callbacks. Close tears all of this down in a fixed order: cancel I/O, dispose the reader,
 * end the stream writer, drop the pipes, close the device.
 */
using System;
using System.IO;
using System.Media;
using System.Threading;
using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.UsbBridge;
using ZALLELOR.UsbBridge.Thesycon;

namespace RalleRex.Carrier
{
    public class UsbCarrier : ICarrier
    {
        public UsbCarrier(ushort oVID, ushort oPID, string szDevicePath)
        {
            VID = oVID;
            PID = oPID;
            Device = new CUsbDevice(szDevicePath);
        }

        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ushort? mVID;
        public ushort? VID { get { return mVID; } set { mVID = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ushort? mPID;
        public ushort? PID { get { return mPID; } set { mPID = value; } }
        /// <summary>
        /// Queries the device info on every read instead of caching it.
        /// </summary>
        public string SerialNumber { get { return Device.GetDeviceInfo().mszSerialNumber; } }
        public int OpenConfigIndex { get { return mOpenConfigIndex; } set { mOpenConfigIndex = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int mOpenConfigIndex = 1;
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CUsbDevice mDevice;
        public CUsbDevice Device { get { return mDevice; } private set { mDevice = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CUsbEndpoint mPipeCmdIn;
        public CUsbEndpoint PipeCmdIn { get { return mPipeCmdIn; } private set { mPipeCmdIn = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CUsbEndpoint mPipeCmdOut;
        public CUsbEndpoint PipeCmdOut { get { return mPipeCmdOut; } private set { mPipeCmdOut = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CUsbEndpoint mPipeDataIn;
        public CUsbEndpoint PipeDataIn { get { return mPipeDataIn; } private set { mPipeDataIn = value; } }
        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CUsbEndpoint mPipeDataOut;
        public CUsbEndpoint PipeDataOut { get { return mPipeDataOut; } private set { mPipeDataOut = value; } }

        /// <summary>
        /// Created by a successful Open and disposed by Close, so it is null while the carrier is
        /// closed and the read-to-stream methods need an open carrier.
        /// </summary>
        private ToStreamReader Reader;

        public override string ToString()
        {
            return "USB";
        }

        public bool Equally(ICarrier iCarrier)
        {
            // Two carriers count as the same only when both are UsbCarrier and their hardware
            // paths match under stricmp; any other ICarrier yields false.
            if (!(iCarrier is UsbCarrier oCarrier)) return false;
            var sPath = Device.GetDeviceInfo().mszHwPath;
            var sPathOther = oCarrier.Device.GetDeviceInfo().mszHwPath;
            return sPath.stricmp(sPathOther);
        }

        /// <summary>
        /// Needs the device open and all four pipes bound; once Close nulls the pipes this reports
        /// false even before the device itself is closed.
        /// </summary>
        public bool IsOpen { get { return Device != null && Device.IsOpen() && IsPipes; } }
        public bool IsPipes
        {
            get
            {
                return PipeDataOut != null && PipeDataIn != null &&
                       PipeCmdOut != null && PipeCmdIn != null;
            }
        }

        public bool Open()
        {
            return Open(OpenConfigIndex);
        }

        /// <summary>
        /// Wraps Close so that any exception from cancelling, disposing or closing becomes a false
        /// result instead of propagating.
        /// </summary>
        public bool TryClose()
        {
            try
            {
                Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The reader is disposed and the stream writer ended while the pipe references are still
        /// set, because WriteFromStreamEnd looks up PipeDataOut; only then are the pipes cleared
        /// and the device closed. A failed Open also calls this while Reader is still null, which
        /// the null-conditional dispose allows.
        /// </summary>
        public void Close()
        {
            Device.CancelIo();
            Reader?.Dispose();
            Reader = null;
            WriteFromStreamEnd();
            
            //nach dem Beenden der Threads werden diese auf null gesetzt
            PipeDataOut = null;
            PipeDataIn = null;
            PipeCmdOut = null;
            PipeCmdIn = null;
            Device.Close();
        }

        /// <summary>
        /// The configuration index is used both for Device.Open and as the list index into
        /// GetConfigs, so with index 1 the pipes of the second entry are scanned.
        /// </summary>
        public bool Open(int nConfigIndex)
        {
            if (!Device.Open((byte)nConfigIndex)) return false;
            // Fixed one-second pause before the configuration list is read; every Open pays this
            // delay.
            Thread.Sleep(1000);
            var aoConfigs = Device.GetConfigs();
            // An index past the end of the list binds no pipes, which falls through to the IsPipes
            // check below and fails the open.
            if (nConfigIndex < aoConfigs.Count)
            {
                foreach (var oEndpoint in aoConfigs[nConfigIndex].maPipes)
                {
                    switch (oEndpoint.mbyAddress)
                    {
                        case 0x01: PipeDataOut = oEndpoint; break;
                        case 0x82: PipeDataIn = oEndpoint; break;
                        case 0x03: PipeCmdOut = oEndpoint; break;
                        case 0x84: PipeCmdIn = oEndpoint; break;
                    }
                }
            }
            
            // If any of the four pipes is missing the device is closed again, so a false return
            // leaves no half-open carrier.
            if (!IsPipes)
            {
                Close();
                return false;
            }

            // The reader starts its receive thread right away; data that arrives before
            // ReadToStreamRun attaches a stream is dropped.
            Reader = new ToStreamReader(PipeDataIn);
            return true;
        }

        /// <summary>
        /// Shared by WriteCommand and ReadCommand so that a command write and a response read never
        /// overlap on the command pipes.
        /// </summary>
        private readonly Mutex mMutexCommand = new Mutex();

        /// <summary>
        /// Returns false when the mutex isn't obtained within 100 ms or when WriteSync reports
        /// fewer bytes than the command length; for example, a 12-byte command succeeds only on a
        /// return of 12.
        /// </summary>
        public bool WriteCommand(byte[] abyCommand)
        {
            var bRet = false;
            if (mMutexCommand.WaitOne(100))
            {
                try
                {
                    bRet = abyCommand.Length == (int) PipeCmdOut.WriteSync(abyCommand, (uint) abyCommand.Length,
                               50);
                }
                finally
                {
                    mMutexCommand.ReleaseMutex();
                }

            }
            return bRet;
        }

        /// <summary>
        /// Reads one response of up to 512 bytes into a scratch buffer and returns a copy trimmed
        /// to the bytes received, so 7 bytes read yields a 7-byte array. An empty array means
        /// either the mutex wasn't obtained within 100 ms or nothing arrived.
        /// </summary>
        public byte[] ReadCommand()
        {
            var abyRet = new byte[0];
            if (mMutexCommand.WaitOne(100))
            {
                try
                {
                    var abyResponse = new byte[512];
                    var nRead = PipeCmdIn.ReadSync(abyResponse, (uint)abyResponse.Length, 20);
                    if (nRead > 0)
                    {
                        abyRet = new byte[(int) nRead];
                        Array.Copy(abyResponse, abyRet, abyRet.Length);
                    }
                }
                finally
                {
                    mMutexCommand.ReleaseMutex();
                }
            }
            return abyRet;
        }

        /// <summary>
        /// Handle of the last started writer thread; WriteFromStreamEnd only clears it and does not
        /// wait for the thread.
        /// </summary>
        private Thread mTWriteFromStream;
        /// <summary>
        /// Streams oStream to the data-out pipe on a highest-priority thread and returns at once; a
        /// null stream is ignored.
        /// </summary>
        public void WriteFromStreamRun(Stream oStream, bool bRewindFile, bool bStreamAutoClose)
        {
            if (oStream == null) return;
            // leaveOpen is true, so closing the reader leaves oStream open; only bStreamAutoClose
            // decides whether the stream is closed at the end.
            var oReader = new BinaryReader(oStream, new System.Text.UTF8Encoding(), true);
            // The pipe is captured now, so the thread keeps its endpoint even after Close sets
            // PipeDataOut to null.
            var oPipe = PipeDataOut;

            // Fills each buffer the pipe asks for. At end of stream with bRewindFile set, it seeks
            // back to the start and reads again, so the stream loops: a 10000-byte stream read in
            // 8192-byte buffers gives 8192, then 1808, then 8192 from the start. Without rewind it
            // returns 0.
            CUsbEndpoint.PrepareWriteBufferDelegate farPrepareWriteBuffer = (abyData) =>
            {
                var nLength = (uint) oReader.Read(abyData, 0, abyData.Length);
                if (nLength == 0)
                {
                    if (bRewindFile)
                    {
                        oStream.Seek(0, SeekOrigin.Begin);
                        nLength = (uint) oReader.Read(abyData, 0, abyData.Length);
                    }
                }

                return nLength;
            };

            // A zero-length transmit report beeps and cancels the pipe's write callback loop.
            CUsbEndpoint.ProcessTransmitDelegate farProcessTransmitData = (abyData) =>
            {
                if (abyData.Length == 0)
                {
                    SystemSounds.Beep.Play();
                    oPipe.WriteCallBackCancel();
                }
            };

            ThreadStart farRun = () =>
            {
                try
                {
                    oPipe.PrepareWriteBuffer += farPrepareWriteBuffer;
                    oPipe.ProcessTransmitData += farProcessTransmitData;

                    // Runs the write loop on this thread; exceptions are swallowed so that the
                    // handler removal and stream closing below still happen.
                    oPipe.WriteCallBack(8192, 20, 5);
                }
                catch
                {
                    // ignored
                }

                // The handlers are removed so that a later WriteFromStreamRun on the same pipe
                // does not also run this run's delegates.
                if (oPipe != null)
                {
                    oPipe.PrepareWriteBuffer -= farPrepareWriteBuffer;
                    oPipe.ProcessTransmitData -= farProcessTransmitData;
                }

                oReader.Close();
                if (bStreamAutoClose) oStream.Close();
            };

            mTWriteFromStream = new Thread(farRun)
            {
                Name = "WriteFromFileWork",
                Priority = ThreadPriority.Highest,
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
            };
            mTWriteFromStream.Start();
        }

        /// <summary>
        /// Cancels the pipe's write loop and gives the writer thread 100 ms to run its cleanup;
        /// nothing is cancelled when the pipe is already null.
        /// </summary>
        public void WriteFromStreamEnd()
        {
            if (PipeDataOut != null)
            {
                PipeDataOut.WriteCallBackCancel();
                Thread.Sleep(100);
            }

            if (mTWriteFromStream != null)
                mTWriteFromStream = null;
        }

        /// <summary>
        /// Redirects the already running receive thread to oStream. This requires a successful
        /// Open, because Reader is only set there; a null stream leaves the current target
        /// unchanged.
        /// </summary>
        public void ReadToStreamRun(Stream oStream, bool bCancelByIdle, bool bStreamAutoClose)
        {
            if (oStream == null) return;
            Reader.Start(oStream, bCancelByIdle, bStreamAutoClose);
        }

        /// <summary>
        /// Delegates to Reader.Stop, which only detaches and closes the stream when it was attached
        /// with bStreamAutoClose.
        /// </summary>
        public void ReadToStreamEnd()
        {
            Reader.Stop();
        }

        /// <summary>
        /// Owns the receive loop of the data-in endpoint for as long as the carrier is open. The
        /// constructor subscribes to the endpoint events and starts the loop thread, Start and Stop
        /// only swap the target stream, and Dispose unsubscribes and ends the loop.
        /// </summary>
        private class ToStreamReader : IDisposable
        {
            public bool IsCancelByIdle;
            public bool StreamAutoClose;
            public Stream Stream;
            private CUsbEndpoint EndPoint;
            private Thread TReadToStream;

            public ToStreamReader(CUsbEndpoint oEndPoint)
            {
                EndPoint = oEndPoint;
                EndPoint.ProcessReceivedData += OnProcessReceivedData;
                EndPoint.ProcessChangeToIdle += OnProcessChangeToIdle;
                EndPoint.ProcessReadError += OnProcessReadError;

                TReadToStream = new Thread(() =>
                {
                    try
                    {
                        EndPoint.ReadCallBack(16384, 20, 5);
                    }
                    catch (Exception oException)
                    {
                        Console.WriteLine(oException.Message);
                    }
                })
                {
                    Name = "MainDataRead",
                    CurrentCulture = Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                };
                TReadToStream.Start();
            }

            /// <summary>
            /// Detaches the stream first, then removes the handlers and cancels the read loop,
            /// waiting up to one second for the thread before aborting it.
            /// </summary>
            public void Dispose()
            {
                Stop();
                EndPoint.ProcessReceivedData -= OnProcessReceivedData;
                EndPoint.ProcessChangeToIdle -= OnProcessChangeToIdle;
                EndPoint.ReadCallBackCancel();
                if (!TReadToStream.Join(1000))
                    TReadToStream.Abort();
            }

            /// <summary>
            /// Replaces the target stream without closing the previous one; received data goes to
            /// the new stream from the next data event on.
            /// </summary>
            public void Start(Stream oStream, bool bCancelByIdle, bool bStreamAutoClose)
            {
                IsCancelByIdle = bCancelByIdle;
                StreamAutoClose = bStreamAutoClose;
                Stream = oStream;
            }

            /// <summary>
            /// With StreamAutoClose false, the stream stays attached and keeps receiving data; only
            /// an auto-close stream is closed and cleared.
            /// </summary>
            public void Stop()
            {
                if (StreamAutoClose)
                {
                    Stream?.Close();
                    Stream = null;
                }
            }

            private void OnProcessReceivedData(byte[] abyData)
            {
                // The field is read once so that a concurrent Stop that nulls Stream cannot change
                // it between the null check and the write.
                var oStream = Stream;
                if (abyData.Length != 0 && oStream != null)
                {
                    // A stream closed by Stop during a write raises ObjectDisposedException, which
                    // drops that packet.
                    try
                    {
                        oStream.Write(abyData, 0, abyData.Length);
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignored
                    }
                }
            }

            /// <summary>
            /// With cancel-by-idle set, the endpoint going idle ends the capture the same way Stop
            /// does.
            /// </summary>
            private void OnProcessChangeToIdle()
            {
                if (IsCancelByIdle)
                    Stop();
            }

            private void OnProcessReadError(uint uState)
            {
            }
        }
    }

}
