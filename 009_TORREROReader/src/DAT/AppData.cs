/*
 * Holds the application state that the window binds to: the open UdsDevice, the group and record
 * collections, the working directories, the reviser name and the three dongle permissions.
 * Property setters raise PropertyChanged through NotifyPropertyChanged, which moves the call onto
 * NotifyDispatcher's thread when one is set. The Can* properties ask the device for its status
 * flags on every read and pick the permission that decides the answer. RefreshRights reads the
 * permissions on a background thread, picks a dongle serial and starts a 500 ms timer that writes
 * it to the device until the device reports it back. RefreshDevice re-binds the device to its USB
 * carrier by serial number.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using RalleRex;
using RalleRex.Data;
using static RalleRex.Data.Handles;
using RalleRex.Carrier;
using MelneZa;
using TORREROReader.Properties;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace TORREROReader.DAT
{
	/// <summary>Application Main Data Structure</summary>
	public class AppData : INotifyPropertyChanged
	{
		/// <summary>just a background dispatcher</summary>
		public Dispatcher NotifyDispatcher;

		#region members

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UdsDevice mDevice;

		/// <summary>
		/// Replacing this collection through the Groups setter raises no PropertyChanged, so
		/// bindings only see changes made inside the collection; the same holds for mRecords.
		/// </summary>
		private ObservableCollection<GroupWrapper> mGroups = new ObservableCollection<GroupWrapper>();

		/// <summary>
		/// Starts true, but IsDeviceValid still reports false while Device is null.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsDeviceValid = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mPriFileDirectory = "";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mBackupDirectory = "";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mNameOfReviser = "";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDs[] mFixInfos;

		/// <summary>
		/// The three permissions are filled by ReadPermission on RefreshRights' background thread
		/// and are read by the Can* properties and for the dongle serial.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8003 = new Permission(8003, "8003");

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8030 = new Permission(8030, "8030");

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8031 = new Permission(8031, "8031");

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DirectPageList mDirectPages = new DirectPageList();

		private ObservableCollection<RecordWrapper> mRecords = new ObservableCollection<RecordWrapper>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsDeveloper;
		/// <summary>
		/// NewDongleID is the serial the timer writes to the device. HandleDongleID caches the
		/// device's CurrentDongleID handle once it has been found and is not cleared by
		/// RefreshRights. mSetDongleIDTimer is the timer that runs TimerSetDongleID.
		/// </summary>
		private uint NewDongleID = 0;
		private uint? HandleDongleID = null;
		private System.Threading.Timer mSetDongleIDTimer = null;

		#endregion

		#region events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region constructors

		public AppData()
		{
			// Only IsDeveloper is restored here; the other properties keep their field defaults.
			LoadFromRegistry(AppResources.szRegKeyConfig);
		}

		#endregion

		#region methods

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="szPropertyNames">Description</param>
		public void NotifyPropertyChanged(params string[] szPropertyNames)
		{
			if (PropertyChanged == null) return;

			// With a dispatcher set and the caller on another thread, the same call runs
			// synchronously on the dispatcher thread and this call returns. Without a dispatcher,
			// the events are raised on the calling thread.
			if (null != NotifyDispatcher && !NotifyDispatcher.CheckAccess())
			{
				NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(szPropertyNames)), null);
				return;
			}

			// One event per name, so the IsDeviceValid setter raises two events, one for
			// IsDeviceValid and one for IsDeviceOpen.
			foreach (string szPropertyName in szPropertyNames)
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
		}

		#endregion

		#region properties

		public UdsDevice Device
		{
			get
			{
				return mDevice;
			}
			set
			{
				mDevice = value;
				NotifyPropertyChanged("Device");
			}
		}

		public bool IsDeviceValid
		{
			get
			{
				return (null != Device) && mIsDeviceValid;
			}
			internal set
			{
				mIsDeviceValid = value;
				// IsDeviceOpen is derived from this value, so its listeners are told as well.
				NotifyPropertyChanged("IsDeviceValid", "IsDeviceOpen");
			}
		}

		public bool IsDeviceOpen
		{
			get
			{
				// Short-circuits, so Device.IsOpen is read only when Device is not null.
				return IsDeviceValid && Device.IsOpen;
			}
		}

		public string PriFileDirectory 
		{ 
			get
			{
				return mPriFileDirectory;
			}
			set
			{
				mPriFileDirectory = value;
				NotifyPropertyChanged("PriFileDirectory");
			}
		}

		public string BackupDirectory
		{ 
			get
			{
				return mBackupDirectory;
			}
			set
			{
				mBackupDirectory = value;
				NotifyPropertyChanged("BackupDirectory");
			}
		}

		public string NameOfReviser
		{ 
			get
			{
				return mNameOfReviser;
			}
			set
			{
				mNameOfReviser = value;
				NotifyPropertyChanged("NameOfReviser");
			}
		}

		public IDs[] FixInfos
		{
			get
			{
				return mFixInfos;
			}
			internal set
			{
				mFixInfos = value;
				NotifyPropertyChanged("FixInfos");
			}
		}

		public ObservableCollection<GroupWrapper> Groups
		{
			get
			{
				return mGroups;
			}
			internal set
			{
				mGroups = value;
			}
		}

		public ObservableCollection<RecordWrapper> Records
		{
			get
			{
				return mRecords;
			}
			internal set
			{
				mRecords = value;
			}
		}

		/// <summary>
		/// Each read queries the device. When both IsSwitzerland and HighWordValide are set, the
		/// answer comes from Permission8030; otherwise it comes from Permission8003.
		/// CanEraseStatistics uses the same rule.
		/// </summary>
		public bool CanEraseMemory
		{
			get
			{
				if (!IsDeviceOpen)
					return false;

				UdsDevice.StatusFlages enuStatusFlages = Device.GetStatusFlags();
				if (enuStatusFlages.HasFlag(UdsDevice.StatusFlages.IsSwitzerland) && enuStatusFlages.HasFlag(UdsDevice.StatusFlages.HighWordValide))
					return Permission8030.IsAuthorization;
				else
					return Permission8003.IsAuthorization;
			}
		}

		public bool CanEraseRecords
		{
			get
			{
				if (!IsDeviceOpen)
					return false;

				UdsDevice.StatusFlages enuStatusFlages = Device.GetStatusFlags();
				// Without both flags this is true for any open device; with both, Permission8030
				// decides.
				return ((enuStatusFlages.HasFlag(UdsDevice.StatusFlages.IsSwitzerland)) && (enuStatusFlages.HasFlag(UdsDevice.StatusFlages.HighWordValide))) ? Permission8030.IsAuthorization : true;
			}
		}

		public bool CanEraseStatistics
		{
			get
			{
				if (!IsDeviceOpen)
					return false;

				UdsDevice.StatusFlages enuStatusFlages = Device.GetStatusFlags();
				if (enuStatusFlages.HasFlag(UdsDevice.StatusFlages.IsSwitzerland) && enuStatusFlages.HasFlag(UdsDevice.StatusFlages.HighWordValide))
					return Permission8030.IsAuthorization;
				else
					return Permission8003.IsAuthorization;
			}
		}

		/// <summary>
		/// Needs nothing but an open device.
		/// </summary>
		public bool CanEraseLongTermLog
		{
			get
			{
				if (!IsDeviceOpen)
					return false;

				return true;
			}
		}

		public bool CanRecordsDowngreate
		{
			get
			{
				if (!IsDeviceOpen)
					return false;

				UdsDevice.StatusFlages enuStatusFlages = Device.GetStatusFlags();
				// Without both flags this is false; with both, Permission8031 decides.
				return ((enuStatusFlages.HasFlag(UdsDevice.StatusFlages.IsSwitzerland)) && (enuStatusFlages.HasFlag(UdsDevice.StatusFlages.HighWordValide))) ? Permission8031.IsAuthorization : false;
			}
		}

		public DirectPageList DirectPages
		{
			get { return mDirectPages; }
			internal set { mDirectPages = value; NotifyPropertyChanged("DirectPages"); }
		}

		public bool IsDeveloper 
		{ 
			get
			{
				return mIsDeveloper;
			}
			set
			{
				mIsDeveloper = value;
				NotifyPropertyChanged("IsDeveloper");
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Runs on a thread-pool thread every 500 ms until one of the paths below disposes the
		/// timer.
		/// </summary>
		private void TimerSetDongleID(object state)
		{
			try
			{
				// Without a usable device, the timer stops itself.
				if ((null == Device) || (!IsDeviceValid))
				{
					if (null != mSetDongleIDTimer)
						mSetDongleIDTimer.Dispose();
					mSetDongleIDTimer = null;
					return;
				}

				if (null == HandleDongleID)
				{

					// Finds the handle of IDs.CurrentDongleID in the device's settings. If the
					// device has none, the serial is written once and the timer stops, because the
					// value cannot be read back.
					var oSettingInfo = Device.GetSettingInfo(false);
					HandleDongleID = oSettingInfo.Handles[IDs.CurrentDongleID];
					if (null == HandleDongleID)
					{
						Device.SetDongleID(NewDongleID, false);
						System.Windows.Input.CommandManager.InvalidateRequerySuggested();
						NotifyPropertyChanged("IsDeviceValid", "CanRecordsDowngreate");
						if (null != mSetDongleIDTimer)
							mSetDongleIDTimer.Dispose();
						mSetDongleIDTimer = null;
						return;
					}
				}

				// A null reading leaves the timer running, so the next tick tries again.
				var vDongleID = Device.GetValue(HandleDongleID.Value, false, true);
				if (null == vDongleID)
					return;
				
				// Once the device reports the wanted serial, the timer stops.
				if ((uint)vDongleID == NewDongleID)
				{
					if (null != mSetDongleIDTimer)
						mSetDongleIDTimer.Dispose();
					mSetDongleIDTimer = null;
					return;
				}

				// Writes the serial again and refreshes the command state; the next tick checks
				// whether the write took effect.
				Device.SetDongleID(NewDongleID, false);
				System.Windows.Input.CommandManager.InvalidateRequerySuggested();
				NotifyPropertyChanged("IsDeviceValid", "CanRecordsDowngreate");
			}
			catch (Exception ex)
			{
				// Exceptions are only printed, and the timer keeps firing.
				Console.WriteLine(ex.Message);
			}
		}

		internal void RefreshRights(UIElement oUIElement)
		{
			// If no permission has a serial, 0 is what the timer writes.
			NewDongleID = 0;
			// With a null element, NotifyDispatcher becomes null and events from the timer are
			// raised on pool threads.
			NotifyDispatcher = oUIElement?.Dispatcher;
			// Disposes any earlier timer so that only one writer runs.
			if (null != mSetDongleIDTimer)
				mSetDongleIDTimer.Dispose();
			mSetDongleIDTimer = null;

            new Thread(new ThreadStart(new Action(() =>
			{
				try
				{
					// Reading the dongle happens on a separate named thread, so the caller does
					// not wait for it.
					RightsExaminer oRightsExaminer = new RightsExaminer(new SentinelHlMax());
					oRightsExaminer.ReadPermission(Permission8003);
					oRightsExaminer.ReadPermission(Permission8030);
					oRightsExaminer.ReadPermission(Permission8031);
					// The last permission that has a serial wins: 8031 over 8030 over 8003. For
					// example, with 8003 having serial 5, 8030 none and 8031 serial 7, the result
					// is 7.
					if (Permission8003.SerialNo.HasValue)
						NewDongleID = Permission8003.SerialNo.Value;
					if (Permission8030.SerialNo.HasValue)
						NewDongleID = Permission8030.SerialNo.Value;
					if (Permission8031.SerialNo.HasValue)
						NewDongleID = Permission8031.SerialNo.Value;
					// First tick after 500 ms, then every 500 ms. If ReadPermission throws, the
					// exception is swallowed and no timer is created.
					mSetDongleIDTimer = new System.Threading.Timer(new TimerCallback(TimerSetDongleID), null, 500, 500);
				}
				catch
				{
				}
			})))
			{Name = "read permission"}.Start();
		}

        /// <summary>
        /// Enumerates all carriers and attaches the first UsbCarrier whose SerialNumber equals the
        /// device's. If none matches, the device is marked unconnected and invalid.
        /// </summary>
        internal void RefreshDevice()
        {
            // nur wenn ich ein frisches Device brauche
            if ((null == Device) || Device.IsHallowed)
                return;

            bool fIsDeviceValid = false;
            foreach (var oCarrier in UdsDevice.CreateCarrierCollection())
            {
                var oUsbCarrier = oCarrier as UsbCarrier;
                if ((null != oUsbCarrier) && (Device.SerialNumber == oUsbCarrier.SerialNumber))
                {
                    Device.LookOverCarrier(oUsbCarrier);
                    fIsDeviceValid = true;
                    break;
                }
            }
            Device?.SetConnection(fIsDeviceValid);
            // Goes through the setter, so IsDeviceValid and IsDeviceOpen listeners are notified.
            IsDeviceValid = fIsDeviceValid;
        }

		/// <summary>Load "attributes" of the test from the registry</summary>
		/// <param name="szRegKeyConfig">the registry key for further properties</param>
		internal void LoadFromRegistry(string szRegKeyConfig)
		{
			try
			{
				// CreateSubKey opens the key under HKEY_CURRENT_USER, or creates it when missing.
				RegistryKey oRegKeyConfig = Registry.CurrentUser.CreateSubKey(szRegKeyConfig);
				// A missing value defaults to 0, which means false. A stored value that is not an
				// int makes the cast throw; the exception is swallowed and IsDeveloper stays
				// false.
				IsDeveloper = ((int)oRegKeyConfig.GetValue("IsDeveloper", 0) > 0);
			}
			catch
			{
			}
		}

		/// <summary>Save "attributes" of the test in the registry</summary>
		/// <param name="szRegKeyConfig">the registry key for further properties</param>
		internal void SaveToRegistry(string szRegKeyConfig)
		{
			RegistryKey oRegKeyApp = Registry.CurrentUser.CreateSubKey(szRegKeyConfig);
		}

		#endregion
	}
}
