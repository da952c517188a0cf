using System;
using System.ComponentModel;
using System.Diagnostics;

namespace MelneZa {

	/// <summary>Represents a permission.</summary>
	[DebuggerDisplay("{Title,nq}: {IsAuthorization ? 'unlock' : 'lock',nq}", Type = "{GetType().Name,nq}")]
	public class Permission:INotifyPropertyChanged {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		uint mID;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string mTitle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string mDescription;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool mIsRead = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		uint? mSerialNo = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime mTimeRun = DateTime.MinValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime mTimeEnd = DateTime.MaxValue;

		/// <summary>Creates a working instance.</summary>
		Permission() { }

		/// <summary>Creates a working instance.</summary>
		/// <param name="nID">PERMISSION ID.</param>
		/// <param name="szTitle">Title text.</param>
		/// <param name="szDescription">Description text.</param>
		public Permission(uint nID,string szTitle = null,string szDescription = null) {
			// No handler can be attached yet, so these notifications reach no one.
			ID = nID;
			Title = szTitle;
			Description = szDescription;
		 }

		/// <summary>Clears all permission states.</summary>
		public void Clear() {
			// IsAuthorization is computed and has no setter. Its value is taken before the fields
			// change, and the event is raised only if the result differs afterwards.
			bool isAuthorized = IsAuthorization;
			IsRead = false;
			SerialNo = null;
			TimeRun = DateTime.MinValue;
			TimeEnd = DateTime.MaxValue;
			if(isAuthorized != IsAuthorization) RaisePropertyChanged(nameof(IsAuthorization));
		}

		/// <summary>Sets permission states.</summary>
		/// <param name="nSerialNo">License serial number (nil if not found).</param>
		/// <param name="oTimeRun">Start time.</param>
		/// <param name="oTimeEnd">End time.</param>
		internal void Set(uint? nSerialNo,DateTime oTimeRun,DateTime oTimeEnd) {
			// The same before-and-after comparison as in Clear, so bound views hear about
			// IsAuthorization only when it actually flips.
			bool isAuthorized = IsAuthorization;
			IsRead = true;
			SerialNo = nSerialNo;
			TimeRun = oTimeRun;
			TimeEnd = oTimeEnd;
			if(isAuthorized != IsAuthorization) RaisePropertyChanged(nameof(IsAuthorization));
		}

		/// <summary>Occurs when a property value is changed.</summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>Raises the PropertyChanged event.</summary>
		/// <param name="szPropertyName">Changed property name.</param>
		void RaisePropertyChanged(string szPropertyName) {
			if(PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs(szPropertyName));
		}

		/// <summary>Gets the PERMISSION ID.</summary>
		[DebuggerDisplay("{ID.ToString(\"D\"),nq}")]
		public uint ID {
			get { return mID; }
			private set { mID = value; RaisePropertyChanged(nameof(ID)); }
		}

		/// <summary>Gets the title text.</summary>
		public string Title {
			// Without a title, ID 42 shows as "ID: 0x0000002A".
			get { return mTitle ?? $"{nameof(ID)}: 0x{ID:X8}"; }
			private set { mTitle = value; RaisePropertyChanged(nameof(Title)); }
		}
		/// <summary>Gets the description text.</summary>
		public string Description {
			get { return mDescription; }
			private set { mDescription = value; RaisePropertyChanged(nameof(Description)); }
		}

		/// <summary>Gets if permission status was read successfully.</summary>
		public bool IsRead {
			get { return mIsRead; }
			private set { mIsRead = value; RaisePropertyChanged(nameof(IsRead)); }
		}

		/// <summary>Gets the license serial number (null if not found).</summary>
		public uint? SerialNo {
			get { return mSerialNo; }
			private set { mSerialNo = value; RaisePropertyChanged(nameof(SerialNo)); }
		}

		/// <summary>Gets the start time.</summary>
		public DateTime TimeRun {
			get { return mTimeRun; }
			private set { mTimeRun = value; RaisePropertyChanged(nameof(TimeRun)); }
		}
		/// <summary>Gets the end time.</summary>
		public DateTime TimeEnd {
			get { return mTimeEnd; }
			private set { mTimeEnd = value; RaisePropertyChanged(nameof(TimeEnd)); }
		}

		/// <summary>Gets if authorized.</summary>
		public bool IsAuthorization {
			get {
				// SerialNo is unsigned, so "<= 0" only catches zero. A missing or zero serial
				// number never grants, even when the period covers now.
				if(!IsRead  ||  (SerialNo == null  ||  SerialNo <= 0)) return false;
				// Local time is read on every get. The result can flip as time passes without any
				// PropertyChanged, because the event is raised only from Clear and Set.
				DateTime oNowTime = DateTime.Now;
				// Both ends are inclusive. The default MinValue/MaxValue period covers any time.
				return (TimeRun <= oNowTime)  &&  (oNowTime <= TimeEnd);
			}
		}

	}

}
