/*
 * Talks to a device over an exchangeable carrier port: requests built by the version-specific
 * protocol object are framed, written and matched against framed answers, with a stream path for
 * bulk data. Open counts callers in OpenCount, reads the device version, picks the protocol from
 * it and starts a watcher thread for unsolicited errors, events and debug messages. Close undoes
 * all of that once the count drops to zero. One static mutex serialises opening, closing, port
 * swaps, handshakes and the watcher across every instance. Failures go to the trace and the error
 * event, so most public requests return an empty, null or false result instead of throwing.
 */
namespace RalleRex.Protocol {
    using Bolo;
    using Carrier;
    using Data;
    using Strings;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Controls;

    using ZALLELOR;
    using ZALLELOR.IO;
    using DataManipulation = ZALLELOR.IO.DataManipulation;
    using ZALLELOR.Protocol;
    using RalleRex.Properties;
    using RalleRex.Test;

    using ZALLELOR.Extensions;

    using Microsoft.Win32;

    using Frame = ZALLELOR.IO.Frame;
    using Version = ZALLELOR.Version;

    /// <summary>
    /// The explicit IUdsBolo and IUdsTest members hand raw bytes straight to the port with no
    /// framing. The private WriteCommand and ReadCommand further down add and strip the frame.
    /// </summary>
    internal class Courier : IUdsBolo, IUdsTest, IDisposable {
        /// <summary>
        /// Static, so every Courier in the process shares one lock. A Mutex can be re-entered by
        /// the thread that owns it, and that is what lets Open call VersionHandShake and
        /// HandShakeData call HandShake while the lock is already held. Each WaitOne needs its own
        /// ReleaseMutex, on the same thread.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Mutex PortMutex = new Mutex();

        /// <summary>
        /// Flag set read through IsFlag. Any value other than None makes Open and the handshakes
        /// refuse to run unless the SwitchingToBolo flag is also set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BoloStates mBoloStatus;

        /// <summary>
        /// Same rules as the Bolo flags, but for test mode and the SwitchingToTest flag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TestStates mTestStatus;

        /// <summary>
        /// Set only from outside through IsConnected. HandShake and HandShakeData throw when it is
        /// false. Their wait loops also test it on every pass, so clearing it from another thread
        /// ends a pending exchange early.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsConnected;

        /// <summary>
        /// A null trace turns off every Trace* method, because each one checks it first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableTraceData mTrace;

        /// <summary>
        /// Swapped through the Port setter, for example when a USB device comes back under a new
        /// enumeration after a mode switch.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICarrier mPort;

        /// <summary>
        /// Null until SetCulture has run during a successful Open, and disposed and nulled again by
        /// Close. Every request method dereferences it inside its try block, so a request made
        /// before Open is reported as an error rather than thrown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IProtocol mProtocol;

        /// <summary>
        /// Nothing in this class assigns this field or the crypt type, so both keep their enum
        /// defaults. They are used for framing outgoing data and for decoding trace lines.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataManipulation.RleTypes mRleType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataManipulation.CryptTypes mCryptType;

        /// <summary>
        /// Holds the watcher thread while one exists. The IsEventWatch setter creates it and clears
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Thread mTWatchIncomingEvent;
        /// <summary>
        /// Used both to build outgoing frames and to extract incoming ones, so both directions
        /// always use the same CRC type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataManipulation.CrcTypes mCrcType = DataManipulation.CrcTypes.CCITT;

        /// <summary>
        /// The loop flag of the watcher thread. Being true at construction does not start a thread;
        /// only setting IsEventWatch to true does.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsEventWatch = true;

        /// <summary>
        /// Bytes from the port collect here across ReadCommand calls, so a frame that arrives in
        /// several pieces can still be extracted once it is complete. The watcher and the
        /// handshakes share this buffer, which is one more reason they must hold PortMutex.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<byte> mReadBuffer = new List<byte>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan mBoloMutexTimeOut = TimeSpan.FromMilliseconds(2000);

        /// <summary>
        /// Used by Open, Close and every handshake when they wait for PortMutex.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan mPortMutexTimeOut = TimeSpan.FromMilliseconds(16000);

        /// <summary>
        /// The length of one answer window in HandShake and VersionHandShake. The window is
        /// restarted after recovering from write or read failures and when a matching process event
        /// arrives.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan mHandShakeTimeOut = TimeSpan.FromMilliseconds(5000);

        /// <summary>
        /// How long HandShake keeps retrying a failed write or read, every 10 ms, before it goes
        /// back to its normal answer window.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan mUsbReInitTimeOut = TimeSpan.FromSeconds(10);

        /// <summary>
        /// These events can be raised on the watcher thread as well as on the thread running a
        /// request, so handlers must not assume a UI thread. Exceptions thrown by handlers are
        /// swallowed.
        /// </summary>
        public event IncommingEventDelegate OnIncommingEvent;
        public event IncommingDebugDelegate OnIncommingDebug;
        public event IncommingErrorDelegate OnIncommingError;

        /// <summary>
        /// The events are cleared first, so the trace and error output of the teardown reaches no
        /// subscriber. Close(true) tears down whatever OpenCount says.
        /// </summary>
        public void Dispose() {
            OnIncommingEvent = null;
            OnIncommingDebug = null;
            OnIncommingError = null;
            Close(true);
            // Close normally disposes and nulls the protocol already. This catches the case where
            // Close left through its exception path before getting that far.
            if(mProtocol != null) {
                mProtocol.Dispose();
                mProtocol = null;
            }
        }

        /// <summary>
        /// The bool result of SetToBoloMode is dropped here, and exceptions from the USB switch
        /// pass through to the caller.
        /// </summary>
        void IUdsBolo.SetToBoloMode() {
            SetToBoloMode();
        }

        /// <summary>
        /// For the Bolo interface, going back to the application means StopBoloMode, and its result
        /// is dropped.
        /// </summary>
        void IUdsBolo.SetToApplication() {
            StopBoloMode();
        }

        public BoloStates BoloStatus {
            get {
                return mBoloStatus;
            }
            set {
                mBoloStatus = value;
            }
        }

        bool IUdsBolo.IsOpen {
            get {
                return Port.IsOpen;
            }
        }
        
        void IUdsBolo.Close() {
            Close();
        }

        /// <summary>
        /// Raw pass-through with no framing, and the carrier's success result is ignored. The bytes
        /// are still traced as transmitted data, and the trace interpreters will try to unframe
        /// them when asked.
        /// </summary>
        void IUdsBolo.WriteCommand(byte[] abyCommand) {
            Port.WriteCommand(abyCommand);
            TraceTransmitData(abyCommand);
        }

        /// <summary>
        /// The carrier's result is returned as it is. Only non-empty reads are traced, so idle
        /// polling leaves no trace lines.
        /// </summary>
        byte[] IUdsBolo.ReadCommand() {
            byte[] aCommand = Port.ReadCommand();
            if(aCommand.Length > 0) {
                TraceReceivedData(aCommand);
            }
            return aCommand;
        }

        /// <summary>
        /// Mirrors the Bolo mapping: the result of SetToTestMode is dropped and exceptions pass
        /// through.
        /// </summary>
        void IUdsTest.SetToTestMode() {
            SetToTestMode();
        }
    
        /// <summary>
        /// The result of StopTestMode is dropped.
        /// </summary>
        void IUdsTest.SetToApplication() {
            StopTestMode();
        }

        public TestStates TestStatus {
            get {
                return mTestStatus;
            }
            set {
                mTestStatus = value;
            }
        }

        public bool IsConnected {
            get {
                return mIsConnected;
            }
            set {
                mIsConnected = value;
            }
        }

        bool IUdsTest.IsOpen {
            get {
                return Port.IsOpen;
            }
        }

        void IUdsTest.Close() {
            Close();
        }

        /// <summary>
        /// Same raw pass-through as the Bolo interface member: no framing, and the write result is
        /// ignored.
        /// </summary>
        void IUdsTest.WriteCommand(byte[] abyCommand) {
            Port.WriteCommand(abyCommand);
            TraceTransmitData(abyCommand);
        }

        /// <summary>
        /// As in the Bolo variant, only non-empty reads are traced.
        /// </summary>
        byte[] IUdsTest.ReadCommand() {
            byte[] aCommand = Port.ReadCommand();
            if (aCommand.Length > 0) {
                TraceReceivedData(aCommand);
            }
            return aCommand;
        }


        public ObservableTraceData Trace {
            get {
                return mTrace;
            }
            set {
                mTrace = value;
            }
        }

        /// <summary>
        /// Each trace helper swallows every exception, so a failing trace sink can never break a
        /// running exchange. The indent values go unchanged to the trace.
        /// </summary>
        public void TraceErrorCritical(string szError, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace != null) {
                    Trace.AddErrorCritical(szError, nIndentThis, nIndentAfter);
                }
            } catch {
            }
        }

        /// <summary>
        /// Used for faults that the code recovers from, such as failed write or read attempts
        /// inside a handshake.
        /// </summary>
        public void TraceErrorHandled(string szError, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace != null) {
                    Trace.AddErrorHandled(szError, nIndentThis, nIndentAfter);
                }
            } catch {
            }
        }

        /// <summary>
        /// Same null check and swallowing as the other trace helpers.
        /// </summary>
        public void TraceInformation(string szInformation, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace != null) {
                    Trace.AddInformation(szInformation, nIndentThis, nIndentAfter);
                }
            } catch {
            }
        }

        /// <summary>
        /// The line stores only the raw bytes, and the decoding callbacks run later, when the trace
        /// asks for a view. They read mCrcType, the crypt and RLE types and mProtocol at that later
        /// moment, not at trace time.
        /// </summary>
        public void TraceReceivedData(byte[] aReceivedData, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace == null) {
                    return;
                }
                TraceLine oLine = new TraceLine(TraceTypes.ReceivedData, aReceivedData);

                oLine.OnInterpretUncrypt += new InterpretTraceUncryptDelegate(TraceInterpretUncrypt);
                oLine.OnInterpretUnframed += new InterpretTraceUnframedDelegate(TraceInterpretUnframed);
                oLine.OnInterpretUncompress += new InterpretTraceUncompressDelegate(TraceInterpretUncompress);
                // The interpreted view is attached only when a protocol exists at trace time.
                // Lines recorded before Open has chosen a protocol offer only the raw and decoded
                // byte views.
                if(mProtocol != null) {
                    oLine.OnInterpretInterpreted += new InterpretTraceInterpretedDelegate(TraceInterpretInterpreted);
                }
                Trace.Add(oLine, nIndentThis, nIndentAfter);
            } catch {
            }
        }

        /// <summary>
        /// Same lazy decoding as for received data. It is called after the frame has actually been
        /// written to the port.
        /// </summary>
        public void TraceTransmitData(byte[] aTransmitData, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace == null) {
                    return;
                }
                TraceLine oLine = new TraceLine(TraceTypes.TransmitData, aTransmitData);

                oLine.OnInterpretUncrypt += new InterpretTraceUncryptDelegate(TraceInterpretUncrypt);
                oLine.OnInterpretUnframed += new InterpretTraceUnframedDelegate(TraceInterpretUnframed);
                oLine.OnInterpretUncompress += new InterpretTraceUncompressDelegate(TraceInterpretUncompress);
                if(mProtocol != null) {
                    oLine.OnInterpretInterpreted += new InterpretTraceInterpretedDelegate(TraceInterpretInterpreted);
                }
                Trace.Add(oLine, nIndentThis, nIndentAfter);
            } catch {
            }
        }

        /// <summary>
        /// Passes any object on to the trace as a customer entry. Failures are swallowed like in
        /// the other helpers.
        /// </summary>
        public void TraceCustomer(object oObject, int nIndentThis = 0, int nIndentAfter = 0) {
            try {
                if(Trace != null) {
                    Trace.AddCustomer(oObject, nIndentThis, nIndentAfter);
                }
            } catch {
            }
        }

        /// <summary>
        /// The first of four views, each a longer prefix of the same pipeline: unframe, then
        /// decrypt if the frame says so, then RLE-decode if the frame says so, then interpret with
        /// the protocol. Each one repeats the steps before it instead of calling the earlier view.
        /// </summary>
        private string TraceInterpretUnframed(TraceLine oLine) {
            if(oLine.Data == null) {
                return "- missing data -";
            }
            // Passed by ref because ExtractMsg takes it that way. Any value it writes back is not
            // used afterwards.
            int nCount = oLine.Transmitted.Length;
            byte[] aData = Frame.DleStxOpt.ExtractMsg(oLine.Data, ref nCount, mCrcType, false);
            if(aData.Length == 0) {
                return "- empty -";
            }
            return aData.ToString(16);
        }

        /// <summary>
        /// Decryption happens only when the frame itself is marked as encrypted, so plain frames
        /// show the same bytes here as in the unframed view.
        /// </summary>
        private string TraceInterpretUncrypt(TraceLine oLine) {
            if(oLine.Data == null) {
                return "- missing data -";
            }
            int nCount = oLine.Transmitted.Length;
            byte[] aData = Frame.DleStxOpt.ExtractMsg(oLine.Data, ref nCount, mCrcType, false);
            if(aData.Length == 0) {
                return "- empty -";
            }
            if(Frame.DleStxOpt.IsCrypt(oLine.Data)) {
                aData = DataManipulation.Crypt.Decrypt(aData, mCryptType);
            }
            return aData.ToString(16);
        }

        /// <summary>
        /// Decrypting comes before RLE decoding, in the same order that TraceInterpretInterpreted
        /// uses.
        /// </summary>
        private string TraceInterpretUncompress(TraceLine oLine) {
            if(oLine.Data == null) {
                return "- missing data -";
            }
            int nCount = oLine.Transmitted.Length;
            byte[] aData = Frame.DleStxOpt.ExtractMsg(oLine.Data, ref nCount, mCrcType, false);
            if(aData.Length == 0) {
                return "- empty -";
            }
            if(Frame.DleStxOpt.IsCrypt(oLine.Data)) {
                aData = DataManipulation.Crypt.Decrypt(aData, mCryptType);
            }
            if(Frame.DleStxOpt.IsRle(oLine.Data)) {
                aData = DataManipulation.Rle.Decoding(aData, mRleType);
            }
            return aData.ToString(16);
        }

        /// <summary>
        /// The only view that needs the protocol. A line traced while a protocol existed can later
        /// be shown after Close has nulled it, which is why the null check is repeated here.
        /// </summary>
        private string TraceInterpretInterpreted(TraceLine oLine) {
            if(oLine.Data == null) {
                return "- missing data -";
            }
            if(mProtocol == null) {
                return "- missing protocol -";
            }
            int nCount = oLine.Transmitted.Length;
            byte[] aData = Frame.DleStxOpt.ExtractMsg(oLine.Data, ref nCount, mCrcType, false);
            if(aData.Length == 0) {
                return "- empty -";
            }
            if(Frame.DleStxOpt.IsCrypt(oLine.Data)) {
                aData = DataManipulation.Crypt.Decrypt(aData, mCryptType);
            }
            if(Frame.DleStxOpt.IsRle(oLine.Data)) {
                aData = DataManipulation.Rle.Decoding(aData, mRleType);
            }
            // The protocol gets the message after unframing, decryption and RLE decoding, the same
            // bytes ReadCommand would hand to the protocol.
            return mProtocol.TraceInterpretData(aData);
        }

        /// <summary>
        /// The is test returns false for a null Port, so all four device-type checks are false
        /// until a carrier is set.
        /// </summary>
        public bool IsComDevice {
            get {
                return Port is ComCarrier;
            }
        }
        
        public bool IsUsbDevice {
            get {
                return Port is UsbCarrier;
            }
        }

        public bool IsLanDevice {
            get {
                return Port is LanCarrier;
            }
        }

        public bool IsFileDevice {
            get {
                return Port is FileCarrier;
            }
        }

        /// <summary>
        /// Only USB and LAN carriers can use the bulk data channel, and then only when the current
        /// user's configuration key holds a non-zero integer named IsDeveloper. CreateSubKey
        /// creates the key if it is missing, and a missing value reads as 0. A value of another
        /// type fails the int cast, the exception is caught, and the result is false.
        /// </summary>
        public bool HasDataChannel {
            get {
                if(IsUsbDevice || IsLanDevice) {
                    try {
                        RegistryKey oSubKey = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig);
                        return (int)oSubKey.GetValue("IsDeveloper", 0) != 0;
                    } catch {
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Set by Open from the device's version answer and reset to null before each connect
        /// attempt. A null value makes Open try again.
        /// </summary>
        public Version ProtocolVersion {
            get;
            private set;
        }

        /// <summary>
        /// The setter waits only 100 ms for PortMutex and goes ahead even without it, releasing the
        /// lock only if it got it. While OpenCount is positive, the old carrier is closed and the
        /// new one opened, so an open connection stays open across the swap. The 100 ms pause
        /// happens only when one carrier replaces another.
        /// </summary>
        public ICarrier Port {
            get {
                return mPort;
            }
            set {
                bool bLock = PortMutex.WaitOne(100);
                try {
                    if(mPort != null) {
                        if(OpenCount > 0) {
                            mPort.Close();
                        }
                    }
                    if(mPort != null && value != null) {
                        Thread.Sleep(100);
                    }
                    mPort = value;
                    if(mPort != null) {
                        if(OpenCount > 0) {
                            mPort.Open();
                        }
                    }
                } finally {
                    if(bLock) {
                        PortMutex.ReleaseMutex();
                    }
                }
            }
        }

        internal bool IsOpen {
            get {
                return Port.IsOpen;
            }
        }

        /// <summary>
        /// True only after a complete Open: the port is up and a protocol has been chosen. In the
        /// detecting modes Open returns with the port open but no protocol, so this stays false.
        /// </summary>
        internal bool IsReady {
            get {
                return IsOpen && mProtocol != null;
            }
        }
        
        /// <summary>
        /// Counts nested Open calls. Only a full connect sets it to 1; later Opens add one without
        /// any I/O, and Close takes one off, tearing down when it reaches zero or below.
        /// </summary>
        internal int OpenCount {
            get;
            private set;
        }

        public DataManipulation.CrcTypes CrcType {
            get {
                return mCrcType;
            }
        }

        public DataManipulation.RleTypes RleType {
            get {
                return mRleType;
            }
        }

        public DataManipulation.CryptTypes CryptType {
            get {
                return mCryptType;
            }
        }

        /// <summary>
        /// Setting true starts a new watcher only if none exists, copying the caller's cultures so
        /// the thread formats text the same way. Setting false writes the flag first so the loop
        /// can see it, waits up to one second for the thread to end, and aborts it otherwise. The
        /// thread polls the flag every millisecond while idle.
        /// </summary>
        internal bool IsEventWatch {
            get {
                return mIsEventWatch;
            }
            set {
                mIsEventWatch = value;
                if(mIsEventWatch) {
                    if(mTWatchIncomingEvent == null) {
                        mTWatchIncomingEvent = new Thread(TWatchIncomingEvent);
                        mTWatchIncomingEvent.Name = "scan incoming event";
                        mTWatchIncomingEvent.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                        mTWatchIncomingEvent.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        mTWatchIncomingEvent.Start();
                    }
                } else if(mTWatchIncomingEvent != null) {
                    if(!mTWatchIncomingEvent.Join(1000)) {
                        mTWatchIncomingEvent.Abort();
                    }
                    mTWatchIncomingEvent = null;
                }
            }
        }

        /// <summary>
        /// Any flag other than None counts, including the switching and detecting states.
        /// </summary>
        public bool IsBoloMode {
            get {
                return BoloStatus != BoloStates.None;
            }
        }

        public bool IsTestMode {
            get {
                return TestStatus != TestStates.None;
            }
        }

        public TimeSpan BoloMutexTimeOut {
            get {
                return mBoloMutexTimeOut;
            }
            private set {
                mBoloMutexTimeOut = value;
            }
        }

        public TimeSpan PortMutexTimeOut {
            get {
                return mPortMutexTimeOut;
            }
            private set {
                mPortMutexTimeOut = value;
            }
        }

        /// <summary>
        /// Public setter. Each change is also written to the trace.
        /// </summary>
        public TimeSpan HandShakeTimeOut {
            get {
                return mHandShakeTimeOut;
            }
            set {
                mHandShakeTimeOut = value;
                if(Trace != null) {
                    TraceInformation(string.Format("Timeout für die Kommunikation wurde auf {0} gesetzt.", mHandShakeTimeOut));
                }
            }
        }

        public TimeSpan UsbReInitTimeOut {
            get {
                return mUsbReInitTimeOut;
            }
            private set {
                mUsbReInitTimeOut = value;
            }
        }

        /// <summary>
        /// Goes through the Port setter. OpenCount is still 0, so the carrier is only stored, not
        /// opened.
        /// </summary>
        internal Courier(ICarrier oPort) {
            Port = oPort;
        }

        public override string ToString() {
            return Port.ToString();
        }

        /// <summary>
        /// Compares carriers with the carrier's own Equally method rather than by reference.
        /// </summary>
        internal bool IsEquallyPort(ICarrier iCarrier) {
            return Port.Equally(iCarrier);
        }

        /// <summary>
        /// Opens without a culture, and passes null on to Protocol.GetProtocol.
        /// </summary>
        public bool Open() {
            return Open(null);
        }
        
        /// <summary>
        /// Returns true if the connection is up, whether it was just made or was already open, and
        /// false after three failed connect rounds or any refusal. Nothing is thrown to the caller:
        /// the mutex timeout and the mode refusals are caught by the outer catch and reported
        /// through ProcessException.
        /// </summary>
        public bool Open(CultureInfo oCulture) {
            try {
                // If the wait fails, the exception is thrown before the inner try, so the finally
                // below never releases a mutex that was never acquired.
                if(!PortMutex.WaitOne(PortMutexTimeOut)) {
                    throw new TimeoutException(string.Format(ProtocolError.CourierOpenMutexTimeOut, PortMutexTimeOut));
                }
                try {
                    // The mode flags are read once, at entry. The decisions further down about the
                    // detecting shortcut, the USB open variant and the watcher start all use these
                    // values.
                    bool bSwitchingToBolo = BoloStatus.IsFlag(BoloStates.SwitchingToBolo);
                    bool bSwitchingToTest = TestStatus.IsFlag(TestStates.SwitchingToTest);
                    bool bBoloDetecting = BoloStatus.IsFlag(BoloStates.BoloDetecting);
                    bool bTestDetecting = TestStatus.IsFlag(TestStates.TestDetecting);
                    // While Bolo mode is active, only the switch itself may open the port, since
                    // SetUsbToBoloMode has to open it to send the switch command.
                    if(IsBoloMode && !bSwitchingToBolo) {
                        throw new IOException(ProtocolError.CourierBoloModusEnabled);
                    }
                    if(IsTestMode && !bSwitchingToTest) {
                        throw new IOException(ProtocolError.CourierTestModusEnabled);
                    }
                    // The counter says the port is open but the carrier is closed, so the count is
                    // reset and a full connect runs below.
                    if(OpenCount > 0 && !Port.IsOpen) {
                        TraceInformation(string.Format("Der Zugriffszähler \"OpenCount\" zeig an dass {0} Verbindungen geöffnet sind obwohl keine Verbindung besteht.", OpenCount + 1));
                        OpenCount = 0;
                    }
                    // Nested open: the count goes up, no I/O is done, and the culture argument is
                    // ignored. The caller must balance this with one Close.
                    if(OpenCount > 0) {
                        TraceInformation(string.Format("Die Verbindung zum MELSAVEL-AT besteht bereits. Der Zugriffszähler \"OpenCount\" ({0}) wurde erhöht.", OpenCount + 1));
                        OpenCount++;
                        return true;
                    } else {
                        TraceInformation("device connect :");
                        // Up to three rounds. Inside a round, the do-while runs with nTry 1, 2, 3
                        // and 4, because the condition nTry <= 3 is tested after the increment.
                        // That gives four port opens per round and at most twelve in total. Open
                        // exceptions are swallowed for the first three attempts and rethrown on
                        // the fourth, which ends the round through the catch below.
                        int nMaxTry = 3;
                        while(nMaxTry-- > 0) {
                            try {
                                int nTry = 0;
                                ProtocolVersion = null;
                                do {
                                    ++nTry;
                                    // Each attempt closes any half-open carrier first, so it
                                    // starts from a fresh open.
                                    if(Port.IsOpen) {
                                        Port.Close();
                                    }
                                    try {
                                        bool bOpened = false;
                                        // While switching to Bolo mode, a USB carrier is opened
                                        // with its Open(1) overload instead of the plain Open.
                                        if(bSwitchingToBolo && Port is UsbCarrier) {
                                            bOpened = (Port as UsbCarrier).Open(1);
                                        } else {
                                            bOpened = Port.Open();
                                        }
                                        if(bOpened) {
                                            // Detecting only needs the port itself. It returns
                                            // right away, without a version query, without a
                                            // protocol, without the watcher and with OpenCount
                                            // unchanged. A later Close still tears down, because
                                            // the count drops to zero or below.
                                            if(bBoloDetecting || bTestDetecting) {
                                                return true;
                                            }
                                            // GetProtocolVersion catches its own failures and
                                            // returns null, which keeps the do-while going.
                                            ProtocolVersion = GetProtocolVersion();
                                        }
                                    } catch {
                                        if(nTry > 3) {
                                            throw;
                                        }
                                    }
                                } while(ProtocolVersion == null && nTry <= 3);

                                // A version was read, so the protocol is chosen for it. The
                                // watcher starts only when no mode switch is under way, so it
                                // cannot take the switch command's answer away from the handshake.
                                if(ProtocolVersion != null) {
                                    SetCulture(oCulture);
                                    TraceInformation("Die Verbindung zum MELSAVEL-AT wurde hergestellt.");
                                    if(!BoloStatus.IsFlag(BoloStates.SwitchingToBolo) && !TestStatus.IsFlag(TestStates.SwitchingToTest)) {
                                        IsEventWatch = true;
                                    }
                                    OpenCount = 1;
                                    return true;
                                }
                            } catch(Exception oException) {
                                // The failed round is reported and Close is called while PortMutex
                                // is still held, which works because the mutex is re-entrant. With
                                // OpenCount at 0, Close decrements to -1 and does a full teardown
                                // before the next round.
                                ProcessException(oException);
                                Close();
                            }
                        }
                    }
                } finally {
                    PortMutex.ReleaseMutex();
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            // Reached after three rounds without a version, or after any exception caught by the
            // outer catch.
            return false;
        }

        /// <summary>
        /// Without bForce, the count goes down by one and teardown happens only when it reaches
        /// zero or below. For example, 2 becomes 1 and the connection is kept; 1 becomes 0 and it
        /// is torn down; 0 becomes -1, which also tears down and then resets the count to 0. With
        /// bForce, the || skips the decrement, so the message shows the count as it was.
        /// </summary>
        public void Close(bool bForce = false) {
            try {
                // The lock wait may fail after PortMutexTimeOut. Teardown goes ahead anyway, and
                // the mutex is released only if it was acquired.
                bool bLock = PortMutex.WaitOne(PortMutexTimeOut);
                try {
                    if(bForce || --OpenCount <= 0) {
                        TraceInformation("device disconnect :");
                        // The watcher is stopped before the port closes. While this thread holds
                        // PortMutex, the watcher cannot be in the middle of a read, because it
                        // only reads while holding the lock.
                        IsEventWatch = false;
                        if(OpenCount <= 0) {
                            TraceInformation("Die Verbindung zum MELSAVEL-AT wird getrennt.");
                        } else {
                            TraceInformation(string.Format("Die Verbindung zum MELSAVEL-AT wird trotz erhöhtem Zugriffszähler ({0}) getrennt.", OpenCount));
                        }
                        OpenCount = 0;
                        Port.Close();
                        // The protocol is disposed and nulled, so IsReady turns false and the next
                        // full Open has to choose a protocol again.
                        if(mProtocol != null) {
                            mProtocol.Dispose();
                        }
                        mProtocol = null;
                    } else {
                        TraceInformation(string.Format("Die Verbindung zum MELSAVEL-AT besteht weiter. Der Zugriffszähler \"mOpenCount\" ({0}) wurde verringert.", OpenCount));
                    }
                } finally {
                    if (bLock) {
                        PortMutex.ReleaseMutex();
                    }
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Needs an open port and uses the ProtocolVersion from the last connect. The old protocol
        /// is disposed before GetProtocol is asked for a new one. Errors are reported, not thrown.
        /// </summary>
        public void SetCulture(CultureInfo oCulture) {
            try {
                if(!IsOpen) {
                    throw new IOException(ProtocolError.CultureDeviceNotOpen);
                }
                if(mProtocol != null) {
                    mProtocol.Dispose();
                }
                mProtocol = Protocol.GetProtocol(ProtocolVersion, oCulture);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// With no protocol, the call fails inside the try, the failure is reported, and null is
        /// returned.
        /// </summary>
        public CultureInfo GetCulture() {
            CultureInfo oCulture = null;
            try {
                oCulture = mProtocol.GetCulture();
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oCulture;
        }

        /// <summary>
        /// Returns true when Bolo mode is already detected. Only with the SwitchingToBolo flag is a
        /// switch attempted, with the watcher stopped first so it cannot read the switch answer.
        /// Only USB does the switch here: COM and LAN return false with the watcher left stopped.
        /// Other carriers restart the watcher and fall through to false. When the switch succeeds,
        /// the watcher stays stopped.
        /// </summary>
        internal bool SetToBoloMode() {
            if(BoloStatus.IsFlag(BoloStates.BoloDetected)) {
                return true;
            } else if(BoloStatus.IsFlag(BoloStates.SwitchingToBolo)) {
                try {
                    IsEventWatch = false;

                    if(IsComDevice) {
                        return SetComToBoloMode();
                    } else if(IsUsbDevice) {
                        return SetUsbToBoloMode();
                    } else if(IsLanDevice) {
                        return SetLanToBoloMode();
                    } else {
                        IsEventWatch = true;
                    }
                } catch {
                    IsEventWatch = true;
                    throw;
                }
            }
            return false;
        }

        private bool SetComToBoloMode() {
            return false;
        }

        /// <summary>
        /// The serial number is saved first because the old carrier object is replaced. The device
        /// is found again only by matching this serial among the freshly listed USB carriers.
        /// </summary>
        private bool SetUsbToBoloMode() {
            string szSerial = (Port as UsbCarrier).SerialNumber;

            #region send show bootloader command
            try {
                // Open and Close are paired through finally, so the count is balanced even when
                // the switch command fails. The Close runs only after the handshake has finished.
                if(Open(null)) {
                    if(!SYSSetBoloMode()) {
                        throw new BoloException(BoloError.SwitchToBolo);
                    }
                }
            } finally {
                Close();
            }
            #endregion

            // Waiting for ShutDownTimeOut lets the device leave before the search starts. The 10 s
            // search window below starts only after this wait.
            Thread.Sleep(UdsBolo.ShutDownTimeOut);

            ICarrier oIUsbCarrier = null;
            DateTime oTimeOutBolo = DateTime.Now + TimeSpan.FromMilliseconds(10000);
            // Polls every 10 ms. The break only leaves the foreach, and the do-while then ends
            // because a carrier was found. With no match, the loop keeps going until the 10 s
            // deadline passes.
            do {
                Thread.Sleep(10);
                ICarrier[] aICarrier = CarrierFinder.GetUsbCarrierCollection(UdsDevice.VID, UdsDevice.PID).ToArray();
                foreach (ICarrier iCarrier in aICarrier) {
                    UsbCarrier oUsbCarrier = iCarrier as UsbCarrier;
                    if (oUsbCarrier != null) {
                        if (oUsbCarrier.SerialNumber == szSerial) {
                            oIUsbCarrier = oUsbCarrier;
                            break;
                        }
                    }
                }
            } while(oIUsbCarrier == null && oTimeOutBolo > DateTime.Now);
            if(oIUsbCarrier == null) {
                throw new BoloException(BoloError.SwitchToBolo);
            }
            // OpenCount is back to 0 after the Close above, so the setter stores the new carrier
            // without opening it.
            Port = oIUsbCarrier;
            Thread.Sleep(UdsBolo.DevRebootTimeOut);
            return true;
        }

        private bool SetLanToBoloMode() {
            return false;
        }

        /// <summary>
        /// Nothing to stop when Bolo mode was never detected, so the result is true. A detected
        /// Bolo mode without the SwitchingToApp flag gives false. Whatever the outcome, the finally
        /// restarts the watcher.
        /// </summary>
        internal bool StopBoloMode() {
            if(!BoloStatus.IsFlag(BoloStates.BoloDetected)) {
                return true;
            } else if(!BoloStatus.IsFlag(BoloStates.SwitchingToApp)) {
                return false;
            }
            try {
                if(IsComDevice) {
                    return StopComBoloMode();
                } else if(IsUsbDevice) {
                    return StopUsbBoloMode();
                } else if(IsLanDevice) {
                    return StopLanBoloMode();
                }
            } finally {
                IsEventWatch = true;
            }
            return false;
        }

        private bool StopComBoloMode() {
            return false;
        }

        /// <summary>
        /// No command is sent here. The method only waits up to 10 s for a USB carrier with the
        /// same serial to appear, makes it the port, and then waits DevRebootTimeOut.
        /// </summary>
        private bool StopUsbBoloMode() {
            string szSerial = (Port as UsbCarrier).SerialNumber;
            ICarrier oIUsbCarrier = null;
            DateTime oTimeOutApplikation = DateTime.Now + TimeSpan.FromMilliseconds(10000);
            do {
                Thread.Sleep(10);
                ICarrier[] aICarrier = CarrierFinder.GetUsbCarrierCollection(UdsDevice.VID, UdsDevice.PID).ToArray();
                foreach (ICarrier iCarrier in aICarrier) {
                    UsbCarrier oUsbCarrier = iCarrier as UsbCarrier;
                    if (oUsbCarrier != null) {
                        if (oUsbCarrier.SerialNumber == szSerial) {
                            oIUsbCarrier = oUsbCarrier;
                            break;
                        }
                    }
                }
            } while(oIUsbCarrier == null && oTimeOutApplikation > DateTime.Now);
            if(oIUsbCarrier == null) {
                throw new BoloException(BoloError.SwitchToApplikation);
            }
            Port = oIUsbCarrier;
            Thread.Sleep(UdsBolo.DevRebootTimeOut);
            return true;
        }

        private bool StopLanBoloMode() {
            return false;
        }

        /// <summary>
        /// The same decision order as SetToBoloMode, but using the test flags.
        /// </summary>
        internal bool SetToTestMode() {
            if(TestStatus.IsFlag(TestStates.TestDetected)) {
                return true;
            } else if(TestStatus.IsFlag(TestStates.SwitchingToTest)) {
                try {
                    IsEventWatch = false;

                    if(IsComDevice) {
                        return SetComToTestMode();
                    } else if(IsUsbDevice) {
                        return SetUsbToTestMode();
                    } else if(IsLanDevice) {
                        return SetLanToTestMode();
                    } else {
                        IsEventWatch = true;
                    }
                } catch {
                    IsEventWatch = true;
                    throw;
                }
            }
            return false;
        }

        private bool SetComToTestMode() {
            return false;
        }

        /// <summary>
        /// Switches by sending the ProgTest mode. SYSSetMode succeeds only if the device reports
        /// that same mode back; otherwise a TestException is thrown.
        /// </summary>
        private bool SetUsbToTestMode() {
            string szSerial = (Port as UsbCarrier).SerialNumber;

            try {
                if(Open(null)) {
                    if(!SYSSetMode(UdsDevice.Modes.ProgTest)) {
                        throw new TestException(TestError.SwitchToTest);
                    }
                }
            } finally {
                Close();
            }

            ICarrier oIUsbCarrier = null;
            // The 5 s deadline is set before the ShutDownTimeOut sleep, so that sleep uses up part
            // of the search window. In the Bolo path, the window starts after the sleep.
            DateTime oTimeOutBolo = DateTime.Now + TimeSpan.FromMilliseconds(5000);
            Thread.Sleep(UdsTest.ShutDownTimeOut);
            do {
                Thread.Sleep(10);
                ICarrier[] aICarrier = CarrierFinder.GetUsbCarrierCollection(UdsDevice.VID, UdsDevice.PID).ToArray();
                foreach (ICarrier iCarrier in aICarrier) {
                    UsbCarrier oUsbCarrier = iCarrier as UsbCarrier;
                    if (oUsbCarrier != null) {
                        if (oUsbCarrier.SerialNumber == szSerial) {
                            oIUsbCarrier = oUsbCarrier;
                            break;
                        }
                    }
                }
            } while(oIUsbCarrier == null && oTimeOutBolo > DateTime.Now);
            if(oIUsbCarrier == null) {
                throw new TestException(TestError.SwitchToTest);
            }
            Port = oIUsbCarrier;
            Thread.Sleep(UdsTest.DevRebootTimeOut);
            return true;
        }

        private bool SetLanToTestMode() {
            return false;
        }

        /// <summary>
        /// Same rules as StopBoloMode, using the test flags. The watcher is restarted in every
        /// case.
        /// </summary>
        internal bool StopTestMode() {
            if(!TestStatus.IsFlag(TestStates.TestDetected)) {
                return true;
            } else if(!TestStatus.IsFlag(TestStates.SwitchingToApp)) {
                return false;
            }
            try {
                if(IsComDevice) {
                    return StopComTestMode();
                } else if(IsUsbDevice) {
                    return StopUsbTestMode();
                } else if(IsLanDevice) {
                    return StopLanTestMode();
                }
            } finally {
                IsEventWatch = true;
            }
            return false;
        }

        private bool StopComTestMode() {
            return false;
        }

        /// <summary>
        /// Like StopUsbBoloMode it only looks for the same serial, within 5 s, but it does not wait
        /// DevRebootTimeOut before returning.
        /// </summary>
        private bool StopUsbTestMode() {
            string szSerial = (Port as UsbCarrier).SerialNumber;
            ICarrier oIUsbCarrier = null;
            DateTime oTimeOutApplikation = DateTime.Now + TimeSpan.FromMilliseconds(5000);
            do {
                Thread.Sleep(10);
                ICarrier[] aICarrier = CarrierFinder.GetUsbCarrierCollection(UdsDevice.VID, UdsDevice.PID).ToArray();
                foreach (ICarrier iCarrier in aICarrier) {
                    UsbCarrier oUsbCarrier = iCarrier as UsbCarrier;
                    if (oUsbCarrier != null) {
                        if (oUsbCarrier.SerialNumber == szSerial) {
                            oIUsbCarrier = oUsbCarrier;
                            break;
                        }
                    }
                }
            } while(oIUsbCarrier == null && oTimeOutApplikation > DateTime.Now);
            if(oIUsbCarrier == null) {
                throw new TestException(TestError.SwitchToApplikation);
            }
            Port = oIUsbCarrier;
            return true;
        }

        private bool StopLanTestMode() {
            return false;
        }

        /// <summary>
        /// Body of the watcher thread. It reads framed messages only when it can get PortMutex
        /// within 1 ms, so it never holds up a handshake, and a handshake holds the mutex for its
        /// whole exchange. Unsolicited errors, events and debug messages are passed on to the
        /// events this way.
        /// </summary>
        private void TWatchIncomingEvent() {
            mIsEventWatch = true;
            try {
                TraceInformation("Die Überwachung auf eingehende Nachrichten wurde gestartet.");
                while(mIsEventWatch) {
                    try {
                        byte[] aReadBuffer = null;
                        // No reads at all in Bolo mode. If another thread holds the mutex, this
                        // pass is skipped and ends in the 200 ms idle wait.
                        if(!IsBoloMode && PortMutex.WaitOne(1)) {
                            try {
                                if(Port.IsOpen) {
                                    aReadBuffer = ReadCommand();
                                }
                            } finally {
                                PortMutex.ReleaseMutex();
                            }
                            if(aReadBuffer != null && aReadBuffer.Length > 0) {
                                // Errors are checked first, then events, then debug messages. An
                                // answer that arrives when no handshake is waiting for it ends up
                                // in the last branch and is traced as unexpected.
                                if(mProtocol.IsEventError(aReadBuffer) || mProtocol.IsError(aReadBuffer)) {
                                    UdsError oError = mProtocol.GetDeviceError(aReadBuffer);
                                    ProcessError(oError);
                                } else if(mProtocol.IsEvent(aReadBuffer)) {
                                    UdsEvent oEvent = mProtocol.GetDeviceEvent(aReadBuffer);
                                    ProcessEvent(oEvent);
                                } else if(mProtocol.IsDebug(aReadBuffer)) {
                                    UdsDebug oDebug = mProtocol.GetDeviceDebug(aReadBuffer);
                                    ProcessDebug(oDebug);
                                } else {
                                    TraceErrorHandled("Das Überwachungsmodul hat eine eingehende Nachricht erkannt obwohl keine erwartet wurde. Dies deutet auf einen Fehler hin.");
                                }
                            }
                        }
                        // The thread idles only after an empty read. After a message it reads
                        // again at once, to drain anything still buffered. The idle wait sleeps in
                        // 1 ms steps, so a stop request ends it almost at once instead of after
                        // the full 200 ms.
                        if (aReadBuffer == null || aReadBuffer.Length == 0) {
                            #region Waiting for 200 ms
                            DateTime oTimeOutWaiting = DateTime.Now + TimeSpan.FromMilliseconds(200);
                            while(mIsEventWatch && DateTime.Now < oTimeOutWaiting) {
                                Thread.Sleep(1);
                            }
                            #endregion
                        }
                    } catch(ThreadAbortException) {
                    } catch(Exception oException) {
                        // Failures that happen after a stop request are not reported, since they
                        // usually come from the port being closed under the thread.
                        if(mIsEventWatch) {
                            ProcessException(oException);
                        }
                    }
                }
            } catch {
            }
            TraceInformation("Die Überwachung auf eingehende Nachrichten wurde beendet.");
            // The flag goes back to true on exit. After a stop through the setter, the field
            // therefore reads true again, while the thread reference is null, so the next set to
            // true starts a new thread.
            mIsEventWatch = true;
        }

        /// <summary>
        /// Frames the message with the current RLE, crypt and CRC types. A false result from the
        /// carrier becomes an IOException. The trace records the framed bytes, and only after a
        /// successful write.
        /// </summary>
        private void WriteCommand(byte[] aCommand) {  
            byte[] aFrame = Frame.DleStxOpt.MakeFrame(aCommand, mRleType, mCryptType, mCrcType);
            if(!Port.WriteCommand(aFrame)) {
                throw new IOException(ProtocolError.CourierWriteDataOnPort);
            }
            TraceTransmitData(aFrame);
        }

        /// <summary>
        /// Turns any write failure into false plus a trace line. HandShake uses this to retry
        /// writes instead of giving up.
        /// </summary>
        private bool WriteCommandTry(byte[] aCommand) {
            try {
                WriteCommand(aCommand);
                return true;
            } catch {
                TraceErrorHandled("WriteCommand war fehlerhaft");
            }
            return false;
        }

        /// <summary>
        /// Adds whatever the carrier delivers to mReadBuffer and returns the message of at most one
        /// complete frame. It returns an empty array, not null, when no frame is complete yet, and
        /// callers treat that as nothing received so far.
        /// </summary>
        private byte[] ReadCommand() {
            byte[] aEvent = new byte[0];
            byte[] aCurReadBuffer = Port.ReadCommand();
            if(aCurReadBuffer.Length > 0) {
                mReadBuffer.AddRange(aCurReadBuffer);
            }
            List<byte> aFoundFrame = Frame.DleStxOpt.ExtractFrame(mReadBuffer, mCrcType, true);
            if(aFoundFrame.Count > 0) {
                TraceReceivedData(aFoundFrame.ToArray());
                return Frame.DleStxOpt.ExtractMsg(aFoundFrame.ToArray(), mCrcType);
            }
            return aEvent;
        }

        /// <summary>
        /// Null means the read threw. HandShake tells this apart from the empty array of an idle
        /// read and starts its 10 s recovery loop only on null.
        /// </summary>
        private byte[] ReadCommandTry() {
            try {
                return ReadCommand();
            } catch {
                TraceErrorHandled("ReadCommand war fehlerhaft.");
            }
            return null;
        }

        /// <summary>
        /// Sends aTxCmd and waits for the answer the protocol matches to it. It returns Success,
        /// EndOfElements or ImpossibleToRead, and throws otherwise. Example with the default three
        /// tries and a silent device: three windows of HandShakeTimeOut, about 15 s, then a
        /// TimeoutException. After the loop nTry is 4, so --nTry puts the 3 tries made into the
        /// message.
        /// </summary>
        private HandShakeResults HandShake(byte[] aTxCmd, ref byte[] aRxCmd, int nMaxTry = 3) {
            // Both preconditions throw straight to the caller without taking the lock. Public
            // callers catch this inside their own try blocks.
            if(!IsConnected) {
                throw new IOException(ProtocolError.DeviceNotConnected);
            }
            if(!PortMutex.WaitOne(PortMutexTimeOut)) {
                throw new TimeoutException(string.Format(ProtocolError.CourierHandShakeMutexTimeOut, PortMutexTimeOut));
            }
            int nTry = 0;
            try {
                // The mode checks run only after the lock is held, so a mode change on another
                // thread cannot slip in between the check and the exchange.
                if(IsBoloMode && !BoloStatus.IsFlag(BoloStates.SwitchingToBolo)) {
                    throw new IOException(ProtocolError.CourierBoloModusEnabled);
                }
                if(IsTestMode && !TestStatus.IsFlag(TestStates.SwitchingToTest)) {
                    throw new IOException(ProtocolError.CourierTestModusEnabled);
                }
                while(IsConnected && ++nTry <= nMaxTry) {
                    bool bTxSucceeded = false;
                    DateTime oMaxTimeHandShake = DateTime.Now + HandShakeTimeOut;
                    // When a write fails, writes are retried every 10 ms for up to
                    // UsbReInitTimeOut, and the answer window restarts afterwards, so time spent
                    // recovering does not count against the device. If the writes never succeed,
                    // the read loop below still waits out one window before the next try.
                    if (!(bTxSucceeded = WriteCommandTry(aTxCmd))) {
                        DateTime oTimeOutUsbReInit = DateTime.Now + UsbReInitTimeOut;
                        while(IsConnected && (!(bTxSucceeded = WriteCommandTry(aTxCmd)) && DateTime.Now < oTimeOutUsbReInit)) {
                            Thread.Sleep(10);
                        }
                        oMaxTimeHandShake = DateTime.Now + HandShakeTimeOut;
                    }
                    do {
                        byte[] aRxBuffer = null;
                        // Only a read that threw, after a successful write, starts this retry
                        // loop. An empty read just sleeps 10 ms in the else branch.
                        if((aRxBuffer = ReadCommandTry()) == null && bTxSucceeded) {
                            DateTime oTimeOutUsbReInit = DateTime.Now + UsbReInitTimeOut;
                            while(IsConnected && (aRxBuffer = ReadCommandTry()) == null && DateTime.Now < oTimeOutUsbReInit) {
                                Thread.Sleep(10);
                            }
                            oMaxTimeHandShake = DateTime.Now + HandShakeTimeOut;
                        }
                        if(aRxBuffer != null && aRxBuffer.Length > 0) {
                            if(mProtocol.IsEventError(aRxBuffer) || mProtocol.IsError(aRxBuffer)) {
                                UdsError oError = mProtocol.GetDeviceError(aRxBuffer);
                                // Two device errors are normal results. EndOfElements is what the
                                // enumeration loops use to stop. Any other device error ends the
                                // whole exchange with a DeviceException and is not retried; the
                                // finally still releases the lock.
                                if (oError.ErrorID == UdsError.ErrorIds.EndOfElements) {
                                    return HandShakeResults.EndOfElements;
                                } else if (oError.ErrorID == UdsError.ErrorIds.ImpossibleToRead) {
                                    return HandShakeResults.ImpossibleToRead;
                                }
                                throw new DeviceException(oError);
                            } else if(mProtocol.IsEvent(aRxBuffer)) {
                                UdsEvent oEvent = mProtocol.GetDeviceEvent(aRxBuffer);
                                ProcessEvent(oEvent);
                                // A process event that belongs to the pending command pushes the
                                // deadline out by another HandShakeTimeOut. Long device operations
                                // can keep the exchange alive this way, without a fixed upper
                                // limit. Other events are passed on but leave the deadline alone.
                                if(mProtocol.IsProcessEvent(aTxCmd, aRxBuffer)) {
                                    oMaxTimeHandShake = DateTime.Now + HandShakeTimeOut;
                                }
                            } else if(mProtocol.IsDebug(aRxBuffer)) {
                                UdsDebug oDebug = mProtocol.GetDeviceDebug(aRxBuffer);
                                ProcessDebug(oDebug);
                            } else {
                                // Messages that do not answer this command are traced and ignored,
                                // and they do not extend the window.
                                if(mProtocol.IsAnswer(aTxCmd, aRxBuffer)) {
                                    aRxCmd = aRxBuffer;
                                    return HandShakeResults.Success;
                                }
                                TraceErrorHandled("Es wurde eine Nachricht empfangen die nicht zur aktuellen Kommunikation passt. Dies deutet auf einen Fehler hin.");
                            }
                        } else {
                            Thread.Sleep(10);
                        }
                    } while(IsConnected && DateTime.Now < oMaxTimeHandShake);
                    // Each expired window is traced as critical while connected, or as a lost
                    // connection once IsConnected has turned false.
                    if(IsConnected) {
                        TraceErrorCritical(string.Format("HandShake time out on try {0}/{1}", nTry, nMaxTry));
                    } else {
                        TraceErrorHandled(string.Format("Die Verbindung zum Gerät wurde getrennt"));
                    }
                    Thread.Sleep(10);
                }
            } finally {
                PortMutex.ReleaseMutex();
            }
            if(IsConnected) {
                throw new TimeoutException(string.Format(ProtocolError.CourierHandShakeTryCountOut, --nTry, HandShakeTimeOut, aTxCmd.ToString(16)));
            }
            throw new IOException(ProtocolError.DeviceNotConnected);
        }

        /// <summary>
        /// HandShake itself produces only the first three values. HandShakeData adds Error and
        /// NoConnection when it has caught and reported a failure.
        /// </summary>
        private enum HandShakeResults {
            Success,
            EndOfElements,
            ImpossibleToRead,
            Error,
            NoDataChannel,
            NoConnection,
        }

        /// <summary>
        /// Receives the bulk data that comes with a command's answer. Each round arms stream
        /// reception on the port, runs a single-try HandShake, and then checks the stream length
        /// against the length given in the answer. Any exception in a round, including a
        /// DeviceException or timeout from HandShake, is only traced, and another round follows.
        /// </summary>
        private HandShakeResults HandShakeData(byte[] aTxCmd, ref byte[] aRxData) {
            if(!IsConnected) {
                throw new IOException(ProtocolError.DeviceNotConnected);
            }
            if(!PortMutex.WaitOne(PortMutexTimeOut)) {
                throw new TimeoutException(string.Format(ProtocolError.CourierHandShakeMutexTimeOut, PortMutexTimeOut));
            }
            try {
                if(IsBoloMode && !BoloStatus.IsFlag(BoloStates.SwitchingToBolo)) {
                    throw new IOException(ProtocolError.CourierBoloModusEnabled);
                }
                if(IsTestMode && !TestStatus.IsFlag(TestStates.SwitchingToTest)) {
                    throw new IOException(ProtocolError.CourierTestModusEnabled);
                }

                int nTry = 0;
                // The rounds run with nTry 0, 1, 2 and 3, because the increment is tested after
                // each round, so there are up to four rounds. After the loop nTry is 4, and --nTry
                // reports 3 in the message.
                do {
                    try {
                        using(MemoryStream oStream = new MemoryStream()) {
                            // Reception into the stream is started before the command is sent, so
                            // data that comes right behind the answer is captured in this round's
                            // stream.
                            Port.ReadToStreamRun(oStream, false, false);
                            byte[] aData = null;
                            HandShakeResults eHandShakeResult = HandShake(aTxCmd, ref aData, 1);
                            if(eHandShakeResult == HandShakeResults.Success) {
                                // Bytes 1 to 4 of the answer hold the expected length, read as an
                                // Int32 in the machine's byte order, which is little-endian on
                                // usual x86 and ARM hosts. For example, answer bytes xx 10 00 00
                                // 00 mean 16 bytes are expected. An answer shorter than five bytes
                                // makes BitConverter throw, and the round is retried.
                                int nDataLen = BitConverter.ToInt32(aData, 1);
                                // A short stream gets one more chance after 100 ms, for data still
                                // arriving. If the length still does not match, the round fails.
                                if(oStream.Length != nDataLen) {
                                    Thread.Sleep(100);
                                }
                                if (oStream.Length == nDataLen) {
                                    aRxData = oStream.ToArray();
                                    return HandShakeResults.Success;
                                }
                                TraceErrorHandled(string.Format("data length on data channel is {0}/{1}", oStream.Length, nDataLen));
                            } else {
                                // EndOfElements and ImpossibleToRead go straight back to the
                                // caller. Leaving the using block and the finally still ends
                                // stream reception.
                                return eHandShakeResult;
                            }
                        }
                    } catch(Exception oException) {
                        TraceErrorHandled(string.Format("Exception in HandShakeData: {0}", oException.Message));
                        Thread.Sleep(10);
                    } finally {
                        try {
                            // Reception is stopped at the end of every round, whatever the
                            // outcome. Failures from the stop are ignored.
                            Port.ReadToStreamEnd();
                        } catch {
                        }
                    }
                    if (!IsConnected) {
                        break;
                    }
                } while(++nTry <= 3);
                if(IsConnected) {
                    TraceInformation("Die Länge der Daten auf dem Datenkanal war 3 mal falsch");
                } else {
                    TraceErrorHandled(string.Format("Die Verbindung zum Gerät wurde getrennt"));
                }
                // This throw is caught by the catch just below, together with the mode refusals,
                // and reported. The caller then gets Error, or NoConnection if the link has
                // dropped.
                throw new ProtocolException(string.Format(ProtocolError.CourierHandShakeTryCountOut, --nTry, HandShakeTimeOut, aTxCmd.ToString(16)));
            } catch(Exception oException) {
                ProcessException(oException);
            } finally {
                PortMutex.ReleaseMutex();
            }
            if(!IsConnected) {
                return HandShakeResults.NoConnection;
            }
            return HandShakeResults.Error;
        }

        /// <summary>
        /// The sending counterpart: it streams aTxData through the port's write channel alongside
        /// the command. It retries only while the answer is not Success, so EndOfElements or
        /// ImpossibleToRead lead to another round here, unlike in the receiving overload. The
        /// rounds and the error reporting work as in the receiving overload.
        /// </summary>
        private HandShakeResults HandShakeData(byte[] aTxCmd, byte[] aTxData) {
            if(!IsConnected) {
                throw new IOException(ProtocolError.DeviceNotConnected);
            }
            if(!PortMutex.WaitOne(PortMutexTimeOut)) {
                throw new TimeoutException(string.Format(ProtocolError.CourierHandShakeMutexTimeOut, PortMutexTimeOut));
            }
            try {
                if(IsBoloMode && !BoloStatus.IsFlag(BoloStates.SwitchingToBolo)) {
                    throw new IOException(ProtocolError.CourierBoloModusEnabled);
                }
                if(IsTestMode && !TestStatus.IsFlag(TestStates.SwitchingToTest)) {
                    throw new IOException(ProtocolError.CourierTestModusEnabled);
                }

                int nTry = 0;
                do {
                    try {
                        // A new stream over the same array is made in each round, so every retry
                        // sends the data from its first byte.
                        using(MemoryStream oStream = new MemoryStream(aTxData)) {
                            Port.WriteFromStreamRun(oStream, false, false);
                            byte[] aData = null;
                            HandShakeResults eHandShakeResult = HandShake(aTxCmd, ref aData, 1);
                            if(eHandShakeResult == HandShakeResults.Success) {
                                return eHandShakeResult;
                            }
                        }
                    } catch(Exception oException) {
                        TraceErrorHandled(string.Format("Exception in HandShakeData: {0}", oException.Message));
                        Thread.Sleep(10);
                    } finally {
                        try {
                            Port.WriteFromStreamEnd();
                        } catch {
                        }
                    }
                    if (!IsConnected) {
                        break;
                    }
                } while(++nTry <= 3);
                if(!IsConnected) {
                    TraceErrorHandled(string.Format("Die Verbindung zum Gerät wurde getrennt"));
                }
                throw new ProtocolException(string.Format(ProtocolError.CourierHandShakeTryCountOut, --nTry, HandShakeTimeOut, aTxCmd.ToString(16)));
            } catch(Exception oException) {
                ProcessException(oException);
            } finally {
                PortMutex.ReleaseMutex();
            }
            if(!IsConnected) {
                return HandShakeResults.NoConnection;
            }
            return HandShakeResults.Error;
        }

        /// <summary>
        /// Runs on whichever thread found the event, either the watcher or a handshake. Exceptions
        /// from handlers are swallowed so they cannot break that thread.
        /// </summary>
        private void ProcessEvent(UdsEvent oEvent) {
            try {
                if(OnIncommingEvent != null) {
                    OnIncommingEvent(oEvent);
                }
            } catch {
            }
        }

        private void ProcessDebug(UdsDebug oDebug) {
            try {
                if(OnIncommingDebug != null) {
                    OnIncommingDebug(oDebug);
                }
            } catch {
            }
        }

        /// <summary>
        /// Only the watcher calls this. The error is marked as coming from here and reported
        /// through the error path as a DeviceException; it is never thrown.
        /// </summary>
        private void ProcessError(UdsError oError) {
            oError.IsFromCourier = true;
            ProcessException(new DeviceException(oError));
        }

        /// <summary>
        /// The central sink for failures: a critical trace line first, then the error event.
        /// Because nothing is rethrown, callers go on to their default return values.
        /// </summary>
        private void ProcessException(Exception oException) {
            try {
                TraceErrorCritical(oException.Message);
                if(OnIncommingError != null) {
                    OnIncommingError(oException);
                }
            } catch {
            }
        }

        /// <summary>
        /// Used during Open, before any protocol exists, so it cannot classify messages. It takes
        /// the first message of exactly 16 bytes as the version answer and ignores everything else.
        /// It does not check IsConnected or the modes. Up to three writes, each with one
        /// HandShakeTimeOut window; a write failure is thrown at once rather than retried.
        /// </summary>
        private byte[] VersionHandShake(byte[] aTxData) {
            if(!PortMutex.WaitOne(PortMutexTimeOut)) {
                throw new TimeoutException(string.Format(ProtocolError.CourierHandShakeMutexTimeOut, PortMutexTimeOut));
            }
            int nTry = 0;
            try {
                while(++nTry <= 3) {
                    WriteCommand(aTxData);
                    DateTime oMaxTimeHandShake = DateTime.Now + HandShakeTimeOut;
                    do {
                        byte[] aRxData = ReadCommand(); 
                        if(aRxData.Length == 16) {
                            #region Wenn ein "RetryCountOut" stattfand zeige es später an.
                            // A success after more than one write is traced with the number of the
                            // try that worked.
                            if(nTry > 1) {
                                TraceErrorHandled(string.Format(ProtocolError.CourierVersionTryCount, nTry));
                            }
                            #endregion
                            return aRxData;
                        }
                        Thread.Sleep(10);
                    } while(DateTime.Now < oMaxTimeHandShake);
                }
            } finally {
                PortMutex.ReleaseMutex();
            }
            throw new TimeoutException(string.Format(ProtocolError.CourierVersionTryCountOut, --nTry, HandShakeTimeOut));
        }

        /// <summary>
        /// The static Protocol helpers build the request and parse the answer, because no instance
        /// protocol exists yet. Any failure is reported and gives null, and Open takes null as a
        /// reason to try again.
        /// </summary>
        public Version GetProtocolVersion() {
            Version oVersion = null;
            try {
                byte[] aRequest = Protocol.GetVersionRequest();
                oVersion = Protocol.VersionFromAnswer(VersionHandShake(aRequest));
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oVersion;
        }

        /// <summary>
        /// The answer comes over the data channel. GetValueInfo reads one entry at nIndex and moves
        /// the index forward by ref, and the loop ends when the index reaches the end of the data.
        /// If an entry fails to parse, the entries already added are returned.
        /// </summary>
        public ValueInfos SYSGetInfo() {
            ValueInfos aInfos = new ValueInfos();
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestSYSGetInfo();
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return aInfos;
                }
                int nIndex = 0;
                while(nIndex < aRxData.Length) {
                    ValueInfo oInfo = mProtocol.GetValueInfo(aRxData, ref nIndex);
                    aInfos.Add(oInfo);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aInfos;
        }

        /// <summary>
        /// Success requires both a matching answer and the device reporting the very mode that was
        /// requested.
        /// </summary>
        public bool SYSSetMode(UdsDevice.Modes eMode) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestSYSSetMode(eMode);
                if(HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success) {
                    return mProtocol.AnswerSYSSetMode(aRxCmd) == eMode;
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// True as soon as the device answers the switch command. Open and Close around this call
        /// are done by SetUsbToBoloMode.
        /// </summary>
        internal bool SYSSetBoloMode() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestSYSSetBoloMode();
                return HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// First one data exchange for the group names, then one more per group, in the same loop.
        /// For example, three names mean four HandShakeData calls, with RequestIndex values 0, 1
        /// and 2. A group whose data fails is still added, with no values.
        /// </summary>
        public StringGroups SYSGetInfoGroups() {
            StringGroups aGroups = new StringGroups();
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestSYSGetInfoGroups();
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return aGroups;
                }
                string[] aNames = mProtocol.AnswerSYSGetInfoGroups(aRxData);
                int nIndex = 0;
                foreach(string szName in aNames) {
                    StringGroup oGroup = new StringGroup() {
                        RequestIndex = (ushort)nIndex++,
                        Name = szName
                    };
                    SYSGetInfoData(oGroup);
                    aGroups.Add(oGroup);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aGroups;
        }

        /// <summary>
        /// Every row of the answer must have the key at [0] and the value at [1]. The rows are
        /// appended to the group's existing Values, so calling this twice on one group adds the
        /// rows twice.
        /// </summary>
        public void SYSGetInfoData(StringGroup oGroup) {
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestSYSGetInfoData(oGroup.RequestIndex);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return;
                }
                string[][] aKeyValues = mProtocol.AnswerSYSGetInfoData(aRxData);
                for(int nIndex = 0; nIndex < aKeyValues.Length; nIndex++) {
                    Data.StringInfo oInfo = new Data.StringInfo(oGroup) {
                        RequestIndex = (ushort)nIndex,
                        Key = aKeyValues[nIndex][0],
                        Value = aKeyValues[nIndex][1]
                    };
                    oGroup.Values.Add(oInfo);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// The handshake result is not checked. Only thrown failures are reported.
        /// </summary>
        public void SYSSetDongleID(uint nDongleID) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestSYSSetDongleID(nDongleID);
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Null for a non-success result and for any failure; otherwise the protocol's reading of
        /// the answer.
        /// </summary>
        public byte[] SYSWriteControlCommand(byte[] aCtrlCommand) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestSYSWriteControlCommand(aCtrlCommand);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return null;
                }
                return mProtocol.AnswerSYSWriteControlCommand(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return null;
        }

        /// <summary>
        /// SettingInfo.Empty stands for every failure, including an EndOfElements or
        /// ImpossibleToRead result.
        /// </summary>
        public SettingInfo CFGGetInfo() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetInfo();
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return SettingInfo.Empty;
                }
                return mProtocol.AnswerCFGGetInfo(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return SettingInfo.Empty;
        }

        /// <summary>
        /// Null means the CRC could not be read. The CFG getters below call this only for items
        /// that can have a CRC but were answered without one.
        /// </summary>
        public uint? CFGGetCrc(uint nHandle) {
            uint? nCrc = null;
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetCrc(nHandle);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return nCrc;
                }
                nCrc = mProtocol.AnswerCFGGetCrc(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return nCrc;
        }

        /// <summary>
        /// True only for a Success answer. A failure is reported and gives false.
        /// </summary>
        public bool CFGToStatic() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGToStatic();
                return HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        public bool CFGFromStatic() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGFromStatic();
                return HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        public bool CFGFromDefault() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGFromDefault();
                return HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// Null ends the enumeration in CFGGetDirectGroups. This covers non-success results and an
        /// EndOfElementsException, which is taken as the end of the list, not reported as an error.
        /// </summary>
        public DirectGroup CFGGetDirectGroup(ushort wItemIndex) {
            DirectGroup oGroup = null;
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetDirectGroup(wItemIndex);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return oGroup;
                }
                oGroup = mProtocol.AnswerCFGGetDirectGroup(aRxData);
            } catch(EndOfElementsException) {
                return oGroup;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oGroup;
        }

        /// <summary>
        /// Asks for indexes 0, 1, 2 and so on until the first null. For example, with two groups on
        /// the device, index 2 returns EndOfElements, and the list holds two groups.
        /// </summary>
        public DirectGroupList CFGGetDirectGroups() {
            DirectGroupList aGroups = new DirectGroupList();
            try {
                ushort wItemIndex = 0;
                while(true) {
                    DirectGroup oGroup = CFGGetDirectGroup(wItemIndex);
                    if(oGroup == null) {
                        break;
                    }
                    aGroups.Add(oGroup);
                    wItemIndex++;
                }
            } catch(EndOfElementsException) {
                return aGroups;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aGroups;
        }

        /// <summary>
        /// Looked up by handle. A folder that can have a CRC but was answered without one costs a
        /// second exchange for the CRC.
        /// </summary>
        public Setting CFGGetConfigFolder(uint hSetting) {
            Setting oFolder = null;
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetSetting(hSetting);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return oFolder;
                }
                oFolder = mProtocol.AnswerCFGGetSetting(aRxCmd);
                if(oFolder.IsCrcPossible && !oFolder.CRC.HasValue) {
                    oFolder.CRC = CFGGetCrc(oFolder.Handle);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oFolder;
        }

        /// <summary>
        /// Looked up by index. A constant argument such as 0 picks this overload, because ushort is
        /// the better conversion than uint. The index is stored on the folder so it can be asked
        /// for again later.
        /// </summary>
        public Setting CFGGetConfigFolder(ushort wItemIndex) {
            Setting oFolder = null;
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetSetting(wItemIndex);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return oFolder;
                }
                oFolder = mProtocol.AnswerCFGGetSetting(aRxCmd);
                oFolder.RequestIndex = wItemIndex;
                if(oFolder.IsCrcPossible && !oFolder.CRC.HasValue) {
                    oFolder.CRC = CFGGetCrc(oFolder.Handle);
                }
            } catch(EndOfElementsException) {
                return oFolder;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oFolder;
        }

        /// <summary>
        /// With the developer data channel, everything is fetched in one data exchange, which
        /// counts only when it returns at least one folder. Failures on that path are swallowed
        /// without a report. Otherwise, or after such a failure, folders are fetched one by one
        /// until the first null.
        /// </summary>
        public SettingList CFGGetConfigFolders() {
            bool bSucceeded = false;
            SettingList aFolders = new SettingList(null);
            if(HasDataChannel) {
                try {
                    byte[] aRxData = null;
                    byte[] aTxCmd = mProtocol.RequestCFGGetSettings();
                    if(HandShakeData(aTxCmd, ref aRxData) == HandShakeResults.Success) {
                        aFolders = mProtocol.AnswerCFGGetSettings(aRxData);
                        foreach(Setting oFolder in aFolders) {
                            if(oFolder.IsCrcPossible && !oFolder.CRC.HasValue) {
                                oFolder.CRC = CFGGetCrc(oFolder.Handle);
                            }
                        }
                        bSucceeded = aFolders.Count > 0;
                    }
                } catch {
                }
            }
            if(!bSucceeded) {
                try {
                    ushort wItemIndex = 0;
                    while(true) {
                        Setting oFolder = CFGGetConfigFolder(wItemIndex);
                        if(oFolder == null) {
                            break;
                        }
                        aFolders.Add(oFolder);
                        wItemIndex++;
                    }
                } catch(Exception oException) {
                    ProcessException(oException);
                }
            }
            return aFolders;
        }

        /// <summary>
        /// A zero handle returns null without any exchange. Combo boxes get their value list in a
        /// separate exchange. Buttons, titles and info texts are marked with IsNotRead false, so
        /// they count as read without a value request.
        /// </summary>
        public Property CFGGetProperty(uint nHandle) {
            Property oProperty = null;
            try {
                if(nHandle != 0) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestCFGGetProperty(nHandle);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return oProperty;
                    }
                    Property oNewProperty = mProtocol.AnswerCFGGetProperty(aRxCmd);
                    if(oNewProperty.IsCrcPossible && !oNewProperty.CRC.HasValue) {
                        oNewProperty.CRC = CFGGetCrc(oNewProperty.Handle);
                    }
                    switch(oNewProperty.EditType) {
                        case Property.EditTypes.ComboBox:
                            oNewProperty.Values = CFGGetValueList(oNewProperty);
                            break;
                        case Property.EditTypes.Button:
                        case Property.EditTypes.Title:
                        case Property.EditTypes.InfoText:
                            oNewProperty.IsNotRead = false;
                            break;
                    }
                    oProperty = oNewProperty;
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oProperty;
        }

        /// <summary>
        /// Like the handle overload, but it also links the property to its folder and stores the
        /// index. A folder with handle 0 gives null at once, which ends the loop in
        /// CFGGetProperties.
        /// </summary>
        public Property CFGGetProperty(Setting oFolder, ushort wItemIndex) {
            Property oProperty = null;
            try {
                if(oFolder.Handle != 0) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestCFGGetProperty(oFolder.Handle, wItemIndex);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return oProperty;
                    }
                    Property oNewProperty = mProtocol.AnswerCFGGetProperty(aRxCmd);
                    oNewProperty.Parent = oFolder;
                    oNewProperty.RequestIndex = wItemIndex;
                    if(oNewProperty.IsCrcPossible && !oNewProperty.CRC.HasValue) {
                        oNewProperty.CRC = CFGGetCrc(oNewProperty.Handle);
                    }
                    switch(oNewProperty.EditType) {
                        case Property.EditTypes.ComboBox:
                            oNewProperty.Values = CFGGetValueList(oNewProperty);
                            break;
                        case Property.EditTypes.Button:
                        case Property.EditTypes.Title:
                        case Property.EditTypes.InfoText:
                            oNewProperty.IsNotRead = false;
                            break;
                    }
                    oProperty = oNewProperty;
                }
            } catch(EndOfElementsException) {
                return oProperty;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oProperty;
        }

        /// <summary>
        /// The bulk path counts as successful even when it returns no properties, unlike the folder
        /// list, which needs at least one entry. Each property gets its parent, its CRC and its
        /// combo list the same way as in the single getters.
        /// </summary>
        public PropertyList CFGGetProperties(Setting oFolder) {
            bool bSucceeded = false;
            PropertyList aProperties = new PropertyList(oFolder);
            if(HasDataChannel) {
                try {
                    byte[] aRxData = null;
                    byte[] aTxCmd = mProtocol.RequestCFGGetProperties(oFolder.Handle);
                    if(HandShakeData(aTxCmd, ref aRxData) == HandShakeResults.Success) {
                        aProperties = mProtocol.AnswerCFGGetProperties(aRxData);
                        foreach(Property oProperty in aProperties) {
                            oProperty.Parent = oFolder;
                            if(oProperty.IsCrcPossible && !oProperty.CRC.HasValue) {
                                oProperty.CRC = CFGGetCrc(oProperty.Handle);
                            }
                            switch(oProperty.EditType) {
                                case Property.EditTypes.ComboBox:
                                    oProperty.Values = CFGGetValueList(oProperty);
                                    break;
                                case Property.EditTypes.Button:
                                case Property.EditTypes.Title:
                                case Property.EditTypes.InfoText:
                                    oProperty.IsNotRead = false;
                                    break;
                            }
                        }
                        bSucceeded = true;
                    }
                } catch {
                }
            }
            // The fallback asks for indexes 0, 1, 2 and so on until CFGGetProperty returns null.
            if(!bSucceeded) {
                try {
                    ushort wItemIndex = 0;
                    while(true) {
                        Property oProperty = CFGGetProperty(oFolder, wItemIndex);
                        if(oProperty == null) {
                            break;
                        }
                        aProperties.Add(oProperty);
                        wItemIndex++;
                    }
                } catch(Exception oException) {
                    ProcessException(oException);
                }
            }
            return aProperties;
        }

        /// <summary>
        /// An empty list on any failure, so a combo box without values is what a failed read looks
        /// like.
        /// </summary>
        public ValueList CFGGetValueList(Property oProperty) {
            ValueList aValues = new ValueList();
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetValueList(oProperty.Handle);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return aValues;
                }
                aValues = mProtocol.AnswerCFGGetValueList(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aValues;
        }

        /// <summary>
        /// Write-only properties are never read, and false is returned. ImpossibleToRead marks the
        /// property as invalid with that error's description and also returns false. Only a Success
        /// answer updates the value.
        /// </summary>
        public bool CFGGetValue(Property oProperty) {
            try {
                if(oProperty.IsWriteOnly) {
                    return false;
                }
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetValue(oProperty.Handle);
                HandShakeResults eResult = HandShake(aTxCmd, ref aRxCmd);
                if(eResult == HandShakeResults.ImpossibleToRead) {
                    oProperty.ValidationResult = new ValidationResult(false, EnumHelpers.Description(UdsError.ErrorIds.ImpossibleToRead));
                }
                if(eResult != HandShakeResults.Success) {
                    return false;
                }
                aRxCmd = mProtocol.AnswerCFGGetValue(aRxCmd);
                oProperty.SetValueFromByteArray(aRxCmd);
                return true;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// Read-only properties and write-only properties without a value are skipped without any
        /// exchange. After a Success answer, a write-only property keeps the bytes that were sent;
        /// any other property takes its value from the device's answer.
        /// </summary>
        public void CFGSetValue(Property oProperty, UdsDevice.SetValueFlags eFlags = UdsDevice.SetValueFlags.Empty) {
            try {
                if(oProperty.IsReadOnly) {
                    return;
                }
                if(oProperty.IsWriteOnly && oProperty.Value == null) {
                    return;
                }
                byte[] aValue = oProperty.GetByteArrayFromValue();
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGSetValue(oProperty.Handle, aValue, eFlags);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return;
                }
                byte[] aAnswer = mProtocol.AnswerCFGSetValue(aRxCmd);
                if(oProperty.IsWriteOnly) {
                    oProperty.SetValueFromByteArray(aValue);
                } else {
                    oProperty.SetValueFromByteArray(aAnswer);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Sends the click and ignores the result. Only thrown failures are reported.
        /// </summary>
        public void CFGBtnClick(Property oProperty) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGBtnClick(oProperty.Handle);
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// An empty array stands for a write-only folder, a non-success answer and a failure alike.
        /// </summary>
        public byte[] CFGGetDirectoryValues(Setting oFolder) {
            try {
                if(oFolder.IsWriteOnly) {
                    return new byte[0];
                }
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGGetDirectoryValues(oFolder.Handle);
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return new byte[0];
                }
                return mProtocol.AnswerCFGGetDirectoryValues(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return new byte[0];
        }

        /// <summary>
        /// The whole value list goes out in one command. The answer is not checked.
        /// </summary>
        public void CFGSetValueList(byte[] aValueList) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestCFGSetListValues(aValueList);
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Null on every failure.
        /// </summary>
        public MemoryInfo MEMGetMemoryInfo() {
            MemoryInfo oInfo = null;
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestMEMGetMemoryInfo();
                if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                    return oInfo;
                }
                oInfo = mProtocol.AnswerMEMGetMemoryInfo(aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return oInfo;
        }

        /// <summary>
        /// The content type and password go to the protocol. The result is not checked, so a
        /// refused erase shows only as a reported DeviceException.
        /// </summary>
        public void MEMErase(Memory.ContentTypes eContentType, string szPassword) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestMEMErase(eContentType, szPassword);
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Sends the command with no parameters and ignores the answer; only thrown failures are
        /// reported.
        /// </summary>
        public void MEMFormat() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestMEMFormat();
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Enumerates by request index until the first non-success result, normally EndOfElements.
        /// Each record keeps its memory index and request index, and MEMGetRecordData(Record) uses
        /// both later to fetch its data.
        /// </summary>
        public RecordList MEMGetRecordInfos(byte byMemoryIndex) {
            RecordList aRecords = new RecordList();
            try {
                ushort wRequestIndex = 0;
                while(true) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetRecordInfo(byMemoryIndex, wRequestIndex);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return aRecords;
                    }
                    Record oRecord = mProtocol.AnswerRECGetRecordInfo(aRxCmd);
                    oRecord.MemoryIndex = byMemoryIndex;
                    oRecord.RequestIndex = wRequestIndex;
                    aRecords.Add(oRecord);
                    wRequestIndex++;
                }
            } catch(EndOfElementsException) {
                return aRecords;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aRecords;
        }

        public void MEMGetRecordData(byte byMemoryIndex, ushort wRecordIndex, string szFileName) {
            try {
                // FileMode.Create creates or truncates the file before the exchange starts, so the
                // file exists, possibly empty, even when no data arrives.
                using(FileStream oFile = new FileStream(szFileName, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    byte[] aRxData = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetRecordData(byMemoryIndex, wRecordIndex);
                    if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                        return;
                    }
                    oFile.Write(aRxData, 0, aRxData.Length);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// An empty array means the data could not be read.
        /// </summary>
        public byte[] MEMGetRecordData(byte byMemoryIndex, ushort wRecordIndex) {
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestRECGetRecordData(byMemoryIndex, wRecordIndex);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return new byte[0];
                }
                return aRxData;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return new byte[0];
        }

        /// <summary>
        /// A null record throws to the caller, outside the try. The trace indents in by one before
        /// the read and back out after it, so the nested trace lines of the read sit under this
        /// entry.
        /// </summary>
        public bool MEMGetRecordData(Record oRecord) {
            bool bResult = false;
            if(oRecord == null) {
                throw new ArgumentNullException("oRecord");
            }
            try {
                TraceInformation(string.Format("Courier.MEMGetRecordData(MemoryIndex = {0}, RequestIndex = {1})", oRecord.MemoryIndex, oRecord.RequestIndex), 0, 1);
                byte[] aData = MEMGetRecordData(oRecord.MemoryIndex, oRecord.RequestIndex);
                TraceInformation(string.Format("result of Courier.MEMGetRecordData: {0} Byte", aData == null ? (int?)null : aData.Length), -1, 0);
                // Empty data from the byte overload means failure. It is turned into an
                // IOException so that it gets reported, and the record is left unchanged.
                if(aData == null || aData.Length == 0) {
                    throw new IOException(DeviceError.RecordReadDateLengthNull);
                }
                oRecord.SetFromByteArray(aData);
                bResult = true;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return bResult;
        }

        /// <summary>
        /// The result is not checked. Only thrown failures are reported.
        /// </summary>
        public void MEMSetRecordsNotified() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestRECSetRecordsNotified();
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// The result is not checked. Only thrown failures are reported.
        /// </summary>
        public void MEMSetRecordsDown() {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestRECSetRecordsDown();
                HandShake(aTxCmd, ref aRxCmd);
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// Enumerates by request index until the first non-success result, storing each index for
        /// MEMGetStatisticData(Statistic).
        /// </summary>
        public StatisticList MEMGetStatisticInfos() {
            StatisticList aStatistics = new StatisticList();
            try {
                ushort wRequestIndex = 0;
                while(true) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetStatisticInfo(wRequestIndex);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return aStatistics;
                    }
                    Statistic oStatistic = mProtocol.AnswerRECGetStatisticInfo(aRxCmd);
                    oStatistic.RequestIndex = wRequestIndex;
                    aStatistics.Add(oStatistic);
                    wRequestIndex++;
                }
            } catch(EndOfElementsException) {
                return aStatistics;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aStatistics;
        }

        public void MEMGetStatisticData(ushort wIndex, string szFileName) {
            try {
                // As with record data, the file is created or truncated before the exchange.
                using(FileStream oFile = new FileStream(szFileName, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    byte[] aRxData = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetStatisticData(wIndex);
                    if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                        return;
                    }
                    oFile.Write(aRxData, 0, aRxData.Length);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// An empty array means the data could not be read.
        /// </summary>
        public byte[] MEMGetStatisticData(ushort wIndex) {
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestRECGetStatisticData(wIndex);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return new byte[0];
                }
                return aRxData;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return new byte[0];
        }

        /// <summary>
        /// A null statistic throws to the caller. Empty data is reported as an IOException, and the
        /// statistic is left unchanged.
        /// </summary>
        public bool MEMGetStatisticData(Statistic oStatistic) {
            bool bResult = false;
            if(oStatistic == null) {
                throw new ArgumentNullException("oStatistic");
            }
            try {
                byte[] aData = MEMGetStatisticData(oStatistic.RequestIndex);
                if(aData == null || aData.Length == 0) {
                    throw new IOException(DeviceError.StatisticReadDateLengthNull);
                }
                oStatistic.SetFromByteArray(aData);
                bResult = true;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return bResult;
        }

        /// <summary>
        /// Enumerates by request index until the first non-success result, storing each index for
        /// MEMGetLongTermLogData(LongTermLog).
        /// </summary>
        public LongTermLogList MEMGetLongTermLogInfos() {
            LongTermLogList aLogs = new LongTermLogList();
            try {
                ushort wRequestIndex = 0;
                while(true) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetLongTermLogInfo(wRequestIndex);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return aLogs;
                    }
                    LongTermLog oLog = mProtocol.AnswerRECGetLongTermLogInfo(aRxCmd);
                    oLog.RequestIndex = wRequestIndex;
                    aLogs.Add(oLog);
                    wRequestIndex++;
                }
            } catch(EndOfElementsException) {
                return aLogs;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aLogs;
        }

        public void MEMGetLongTermLogData(ushort wIndex, string szFileName) {
            try {
                // As with record data, the file is created or truncated before the exchange.
                using(FileStream oFile = new FileStream(szFileName, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    byte[] aRxData = null;
                    byte[] aTxCmd = mProtocol.RequestRECGetLongTermLogData(wIndex);
                    if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                        return;
                    }
                    oFile.Write(aRxData, 0, aRxData.Length);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        /// <summary>
        /// An empty array means the data could not be read.
        /// </summary>
        public byte[] MEMGetLongTermLogData(ushort wIndex) {
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestRECGetLongTermLogData(wIndex);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return new byte[0];
                }
                return aRxData;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return new byte[0];
        }

        /// <summary>
        /// A null log throws to the caller. Empty data is reported as an IOException, and the log
        /// is left unchanged.
        /// </summary>
        public bool MEMGetLongTermLogData(LongTermLog oLongTermLog) {
            bool bResult = false;
            if(oLongTermLog == null) {
                throw new ArgumentNullException("oLongTermLog");
            }
            try {
                byte[] aData = MEMGetLongTermLogData(oLongTermLog.RequestIndex);
                if(aData == null || aData.Length == 0) {
                    throw new IOException(DeviceError.LongTermLogReadDateLengthNull);
                }
                oLongTermLog.SetFromByteArray(aData);
                bResult = true;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return bResult;
        }

        /// <summary>
        /// Enumerates by request index until the first non-success result. Each file keeps its
        /// index, but its data is fetched later by handle.
        /// </summary>
        public BinFileList BINGetFileInfos() {
            BinFileList aFiles = new BinFileList();
            try {
                ushort wRequestIndex = 0;
                while(true) {
                    byte[] aRxCmd = null;
                    byte[] aTxCmd = mProtocol.RequestBINGetFileInfo(wRequestIndex);
                    if(HandShake(aTxCmd, ref aRxCmd) != HandShakeResults.Success) {
                        return aFiles;
                    }
                    BinFile oFile = mProtocol.AnswerBINGetFileInfo(aRxCmd);
                    oFile.RequestIndex = wRequestIndex;
                    aFiles.Add(oFile);
                    wRequestIndex++;
                }
            } catch(EndOfElementsException) {
                return aFiles;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return aFiles;
        }

        /// <summary>
        /// An empty array on every failure. The BinFile overload depends on this.
        /// </summary>
        public byte[] BINGetFileData(uint nHandle) {
            try {
                byte[] aRxData = null;
                byte[] aTxCmd = mProtocol.RequestBINGetFile(nHandle);
                if(HandShakeData(aTxCmd, ref aRxData) != HandShakeResults.Success) {
                    return new byte[0];
                }
                return aRxData;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return new byte[0];
        }

        public void BINGetFileData(uint nHandle, string szFileName) {
            try {
                // The data is written even when empty, so a failed read leaves an empty file.
                using(FileStream oFile = new FileStream(szFileName, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    byte[] aData = BINGetFileData(nHandle);
                    oFile.Write(aData, 0, aData.Length);
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
        }

        public bool BINGetFileData(BinFile oBinFile) {
            bool bResult = false;
            // A null file throws to the caller, outside the try.
            if(oBinFile == null) {
                throw new ArgumentNullException("oBinFile");
            }
            try {
                // An empty result means the read failed, because the byte-array overload returns
                // an empty array on every failure; RawData then keeps its bytes.
                byte[] aData = BINGetFileData(oBinFile.Handle);
                if(aData.Length > 0) {
                    oBinFile.RawData = aData;
                    bResult = true;
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return bResult;
        }

        /// <summary>
        /// The command carries the data length and the file info, and the data itself goes through
        /// the sending stream path. True only when the device's answer is Success.
        /// </summary>
        public bool BINAddFile(byte[] aFileInfo, byte[] aFileData) {
            try {
                byte[] aTxCmd = mProtocol.RequestBINAddFile(aFileData.Length, aFileInfo);
                return HandShakeData(aTxCmd, aFileData) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// True only for a Success answer. EndOfElements and ImpossibleToRead also give false.
        /// </summary>
        public bool BINDelFile(uint nHandle) {
            try {
                byte[] aRxCmd = null;
                byte[] aTxCmd = mProtocol.RequestBINDelFile(nHandle);
                if(HandShake(aTxCmd, ref aRxCmd) == HandShakeResults.Success) {
                    return true;
                }
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }

        /// <summary>
        /// Works like BINAddFile: the length and header go in the command, the data goes through
        /// the stream, and true means Success.
        /// </summary>
        public bool EXTWriteExtendedData(byte[] aHeader, byte[] aData) {
            try {
                byte[] aTxCmd = mProtocol.RequestEXTWriteExtendedData(aData.Length, aHeader);
                return HandShakeData(aTxCmd, aData) == HandShakeResults.Success;
            } catch(Exception oException) {
                ProcessException(oException);
            }
            return false;
        }
    }
}
