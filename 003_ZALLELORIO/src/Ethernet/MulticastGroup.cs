using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Threading;

using ZALLELOR.Extensions;

namespace ZALLELOR.IO.Ethernet
{
    /// <summary>
    /// Ein Prinzipgedanke zu _Multicast_
    /// </summary>
    /// <remarks>
    /// Stark reduzierte Variante von UDP - Unicast.
    /// Die Datagramme gehen an alle Teilnehmer (ohne Gewissheit des Empfangs) - senden ist also immer billig.
    /// Alle Teilnehmer können sich dynamisch aneinander Koppeln.
    /// Um die Zuordnung der Datagramme zu Gruppen und Dynamik zu sichern, sind alle Datagramme dem Versions- und <para/>
    /// TypeID - Regime unterworfen. Wenngleich die Herausforderungen nicht so hoch sind,
    /// so hat dieses Konzept doch die Transparenz und Universalität von _Unicast_ .
    /// </remarks>
    public class MulticastGroup
        : System.IDisposable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Dispatcher für die Benachrichtigung
        /// </summary>
        /// <value>
        /// in der Regel ein Application.Current.Dispatcher <seealso cref="System.Windows.Application.Dispatcher">Application.Dispatcher</seealso>
        /// </value>

        public Dispatcher NotifyDispatcher;
        #region Thread Management

        private bool ThreadAcceptEPDone;
        private bool ThreadSendPingDone;
        private bool ThreadCarePingDone;
        private Thread ThreadAcceptEP;
        private Thread ThreadSendPing;
        private Thread ThreadCarePing;

        private Mutex JoinMutex = new Mutex();
        private Mutex CareMutex = new Mutex();

        #endregion

        #region Multicast Management

        private MulticastOption GroupOption;
        private IPEndPoint GroupEndPoint;
        private IPEndPoint LocalEndPoint;

        #endregion

        #region Multicast Parameters

        /// <summary>
        /// default multicast Gruppen-IP-Adresse
        /// </summary>
        /// <seealso cref="DefaultGroupPort"/>
        public static readonly IPAddress DefaultGroupAddress = IPAddress.Parse("225.168.115.2");
        /// <summary>
        /// default multicast Gruppen-Port
        /// </summary>
        /// <seealso cref="DefaultGroupAddress"/>
        public static readonly ushort DefaultGroupPort = 4011;

        #endregion
        #region Protocol Management

        private enum Commandos : byte
        {
            Undefined,
            Join,
            Used,
            Exit,
            Ping,
        }

        /// <summary>
        /// The header every datagram starts with. Pack = 1 with sequential layout fixes its wire
        /// form: 16 + 1 + 1 + 16 + 2 = 36 bytes. Any change to field order or types changes the
        /// format, and members using the old layout will drop our datagrams.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [Serializable]
        private struct ExtendedInfo
        {
            /// <summary>
            /// Always marshalled as exactly 16 bytes. Receivers compare its leading bytes with
            /// their own Version to decide whether a datagram belongs to this protocol.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Version;
            public Commandos Commando;
            public byte PingTime;
            public Guid TypeID;     //das genutzte fremde Protokoll
            public ushort Port;     //der genutzte Informationsport dafür (muss nicht vorhanden sein)
        }


        /// <summary>
        /// Written into every outgoing header. Incoming datagrams whose leading bytes differ from
        /// it are ignored.
        /// </summary>
        private static readonly byte[] Version = new Version("MC-Group 1.0.0").ToArray();


        #endregion
        #region Life-time
        /// <summary>
        /// verlässt die Gruppe (falls noch nicht verlassen)
        /// </summary>
        public void Dispose()
        {
            Exit();
        }
        #endregion

        /// <summary>
        /// ein Property wurde geändert
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bekannt machen das sich ein Property geändert hat
        /// </summary>
        /// <param name="szPropertyName">geändertes Property</param>
        public void NotifyPropertyChanged(String szPropertyName)
        {
            if (PropertyChanged == null)
                return;


            // A call from a thread other than the dispatcher's is re-entered through a synchronous
            // Invoke, so handlers run on the dispatcher thread and the caller blocks until they
            // finish. Without a dispatcher, handlers run on the calling thread.
            if ((NotifyDispatcher != null) && !NotifyDispatcher.CheckAccess())
            {
                NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(szPropertyName)), null);
                return;
            }


            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }
        /// <summary>
        /// Bekannt machen das sich ein Property geändert hat
        /// mit LINQ-Expression
        /// </summary>
        /// <param name="expression">LINQ-Expression</param>
        protected void NotifyPropertyChanged(Expression<Func<object>> expression)
        {
            // Accepts "() => Property". A value-type property is boxed to object, which wraps the
            // member in a Convert node, so the UnaryExpression branch unwraps it. Fields and other
            // expressions raise nothing.
            var lambda = expression as LambdaExpression;

            MemberExpression memberExpression;
            if (lambda.Body is UnaryExpression)
            {
                memberExpression = ((lambda.Body as UnaryExpression).Operand as MemberExpression);
            }
            else
                memberExpression = (lambda.Body as MemberExpression);

            if (memberExpression != null)
            {
                PropertyInfo propertyInfo = (memberExpression.Member as PropertyInfo);
                if (propertyInfo != null)
                    NotifyPropertyChanged(propertyInfo.Name);
            }
        }

        /// <summary>
        /// beim Joinen wurde die Adresse eines Endpoints bekannt
        /// </summary>
        public event JoinEndPointEventHandler JoinEndPoint;
        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaiseJoinEndPoint(IPEndPoint oEndPoint, ExtendedInfo tExInfo, byte[] aPayload)
        {
            // Raised on the receive thread or the timeout thread, never through NotifyDispatcher.
            if (JoinEndPoint != null)
                JoinEndPoint(oEndPoint, tExInfo.TypeID, aPayload);
        }


        /// <summary>
        /// die Adresse eines Endpoints ist genutzt
        /// da unser Rechner angenommen hat
        /// </summary>
        public event UsedEndPointEventHandler UsedEndPoint;

        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaiseUsedEndPoint(IPEndPoint oEndPoint, ExtendedInfo tExInfo, byte[] aPayload)
        {
            if (UsedEndPoint != null)
                UsedEndPoint(oEndPoint, tExInfo.TypeID, aPayload);
        }

        /// <summary>
        /// die Adresse eines Endpoints ist Lebenszeichen
        /// </summary>
        public event PingEndPointEventHandler PingEndPoint;

        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaisePingEndPoint(IPEndPoint oEndPoint, ExtendedInfo tExInfo, byte[] aPayload)
        {
            if (PingEndPoint != null)
                PingEndPoint(oEndPoint, tExInfo.TypeID, aPayload);
        }

        /// <summary>
        /// beim Beenden wurde die Adresse eines Endpoints bekannt gegeben
        /// </summary>
        public event ExitEndPointEventHandler ExitEndPoint;
        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaiseExitEndPoint(IPEndPoint oEndPoint, ExtendedInfo tExInfo, byte[] aPayload)
        {
            if (ExitEndPoint != null)
                ExitEndPoint(oEndPoint, tExInfo.TypeID, aPayload);
        }

        /// <summary>
        /// Wurde ein Ping-Zeitintervall angegeben
        /// </summary>
        /// <value>Ping-Intervall in Sekunden - oder Null, wenn es keine Ping-Aktivitäten gibt</value>
        public byte PingCyclicTime
        {
            get
            {
                return mPingCyclicTime;
            }
            private set
            {
                mPingCyclicTime = value;
                NotifyPropertyChanged("PingCyclicTime");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte mPingCyclicTime;

        /// <summary>
        /// TypeID
        /// </summary>
        /// <value>Die TypeID im Multicast-Datagramm <see cref="JoinEndPoint">MulticastGroup.JoinEndPoint</see></value>
        public Guid TypeID
        {
            get
            {
                return mTypeID;
            }
            private set
            {
                mTypeID = value;
                NotifyPropertyChanged("TypeID");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid mTypeID = Guid.Empty;

        /// <summary>
        /// eigener Anschluss-Port
        /// </summary>
        public ushort Port
        {
            get
            {
                return mPort;
            }
            private set
            {
                mPort = value;
                NotifyPropertyChanged("Port");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mPort;
        /// <summary>
        /// eigene Nutzlastinformation
        /// </summary>
        public byte[] Payload
        {
            get
            {
                return mPayload;
            }
            private set
            {
                mPayload = value;
                NotifyPropertyChanged("Payload");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mPayload;

        /// <summary>
        /// der Gruppen-Socket
        /// </summary>
        private Socket GroupSocket
        {
            get
            {
                return mGroupSocket;
            }
            set
            {
                // A Mutex is reentrant for its owner, so Join and Exit can set this while already
                // holding JoinMutex. If the wait times out after 1 s, the assignment is skipped
                // without error.
                if (JoinMutex.WaitOne(1000))
                {
                    try
                    {
                        mGroupSocket = value;

                        // A cleared socket also clears the group option and endpoint, so no stale
                        // target stays behind.
                        if (mGroupSocket == null)
                        {
                            GroupOption = null;
                            GroupEndPoint = null;
                        }
                    }
                    finally
                    {
                        JoinMutex.ReleaseMutex();
                    }
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Socket mGroupSocket
            = null;

        /// <summary>
        /// Multicast-Gruppenadresse (z.B. 239.255.255.255)
        /// </summary>
        /// <seealso cref="GroupAddress"/>
        /// <value><para>
        /// Die Multicast-Gruppenadresse ist bei IPv4 im Bereich 224.0.0.0 bis 239.255.255.255 und bei IPv6 als FF00::/8(ffxx:x:x::::x) zu wählen.<para/>
        /// In der Eigenschaft <see cref="DefaultGroupAddress">DefaultGroupAddress</see> ist hierfür als Beispiel 225.168.115.2 hinterlegt.
        /// Die privaten Bereiche 192.168.0.0 und 172.16.0.0/24 dürfen unter IPv4 aber ebenfalls nicht genutzt werden.
        /// Sie sind Unicast-Adressen.
        /// </para></value>
        public IPAddress GroupAddress
        {
            get
            {
                return mGroupAddress;
            }
            private set
            {
                mGroupAddress = value;
                NotifyPropertyChanged("GroupAddress");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IPAddress mGroupAddress
            = DefaultGroupAddress;

        /// <summary>
        /// Multicast-Gruppenportnummer (z.B. 4011)
        /// </summary>
        public ushort GroupPort
        {
            get
            {
                return mGroupPort;
            }
            private set
            {
                mGroupPort = value;
                NotifyPropertyChanged("GroupPort");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mGroupPort
            = DefaultGroupPort;

        /// <summary>
        /// Adresse vom eigenen Interface
        /// </summary>
        /// <value>
        /// In dieser Eigenschaft kann die Multicast-Verbindung in IADDR_ANY gesetzt werden.
        /// Die Implementierung kann dann unter Einbeziehung von GROUP, die eigenen Adressen herausfinden
        /// und alle Interfaces gleichzeitig bedienen.
        /// </value>
        public IPAddress LocalAddress
        {
            get
            {
                return mLocalAddress;
            }
            set
            {
                mLocalAddress = value;
                NotifyPropertyChanged("LocalAddress");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IPAddress mLocalAddress
            = IPAddress.Any;



        /// <summary>
        /// verwaltet die bekannten EndPoints
        /// </summary>
        private System.Collections.ObjectModel.Collection<CarePing> CarePings
        {
            get
            {
                return mCarePings;
            }
            set
            {
                mCarePings = value;
                NotifyPropertyChanged("CarePings");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Collections.ObjectModel.Collection<CarePing> mCarePings
            = new System.Collections.ObjectModel.Collection<CarePing>();

        /// <summary>
        /// A peer known through Join, Used or Ping. TimeOut stays MaxValue until AttachCarePing
        /// sets the first deadline.
        /// </summary>
        private class CarePing
        {
            public IPEndPoint EndPoint { get; private set; }

            public DateTime TimeOut = DateTime.MaxValue;
            public ExtendedInfo ExInfo;
            public byte[] Payload;

            public CarePing(IPEndPoint oEndPoint, ExtendedInfo oExInfo, byte[] aPayload)
            {
                EndPoint = oEndPoint;
                Payload = aPayload;
                ExInfo = oExInfo;
            }
        }

        #region Konstruktor
        public MulticastGroup()
        {
        }
        public MulticastGroup(IPAddress oGroupAddress) : this()
        {
            GroupAddress = oGroupAddress;
        }

        public MulticastGroup(string szGroupAddress) : this(IPAddress.Parse(szGroupAddress))
        {
        }
        public MulticastGroup(IPAddress oGroupAddress, ushort wDefaultPort) : this(oGroupAddress)
        {
            GroupPort = wDefaultPort;
        }
        #endregion


        /// <summary>
        /// sendet an einen _EndPoint_
        /// </summary>
        /// <param name="eCommando">Kommando</param>
        /// <param name="oEndPoint">Tielnehmer im Lan</param>
        private void SendTo(Commandos eCommando, IPEndPoint oEndPoint)
        {
            // If JoinMutex cannot be had within 500 ms, nothing is sent and no error is reported.
            if (JoinMutex.WaitOne(500))
            {
                try
                {
                    // PingTime carries our own ping interval, so receivers know how long to wait
                    // before treating us as gone. Zero means they do not track us at all.
                    ExtendedInfo tEx = new ExtendedInfo { Version = Version, Commando = eCommando, PingTime = PingCyclicTime, TypeID = TypeID, Port = Port };

                    // Datagram layout: the marshalled header followed by Payload. With the
                    // 512-byte receive buffer, at most 476 payload bytes fit.
                    GroupSocket.SendTo(tEx.StructToByteArray().AddArray(Payload), oEndPoint);
                }
                finally
                {
                    JoinMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// tritt einer Gruppe _MulticastGroup_ bei
        /// </summary>
        /// <param name="oTypeID">Typ dessen, was wir nach uns liefern (over _MulticastGroup_)</param>
        /// <param name="wCommPort">Port, übe den wir geadressiert werden (over _UnicastRemote_)</param>
        /// <param name="aPayload">Benutzerinfos für alle</param>
        /// <param name="byPingCyclicTime">wird alle xx Sekunden ein Ping ausgesandt?, Wenn nicht, dann 0</param>
        public void Join(Guid oTypeID, ushort wCommPort = 0, byte[] aPayload = null, byte byPingCyclicTime = 0)
        {
            // If the mutex is not obtained within 1 s, Join returns without joining and without
            // error.
            if (JoinMutex.WaitOne(1000))
            {
                // Leaves any earlier membership first, so a second Join replaces the first. Exit's
                // own WaitOne succeeds because this thread already owns JoinMutex.
                Exit();
                try
                {
                    TypeID = oTypeID;
                    Port = wCommPort;
                    Payload = aPayload;
                    PingCyclicTime = byPingCyclicTime;

                    IPAddress oLocalAddress = LocalAddress;
                    // The socket is bound to the group port on the local address, so it receives
                    // what is sent to the group; the join then follows.
                    LocalEndPoint = new IPEndPoint(oLocalAddress, GroupPort);
                    GroupOption = new MulticastOption(GroupAddress, oLocalAddress);
                    GroupEndPoint = new IPEndPoint(GroupAddress, GroupPort);

                    GroupSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    GroupSocket.Bind(LocalEndPoint);
                    GroupSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, GroupOption);

                    // Socket binding and membership come before the Join announcement, so replies
                    // arriving before the receive thread starts are queued by the socket, not
                    // lost.
                    SendTo(Commandos.Join, GroupEndPoint);

                    BeginObserveEndPoint();
                }
                catch (System.Exception)
                {
                    // Tears down whatever was set up, then rethrows the original exception.
                    TryExit();
                    throw;
                }
                finally
                {
                    JoinMutex.ReleaseMutex();
                }
            }
        }
        /// <summary>
        /// Versucht die Verbindung zur MulticastGroup unwideruflich zu kappen.
        /// </summary>
        /// <returns>true, wenn es gelingt</returns>
        /// <remarks>
        /// Kommt die Antwort zurück, dass
        /// die Abmeldung nicht erfolgen konnte, ist der MC-Socket unrettbar verloren.
        /// </remarks>
        public bool TryExit()
        {
            // Any exception from Exit is swallowed; it only shows as false.
            bool fResult = false;
            try
            {
                Exit();
                fResult = true;
            }
            catch (Exception)
            {
            }
            return fResult;
        }

        /// <summary>
        /// löst die Mitgliedschaft auf _Multicast_ - die Gruppe auf
        /// </summary>
        public void Exit()
        {
            if (JoinMutex.WaitOne(1000))
            {
                try
                {
                    if (GroupSocket != null)
                    {
                        try
                        {
                            // Failure to announce the Exit is ignored, so the socket is still
                            // closed.
                            SendTo(Commandos.Exit, GroupEndPoint);
                        }
                        catch (System.Exception)
                        {
                        }
                        // Closing first makes the blocking ReceiveFrom throw, which ends the
                        // receive thread. Otherwise EndObserveEndPoint would wait its full second
                        // and then abort it.
                        GroupSocket.Close();    //der Accept-Thread wird dabei einen Fehler hervorrufen
                        EndObserveEndPoint();
                    }
                    // Cleared even when no socket existed, so a later Join starts from a clean
                    // state.
                    GroupSocket = null;
                }
                finally
                {
                    JoinMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// begin der Überwachung auf Veränderungen am _MulticastGroup_
        /// </summary>
        private void BeginObserveEndPoint()
        {
            // The flags must be reset before the threads start; after an earlier Exit they are
            // still true, and new threads would stop at once.
            ThreadAcceptEPDone = false;
            ThreadSendPingDone = false;
            ThreadCarePingDone = false;
            ThreadCarePing = new Thread(TCarePing);
            ThreadCarePing.Start();
            ThreadAcceptEP = new Thread(TAcceptEP);
            ThreadAcceptEP.Start();
            // The timeout and receive threads always run; pings are sent only for a non-zero
            // interval.
            if (PingCyclicTime > 0)
            {
                ThreadSendPing = new Thread(TSendPing);
                ThreadSendPing.Start();
            }
        }
        /// <summary>
        /// Ende der Überwachung auf Veränderungen am _MulticastGroup_
        /// </summary>
        private void EndObserveEndPoint()
        {
            // The flags are set before joining, so the loops can end on their own. Threads still
            // running after the wait are aborted; the receive thread gets 1000 ms, the others 100
            // ms.
            ThreadCarePingDone = true;
            ThreadSendPingDone = true;
            ThreadAcceptEPDone = true;
            if (ThreadCarePing != null)
            {
                if (!ThreadCarePing.Join(100))
                    ThreadCarePing.Abort();
                ThreadCarePing = null;
            }
            if (ThreadSendPing != null)
            {
                if (!ThreadSendPing.Join(100))
                    ThreadSendPing.Abort();
                ThreadSendPing = null;
            }
            if (ThreadAcceptEP != null)
            {
                if (!ThreadAcceptEP.Join(1000))
                    ThreadAcceptEP.Abort();
                ThreadAcceptEP = null;
            }
        }
        /// <summary>
        /// zyklische Überwachung der Datagramme
        /// </summary>
        private void TAcceptEP()
        {
            try
            {
                while (!ThreadAcceptEPDone)
                {
                    // A timeout of 0 blocks without limit and returns after each Join, so the loop
                    // calls again until the flag is set or the socket fails.
                    AcceptEndPoint(0);
                }
            }
            catch (System.Exception eX)
            {
                // Any exception ends this thread, including the one Exit causes by closing the
                // socket.
                Console.WriteLine(eX.Message);
            }
        }
        /// <summary>
        /// empfängt die Datagramme der Gruppe, bis ein Join eintrifft oder die Zeit abläuft
        /// </summary>

        internal IPEndPoint AcceptEndPoint(int nTimeOut)
        {
            // Header plus payload must fit in 512 bytes.
            byte[] aBuffer = new byte[512];
            DateTime tTimeOut = DateTime.MaxValue;

            // In milliseconds; 0 makes ReceiveFrom wait without limit.
            GroupSocket.ReceiveTimeout = nTimeOut;

            // Only a positive timeout sets a deadline; otherwise the loop runs until the socket is
            // gone or a Join arrives.
            if (nTimeOut > 0)
                tTimeOut = DateTime.Now + TimeSpan.FromMilliseconds(nTimeOut);

            while (GroupSocket != null && DateTime.Now < tTimeOut)
            {
                EndPoint oEndPoint = new IPEndPoint(IPAddress.Any, 0);

                int nNumAccepted = 0;
                try
                {
                    nNumAccepted = GroupSocket.ReceiveFrom(aBuffer, ref oEndPoint);
                }
                catch (SocketException eX)
                {
                    // A timeout or an oversized datagram leaves nNumAccepted at 0, which fails the
                    // size check, and the loop then rechecks the deadline.
                    if (eX.SocketErrorCode != SocketError.TimedOut && eX.SocketErrorCode != SocketError.MessageSize)
                        throw;
                }
                int nHeaderSize = Marshal.SizeOf(typeof(ExtendedInfo));
                // Datagrams shorter than the 36-byte header, or with a different version prefix,
                // are dropped silently.
                if (nNumAccepted >= nHeaderSize && aBuffer.SubArray(0, Math.Min(nNumAccepted, Version.Length)).CompareArray(Version))
                {
                    IPEndPoint oIPEndPoint = oEndPoint as IPEndPoint;
                    ExtendedInfo tEx = aBuffer.ByteArrayToStruct<ExtendedInfo>(0);
                    byte[] aPayload = new byte[nNumAccepted - nHeaderSize];
                    Buffer.BlockCopy(aBuffer, nHeaderSize, aPayload, 0, aPayload.Length);

                    // The Used reply goes unicast to the sender's source address and port. It must
                    // be sent before the Port is overwritten below.
                    if (tEx.Commando == Commandos.Join)
                        SendTo(Commandos.Used, oIPEndPoint);

                    // From here on the endpoint carries the peer's advertised information port.
                    // That port is reported to handlers and used as the key in CarePings; it may
                    // be 0.
                    oIPEndPoint.Port = tEx.Port;

                    switch (tEx.Commando)
                    {
                        case Commandos.Join:
                            AttachCarePing(oIPEndPoint, tEx, aPayload);
                            RaiseJoinEndPoint(oIPEndPoint, tEx, aPayload);
                            // Only a Join ends the call, so a caller with a timeout gets the
                            // joining endpoint back.
                            return oIPEndPoint;
                        case Commandos.Used:
                            AttachCarePing(oIPEndPoint, tEx, aPayload);
                            RaiseUsedEndPoint(oIPEndPoint, tEx, aPayload);
                            break;
                        case Commandos.Ping:
                            AttachCarePing(oIPEndPoint, tEx, aPayload);
                            RaisePingEndPoint(oIPEndPoint, tEx, aPayload);
                            break;
                        case Commandos.Exit:
                            DetachCarePing(oIPEndPoint, tEx, aPayload);
                            RaiseExitEndPoint(oIPEndPoint, tEx, aPayload);
                            break;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// sendet zyklisch ein Lebenszeichen an die Gruppe
        /// </summary>
        private void TSendPing()
        {
            try
            {
                while (!ThreadSendPingDone)
                {
                    SendTo(Commandos.Ping, GroupEndPoint);

                    // Sleeps for 0.8 of the interval, so the next ping arrives before receivers'
                    // deadline of one full interval. Example: 5 s gives 4000 ms, the maximum 255 s
                    // gives 204000 ms.
                    DateTime tTimeUp = DateTime.Now + TimeSpan.FromMilliseconds(PingCyclicTime * 800);    //wir schlafen auf 0,8 der Ping-Zeit
                    while (!ThreadSendPingDone && DateTime.Now < tTimeUp)
                    {
                        // Short steps let a set stop flag end the wait within about 10 ms.
                        Thread.Sleep(10);
                    }
                }
            }
            catch (System.Exception eX)
            {
                Console.WriteLine(eX.Message);
            }
        }
        /// <summary>
        /// überwacht die Lebensdauer der angegeben EndPoints
        /// </summary>
        private void TCarePing()
        {
            try
            {
                while (!ThreadCarePingDone)
                {
                    if (CareMutex.WaitOne(1000))
                    {
                        try
                        {
                            // Walks backwards, so removing the current entry does not skip the next one.
                            for (int nCarePing = CarePings.Count - 1; nCarePing >= 0; nCarePing--)
                            {
                                CarePing oCarePing = CarePings[nCarePing];

                                if (DateTime.Now > oCarePing.TimeOut)
                                {
                                    // Changes the stored copy of the struct, so Exit handlers see an Exit
                                    // command for a peer that timed out.
                                    oCarePing.ExInfo.Commando = Commandos.Exit;
                                    DetachCarePing(oCarePing.EndPoint, oCarePing.ExInfo, oCarePing.Payload);
                                    RaiseExitEndPoint(oCarePing.EndPoint, oCarePing.ExInfo, oCarePing.Payload);
                                }
                            }
                        }
                        finally
                        {
                            CareMutex.ReleaseMutex();
                        }
                    }
                    Thread.Sleep(10);
                }
            }
            catch (System.Exception eX)
            {
                Console.WriteLine(eX.Message);
            }
        }



        private bool AttachCarePing(IPEndPoint oIPEndPoint, ExtendedInfo oExInfo, byte[] aPayload)
        {
            // Peers announcing PingTime 0 are never tracked. They cannot time out, and
            // IsEndPointInGroup returns false for them.
            if (oExInfo.PingTime == 0)
                return false;

            // One entry per address and port. An existing entry keeps its first header and
            // payload; only its deadline is refreshed.
            CarePing carePing = GetCarePing(oIPEndPoint);
            if (carePing == null)
            {
                carePing = new CarePing(oIPEndPoint, oExInfo, aPayload);
                CarePings.Add(carePing);
            }

            // The deadline is one of the peer's own intervals after its latest datagram. Example:
            // PingTime 10 expires 10 s from now.
            carePing.TimeOut = DateTime.Now + TimeSpan.FromSeconds(oExInfo.PingTime);

            return true;
        }

        private bool DetachCarePing(IPEndPoint oIPEndPoint, ExtendedInfo oExInfo, byte[] aPayload)
        {
            CarePing oCarePing = GetCarePing(oIPEndPoint);

            if (oCarePing != null)
            {
                // If the mutex is not obtained within 1 s, the entry stays and false is returned.
                if (CareMutex.WaitOne(1000))
                {
                    try
                    {
                        CarePings.Remove(oCarePing);
                        return true;
                    }
                    finally
                    {
                        CareMutex.ReleaseMutex();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on address bytes and port, not on object identity, because every received
        /// datagram creates a new IPEndPoint. Returns null also when the mutex wait times out.
        /// </summary>
        private CarePing GetCarePing(IPEndPoint oIPEndPoint)
        {
            if (CareMutex.WaitOne(1000))
            {
                try
                {
                    for (int i = CarePings.Count - 1; i >= 0; i--)
                    {
                        CarePing t = CarePings[i];
                        if (t.EndPoint.Address.GetAddressBytes().CompareArray(oIPEndPoint.Address.GetAddressBytes()) && t.EndPoint.Port == oIPEndPoint.Port)
                            return t;
                    }
                }
                finally
                {
                    CareMutex.ReleaseMutex();
                }
            }
            return null;
        }

        /// <summary>
        /// True only for peers with a non-zero PingTime that have neither exited nor timed out. The
        /// port must be the advertised one.
        /// </summary>
        public bool IsEndPointInGroup(IPEndPoint oIPEndPoint)
        {
            CarePing oCarePing = GetCarePing(oIPEndPoint);

            return oCarePing != null;
        }

    }
}
