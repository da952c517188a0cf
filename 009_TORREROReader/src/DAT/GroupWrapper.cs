/*
 * Represents one named record group together with a visibility flag that is kept per group name
 * under an HKEY_CURRENT_USER key. The constructor reads the stored flag, and every IsVisible
 * assignment writes it back. Change notifications are moved to NotifyDispatcher's thread like in
 * AppData.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using TORREROReader.Properties;
using System.Windows.Threading;

namespace TORREROReader.DAT
{
	/// <summary>Special Info for the group of records in a window</summary>
	public class GroupWrapper : INotifyPropertyChanged
	{
		/// <summary>just a background dispatcher</summary>
		[NonSerialized]
		public Dispatcher NotifyDispatcher;

		#region members

		/// <summary>
		/// Each instance opens or creates this key when it is constructed, and keeps it for both
		/// reading and writing.
		/// </summary>
		private RegistryKey mRegKeyRecordGroups = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyRecordGroups);
		private bool mIsVisible = true;

		private string mGroupName = "";

		#endregion

		#region events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region constructors

		public GroupWrapper(string szGroupName)
		{
			// Set before the registry read, because the group name is the value name.
			GroupName = szGroupName;

			try
			{
				// A null or empty name skips the registry, so the group stays visible. A missing
				// value falls back to the current true (1), and a stored 0 hides the group.
				// Assigning IsVisible here also writes the value straight back through the setter.
				if ((null != GroupName) && (0 < GroupName.Length))
					IsVisible = ((int)mRegKeyRecordGroups.GetValue(GroupName, IsVisible ? 1 : 0) != 0);
			}
			catch
			{
			}
		}

		#endregion

		#region methods

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="szPropertyName">Description</param>
		public void NotifyPropertyChanged(string szPropertyName)
		{
			if (PropertyChanged == null) return;

			if (null != NotifyDispatcher && !NotifyDispatcher.CheckAccess())
			{
				NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(szPropertyName)), null);
				return;
			}

			PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
		}

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="aPropertyNames">Description</param>
		public void NotifyPropertyChanged(string[] aPropertyNames)
		{
			if (PropertyChanged == null) return;

			if (null != NotifyDispatcher && !NotifyDispatcher.CheckAccess())
			{
				NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(aPropertyNames)), null);
				return;
			}

			foreach (string szPropertyName in aPropertyNames)
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
		}

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="oExpression">Description</param>
		protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
		{
			// Accepts a plain member body or a Convert wrapper: () => IsVisible boxes a bool to
			// object, so the member is the operand of a UnaryExpression. A body that does not name
			// a property raises nothing.
			MemberExpression oMemberExpression = oExpression.Body as MemberExpression ?? (oExpression.Body as UnaryExpression)?.Operand as MemberExpression;
			if (null != oMemberExpression)
			{
				PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
				if (null != oPropertyInfo)
					NotifyPropertyChanged(oPropertyInfo.Name);
			}
		}

		#endregion

		#region properties

		public bool IsVisible 
		{ 
			get
			{
				return mIsVisible;
			}
			set
			{
				mIsVisible = value;
				NotifyPropertyChanged(() => IsVisible);
				// Stored as a DWORD of 1 or 0 under the group name, and only when the name is not
				// empty.
				if ((null != GroupName) && (0 < GroupName.Length))
					mRegKeyRecordGroups.SetValue(GroupName, IsVisible ? 1 : 0, RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Raises no notification and does not move the stored visibility to a new name.
		/// </summary>
		public string GroupName 
		{ 
			get
			{
				return mGroupName;
			}
			set
			{
				mGroupName = value;
			}
		}

		#endregion
	}
}
