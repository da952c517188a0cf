/*
 * Wraps one device reached through a Courier over a carrier and caches what is read from it:
 * setting info, folders, properties and values, value and string infos, memory, records,
 * statistics, logs, files and direct pages. Device calls run through InterfaceFrame, which holds a
 * reentrant Mutex, waits for the Courier to be ready and reports exceptions through OnDeviceError
 * instead of throwing. Get methods return the cache unless it is unread or the AlwaysRead switch
 * is set, while Read methods ask the device and may store the answer. Device events are queued and
 * drained by a worker thread that refreshes cached items. Open must mark the device connected
 * before InterfaceFrame does any work.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

using ZALLELOR.Protocol;
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using RalleRex.Properties;
using RalleRex.Carrier;
using RalleRex.Data;
using Microsoft.Win32;
using RalleRex.Protocol;
using Courier = RalleRex.Protocol.Courier;
using static RalleRex.Data.Memory;
using RalleRex.Data.Setup;
using System.Windows.Threading;
using ZALLELOR;
using System.Linq;

namespace RalleRex {
    //*********************************************************************************************
    //*********************************************************************************************
    //*********************************************************************************************
    public sealed class UdsDevice : IDisposable, INotifyPropertyChanged {
        //*****************************************************************************************
        //*****************************************************************************************
        //*****************************|  implements of IDisposable  |*****************************
        //*****************************************************************************************
        //*****************************************************************************************
        public void Dispose() {
            // Subscribers are removed first, so errors raised while stopping the worker, saving
            // the trace and closing are no longer delivered to outside handlers.
            OnDeviceError = null;
            OnDeviceEvent = null;
            OnDeviceDebug = null;
            OnConfigValueChanged = null;
            OnConfigPropertyChanged = null;
            OnConfigSettingsChanged = null;
            OnConfigContentChanged = null;
            // Stops the event worker loop. Turning TraceEnable off next may write the collected
            // trace to a journal file, and this must happen before the Courier, which holds the
            // trace, is disposed.
            EnableWorkEvent = false;
            TraceEnable = false;
            // A forced close also clears EnableWorkEvent inside Close, even if the Courier reports
            // that its port is still open.
            Close(true);
            // Courier is null afterwards, so IsOpen reports false, while members that dereference
            // Courier without a check, such as IsUsbDevice, IsBoloMode or ToString, throw
            // NullReferenceException after disposal.
            if (Courier != null) {
                Courier.Dispose();
                Courier = null;
            }
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //**************************|  Implements of INotifyPropertyChanged  |*******************
        //*****************************************************************************************
        //*****************************************************************************************
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the NotifyDispatcher thread when one is set. A call from
        /// another thread re-enters itself through Dispatcher.Invoke, which blocks the caller until
        /// the dispatcher thread has run the handlers. Without a dispatcher, handlers run on
        /// whichever thread changed the property, including the event worker and the asynchronous
        /// init threads.
        /// </summary>
        public void NotifyPropertyChanged(String szPropertyName) {
            if (PropertyChanged != null) {
                if ((NotifyDispatcher != null) && (!NotifyDispatcher.CheckAccess())) {
                    NotifyDispatcher.Invoke(() => NotifyPropertyChanged(szPropertyName));
                }
                else {
                    PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
                }
            }
        }
        /// <summary>
        /// Uses the same marshalling as the single-name overload, but all names are raised in order
        /// within one dispatcher call, so no other dispatcher work runs between them.
        /// </summary>
        public void NotifyPropertyChanged(String[] aPropertyNames) {
            if (PropertyChanged != null) {
                if ((NotifyDispatcher != null) && (!NotifyDispatcher.CheckAccess())) {
                    NotifyDispatcher.Invoke(() => NotifyPropertyChanged(aPropertyNames));
                }
                else {
                    foreach (String szName in aPropertyNames) {
                        PropertyChanged(this, new PropertyChangedEventArgs(szName));
                    }
                }
            }
        }
        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; IsOpen. A value-type property is
        /// boxed to object, so the body is a UnaryExpression (Convert) whose Operand holds the
        /// MemberExpression. A reference-type property gives the MemberExpression directly. Fields
        /// and other expressions raise nothing.
        /// </summary>
        private void NotifyPropertyChanged(Expression<Func<object>> oExpression) {
            MemberExpression oMemberExpression = oExpression.Body as MemberExpression;
            UnaryExpression oUnaryExpression = oExpression.Body as UnaryExpression;
            oMemberExpression = oMemberExpression ?? ((oUnaryExpression != null) ? (oUnaryExpression.Operand as MemberExpression) : null);
            if (oMemberExpression != null) {
                PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
                if (oPropertyInfo != null) {
                    NotifyPropertyChanged(oPropertyInfo.Name);
                }
            }
        }
        /// <summary>
        /// Dispatcher used by NotifyPropertyChanged. When it is null, notifications are raised
        /// synchronously on the caller's thread.
        /// </summary>
        [NonSerialized]
        public Dispatcher NotifyDispatcher;

        //*****************************************************************************************
        //*****************************************************************************************
        //************************|   Interface property access to the device   |******************
        //*****************************************************************************************
        //*****************************************************************************************
        private Boolean IsAlwaysRead {
            // Reads the AlwaysRead value under the configuration key of the current user once and
            // caches it. Any value above zero makes every Get method that checks it re-read from
            // the device instead of returning its cache. CreateSubKey creates the key when it is
            // absent. If the registry access or the int cast fails, the exception is swallowed and
            // the field stays null, so the getter returns false and tries again on the next call.
            get {
                try {
                    if (mIsAlwaysRead == null) {
                        RegistryKey Root = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig);
                        mIsAlwaysRead = ((int)Root.GetValue("AlwaysRead", 0) > 0);
                    }
                }
                catch { }
                return mIsAlwaysRead == true;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean? mIsAlwaysRead;
        /// <summary>
        /// Vendor and product ids passed to CarrierFinder when USB carriers are enumerated.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] static readonly internal UInt16? VID = 0x0FAB;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] static readonly internal UInt16? PID = 0x1801;
        public static readonly DateTime BaseTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Set only by the constructor, from a USB or LAN carrier. File and other carriers keep the
        /// empty string, and the trace journal then writes into its base folder without a
        /// serial-number subfolder.
        /// </summary>
        public String SerialNumber {
            get { return mSerialNumber; }
            private set {
                mSerialNumber = value;
                NotifyPropertyChanged("SerialNumber");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String mSerialNumber = ""; 
        /// <summary>
        /// Guards all device communication. A System.Threading.Mutex is owned by a thread and is
        /// reentrant, so an InterfaceFrame action can call other InterfaceFrame methods on the same
        /// thread, while other threads wait up to 100 ms and then give up.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mutex InterfaceMutex = new Mutex();
        /// <summary>
        /// Serialises changes of EnableWorkEvent, so only a change from off to on starts a worker
        /// thread.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Mutex MutexEnableWorkEvent = new Mutex();

        /// <summary>
        /// Built lazily on first read by CreateDefaultFileName, which may query the device for the
        /// setting info and two values. Assigning null makes the next read build it again.
        /// </summary>
        public String DefaultFileName {
            get {
                if (mDefaultFileName == null) {
                    mDefaultFileName = CreateDefaultFileName();
                }
                return mDefaultFileName;
            }
            set {
                mDefaultFileName = value;
                NotifyPropertyChanged("DefaultFileName");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String mDefaultFileName;

        /// <summary>
        /// Each IsXxxRead flag pairs with a cached member below. Get methods consult the flag, Read
        /// methods set it, and Invalidate or ResetDeviceCache clear it.
        /// </summary>
        public Boolean IsStatusFlagesRead {
            get {
                return mIsStatusFlagesRead;
            }
            internal set {
                mIsStatusFlagesRead = value;
                NotifyPropertyChanged("IsStatusFlagesRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsStatusFlagesRead;
        public StatusFlages StatusFlage {
            get {
                return mStatusFlage;
            }
            internal set {
                mStatusFlage = value;
                NotifyPropertyChanged("StatusFlage");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private StatusFlages mStatusFlage;

        /// <summary>
        /// These four pass through to the Courier without a null check, so they only work between
        /// construction and Dispose.
        /// </summary>
        public Boolean IsComDevice   { get { return Courier.IsComDevice; } }
        public Boolean IsUsbDevice   { get { return Courier.IsUsbDevice; } }
        public Boolean IsLanDevice   { get { return Courier.IsLanDevice; } }
        public Boolean IsFileDevice   { get { return Courier.IsFileDevice; } }
        /// <summary>
        /// Every protocol call goes through this object. It also owns the Trace buffer and the
        /// port, which LookOverCarrier can replace.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Courier Courier {
            get {
                return mCourier;
            }
            private set {
                mCourier = value;
                NotifyPropertyChanged("Courier");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Courier mCourier;
        /// <summary>
        /// Reports whether the Courier's port is open. IsConnected below is a separate flag,
        /// changed only by SetConnection, and it is the one InterfaceFrame checks.
        /// </summary>
        public Boolean IsOpen {
            get {
                return (Courier != null) && Courier.IsOpen;
            }
        }
        public Boolean IsConnected {
            get {
                return mIsConnected;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsConnected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mEnableWorkEvent = false;
        /// <summary>
        /// A change from false to true launches a new thread running WorkEventMain, which loops
        /// while this stays true and clears it itself once the queue has been idle. Setting the
        /// current value returns early inside the try, so no second thread starts and no
        /// notification is raised. If the mutex is not obtained within one second, the assignment
        /// is silently dropped.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Boolean EnableWorkEvent {
            get {
                return mEnableWorkEvent;
            }
            set {
                if (MutexEnableWorkEvent.WaitOne(1000)) {
                    try {
                        if (mEnableWorkEvent == value) {
                            return;
                        }
                        mEnableWorkEvent = value;
                        if (value) {
                            // The worker takes over the starting thread's culture and UI culture,
                            // so texts formatted inside event handlers match that thread.
                            new Thread(WorkEventMain) {
                                Name = "work events",
                                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                            }.Start();
                        }
                    }
                    finally {
                        MutexEnableWorkEvent.ReleaseMutex();
                    }
                    NotifyPropertyChanged("EnableWorkEvent");
                }
            }
        }
        /// <summary>
        /// Turning tracing off while a trace exists first saves its entries to a journal text file,
        /// then disposes and drops the buffer. Turning it on creates a new ObservableTraceData on
        /// the Courier. All file errors are swallowed, so a failed save never blocks the switch.
        /// The notification is raised even when the value does not change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public Boolean TraceEnable {
            get {
                return mTraceEnable;
            }
            set {
                if ((Trace != null) && (!value)) {
                    Trace?.AddInformation("Trace deaktivien ...");
                    try { // Due to an error in the USB (HID) Controll and lock the USB process
                        if (Trace?.Count > 0) {
                            int i = 0;
                            String szFileName = "";
                            // Builds a name from the serial-number subfolder and the current time,
                            // and retries with a two-digit counter while that file already exists.
                            // Example: the first pass with i = 0 gives "<time>.txt" and i becomes
                            // 1; if that file exists, the next pass gives "<time>-01.txt", then
                            // "-02", and so on.
                            do {
                                String szFolder = SerialNumber.ToString();
                                if (szFolder.Length > 0) {
                                    szFolder += "\\";
                                }
                                if (i > 0) {
                                    szFileName = String.Format(@"d:\Journal\TORRERO-Device\{0}{1:yyyy-MM-dd HH-mm-ss}-{2:00}.txt", szFolder, DateTime.Now, i);
                                }
                                else {
                                    szFileName = String.Format(@"d:\Journal\TORRERO-Device\{0}{1:yyyy-MM-dd HH-mm-ss}.txt", szFolder, DateTime.Now);
                                }
                                i++;
                            }
                            while (File.Exists(szFileName));
                            // Creates the subfolder if needed, writes all trace types into a new
                            // file and then empties the buffer.
                            Directory.CreateDirectory(Path.GetDirectoryName(szFileName));
                            Trace?.SaveToStream(new FileStream(szFileName, FileMode.Create), 
                                                ZALLELOR.Protocol.TraceTypes.All);
                            Trace?.Clear();
                        }
                    }
                    catch { }
                    Trace?.Dispose();
                    Trace = null;
                }
                // Only a real change recreates or drops the buffer. When disabling, Trace was
                // already disposed and nulled above, so assigning null here repeats that.
                if (mTraceEnable != value) {
                    mTraceEnable = value;
                    Trace = mTraceEnable ? new ZALLELOR.Protocol.ObservableTraceData() : null;
                }
                NotifyPropertyChanged("TraceEnable");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mTraceEnable = false;
        /// <summary>
        /// The trace lives on the Courier, so there is no trace without a Courier and assignments
        /// made before one exists are lost. InterfaceFrame and the Courier write into the same
        /// buffer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public ZALLELOR.Protocol.ObservableTraceData Trace {
            get {
                return Courier?.Trace;
            }
            private set {
                if (Courier != null) {
                    Courier.Trace = value;
                }
                NotifyPropertyChanged("Trace");
            }
        }

        public String Title {
            get {
                return mTitle;
            }
            set {
                mTitle = value;
                NotifyPropertyChanged("Title");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String mTitle = Strings.Global.DefaultDeviceName;
        public Modes Mode {
            get {
                return mMode;
            }
            private set {
                mMode = value;
                NotifyPropertyChanged("Mode");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Modes mMode = Modes.Undefined;
        /// <summary>
        /// Passes through to the Courier. InterfaceFrame refuses all device calls while this is
        /// true.
        /// </summary>
        public Boolean IsBoloMode {
            get {
                return Courier.IsBoloMode;
            }
        }
        /// <summary>
        /// True when either the Bolo or the Test status of the Courier carries DeviceHallowed.
        /// RefreshCollection never removes such a device, even when its carrier disappears.
        /// </summary>
        public Boolean IsHallowed {
            get {
                return (Courier.BoloStatus.IsFlag(Bolo.BoloStates.DeviceHallowed))
                    || (Courier.TestStatus.IsFlag(Test.TestStates.DeviceHallowed));
            }
        }

        public Boolean IsMemoryInfoRead {
            get {
                return mIsMemoryInfoRead;
            }
            internal set {
                mIsMemoryInfoRead = value;
                NotifyPropertyChanged("IsMemoryInfoRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsMemoryInfoRead;
        /// <summary>
        /// Null until read, and again after Invalidate or ResetDeviceCache. IsMemoryInfoRead only
        /// becomes true for a non-null result.
        /// </summary>
        public MemoryInfo MemoryInfo {
            get {
                return mMemoryInfo;
            }
            private set {
                mMemoryInfo = value;
                NotifyPropertyChanged("MemoryInfo");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MemoryInfo mMemoryInfo;

        public Boolean IsStringInfosRead {
            get {
                return mIsStringInfosRead;
            }
            internal set {
                mIsStringInfosRead = value;
                NotifyPropertyChanged("IsStringInfosRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsStringInfosRead;
        /// <summary>
        /// The cached lists start empty rather than null, so callers can enumerate them before any
        /// read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private StringGroups mStringInfos = new StringGroups();
        public StringGroups StringInfos {
            get {
                return mStringInfos;
            }
            private set {
                mStringInfos = value;
                NotifyPropertyChanged("StringInfos");
            }
        }

        public Boolean IsValueInfosRead {
            get {
                return mIsValueInfosRead;
            }
            internal set {
                mIsValueInfosRead = value;
                NotifyPropertyChanged("IsValueInfosRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsValueInfosRead;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ValueInfos mValueInfos = new ValueInfos();
        public ValueInfos ValueInfos {
            get {
                return mValueInfos;
            }
            private set {
                mValueInfos = value;
                NotifyPropertyChanged("ValueInfos");
            }
        }

        public Boolean IsRecordsRead {
            get {
                return mIsRecordsRead;
            }
            internal set {
                mIsRecordsRead = value;
                NotifyPropertyChanged("IsRecordsRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsRecordsRead;
        /// <summary>
        /// Records, Statistics, LongTermLogs and Settings are updated by Merge in their Read
        /// methods. StringInfos, ValueInfos, BinFiles and DirectGroups are replaced by the newly
        /// read object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private RecordList mRecords = new RecordList();
        public RecordList Records {
            get {
                return mRecords;
            }
            private set {
                mRecords = value;
                NotifyPropertyChanged("Records");
            }
        }

        public Boolean IsStatisticsRead {
            get {
                return mIsStatisticsRead;
            }
            internal set {
                mIsStatisticsRead = value;
                NotifyPropertyChanged("IsStatisticsRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsStatisticsRead;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private StatisticList mStatistics = new StatisticList();
        public StatisticList Statistics {
            get {
                return mStatistics;
            }
            private set {
                mStatistics = value;
                NotifyPropertyChanged("Statistics");
            }
        }

        public Boolean IsLongTermLogsRead {
            get {
                return mIsLongTermLogsRead;
            }
            internal set {
                mIsLongTermLogsRead = value;
                NotifyPropertyChanged("IsLongTermLogsRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsLongTermLogsRead;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private LongTermLogList mLongTermLogs = new LongTermLogList();
        public LongTermLogList LongTermLogs  {
            get {
                return mLongTermLogs;
            }
            private set {
                mLongTermLogs = value;
                NotifyPropertyChanged("LongTermLogs");
            }
        }

        public Boolean IsFilesRead {
            get {
                return mIsFilesRead;
            }
            internal set {
                mIsFilesRead = value;
                NotifyPropertyChanged("IsFilesRead");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsFilesRead = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private BinFileList mBinFiles = new BinFileList();
        public BinFileList BinFiles {
            get {
                return mBinFiles;
            }
            private set {
                mBinFiles = value;
                NotifyPropertyChanged("BinFiles");
            }
        }

        public Boolean IsSettingInfoRead {
            get { return mIsSettingInfoRead; }
            internal set { mIsSettingInfoRead = value;
                NotifyPropertyChanged("IsSettingInfoRead"); }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsSettingInfoRead;

        /// <summary>
        /// Starts as SettingInfo.Empty, not null, and Invalidate and ResetDeviceCache restore that
        /// state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SettingInfo mSettingInfo = SettingInfo.Empty;
        public SettingInfo SettingInfo {
            get { return mSettingInfo; }
            set {
                mSettingInfo = value;
                NotifyPropertyChanged("SettingInfo");
            }
        }

        public Boolean IsSettingsRead {
            get { return mIsSettingsRead; }
            internal set { mIsSettingsRead = value;
                NotifyPropertyChanged("IsSettingsRead"); }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsSettingsRead;
        /// <summary>
        /// GetSettings and ReadSettings turn this list into a tree with Setting.ListToTree. Lookups
        /// by handle such as GetSetting and GetAvailableSetting walk it directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private SettingList mSettings = new SettingList(null);
        public SettingList Settings {
            get {
                return mSettings;
            }
            private set {
                mSettings = value;
                NotifyPropertyChanged("Settings");
            }
        }

        /// <summary>
        /// Unlike the other read flags, this flag and DirectGroups have public setters.
        /// </summary>
        public Boolean IsDirectGroupsRead {
            get { return mIsDirectGroupsRead; }
            set { mIsDirectGroupsRead = value;
                NotifyPropertyChanged("IsDirectGroupsRead"); }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean mIsDirectGroupsRead = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DirectGroupList mDirectGroups = new DirectGroupList();
        public DirectGroupList DirectGroups {
            get {
                return mDirectGroups;
            }
            set {
                mDirectGroups = value;
                NotifyPropertyChanged("DirectGroups");
            }
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //****************************|   Manage the device collection   |*************************
        //*****************************************************************************************
        //*****************************************************************************************
        public static UdsDeviceCollection CreateCollection(Boolean bIsAsynchronous) {
            // Enumerates the current USB carriers and builds one UdsDevice per carrier. With
            // bIsAsynchronous, each device is also initialised on its own thread.
            return CreateCollection(CreateCarrierCollection(), bIsAsynchronous);
        }
        public static UdsDeviceCollection CreateCollection(Boolean bIsAsynchronous, int nLanTimeOut) {
            return CreateCollection(CreateCarrierCollection(nLanTimeOut), bIsAsynchronous);
        }
        public static CarrierCollection CreateCarrierCollection() {
            return CreateCarrierCollection(0);
        }
        /// <summary>
        /// Only USB carriers matching VID and PID are returned by this search.
        /// </summary>
        public static CarrierCollection CreateCarrierCollection(int nLanTimeOut) {
            return CarrierFinder.GetUsbCarrierCollection(VID, PID);
        }
        private static void InitialDevice(object oObject) {
            // This function is started one time for every new device if
            // the collection is create with asynchronous (bIsAsynchronous = true)
            UdsDevice oDevice = (UdsDevice)oObject;
            // Runs on its own thread. It opens the port, fills each cache once (setting info,
            // value and string infos, memory, records, statistics, folders, then the properties of
            // each folder) and closes again without force. Errors inside each call are reported
            // through OnDeviceError and do not stop the later calls. If Open fails, every later
            // call returns at once because the device is not connected, and Settings stays empty.
            oDevice.Open();
            oDevice.GetSettingInfo();
            oDevice.GetValueInfos();
            oDevice.GetStringGroups();
            oDevice.GetMemoryInfos();
            oDevice.GetRecordInfos();
            oDevice.GetStatisticInfos();
            oDevice.GetSettings();
            foreach (Setting oSetting in oDevice.Settings) {
                oDevice.ReadProperties(oSetting);
            }
            // Close(false) leaves the decision to the Courier. The event worker is stopped only if
            // the port really closed.
            oDevice.Close(false);
        }
        internal static UdsDeviceCollection CreateCollection(CarrierCollection oCarriers, Boolean bIsAsynchronous) {
            // Creates from the Carrier list a device list (one for each carrier)
            UdsDeviceCollection oCollection = new UdsDeviceCollection();
            foreach (ICarrier oCarrier in oCarriers) {
                UdsDevice oDevice = new UdsDevice(oCarrier);
                // The device is added to the collection at once, before its thread has read
                // anything, so callers can see a device whose caches are still empty.
                if (bIsAsynchronous) {
                    // Start the reading of the device parameters (e.g. to get the serial number)
                    // with an own thread.
                    new Thread(InitialDevice) {
                        Name = "create device async",
                        CurrentCulture = Thread.CurrentThread.CurrentCulture,
                        CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                    }.Start(oDevice);
                }
                oCollection.Add(oDevice);
            }
            return oCollection;
        }
        //*****************************************************************************************
        //**************************|   Refresh the device collection  |*************************
        //*****************************************************************************************
        public static void RefreshCollection(UdsDeviceCollection oCollection, Boolean bIsAsynchronous) {
            RefreshCollection(oCollection, CreateCarrierCollection(), bIsAsynchronous);
        }
        public static void RefreshCollection(UdsDeviceCollection oCollection, Boolean bIsAsynchronous, int nLanTimeOut) {
            RefreshCollection(oCollection, CreateCarrierCollection(nLanTimeOut), bIsAsynchronous);
        }
           internal static void RefreshCollection(UdsDeviceCollection oCollection, CarrierCollection oCarriers, Boolean bIsAsynchronous) {
            // Removes from the device collection a stored device if carrier no longer exists.
            for (int i = oCollection.Count - 1; i >= 0; i--) {
                // Walks backwards so that RemoveAt does not shift entries that are still to be
                // checked. Hallowed devices and file devices are skipped, so they stay even
                // without a matching carrier. Any other device without a carrier is disposed and
                // removed.
                Boolean bFind = false;
                UdsDevice oDevice = oCollection[i];
                if ((!oDevice.IsHallowed) && (!oDevice.IsFileDevice)) {
                    foreach (ICarrier oCarrier in oCarriers) {
                        if (oDevice.IsUsedCarrier(oCarrier)) {
                            bFind = true;
                            break;
                        }
                    }
                    if (!bFind) {
                        oDevice.Dispose();
                        oCollection.RemoveAt(i);
                    }
                }
            }
            // Add to the device collection a device if the carrier is new.
            foreach (ICarrier oCarrier in oCarriers) {
                // Each carrier either refreshes the device already using its port, through
                // LookOverCarrier, which hands the freshly enumerated carrier object to the
                // Courier, or gets a new device that is started asynchronously as in
                // CreateCollection.
                Boolean bFind = false;
                foreach (UdsDevice oDeviceFind in oCollection) {
                    if (oDeviceFind.IsUsedCarrier(oCarrier)) {
                        bFind = true;
                        oDeviceFind.LookOverCarrier(oCarrier);
                        break;
                    }
                }
                if (!bFind) {
                    UdsDevice oDevice = new UdsDevice(oCarrier);
                    if (bIsAsynchronous) {
                        // Start the reading of the device parameters (e.g. to get the serial number)
                        // with an own thread.
                        new Thread(InitialDevice) {
                            Name = "create device async",
                            CurrentCulture = Thread.CurrentThread.CurrentCulture,
                            CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                        }.Start(oDevice);
                    }
                    oCollection.Add(oDevice);
                }
            }
        }

        //*************************************************************************************************
        //*************************************************************************************************
        //****************************|   constructor and destructor   |************************************
        //*************************************************************************************************
        //*************************************************************************************************
        private UdsDevice() {
        }
        /// <summary>
        /// Creates the Courier for the port and hooks its event, error and debug callbacks to this
        /// device. The title is chosen from the carrier kind: a setup file, another file, or a live
        /// device shown with its serial number.
        /// </summary>
        public UdsDevice(ICarrier oPort) {
            Courier = new Protocol.Courier(oPort);
            if (oPort is UsbCarrier) {
                SerialNumber = ((UsbCarrier)oPort).SerialNumber;
            }
            if (oPort is LanCarrier) {
                SerialNumber = ((LanCarrier)oPort).SerialNumber;
            }
            Courier.OnIncommingEvent += IncommingEvent;
            Courier.OnIncommingError += IncommingError;
            Courier.OnIncommingDebug += IncommingDebug;
            if (IsFileDevice) {
                // stricmp compares the file extension with .UdsSetup to pick the setup-file title
                // instead of the plain file title.
                if (((FileCarrier)oPort).FileExtension.stricmp(".UdsSetup")) {
                    Title = String.Format(Strings.Global.DeviceNameSetupFileDevice, oPort.ToString());
                }
                else {
                    Title = String.Format(Strings.Global.DeviceNamePriFileDevice, oPort.ToString());
                }
            }
            else {
                Title = String.Format(Strings.Global.DeviceNameUsbDevice, oPort.ToString(), SerialNumber);
            }
        }
        /// <summary>
        /// A file device opens at once. A failure is only reported through OnDeviceError, which
        /// cannot have subscribers yet while the constructor runs.
        /// </summary>
        public UdsDevice(String szFileName) : this(new FileCarrier(szFileName)) {
            Open();
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //****************************|   Common device parameters   |*****************************
        //*****************************************************************************************
        //*****************************************************************************************
        public override String ToString() {
            return Courier.ToString();
        }

        /// <summary>
        /// Looks up the handles of the licence plate and the vehicle identification number in the
        /// setting info, reads both values, and formats them with the current time and the serial
        /// number using the DefaultPriFileName pattern. A missing handle gives an empty string. A
        /// value that is not a string gives null, which String.Format writes as nothing.
        /// </summary>
        public String CreateDefaultFileName() {
            SettingInfo oSettingInfo = GetSettingInfo();
            UInt32? hHandle = oSettingInfo.Handles[Data.Handles.IDs.LicensePlate];
            String szLicensePlate = "";
            if (hHandle != null) {
                // With bNotRead false, GetValue falls back to reading the property from the device
                // when it is not among the cached folders.
                szLicensePlate = GetValue((uint)hHandle, false, true) as String;
            }
            hHandle = oSettingInfo.Handles[Data.Handles.IDs.VehicleIdentNumber];
            String szVin = "";
            if (hHandle != null) {
                szVin = GetValue((uint)hHandle, false, true) as String;
            }
            return String.Format(Strings.Global.DefaultPriFileName, 
                    DateTime.Now, SerialNumber, szVin, szLicensePlate);
        }

        /// <summary>
        /// Uses the same handle lookup as the firmware getters and returns an empty string when the
        /// setting info has no DeviceType handle.
        /// </summary>
        public String GetDeviceType() {
            UInt32? hHandle = GetSettingInfo().Handles[Data.Handles.IDs.DeviceType];
            if (hHandle != null) {
                return GetValue((uint)hHandle, false, true) as String;
            }
            return "";
        }

        /// <summary>
        /// Prefixes the version text with PSTUDSAT before handing it to ZALLELOR.Version. Returns
        /// null when the handle is missing or the value is not a string.
        /// </summary>
        public ZALLELOR.Version GetFirmwareVersion() {
            UInt32? hHandle = GetSettingInfo().Handles[Data.Handles.IDs.FWVersion];
            if (hHandle != null) {
                String szVersion = GetValue((uint)hHandle, false, true) as String;
                if (szVersion != null) {
                    return new ZALLELOR.Version(String.Format("PSTUDSAT {0}", szVersion));
                }
            }
            return null;
        }

        public String GetFirmwareVersionString() {
            UInt32? hHandle = GetSettingInfo().Handles[Data.Handles.IDs.FWVersion];
            if (hHandle != null) {
                return GetValue((uint)hHandle, false, true) as String;
            }
            return "";
        }

        /// <summary>
        /// Returns the raw text. Only a missing handle yields an empty string, while a value that
        /// is not a string yields null.
        /// </summary>
        public String GetFirmwareDate() {
            UInt32? hHandle = GetSettingInfo().Handles[Data.Handles.IDs.FWDate];
            if (hHandle != null) {
                return GetValue(((uint)hHandle), false, true) as String;
            }
            return "";
        }

        public String GetFirmwareTime() {
            UInt32? hHandle = GetSettingInfo().Handles[Data.Handles.IDs.FWTime];
            if (hHandle != null) {
                return GetValue((uint)hHandle, false, true) as String;
            }
            return "";
        }

        /// <summary>
        /// Two devices are the same when this Courier considers the other device's port equal to
        /// its own. RefreshCollection uses IsUsedCarrier for the same test against a bare carrier.
        /// </summary>
        public Boolean IsSameDevice(UdsDevice oDevice) {
            return Courier.IsEquallyPort(oDevice.Courier.Port);
        }
        public Boolean IsUsedCarrier(ICarrier iCarrier) {
            return Courier.IsEquallyPort(iCarrier);
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //************************|   Define all delegates and events   |**************************
        //*****************************************************************************************
        //*****************************************************************************************
        public event UdsDeviceErrorDelegate OnDeviceError;
        public event UdsDeviceEventDelegate OnDeviceEvent;
        public event UdsDeviceDebugDelegate OnDeviceDebug;
        public event CfgValueChangedDelegate OnConfigValueChanged;
        public event PropertyChangedDelegate OnConfigPropertyChanged;
        public event SettingsChangedDelegate OnConfigSettingsChanged;
        public event ContentChangedDelegate OnConfigContentChanged;
        //*****************************************************************************************
        //*****************************************************************************************
        //**************************|   handle incomming device events   |***********************
        //*****************************************************************************************
        //*****************************************************************************************
        private EventFifo EventFifo {
            get {
                return mEventFifo;
            }
        }
        /// <summary>
        /// Queue between the Courier callback, which adds events, and WorkEventMain, which extracts
        /// them. It is created with 100 and checked with IsOverflow after each add.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private EventFifo mEventFifo = new EventFifo(100);

        /// <summary>
        /// Called by the Courier for each incoming event. OnDeviceEvent subscribers see every event
        /// first and can set IsHandled. Only unhandled events of the five listed kinds are queued,
        /// and the worker is started if it is not already running. Other event ids only reach
        /// subscribers.
        /// </summary>
        private void IncommingEvent(UdsEvent oEvent) {
            try {
                DeviceEvent(oEvent);
                if (!oEvent.IsHandled) {
                    switch (oEvent.EventID) {
                        case UdsEvent.EventIds.ConfigStatusChange:
                        case UdsEvent.EventIds.ValueChange:
                        case UdsEvent.EventIds.PropertyChange:
                        case UdsEvent.EventIds.DirectoryChange:
                        case UdsEvent.EventIds.ContentChange:
                            mEventFifo.Add(oEvent);
                            EnableWorkEvent = true;
                            // On overflow every queued event is discarded, including the one just
                            // added. The ShellException is caught below and reported through
                            // OnDeviceError, so it never reaches the Courier.
                            if (mEventFifo.IsOverflow) {
                                // event fifo overflow
                                mEventFifo.Clear();
                                throw new ShellException(this, Strings.DeviceError.EventFifoOverRun);
                            }
                        break;
                    }
                }
            }
            catch (Exception oException) {
                DeviceError(oException);
            }
        }
        private void WorkEventMain() {
            // This method aroused  by starting of the method IncommingEven.
            // It waits until the events finished.
            while (EnableWorkEvent) {
                // Each pass handles at most one event. An exception from one event is reported and
                // the loop goes on with the next, so one bad entry does not stop processing.
                try {
                    UdsEvent oEvent = mEventFifo.ExtractFirst();
                    if (oEvent != null) {
                        switch (oEvent.EventID) {
                            // EventData is a packed run of entries: a 4-byte handle followed by
                            // that property's MemorySize bytes of value. Example: with 12 bytes, a
                            // handle and a 2-byte value, i moves from 0 to 6, the value is bytes 4
                            // and 5, and the next handle starts at 6. A handle that is neither
                            // cached nor readable throws, because without its size the start of
                            // the next entry cannot be found.
                            case UdsEvent.EventIds.ValueChange: {
                                    int i = 0;
                                    while (i + 4 <= oEvent.EventData.Length) {
                                        uint hHandle = BitConverter.ToUInt32(oEvent.EventData, i);
                                        Property oProperty = GetProperty(hHandle);
                                        if (oProperty == null) {
                                            throw new InvalidHandleException(hHandle);
                                        }
                                        int nSize = oProperty.MemorySize;
                                        i += 4 + nSize;
                                        oProperty.SetValueFromByteArray(oEvent.EventData.SubArray(i - nSize, nSize));
                                        // The cached value now mirrors the device, so GetValue
                                        // will not read it again.
                                        oProperty.IsNotRead = false;
                                        if (OnConfigValueChanged != null) {
                                            OnConfigValueChanged(this, oProperty.Parent, oProperty);
                                        }
                                    }
                                }
                                break;
                            // EventData is an array of 4-byte handles whose property descriptions
                            // changed. Only properties already cached are refreshed, because
                            // GetProperty with bNotRead true never reads a property from the
                            // device.
                            case UdsEvent.EventIds.PropertyChange: {
                                    foreach (uint hHandle in oEvent.EventData.ToArray<uint>()) {
                                        Property oProperty = GetProperty(hHandle, true);
                                        if (oProperty != null) {
                                            Setting oParent = oProperty.Parent;
                                            Property oNewProp = ReadProperty(oProperty);
                                            // The cached instance is put back into its place in
                                            // the parent's list.
                                            if (oParent != null) {
                                                int nIndex = oParent.Properties.IndexOf(oNewProp);
                                                if (nIndex >= 0) {
                                                    oParent.Properties.Set(nIndex, oProperty);
                                                }
                                            }
                                            if (oNewProp == null) {
                                                throw new ProtocolException(String.Format(
                                                                            Strings.DeviceError.PropertyRead, oProperty.Title));
                                            }
                                            // Copies the fresh description into the existing
                                            // instance, so every reference to the cached property,
                                            // including the parent list restored above, sees the
                                            // new data. The value itself is not re-read here.
                                            oProperty.CRC = oNewProp.CRC;
                                            oProperty.DataType = oNewProp.DataType;
                                            oProperty.EditType = oNewProp.EditType;
                                            oProperty.ViewType = oNewProp.ViewType;
                                            oProperty.Flags = oNewProp.Flags;
                                            oProperty.Right = oNewProp.Right;
                                            oProperty.Title = oNewProp.Title;
                                            oProperty.Unit = oNewProp.Unit;
                                            oProperty.MemoryExtension = oNewProp.MemoryExtension;
                                            oProperty.ValueExtension = oNewProp.ValueExtension;
                                            oProperty.Values = oNewProp.Values;
                                            if (OnConfigPropertyChanged != null) {
                                                OnConfigPropertyChanged(this, oProperty.Parent, oProperty);
                                            }
                                        }
                                    }
                                }
                                break;
                            // Each 4-byte handle names a cached folder, which is re-read by its
                            // RequestIndex and whose title, right, flags, extension and
                            // properties-read flag are copied over. When IsHidden changed,
                            // OnConfigSettingsChanged receives the parent folder instead of the
                            // folder itself.
                            case UdsEvent.EventIds.DirectoryChange: {
                                    foreach (uint hHandle in oEvent.EventData.ToArray<uint>()) {
                                        Setting oSetting = GetAvailableSetting(hHandle);
                                        if (oSetting != null) {
                                            Boolean bWasIsHidden = oSetting.IsHidden;
                                            Setting oNewSet = ReadSetting(oSetting);
                                            if (oNewSet == null) {
                                                throw new ProtocolException(String.Format(Strings.DeviceError.SettingRead, oSetting.Title));
                                            }
                                            oSetting.Title = oNewSet.Title;
                                            oSetting.Right = oNewSet.Right;
                                            oSetting.Flags = oNewSet.Flags;
                                            oSetting.Extension = oNewSet.Extension;
                                            oSetting.IsPropertiesRead = oNewSet.IsPropertiesRead;
                                            if (oSetting.IsHidden != bWasIsHidden) {
                                                oSetting = oSetting.Parent;
                                            }
                                            if (OnConfigSettingsChanged != null) {
                                                OnConfigSettingsChanged(this, oSetting);
                                            }
                                        }
                                    }
                                }
                                break;
                            // EventData carries a 4-byte folder handle and, at byte 4, a recursive
                            // flag. With the flag set, the handles in SubFolder are queued as one
                            // new DirectoryChange event, which a later pass of this loop handles.
                            // Then the folder's properties and values are re-read and
                            // OnConfigContentChanged is raised.
                            case UdsEvent.EventIds.ContentChange: {
                                    uint hHandle = BitConverter.ToUInt32(oEvent.EventData, 0);
                                    Boolean bRecursive = oEvent.EventData[4] != 0x00;
                                    Setting oSetting = GetAvailableSetting(hHandle);
                                    if (oSetting != null) {
                                        if (bRecursive) {
                                            List<byte> aBytes = new List<byte>();
                                            foreach (Setting oSubSetting in oSetting.SubFolder) {
                                                aBytes.AddRange(BitConverter.GetBytes(oSubSetting.Handle));
                                            }
                                            mEventFifo.Add(new UdsEvent(UdsEvent.EventIds.DirectoryChange) {
                                                EventData = aBytes.ToArray()
                                            });
                                        }
                                        ReadProperties(oSetting);
                                        ReadValues(oSetting);
                                        if (OnConfigContentChanged != null) {
                                            OnConfigContentChanged(this, oSetting);
                                        }
                                    }
                                }
                                break;
                            case UdsEvent.EventIds.ConfigStatusChange: {
                                    uint nConfigState = oEvent.EventData[0];
                                }
                                break;
                        }
                    }
                    else {
                        // Idle wait: sleeps in 10 ms steps for up to 50 ms and leaves early if the
                        // worker is switched off. If nothing arrived meanwhile, the worker
                        // switches itself off and the loop ends. The next queued event starts a
                        // new thread through EnableWorkEvent.
                        DateTime oTimeOut = DateTime.Now;
                        while (EnableWorkEvent && DateTime.Now < oTimeOut + new TimeSpan(0, 0, 0, 0, 50)) {
                            Thread.Sleep(TimeSpan.FromMilliseconds(10));
                        }
                        if (mEventFifo.Count <= 0) {
                            EnableWorkEvent = false;
                        }
                    }
                }
                catch (ThreadAbortException) {
                    return;
                }
                catch (Exception oException) {
                    DeviceError(oException);
                }
            }
            EnableWorkEvent = false;
        }
        private void IncommingError(Exception oException) {
            DeviceError(oException);
        }
        private void IncommingDebug(UdsDebug oDebug) {
            DeviceDebug(oDebug);
        }

        /// <summary>
        /// Handler exceptions are swallowed, so a throwing subscriber cannot break the Courier
        /// callback or the event worker that raised the notification. DeviceEvent and DeviceDebug
        /// do the same.
        /// </summary>
        private void DeviceError(Exception oException) {
            try {
                if (OnDeviceError != null) {
                    OnDeviceError(this, oException);
                }
            }
            catch { }
        }
        private void DeviceEvent(UdsEvent oEvent) {
            try {
                if (OnDeviceEvent != null) {
                    OnDeviceEvent(this, oEvent);
                }
            }
            catch { }
        }
        private void DeviceDebug(UdsDebug oDebug) {
            try {
                if (OnDeviceDebug != null) {
                    OnDeviceDebug(this, oDebug);
                }
            }
            catch { }
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //*******************************|   Page handling   |***************************
        //*****************************************************************************************
        //*****************************************************************************************
        public Object GetValue(uint nHandle, Boolean bNotRead = false, Boolean bNotifyErrors = true) {
            // Finds the property, from the cache or, unless bNotRead is set, from the device. It
            // then reads the formatted value through ReadValue even when a cached value exists.
            // Returns null when no property is found.
            Property oProperty = GetProperty(nHandle, bNotRead, bNotifyErrors);
            return (oProperty != null) ? ReadValue(oProperty, false, bNotifyErrors): null;
        }

        /// <summary>
        /// Linear search over every property of every cached folder, and the first property with
        /// the handle wins. When none matches, bNotRead true returns null. Otherwise a single
        /// property is read from the device, and the result is returned without being stored in
        /// Settings here.
        /// </summary>
        public Property GetProperty(uint nHandle, Boolean bNotRead = false, Boolean bNotifyErrors = true) {
            foreach (Setting oSetting in Settings) {
                foreach (Property oProperty in oSetting.Properties) {
                    if (nHandle == oProperty.Handle) {
                        return oProperty;
                    }
                }
            }
            return (bNotRead) ? null : ReadProperty(nHandle, bNotifyErrors);
        }

        /// <summary>
        /// Looks only at the cached folder list and never asks the device. Returns null when the
        /// handle is not cached.
        /// </summary>
        internal Setting GetAvailableSetting(uint hHandle) {
            foreach (Setting oSetting in Settings) {
                if (hHandle == oSetting.Handle) {
                    return oSetting;
                }
            }
            return null;
        }


        //*****************************************************************************************
        //*****************************************************************************************
        //****************************|   Kommunication file area   |**************************
        //*****************************************************************************************
        //*****************************************************************************************
        private Boolean InterfaceFrame(Action farAction, Boolean bNotifyErrors = true) {
            // Common wrapper for device calls. It does nothing and returns false when the device
            // is not connected, has no Courier or is in Bolo mode. Otherwise it waits up to 100 ms
            // for InterfaceMutex, traces the caller, then polls Courier.IsReady every 10 ms for up
            // to 8 s and runs the action once ready. Returns true only if the action ran without
            // throwing. Exceptions are reported when bNotifyErrors is set and never rethrown.
            Boolean bResult = false;

            // Frame 1 is the method that called InterfaceFrame, such as SetMode. Its name and
            // parameter list go into the trace. ParameterInfo.ToString gives the declared type and
            // name, not the argument values.
            MethodBase oMethod = new StackTrace().GetFrame(1).GetMethod();
            ParameterInfo[] aInputs = oMethod.GetParameters();

            // Callers keep their initial result in this case, so a Read method then returns null
            // or a new empty list.
            if ((!IsConnected) || (Courier == null) || IsBoloMode) {
                return bResult;
            }
            TimeSpan oTimeOut = TimeSpan.FromMilliseconds(100);
            // Because the Mutex is reentrant, an action that calls another InterfaceFrame method
            // on the same thread gets it at once, and each nested call releases it once in its
            // finally, which keeps the ownership count balanced.
            if (InterfaceMutex.WaitOne(oTimeOut)) {
                String szText = String.Format("UdsDevice.{0}(", oMethod.Name); 
                foreach (ParameterInfo oParameter in aInputs) {
                    if (oParameter.Position > 0) {
                        szText += ", ";
                    }
                    szText += String.Format("{0}", oParameter.ToString());
                }
                szText += ")";
                Trace?.AddInformation(szText, 0, 1);
                try {
                    // The not-ready message is written only on the first failed poll. If the 8 s
                    // pass without readiness, the action never runs and the result stays false
                    // with no error reported.
                    Boolean bReadyRequired = false;
                    DateTime oSetupTimeOut = DateTime.Now + TimeSpan.FromMilliseconds(8000);
                    do {
                        if (Courier.IsReady) {
                            Trace?.AddInformation(String.Format("Courier is ready"));
                            farAction();
                            bResult = true;
                            break;
                        }
                        Thread.Sleep(10);
                        if (!bReadyRequired) {
                            Trace?.AddErrorHandled(String.Format("Courier is not ready"));
                        }
                        bReadyRequired = true;
                    } while (DateTime.Now < oSetupTimeOut);
                }
                catch (Exception oException) {
                    if (bNotifyErrors) {
                        DeviceError(oException);
                    }
                }
                finally {
                    // The finally writes the result to the trace and releases the mutex even when
                    // the action threw.
                    Trace?.AddInformation(String.Format("Result of UdsDevice.{0} = {1}", oMethod.Name, bResult), -1);
                    InterfaceMutex.ReleaseMutex();
                }
            }
            else if (bNotifyErrors) {
                // On a mutex timeout the caller's name is taken from the stack again and reported
                // as a ShellException. Its German message says the call failed because the mutex
                // was not available within the wait time.
                StackFrame oFrame = new StackTrace().GetFrame(1);
                DeviceError(new ShellException(this, String.Format(
                            "Der Aufruf der Funktion\"{0}\" ist fehlgeschlagen da innerhalb der Wartezeit ({1}) der Mutex nicht zur Verfügung stand.",
                            oFrame.GetMethod().Name, oTimeOut)));
            }
            return bResult;
        }

        //********************************************************************************************
        //******************|   Delete the device cache and close the connection   |******************
        //********************************************************************************************
        public void Invalidate() {
            // Drops the cached status flags, memory info, string and value infos, records,
            // statistics, setting info and folders, and resets each read flag so the next Get
            // reads again. Long-term logs, binary files and direct pages are kept;
            // ResetDeviceCache clears those too.
            StatusFlage = StatusFlages.Empty;
            IsStatusFlagesRead = false;
            MemoryInfo = null;
            IsMemoryInfoRead = false;
            StringInfos = new StringGroups();
            IsStringInfosRead = false;
            ValueInfos = new ValueInfos();
            IsValueInfosRead = false;
            Records = new RecordList();
            IsRecordsRead = false;
            Statistics = new StatisticList();
            IsStatisticsRead = false;
            SettingInfo = SettingInfo.Empty;
            IsSettingInfoRead = false;
            Settings = new SettingList(null);
            IsSettingsRead = false;
        }
        //********************************************************************************************
        //**************************|   Open and close the Courier   |******************************
        //********************************************************************************************
        public Boolean Open(CultureInfo oCulture = null) {
            // Opens the Courier under InterfaceMutex, waiting up to one second, and on success
            // marks the device connected. It cannot use InterfaceFrame, because that refuses to
            // work before IsConnected is true. A mutex timeout returns false without any report. A
            // null culture falls back to the current UI culture.
            Boolean bResult = false;
            if (InterfaceMutex.WaitOne(1000)) {
                try {
                    if (!Courier.IsOpen) {
                        // The worker starts only while the port is still closed. Its idle check
                        // stops it again after about 50 ms without events.
                        EnableWorkEvent = true;
                    }
                    if (oCulture == null) {
                        oCulture = Thread.CurrentThread.CurrentUICulture;
                    }
                    bResult = Courier.Open(oCulture);
                    if (bResult) {
                        SetConnection(true);
                    }
                }
                catch (Exception oException) {
                    DeviceError(oException);
                }
                finally {
                    InterfaceMutex.ReleaseMutex();
                }
            }
            return bResult;
        }
        /// <summary>
        /// Runs Open on a new thread and returns at once. The outcome is only visible through
        /// IsConnected, which raises a notification when it changes, and through IsOpen.
        /// </summary>
        public void OpenAsync(CultureInfo oCulture) {
            new Thread(() => Open(oCulture)) {
                Name = "OpenAsync",
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            }.Start();
        }

        /// <summary>
        /// Waits without limit for InterfaceMutex, so it blocks while another thread holds it
        /// through LockInterface or a long device call. Without force, Courier.Close may leave the
        /// port open. The worker is stopped only if the port did close, or always when forced.
        /// IsConnected is not changed here.
        /// </summary>
        public Boolean Close(Boolean bForce = false) {
            Boolean bResult = false;
            if (InterfaceMutex.WaitOne()) {
                try {
                    if (Courier != null) {
                        Courier.Close(bForce);
                        if (!Courier.IsOpen) {
                            EnableWorkEvent = false;
                        }
                    }
                    if (bForce) {
                        EnableWorkEvent = false;
                    }
                    bResult = true;
                }
                catch (Exception oException) {
                    DeviceError(oException);
                }
                finally {
                    InterfaceMutex.ReleaseMutex();
                }
            }
            return bResult;
        }
        /// <summary>
        /// Keeps the device's flag and the Courier's flag equal. PropertyChanged is raised only
        /// when the device's own flag actually changes.
        /// </summary>
        public void SetConnection(Boolean bIsConnected) {
            if (IsConnected != bIsConnected) {
                mIsConnected = bIsConnected;
                NotifyPropertyChanged("IsConnected");
            }
            if (Courier.IsConnected != bIsConnected) {
                Courier.IsConnected = bIsConnected;
            }
        }

        /// <summary>
        /// Clears every cache, including long-term logs, binary files and direct pages. Unlike
        /// Invalidate, each read flag is reset before its data, so a handler reacting to the flag
        /// change still sees the old data.
        /// </summary>
        public void ResetDeviceCache() {
            IsStatusFlagesRead = false;
            StatusFlage = StatusFlages.Empty;
            IsMemoryInfoRead = false;
            MemoryInfo = null;
            IsStringInfosRead = false;
            StringInfos = new StringGroups();
            IsValueInfosRead = false;
            ValueInfos = new ValueInfos();
            IsRecordsRead = false;
            Records = new RecordList();
            IsStatisticsRead = false;
            Statistics = new StatisticList();
            IsLongTermLogsRead = false;
            LongTermLogs = new LongTermLogList();
            IsFilesRead = false;
            BinFiles = new BinFileList();
            IsSettingInfoRead = false;
            SettingInfo = SettingInfo.Empty;
            IsSettingsRead = false;
            Settings = new SettingList(null);
            IsDirectGroupsRead = false;
            DirectGroups = new DirectGroupList();
        }


        //*****************************************************************************************
        //*****************************************************************************************
        //****************************|   Kommunication system area   |**************************
        //*****************************************************************************************
        //*****************************************************************************************
        public enum Modes {
            /// <summary>
            /// Modes handed to Courier.SYSSetMode. Undefined is the starting value of the Mode
            /// property.
            /// </summary>
            Service = 0,
            Config = 1,
            Upload = 2,
            Record = 3,
            Bolo = 4,
            Control = 5,
            ProgTest = 6,
            Undefined = -1
        }

        /// <summary>
        /// Silent is passed to Courier.CFGSetValue by SetStatusFlags and by the settings import.
        /// Ordinary writes use Empty.
        /// </summary>
        [Flags]
        public enum SetValueFlags : byte {
            Empty = 0,
            Silent = 1
        }

        /// <summary>
        /// Switches the device mode. After a successful switch it sleeps one second while still
        /// holding InterfaceMutex, so device calls from other threads time out during that second.
        /// </summary>
        public Boolean SetMode(Modes eMode) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                if (Courier.SYSSetMode(eMode)) {
                    Thread.Sleep(1000);
                    bResult = true;
                }
            });
            return bResult;
        }

        /// <summary>
        /// GetCulture runs nested on the same thread inside the frame. The culture is sent only
        /// when exactly one side is null or the LCIDs differ, and both null means nothing to do.
        /// After sending, all caches are invalidated so later Get calls read them again. Returns
        /// true only when the culture was sent.
        /// </summary>
        public Boolean SetCulture(CultureInfo oCulture) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                CultureInfo oDeviceCulture = GetCulture();
                if ((oDeviceCulture != null) || (oCulture != null)) {
                    if ((oDeviceCulture == null) || (oCulture == null)
                       || (oDeviceCulture.LCID != oCulture.LCID)) {
                        Courier.SetCulture(oCulture);
                        Invalidate();
                        bResult = true;
                    }
                }
            });
            return bResult;
        }

        /// <summary>
        /// Null when the frame could not run or the Courier returned no culture.
        /// </summary>
        public CultureInfo GetCulture() {
            CultureInfo oCulture = null;
            InterfaceFrame(() => {
                oCulture = Courier.GetCulture();
            });
            return oCulture;
        }

        /// <summary>
        /// Bit flags combined with | and removed with &amp; ~. HighWordValide is the top bit, and
        /// All sets every bit.
        /// </summary>
        [Flags]
        public enum StatusFlages : uint {
            Empty = 0x00000000,
            ConfigWritten = 0x00000001,
            SetupComplete = 0x00000002,
            IsSwitzerland = 0x00010000,
            HighWordValide= 0x80000000,
            All = 0xFFFFFFFF
        }

        /// <summary>
        /// Converts milliseconds to a TimeSpan for the overload below.
        /// </summary>
        public Boolean LockInterface(int nMillisecond) {
            return LockInterface(TimeSpan.FromMilliseconds(nMillisecond));
        }

        /// <summary>
        /// Takes InterfaceMutex for exclusive use by the calling thread. Each true result must be
        /// paired with ReleaseInterface on the same thread, because ReleaseMutex throws
        /// ApplicationException on a thread that does not own the mutex. While it is held,
        /// InterfaceFrame calls from other threads fail after 100 ms, but calls on the owning
        /// thread still run.
        /// </summary>
        public Boolean LockInterface(TimeSpan oTimeOut) {
            Trace?.AddInformation(String.Format("InterfaceMutex für exklusive Verarbeitung holen"), 0, 1);
            return InterfaceMutex.WaitOne(oTimeOut);
        }
        public void ReleaseInterface() {
            InterfaceMutex.ReleaseMutex();
            Trace?.AddInformation(String.Format("Exklusive Verarbeitung beendet"), -1);
        }

        /// <summary>
        /// Hands a freshly enumerated carrier to the Courier. If the Courier is open, the new
        /// carrier is opened before it replaces the port. Errors are reported, not thrown.
        /// </summary>
        public void LookOverCarrier(ICarrier iCarrier) {
            try {
                if (Courier.IsOpen) {
                    iCarrier.Open(); 
                }
                Courier.Port = iCarrier;
            }
            catch (Exception oException) {
                DeviceError(oException);
            }
        }

        /// <summary>
        /// Reads the CRC from the device and stores it on the setting; _ImportSettings later
        /// compares the device CRC against this stored value. Null is stored if the frame could not
        /// run.
        /// </summary>
        public uint? GetCrc(Setting oSetting) {
            oSetting.CRC = GetCrc(oSetting.Handle);
            return oSetting.CRC;
        }
        internal uint? GetCrc(uint nHandle) {
            uint? dwResult = null;
            InterfaceFrame(() => {
                dwResult = Courier.CFGGetCrc(nHandle);
            });
            return dwResult;
        }
        public uint? GetCrc(Property oProperty) {
            oProperty.CRC = GetCrc(oProperty.Handle);
            return oProperty.CRC;
        }

        /// <summary>
        /// Sends raw control bytes and returns the raw reply. Returns null when the frame did not
        /// run or the action threw.
        /// </summary>
        public byte[] SendControlCommand(byte[] aCtrlCommand) {
            byte[] aResult = null;
            InterfaceFrame(() => {
                aResult = Courier.SYSWriteControlCommand(aCtrlCommand);
            });
            return aResult;
        }

        //*****************************************************************************************
        //****************************|   Read device status   |**************************
        //*****************************************************************************************
        public StatusFlages GetStatusFlags() {
            // The Get/Read pair used throughout: the cached StatusFlage is returned unless
            // AlwaysRead is set or nothing was read yet, in which case the flags are read and
            // cached.
            return (IsAlwaysRead || (!IsStatusFlagesRead)) ?
                            ReadStatusFlags(true) : StatusFlage;
        }
        public StatusFlages ReadStatusFlags(Boolean bInToDeviceCache = true) {
            StatusFlages oResult = StatusFlages.Empty;

            // The status word is read through a temporary UInt32 property with the fixed
            // StatusFlagesHandle, not through a cached property. A null Value yields Empty.
            InterfaceFrame(() => {
                Property oFlags = new Property {
                    Handle = StatusFlagesHandle,
                    DataType = Property.DataTypes.UInt32
                };
                Courier.CFGGetValue(oFlags);
                oResult = (StatusFlages)(oFlags.Value ?? StatusFlages.Empty);
                if (bInToDeviceCache) {
                    StatusFlage = oResult;
                    IsStatusFlagesRead = true;
                }
            });
            return oResult;
        }
        public StatusFlages SetStatusFlags(StatusFlages eAdd = StatusFlages.Empty, StatusFlages eRemove = StatusFlages.Empty) {
            // New flags = (current & ~eRemove) | eAdd, using the cached or freshly read current
            // value. Example: current ConfigWritten | SetupComplete (0x3), eAdd IsSwitzerland,
            // eRemove ConfigWritten gives 0x3 & ~0x1 = 0x2, then 0x2 | 0x10000 = 0x10002.
            StatusFlages eNewFlages = (StatusFlages)((uint)(GetStatusFlags()) & ~(uint)eRemove) | eAdd;
            InterfaceFrame(() => {
                Property oFlags = new Property {
                    Handle = StatusFlagesHandle,
                    DataType = Property.DataTypes.UInt32,
                    Value = eNewFlages
                };
                // Written silently. The cache takes whatever Value holds after the write. If the
                // frame does not run, the method returns the unchanged cached flags.
                Courier.CFGSetValue(oFlags, SetValueFlags.Silent);
                StatusFlage = (StatusFlages)(oFlags.Value ?? StatusFlages.Empty);
                IsStatusFlagesRead = true;
            });
            return StatusFlage;
        }

        /// <summary>
        /// With bNotifyErrors false, a failing call does not reach OnDeviceError and only the false
        /// result shows the failure.
        /// </summary>
        public Boolean SetDongleID(uint nDongleID, Boolean bNotifyErrors = true) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                Courier.SYSSetDongleID(nDongleID);
                bResult = true;
            }, bNotifyErrors);
            return bResult;
        }

        public Boolean WriteExtendedData(byte[] aHeader, byte[] aData) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.EXTWriteExtendedData(aHeader, aData);
            });
            return bResult;

        }

        //*****************************************************************************************
        //****************************|   Value information    |********************************
        //*****************************************************************************************
        public ValueInfos GetValueInfos() {
            return (IsAlwaysRead || (!IsValueInfosRead)) ?
                            ReadValueInfos() : ValueInfos;
        }
        public ValueInfos ReadValueInfos(Boolean bInToDeviceCache = true) {
            ValueInfos oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.SYSGetInfo();
                if (bInToDeviceCache) {
                    ValueInfos = oResult;
                    // IsValueInfosRead becomes true only for a non-empty answer, so an empty list
                    // is fetched again on every Get.
                    IsValueInfosRead = ValueInfos.Count > 0;
                }
            });
            return oResult;
        }

        //*****************************************************************************************
        //****************************|   String information   |********************************
        //*****************************************************************************************
        public StringGroups GetStringGroups() {
            return (IsAlwaysRead || (!IsStringInfosRead)) ?
                            ReadStringGroups() : StringInfos;
        }
        public StringGroups ReadStringGroups(Boolean bInToDeviceCache = true) {
            StringGroups oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.SYSGetInfoGroups();
                if (bInToDeviceCache) {
                    StringInfos = oResult;
                    // As with value infos, an empty string group list does not count as read.
                    IsStringInfosRead = StringInfos.Count > 0;
                }
            });
            return oResult;
        }

        //*****************************************************************************************
        //******************************|   memory informations    |*******************************
        //*****************************************************************************************
        public MemoryInfo GetMemoryInfos() {
            return (IsAlwaysRead || (!IsMemoryInfoRead)) ?
                            ReadMemoryInfos() : MemoryInfo;
        }
        public MemoryInfo ReadMemoryInfos(Boolean bInToDeviceCache = true) {
            MemoryInfo oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.MEMGetMemoryInfo();
                if (bInToDeviceCache) {
                    MemoryInfo = oResult;
                    IsMemoryInfoRead = MemoryInfo != null;
                }
            });
            return oResult;
        }

        /// <summary>
        /// Erases without a password by passing null to the Courier.
        /// </summary>
        public Boolean EraseData(Memory.ContentTypes eContentType) {
            return EraseData(eContentType, null);
        }
        /// <summary>
        /// Erases, then refreshes memory info, records and statistics inside the same mutex hold,
        /// so the caches reflect the erased memory before other threads can call in.
        /// </summary>
        public Boolean EraseData(Memory.ContentTypes eContentType, String szPassword) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                Courier.MEMErase(eContentType, szPassword);
                ReadMemoryInfos();
                ReadRecordInfos();
                ReadStatisticInfos();
                bResult = true;
            });
            return bResult;
        }

        /// <summary>
        /// Runs the same refresh sequence as EraseData after formatting.
        /// </summary>
        public Boolean FormatMemory() {
            Boolean bResult = false;
            InterfaceFrame(() => {
                Courier.MEMFormat();
                ReadMemoryInfos();
                ReadRecordInfos();
                ReadStatisticInfos();
                bResult = true;
            });
            return bResult;
        }

        //*****************************************************************************************
        //****************************|   Memory normal data    |***********************
        //*****************************************************************************************
        public RecordList GetRecordInfos() {
            return (IsAlwaysRead || (!IsRecordsRead)) ?
                            ReadRecordInfos() : Records;
        }
        /// <summary>
        /// Reads the memory info first, into the cache only when bInToDeviceCache is set, then
        /// collects the record infos of each memory by byte index. Example: MemoryCount 3 queries
        /// indexes 0, 1 and 2. If the memory info is null, the lifted comparison is false and the
        /// list stays empty. New records are merged into Records.
        /// </summary>
        public RecordList ReadRecordInfos(Boolean bInToDeviceCache = true) {
            RecordList oResult = new RecordList();
            InterfaceFrame(() => {
                var oMemoryInfos = ReadMemoryInfos(bInToDeviceCache);
                oResult = new RecordList();
                for (byte nIndex = 0; nIndex < oMemoryInfos?.MemoryCount; nIndex++) {
                    oResult.AddRange(Courier.MEMGetRecordInfos(nIndex));
                }
                if (bInToDeviceCache) {
                    Records.Merge(oResult);
                    IsRecordsRead = true;
                }
            });
            return oResult;
        }

        /// <summary>
        /// Fills the given record's data through the Courier. Returns the Courier's result, or
        /// false when the frame did not run.
        /// </summary>
        public Boolean ReadRecordData(Record oRecord) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.MEMGetRecordData(oRecord);
            });
            return bResult;
        }

        //*****************************************************************************************
        //**************************|   Memory normal data with marker   |***********************
        //*****************************************************************************************
        public void SetRecordsNotified() {
            InterfaceFrame(() => {
                Courier.MEMSetRecordsNotified();
            });
        }

        public void SetRecordsDown() {
            InterfaceFrame(() => {
                Courier.MEMSetRecordsDown();
            });
        }

        //*****************************************************************************************
        //****************************|   Memory statistic data    |*******************************
        //*****************************************************************************************
        public StatisticList GetStatisticInfos() {
            return (IsAlwaysRead || (!IsStatisticsRead)) ?
                            ReadStatisticInfos() : Statistics;
        }
        public StatisticList ReadStatisticInfos(Boolean bInToDeviceCache = true) {
            StatisticList oResult = new StatisticList();
            InterfaceFrame(() => {
                oResult = Courier.MEMGetStatisticInfos();
                if (bInToDeviceCache) {
                    Statistics.Merge(oResult);
                    IsStatisticsRead = true;
                }
            });
            return oResult;
        }
        public Boolean ReadStatisticData(Statistic oStatistic) {
            Boolean bResult = false;
            InterfaceFrame(() => { 
                bResult = Courier.MEMGetStatisticData(oStatistic);
            });
            return bResult;
        }

        //*****************************************************************************************
        //******************************|   Memory long term logs    |*****************************
        //*****************************************************************************************
        public LongTermLogList GetLongTermLogInfos() {
            // Unlike most Get methods, this one ignores AlwaysRead. GetFileInfos and
            // GetDirectPages behave the same way.
            return (!IsLongTermLogsRead) ? ReadLongTermLogInfos() : LongTermLogs;
        }
        public LongTermLogList ReadLongTermLogInfos(Boolean bInToDeviceCache = true) {
            LongTermLogList oResult = new LongTermLogList();
            InterfaceFrame(() => {
                oResult = Courier.MEMGetLongTermLogInfos();
                if (bInToDeviceCache) {
                    LongTermLogs.Merge(oResult);
                    IsLongTermLogsRead = true;
                }
            });
            return oResult;
        }
        public Boolean ReadLongTermLogData(LongTermLog oLongTermLog) {
            Boolean bResult = false;
            InterfaceFrame(() => { 
                bResult = Courier.MEMGetLongTermLogData(oLongTermLog);
            });
            return bResult;
        }

        //*****************************************************************************************
        //*****************************************************************************************
        //******************************|   Binary file functions    |*****************************
        //*****************************************************************************************
        //*****************************************************************************************
        public BinFileList GetFileInfos() {
            return (!IsFilesRead) ? ReadFileInfos() : BinFiles;
        }
        public BinFileList ReadFileInfos(Boolean bInToDeviceCache = true) {
            BinFileList oResult = new BinFileList();
            InterfaceFrame(() => {
                oResult = Courier.BINGetFileInfos();
                // A null answer leaves the cached BinFiles and its read flag untouched. A non-null
                // answer replaces the list.
                if ((bInToDeviceCache) && (oResult != null)) {
                    BinFiles = oResult;
                    IsFilesRead = true;
                }
            });
            return oResult;
        }
        public Boolean ReadFileData(BinFile oBinFile) {
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.BINGetFileData(oBinFile);
            });
            return bResult;
        }

        /// <summary>
        /// Splits the file into its info block and raw data and sends both in one call.
        /// </summary>
        public Boolean AddFile(BinFile oBinFile) {
            return AddFile(oBinFile.GetFileInfo(), oBinFile.RawData);
        }
        public Boolean AddFile(byte[] aFileInfo, byte[] aFileData) {
            Boolean bResult = false;
            InterfaceFrame(() => { 
                bResult = Courier.BINAddFile(aFileInfo, aFileData);
            });
            return bResult;
        }

        public void DelFile(uint nHandle) {
            InterfaceFrame(() => {
                Courier.BINDelFile(nHandle);
            });
        }


        //*****************************************************************************************
        //*****************************************************************************************
        //**************************|   Configuration infos functions    |************************
        //*****************************************************************************************
        //*****************************************************************************************
        public Boolean WriteConfigPersistent() {
            // WriteConfigPersistent, ReadPersistentConfig and SetDefaultConfig each return the
            // Courier's own result, or false if the frame does not run.
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.CFGToStatic();
            });
            return bResult;
        }

        public Boolean ReadPersistentConfig() {
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.CFGFromStatic();
            });
            return bResult;
        }

        public Boolean SetDefaultConfig() {
            Boolean bResult = false;
            InterfaceFrame(() => {
                bResult = Courier.CFGFromDefault();
            });
            return bResult;
        }

        public DirectGroupList GetDirectPages() {
            return (!IsDirectGroupsRead) ? ReadDirectPages() : DirectGroups;
        }

        /// <summary>
        /// After the groups are fetched, any page without a title takes the title of the folder
        /// with the same handle. GetSetting may read the folder list from the device to find it,
        /// nested in this frame. Pages whose folder stays unknown keep their missing title.
        /// </summary>
        public DirectGroupList ReadDirectPages(Boolean bInToDeviceCache = true) {
            DirectGroupList oResult = new DirectGroupList();
            InterfaceFrame(() => {
                oResult = Courier.CFGGetDirectGroups();
                foreach (DirectGroup oGroup in oResult) {
                    foreach (DirectPage oDirectPage in oGroup.Pages) {
                        if ((oDirectPage.Title == null) || (oDirectPage.Title.Length <= 0)) {
                            Setting oSetting = GetSetting(oDirectPage.Handle, false, false);
                            if (oSetting != null) {
                                oDirectPage.Title = oSetting.Title;
                            }
                        }
                    }
                }
                if (bInToDeviceCache) {
                    DirectGroups = oResult;
                    IsDirectGroupsRead = true;
                }
            });
            return oResult;
        }

        public SettingInfo GetSettingInfo(Boolean bNotifyErrors = true) {
            return (IsAlwaysRead || (!IsSettingInfoRead)) ?
                            ReadSettingInfo(true, bNotifyErrors) : SettingInfo;
        }
        /// <summary>
        /// bNotifyErrors is passed on to InterfaceFrame, so a caller probing the device can
        /// suppress error reports. Returns null when the frame did not run.
        /// </summary>
        public SettingInfo ReadSettingInfo(Boolean bInToDeviceCache = true, Boolean bNotifyErrors = true) {
            SettingInfo oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.CFGGetInfo();
                if (bInToDeviceCache) {
                    SettingInfo = oResult;
                    IsSettingInfoRead = true;
                }
            }, bNotifyErrors);
            return oResult;
        }


        //*****************************************************************************************
        //*****************************************************************************************
        //************************|   Configuration setting functions    |*************************
        //*****************************************************************************************
        //*****************************************************************************************
        public Setting GetSetting(uint nHandle, Boolean bIncProperties, Boolean bIncValues) {
            // Looks in the cache first. A found folder gets its properties loaded only if
            // bIncProperties is set, and its values only if bIncValues is set as well, so values
            // are never loaded without properties. A miss falls back to ReadSetting.
            foreach (Setting oSetting in Settings) {
                if (oSetting.Handle == nHandle) {
                    if (bIncProperties) {
                        GetProperties(oSetting);
                        if (bIncValues) {
                            GetValues(oSetting);
                        }
                    }
                    return oSetting;
                }
            }
            return ReadSetting(nHandle, bIncProperties, bIncValues);
        }
        /// <summary>
        /// Re-reads the whole folder list from the device, merges it into Settings, and searches
        /// the cache again. ReadProperties and ReadValues then read from the device
        /// unconditionally, unlike the Get variants. Returns null if the handle is still not found.
        /// </summary>
        public Setting ReadSetting(uint nHandle, Boolean bIncProperties, Boolean bIncValues) {
            Setting oResult = null;
            InterfaceFrame(() => {
                ReadSettingList();
                foreach (Setting oSetting in Settings) {
                    if (oSetting.Handle == nHandle) {
                        if (bIncProperties) {
                            ReadProperties(oSetting);
                            if (bIncValues) {
                                ReadValues(oSetting);
                            }
                        }
                        oResult = oSetting;
                        break;
                    }
                }                
            });
            return oResult;
        }
        /// <summary>
        /// Reads one folder description by its RequestIndex and returns it as a new object without
        /// touching the cache. WorkEventMain copies its fields into the cached folder.
        /// </summary>
        public Setting ReadSetting(Setting oSetting) {
            Setting oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.CFGGetConfigFolder(oSetting.RequestIndex);
            });
            return oResult;
        }
        /// <summary>
        /// Returns the root of a tree, built from the device answer when reading and from the
        /// cached list otherwise.
        /// </summary>
        public Setting GetSettings() {
            return (IsAlwaysRead || (!IsSettingsRead)) ?
                                ReadSettings() : Setting.ListToTree(Settings);
        }
        public Setting ReadSettings(Boolean bInToDeviceCache = true) {
            return Setting.ListToTree(ReadSettingList(bInToDeviceCache));
        }
        /// <summary>
        /// Merges the device's folder list into Settings but returns the device answer itself, not
        /// the merged cache.
        /// </summary>
        public SettingList ReadSettingList(Boolean bInToDeviceCache = true) {
            SettingList oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.CFGGetConfigFolders();
                if (bInToDeviceCache) {
                    Settings.Merge(oResult);
                    IsSettingsRead = true;
                }
            });
            return oResult;
        }

        /// <summary>
        /// Writes a folder tree back to the device after checking CRCs. While bCrcIsOk is false,
        /// each folder and property that supports a CRC is compared with the device's current CRC.
        /// A mismatch throws InvalidDataException, which ends the whole import through
        /// InterfaceFrame with earlier writes already done. A match sets the flag for everything
        /// below, so deeper items are not checked again.
        /// </summary>
        private void _ImportSettings(Setting oSetting, Boolean bCrcIsOk) {
            uint? dwCrc;
            if ((!bCrcIsOk) && (oSetting.IsCrcPossible)) {
                dwCrc = GetCrc(oSetting.Handle);
                bCrcIsOk = (dwCrc == oSetting.CRC);
            }
            if ((!bCrcIsOk) && (oSetting.IsCrcPossible)) {
                throw new InvalidDataException(String.Format(Strings.DeviceError.SettingImport, oSetting.Title));
            }
            foreach (Setting oSub in oSetting.SubFolder) {
                _ImportSettings(oSub, bCrcIsOk);
            }
            // Subfolders are imported before this folder's own properties, and write-only
            // properties are not imported. Properties without CRC support under a folder that had
            // no CRC to check are skipped, not written.
            foreach (Property oProperty in oSetting.Properties) {
                if (!oProperty.IsWriteOnly) {
                    Boolean bInnerCrcIsOk = bCrcIsOk;
                    if ((!bInnerCrcIsOk) && (oProperty.IsCrcPossible)) {
                        dwCrc = GetCrc(oProperty.Handle);
                        bInnerCrcIsOk = (dwCrc == oProperty.CRC);
                    }
                    if ((!bInnerCrcIsOk) && (oProperty.IsCrcPossible)) {
                        throw new InvalidDataException(String.Format(Strings.DeviceError.PropertyImport, oProperty.Title));
                    }
                    if (bInnerCrcIsOk) {
                        // Written silently. WriteValue nests another InterfaceFrame on the same
                        // thread and skips read-only or invalid properties.
                        WriteValue(oProperty, SetValueFlags.Silent);
                    }
                }
            }
        }

        /// <summary>
        /// bIgnoreCrc true is passed as bCrcIsOk and skips every CRC comparison. Returns false if
        /// any folder or property fails the check.
        /// </summary>
        public Boolean ImportSettings(Setting oSetting, Boolean bIgnoreCrc) {
            return InterfaceFrame(() => {
                _ImportSettings(oSetting, bIgnoreCrc);
            });
        }
        /// <summary>
        /// Imports each listed folder in turn under one mutex hold. A CRC failure in one folder
        /// stops the remaining ones.
        /// </summary>
        public Boolean ImportSettings(SettingList oSettings, Boolean bIgnoreCrc) {
            return InterfaceFrame(() => {
                foreach (Setting oSetting in oSettings) {
                    _ImportSettings(oSetting, bIgnoreCrc);
                }
            });
        }
        /// <summary>
        /// Only a file carrier carries a Setup. For other carriers, or when the frame does not run,
        /// the result is null.
        /// </summary>
        public Setup GetSetup() {
            Setup oResult = null;
            InterfaceFrame(() => {
                if (Courier?.Port is FileCarrier oFilePort) {
                    oResult = oFilePort.Setup;
                }
            });
            return oResult;
        }

        /// <summary>
        /// Builds the property list for one setup page. It first makes sure the folder list is
        /// loaded, then fetches the property for each property line, reading it from the device if
        /// it is not cached, and its value if not yet read. When bInsertFreeText is set, free-text
        /// lines become read-only Utf8 info-text properties. Other line types are ignored.
        /// </summary>
        public PropertyList GetProperties(SetupPage oSetupPage, Boolean bInsertFreeText) {
            GetSettings();
            PropertyList aList = new PropertyList();
            foreach (ISetupLine oLine in oSetupPage) {
                switch (oLine.Type) {
                    case LineTypes.Property:
                        Property oProperty = GetProperty(((PropertyLine)oLine).Handle, false, true);
                        if (oProperty != null) {
                            GetValue(oProperty, false);
                            aList.Add(oProperty);
                        }
                        break;
                    case LineTypes.FreeText:
                        if (bInsertFreeText) {
                            Property oNewProp = new Property {
                                DataType = Property.DataTypes.Utf8,
                                EditType = Property.EditTypes.InfoText,
                                ViewType = Property.ViewTypes.Utf8,
                                IsReadOnly = true,
                                IsNotRead = false,
                                Right = 0xFFFF,
                                Title = ((FreeTextLine)oLine).Text
                            };
                            if (oNewProp != null) {
                                aList.Add(oNewProp);
                            }
                        }
                        break;
                }
            }
            return aList;
        }

        /// <summary>
        /// Reads one property description by handle. The result is not stored in any folder here.
        /// </summary>
        public Property ReadProperty(uint nHandle, Boolean bNotifyErrors = true) {
            Property oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.CFGGetProperty(nHandle);
            }, bNotifyErrors);
            return oResult;
        }
        /// <summary>
        /// Re-reads a cached property by its parent and RequestIndex and puts the new instance into
        /// the old one's slot in the parent's list, so afterwards the list holds the returned
        /// object.
        /// </summary>
        public Property ReadProperty(Property oProperty) {
            Property oResult = null;
            InterfaceFrame(() => {
                oResult = Courier.CFGGetProperty(oProperty.Parent, oProperty.RequestIndex);
                Setting oSetting = oProperty.Parent;
                if (oSetting != null) {
                    int nIndex = oSetting.Properties.IndexOf(oProperty);
                    if (nIndex >= 0) {
                        oSetting.Properties.Set(nIndex, oResult);
                    }
                }
            });
            return oResult;
        }

        /// <summary>
        /// Properties are loaded only once per folder. Later calls return the cached list until
        /// IsPropertiesRead is cleared, for example when a DirectoryChange event copies that flag
        /// from a fresh read.
        /// </summary>
        public PropertyList GetProperties(Setting oSetting) {
            return (!oSetting.IsPropertiesRead) ? ReadProperties(oSetting) : oSetting.Properties;
        }
        /// <summary>
        /// Merges the device's property list into the folder's existing list and marks it read.
        /// Returns the folder's list even when the frame did not run.
        /// </summary>
        public PropertyList ReadProperties(Setting oSetting) {
            InterfaceFrame(() => {
                oSetting.Properties.Merge(Courier.CFGGetProperties(oSetting));
                oSetting.IsPropertiesRead = true;
            });
            return oSetting.Properties;
        }

        public Boolean SendButtonClick(Property oProperty) {
            return InterfaceFrame(() => {
                Courier.CFGBtnClick(oProperty);
            });
        }
        /// <summary>
        /// Reads from the device only when the value is marked unread and the property is not
        /// write-only. Otherwise it returns the cached value, raw or formatted.
        /// </summary>
        public Object GetValue(Property oProperty, Boolean bUnformatted = false) {
            if (oProperty.IsNotRead && !oProperty.IsWriteOnly) {
                return ReadValue(oProperty, bUnformatted);
            }
            return (bUnformatted) ? oProperty.ValueUnformatted : oProperty.Value;
        }
        /// <summary>
        /// Write-only properties are marked read without a device call. For the others, IsNotRead
        /// reflects whether CFGGetValue succeeded. If the frame does not run, the flag and the
        /// cached value stay unchanged and the cached value is returned.
        /// </summary>
        public Object ReadValue(Property oProperty, Boolean bUnformatted = false, Boolean bNotifyErrors = true) {
            InterfaceFrame(() => {
                oProperty.IsNotRead = !oProperty.IsWriteOnly;
                if (!oProperty.IsWriteOnly) {
                    oProperty.IsNotRead = !Courier.CFGGetValue(oProperty);
                }
            }, bNotifyErrors);
            return (bUnformatted) ? oProperty?.ValueUnformatted : oProperty?.Value;
        }
        /// <summary>
        /// IsNotRead is set before the write and cleared only after CFGSetValue returns. If the
        /// write throws, the property stays marked unread and the next GetValue reads the device's
        /// actual value. Read-only and invalid properties are not written, and the returned Value
        /// is the cached one.
        /// </summary>
        public Object WriteValue(Property oProperty, SetValueFlags eFlags = SetValueFlags.Empty) {
            InterfaceFrame(() => {
                if (!oProperty.IsReadOnly && !oProperty.IsInvalid) {
                    oProperty.IsNotRead = true;
                    Courier.CFGSetValue(oProperty, eFlags);
                    oProperty.IsNotRead = false;
                }
            });
            return oProperty.Value;
        }

        /// <summary>
        /// Starts from IsPropertiesRead and clears the flag at the first unread property. Values
        /// are read when the folder's properties were never loaded or when any property is unread;
        /// a folder whose properties are all read is left alone. Example: properties loaded and the
        /// second of three unread, so the loop stops there and ReadValues runs.
        /// </summary>
        public void GetValues(Setting oSetting) {
            Boolean bInvalidValue = oSetting.IsPropertiesRead;
            foreach (Property oProperty in oSetting.Properties) {
                if (oProperty.IsNotRead) {
                    bInvalidValue = false;
                }
                if (!bInvalidValue) {
                    break;
                }
            }
            if (!bInvalidValue) {
                ReadValues(oSetting);
            }
        }
        /// <summary>
        /// Loads the folder's properties if needed, in a nested frame, then reads every value
        /// unless the folder is write-only. Each property's IsNotRead is set from the success of
        /// its own read.
        /// </summary>
        public Boolean ReadValues(Setting oSetting) {
            return InterfaceFrame(() => {
                GetProperties(oSetting);
                if (!oSetting.IsWriteOnly) {
                    foreach (Property oProperty in oSetting.Properties) {
                        oProperty.IsNotRead = !Courier.CFGGetValue(oProperty);
                    }
                }
            });
        }
        /// <summary>
        /// Does the same as the single-folder overload for each folder, all under one mutex hold.
        /// </summary>
        public Boolean ReadValues(SettingList oSettings) {
            return InterfaceFrame(() => {
                foreach (Setting oSetting in oSettings) {
                    GetProperties(oSetting);
                    if (!oSetting.IsWriteOnly) {
                        foreach (Property oProperty in oSetting.Properties) {
                            oProperty.IsNotRead = !Courier.CFGGetValue(oProperty);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Skips read-only folders entirely. Within a folder it writes only properties that
        /// changed, are not write-only and are not invalid, with IsNotRead bracketing each write as
        /// in WriteValue.
        /// </summary>
        public Boolean WriteValues(Setting oSetting) {
            return InterfaceFrame(() => {
                if (!oSetting.IsReadOnly) {
                    foreach (Property oProperty in oSetting.Properties) {
                        if ((!oProperty.IsWriteOnly) && (oProperty.IsChanged) && (!oProperty.IsInvalid)) {
                            oProperty.IsNotRead = true;
                            Courier.CFGSetValue(oProperty);
                            oProperty.IsNotRead = false;
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Fixed handle of the status flag word used by ReadStatusFlags and SetStatusFlags. It is
        /// not looked up in the setting info.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static uint StatusFlagesHandle = 0xFE010001;
    }
}
