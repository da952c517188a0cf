/*
 * Holds the shared state of a setup application for a UDS device and reports changes through
 * INotifyPropertyChanged. When NotifyDispatcher is set and a change comes from another thread, the
 * notification is moved onto that dispatcher's thread. The written-configuration and
 * setup-complete flags are read from and written to the device itself rather than cached here. The
 * capability properties combine device validity with three Permission objects, which RefreshRights
 * fills on a background thread. RefreshDevice checks whether the device is still attached, and the
 * constructor loads a developer flag from the current user's registry.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using MelneZa;
using RalleRex;
using RalleRex.Carrier;
using RalleRex.Data;
using RalleRex.Data.Setup;
using TORREROSetup.Properties;

namespace TORREROSetup.DAT
{
	public class AppData : INotifyPropertyChanged
	{
		// event handler for requesting an update callback
		public delegate void ShowWelcomeEventHandler(Visibility eVisibility);

		// event callbacks
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised from the IsShowWelcome setter with Visible when the flag is true and Collapsed
		/// when it is false.
		/// </summary>
		public event ShowWelcomeEventHandler    ShowWelcome;

		// dispatcher for data synchronisation
		public Dispatcher NotifyDispatcher = null;

		// the device
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UdsDevice mDevice = null;
		/// <summary>
		/// Starts true, but IsDeviceValid also requires a non-null Device, so it reads false until
		/// a device is assigned.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsDeviceValid = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsShowHandels = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mSetupFilePath = "";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsShowWelcome = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsIgnoreSaveDlg = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsPageUnsaved = false;
		/// <summary>
		/// Three-state: null until some caller sets true or false.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool? mHasSetupFileInDevice = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mFileNameDeviceSetup;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<StringGroup> mInfos = new ObservableCollection<StringGroup>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Setting mSetupSetting = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Setup mSetup = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mPageIndex = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<SetupPage> mPages = new ObservableCollection<SetupPage>();

		// contained permissions
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8003 = new Permission(8003u, "8003", null);
		/// <summary>
		/// RefreshRights passes these Permission objects to RightsExaminer.ReadPermissionAsync.
		/// Their IsAuthorization values back the Can... properties and HasSwitzerlandDongle.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8030 = new Permission(8030u, "8030", null);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Permission Permission8032 = new Permission(8032u, "8032", null);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsDeveloper = false;

		// public interface
		public bool IsDebug
		{
			get
			{
				// Hard-wired to false.
				return false;
			}
		}

		// device interface
		public UdsDevice Device
		{
			get
			{
				return mDevice;
			}
			set
			{
				mDevice = value;
				NotifyPropertyChanged(() => Device);
			}
		}
		public bool IsDeviceValid
		{
			get
			{
				// Example: Device null with mIsDeviceValid true gives false.
				return (Device != null) && mIsDeviceValid;
			}
			set
			{
				mIsDeviceValid = value;
				NotifyPropertyChanged(() => IsDeviceValid);
			}
		}

		public bool IsShowHandels
		{
			get
			{
				return mIsShowHandels;
			}
			set
			{
				mIsShowHandels = value;
				NotifyPropertyChanged(() => IsShowHandels);
			}
		}
		public string SetupFilePath
		{
			get
			{
				return mSetupFilePath;
			}
			set
			{
				mSetupFilePath = value;
				NotifyPropertyChanged(() => SetupFilePath);
			}
		}
		public bool IsShowWelcome
		{
			get
			{
				return mIsShowWelcome;
			}
			set
			{
				mIsShowWelcome = value;
				NotifyPropertyChanged(() => IsShowWelcome);
				// The change notification goes out first, then ShowWelcome is raised with the
				// visibility derived from the field just set.
				RaiseShowWelcome();
			}
		}
		public bool IsIgnoreSaveDlg
		{
			get
			{
				return mIsIgnoreSaveDlg;
			}
			set
			{
				mIsIgnoreSaveDlg = value;
				NotifyPropertyChanged(() => IsIgnoreSaveDlg);
			}
		}
		public bool IsPageUnsaved
		{
			get
			{
				return mIsPageUnsaved;
			}
			set
			{
				mIsPageUnsaved = value;
				NotifyPropertyChanged(() => IsPageUnsaved);
			}
		}
		public bool? HasSetupFileInDevice
		{
			get
			{
				return mHasSetupFileInDevice;
			}
			set
			{
				mHasSetupFileInDevice = value;
				NotifyPropertyChanged(() => HasSetupFileInDevice);
			}
		}
		public string FileNameDeviceSetup
		{
			get
			{
				return mFileNameDeviceSetup;
			}
			set
			{
				mFileNameDeviceSetup = value;
				NotifyPropertyChanged(() => FileNameDeviceSetup);
			}
		}
		public bool IsConfigWritten
		{
			get
			{
				// Queries the device's status flags on every read; with no device the result is
				// false.
				return (Device != null) && Device.GetStatusFlags().HasFlag(UdsDevice.StatusFlages.ConfigWritten);
			}
			set
			{
				if (Device != null)
				{
					// The assigned value is not used: any set passes ConfigWritten and Empty to
					// SetStatusFlags. With no device the set does nothing and raises no
					// notification.
					Device.SetStatusFlags(UdsDevice.StatusFlages.ConfigWritten, UdsDevice.StatusFlages.Empty);
					NotifyPropertyChanged(() => IsConfigWritten);
				}
			}
		}
		public bool IsSetupComplete
		{
			get
			{
				return (Device != null) && Device.GetStatusFlags().HasFlag(UdsDevice.StatusFlages.SetupComplete);
			}
			set
			{
				// Acts only when a device is present and the flag is not yet set, so repeated sets
				// make no further device call or notification.
				if ((Device != null) && (IsSetupComplete == false))
				{
					Device.SetStatusFlags(UdsDevice.StatusFlages.SetupComplete, UdsDevice.StatusFlages.Empty);
					NotifyPropertyChanged(() => IsSetupComplete);
				}
			}
		}

		// info of the device
		public ObservableCollection<StringGroup> Infos
		{
			get
			{
				return mInfos;
			}
			set
			{
				mInfos = value;
				NotifyPropertyChanged(() => Infos);
			}
		}

		// setup interface
		public Setting SetupSetting
		{
			get
			{
				return mSetupSetting;
			}
			set
			{
				mSetupSetting = value;
				NotifyPropertyChanged(() => SetupSetting);
			}
		}
		public Setup Setup
		{
			get
			{
				return mSetup;
			}
			set
			{
				mSetup = value;
				NotifyPropertyChanged(() => Setup);
			}
		}
		public int PageIndex
		{
			get
			{
				return mPageIndex;
			}
			set
			{
				mPageIndex = value;
				NotifyPropertyChanged(() => PageIndex);
			}
		}
		public ObservableCollection<SetupPage> Pages
		{
			get
			{
				return mPages;
			}
			set
			{
				mPages = value;
				NotifyPropertyChanged(() => Pages);
			}
		}

		// helper
		public bool CanFWUpdate
		{
			get
			{
				// CanFWUpdate, CanSetupRun and CanConfigWrite gate on 8003 and CanSetupSave on
				// 8032. None has a setter, so their change events come only from explicit calls
				// such as NotifyCommands, which raises IsDeviceValid and CanSetupSave.
				return IsDeviceValid && Permission8003.IsAuthorization;
			}
		}
		public bool CanSetupRun
		{
			get
			{
				return IsDeviceValid && Permission8003.IsAuthorization;
			}
		}
		public bool CanSetupSave
		{
			get
			{
				return IsDeviceValid && Permission8032.IsAuthorization;
			}
		}
		public bool CanConfigWrite
		{
			get
			{
				return IsDeviceValid && Permission8003.IsAuthorization;
			}
		}
		public bool HasSwitzerlandDongle
		{
			get
			{
				return Permission8030.IsAuthorization;
			}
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
				NotifyPropertyChanged(() => IsDeveloper);
			}
		}

		// notifyable property changed
		public void NotifyPropertyChanged(string szPropertyName)
		{
			if (PropertyChanged != null)
			{
				// With no dispatcher, or when already on its thread, the event is raised at once.
				// Otherwise Invoke blocks the caller until the dispatcher thread re-enters this
				// method, where CheckAccess then succeeds.
				if ((NotifyDispatcher == null) || NotifyDispatcher.CheckAccess())
				{
					PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
				}
				else
				{
					NotifyDispatcher.Invoke(() => NotifyPropertyChanged(szPropertyName));
				}
			}
		}
		public void NotifyPropertyChanged(string[] aPropertyNames)
		{
			if (PropertyChanged != null)
			{
				if ((NotifyDispatcher == null) || NotifyDispatcher.CheckAccess())
				{
					// The whole array is raised in a single pass, needing only one dispatch when
					// marshalled.
					foreach (string szPropertyName in aPropertyNames)
					{
						PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
					}
				}
				else
				{
					NotifyDispatcher.Invoke(() => NotifyPropertyChanged(aPropertyNames));
				}
			}
		}
		protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
		{
			// For a value-type property such as () => IsDeviceValid, the body is a Convert
			// UnaryExpression that boxes the value to object, so its operand is unwrapped.
			// Reference-type properties such as Device arrive as a MemberExpression directly. An
			// expression that is not a property raises nothing.
			var oMemberExpress = oExpression.Body as MemberExpression ?? (oExpression.Body as UnaryExpression)?.Operand as MemberExpression;
			if (oMemberExpress != null)
			{
				var oPropertyInfo = oMemberExpress.Member as PropertyInfo;
				if (oPropertyInfo != null)
				{
					NotifyPropertyChanged(oPropertyInfo.Name);
				}
			}
		}

		/// <summary>
		/// The registry is read during construction, so the IsDeveloper notification fires before
		/// any handler can subscribe.
		/// </summary>
		public AppData()
		{
			// load data from registry
			LoadFromRegistry(AppResources.szRegKeyConfig);
		}
		private void NotifyCommands()
		{
			// Makes WPF re-query CanExecute on commands so that command bindings pick up the
			// refreshed rights.
			CommandManager.InvalidateRequerySuggested();
			NotifyPropertyChanged(() => IsDeviceValid);
			NotifyPropertyChanged(() => CanSetupSave);
		}

		public void RefreshRights(UIElement oUIElement)
		{
			// The permission reads run on a new thread, and any exception thrown there is
			// swallowed.
			new Thread(() =>
				{
					try
					{ 
						var oRightsExaminer = new RightsExaminer(new SentinelHlMax());
						oRightsExaminer.ReadPermissionAsync(Permission8003);
						oRightsExaminer.ReadPermissionAsync(Permission8030);
						oRightsExaminer.ReadPermissionAsync(Permission8032);
						if ((oUIElement != null) && (oUIElement.Dispatcher != null))
						{
							// The ReadPermissionAsync calls are not awaited. The thread waits one
							// second before queuing NotifyCommands on the element's dispatcher
							// with BeginInvoke. With a null element, no notification is sent.
							Thread.Sleep(1000);
							oUIElement.Dispatcher.BeginInvoke(new Action(NotifyCommands));
						}
					}
					catch
					{
					}
				}
			).Start();
		}

		public void RefreshDevice()
		{
			// Skipped when there is no device or when IsHallowed is true; IsDeviceValid then stays
			// as it was.
			if ((Device != null) && (Device.IsHallowed == false))
			{
				var bIsStillAvailable = false;
				// A fresh carrier collection is enumerated and non-USB carriers are ignored. The
				// first USB carrier with a matching serial number is handed to LookOverCarrier and
				// the search stops. If none matches, IsDeviceValid becomes false, which also
				// raises its notification.
				var oCarrierCollection = UdsDevice.CreateCarrierCollection();
				foreach (ICarrier oCarrier in oCarrierCollection)
				{
					var oUsbCarrier = oCarrier as UsbCarrier;
					if ((oUsbCarrier != null) && (Device.SerialNumber == oUsbCarrier.SerialNumber))
					{
						Device.LookOverCarrier(oUsbCarrier);
						bIsStillAvailable = true;
						break;
					}
				}
				IsDeviceValid = bIsStillAvailable;
			}
		}
		private void RaiseShowWelcome()
		{
			ShowWelcome?.Invoke(IsShowWelcome ? Visibility.Visible : Visibility.Collapsed);
		}

		#region loading, saving data from/to registry

		public void LoadFromRegistry(string szRegKeyConfig)
		{
			try
			{
				var oRegistryKey = Registry.CurrentUser.CreateSubKey(szRegKeyConfig);
				// CreateSubKey opens the key under the current user, creating it if absent. A
				// missing value gives 0 and therefore false, and any positive int gives true. A
				// value that is not an int throws on the cast, which is caught, leaving
				// IsDeveloper unchanged.
				IsDeveloper = ((int)oRegistryKey.GetValue(nameof(IsDeveloper), 0) > 0);
			}
			catch
			{
				// ignored
			}
		}

		public void SaveToRegistry(string szRegKeyConfig)
		{
			// Opens the subkey under the current user or creates it. Unlike LoadFromRegistry,
			// exceptions here reach the caller.
			Registry.CurrentUser.CreateSubKey(szRegKeyConfig);
		}

		#endregion
	}
}
