/*
 * Holds a serializable set of setup options: creator and permission IDs, a serial number, a
 * version range, a feature bitmask with bool views onto single bits, and flags for which parts a
 * setup includes. Every setter stores its value and then raises PropertyChanged with the
 * property's name, taken from a lambda expression. Notifications are moved onto NotifyDispatcher's
 * thread when one is set and the caller is on another thread. Some properties are derived from
 * others: six flags read and write bits of NeededFeatures, and IsFirmware is masked by
 * IsPartialConfig.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Threading;
using ZALLELOR;
using ZALLELOR.Extensions;

namespace RalleRex.Data.Setup
{
	[Serializable]
	public class SetupOptions : INotifyPropertyChanged
	{
		#region Events

		/// <summary>
		/// The event's backing delegate is skipped by serialization, so subscribers are not written
		/// out and a deserialized instance starts with no handlers.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string szPropertyName)
		{
			if (null == PropertyChanged)
			{
				return;
			}

			// When a dispatcher is set and this thread does not own it, the same call is repeated
			// through Invoke, which blocks until the handlers have run on the dispatcher thread;
			// without a dispatcher, handlers run on the calling thread.
			if (null != NotifyDispatcher &&
				false == NotifyDispatcher.CheckAccess())
			{
				NotifyDispatcher.Invoke((Action)(() => NotifyPropertyChanged(szPropertyName)));

				return;
			}
		
			PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
		}

		public void NotifyPropertyChanged(string[] aPropertyNames)
		{
			if (null == PropertyChanged)
			{
				return;
			}

			if (null != NotifyDispatcher &&
				false == NotifyDispatcher.CheckAccess())
			{
				NotifyDispatcher.Invoke((Action)(() => NotifyPropertyChanged(aPropertyNames)));

				return;
			}
		
			// Raises one event per name, in array order, all within a single dispatcher hop.
			foreach (string szPropertyName in aPropertyNames)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
			}
		}

		protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
		{
			// A lambda over a value-type property, such as () => CreatorID (a ushort), has its
			// body wrapped in a boxing conversion to object, so the member sits in the
			// UnaryExpression's Operand; a string property like SerialNumber gives a
			// MemberExpression directly. An expression that names a field or anything else raises
			// nothing.
			MemberExpression oMemberExpression = oExpression.Body as MemberExpression ?? (oExpression.Body as UnaryExpression)?.Operand as MemberExpression;

			if (null != oMemberExpression)
			{
				PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;

				if(null != oPropertyInfo)
				{
					NotifyPropertyChanged(oPropertyInfo.Name);
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Not serialized, so it is null after deserialization and notifications run on the calling
		/// thread until it is assigned again.
		/// </summary>
		[NonSerialized]
		public Dispatcher NotifyDispatcher;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ushort mCreatorID = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ushort mPermissionID = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsPartialConfig = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsStorable = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ulong mNeededFeatures = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsFirmware = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsExtensions = false;

		#endregion

		#region Properties

		public ushort CreatorID
		{
			get
			{
				return mCreatorID;
			}
			set
			{
				mCreatorID = value;
				NotifyPropertyChanged(() => CreatorID);
			}
		}

		public ushort PermissionID
		{
			get
			{
				return mPermissionID;
			}
			set
			{
				mPermissionID = value;
				NotifyPropertyChanged(() => PermissionID);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mSerialNumber = string.Empty;
		public string SerialNumber
		{
			get
			{
				return mSerialNumber;
			}
			set
			{
				mSerialNumber = value;
				NotifyPropertyChanged(() => SerialNumber);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private VersionSpan mVersionRange = VersionSpan.Empty;
		public VersionSpan VersionRange
		{
			get
			{
				return mVersionRange;
			}
			set
			{
				mVersionRange = value;
				NotifyPropertyChanged(() => VersionRange);
			}
		}

		public bool IsPartialConfig
		{
			get
			{
				return mIsPartialConfig;
			}
			set
			{
				mIsPartialConfig = value;
				NotifyPropertyChanged(() => IsPartialConfig);
				// IsFirmware's getter depends on IsPartialConfig, so its listeners are told as
				// well.
				NotifyPropertyChanged(() => IsFirmware);
			}
		}

		public bool IsStorable
		{
			get
			{
				return mIsStorable;
			}
			set
			{
				mIsStorable = value;
				NotifyPropertyChanged(() => IsStorable);
			}
		}

		public ulong NeededFeatures
		{
			get
			{
				return mNeededFeatures;
			}
			set
			{
				mNeededFeatures = value;
				NotifyPropertyChanged(() => NeededFeatures);
			}
		}

		/// <summary>
		/// Bit views over NeededFeatures at positions 0 to 5 go through the IsBit and SetBit
		/// extensions. Each setter assigns NeededFeatures through its property, so listeners get a
		/// NeededFeatures notification followed by one for the flag itself.
		/// </summary>
		public bool IButton
		{
			get
			{
				return NeededFeatures.IsBit(0);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(0, value);
				NotifyPropertyChanged(() => IButton);
			}
		}

		public bool VehicleAssistant
		{
			get
			{
				return NeededFeatures.IsBit(1);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(1, value);
				NotifyPropertyChanged(() => VehicleAssistant);
			}
		}

		public bool LongTermLog
		{
			get
			{
				return NeededFeatures.IsBit(2);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(2, value);
				NotifyPropertyChanged(() => LongTermLog);
			}
		}

		public bool GpsMouse
		{
			get
			{
				return NeededFeatures.IsBit(3);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(3, value);
				NotifyPropertyChanged(() => GpsMouse);
			}
		}

		public bool CanInterface
		{
			get
			{
				return NeededFeatures.IsBit(4);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(4, value);
				NotifyPropertyChanged(() => CanInterface);
			}
		}

		public bool CiA447Interface
		{
			get
			{
				return NeededFeatures.IsBit(5);
			}
			set
			{
				NeededFeatures = NeededFeatures.SetBit(5, value);
				NotifyPropertyChanged(() => CiA447Interface);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsDescription = true;
		public bool IsDescription
		{
			get
			{
				return mIsDescription;
			}
			set
			{
				mIsDescription = value;
				NotifyPropertyChanged(() => IsDescription);
			}
		}

		public bool IsFirmware
		{
			get
			{
				// The stored value is kept but hidden while IsPartialConfig is true. For example,
				// after setting IsFirmware true and then IsPartialConfig true, the getter reads
				// false; setting IsPartialConfig back to false makes it read true again.
				return (false == IsPartialConfig) &&
						mIsFirmware;
			}
			set
			{
				mIsFirmware = value;
				NotifyPropertyChanged(() => IsFirmware);
			}
		}

		public bool IsExtensions
		{
			get
			{
				return mIsExtensions;
			}
			set
			{
				mIsExtensions = value;
				NotifyPropertyChanged(() => IsExtensions);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsConfigData = true;
		public bool IsConfigData
		{
			get
			{
				return mIsConfigData;
			}
			set
			{
				mIsConfigData = value;
				NotifyPropertyChanged(() => IsConfigData);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsSetupPages = true;
		public bool IsSetupPages
		{
			get
			{
				return mIsSetupPages;
			}
			set
			{
				mIsSetupPages = value;
				NotifyPropertyChanged(() => IsSetupPages);
			}
		}

		#endregion
	}
}
