/*
 * Pairs a Record with the GroupWrapper it belongs to, for use as a tree item. Both values are set
 * only through the constructor, since their setters are private. Change notifications are moved to
 * NotifyDispatcher's thread when one is set, like in the other wrappers.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using RalleRex.Data;
using RalleRex;
using System.Windows.Threading;

namespace TORREROReader.DAT
{
	/// <summary>Special Info for each record in the tree</summary>
	public class RecordWrapper : INotifyPropertyChanged
	{
		/// <summary>just a background dispatcher</summary>
		[NonSerialized]
		public Dispatcher NotifyDispatcher;

		#region members

		private GroupWrapper mWrapper;
		private Record mRecord;

		#endregion

		#region events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region constructors

		public RecordWrapper(GroupWrapper oWrapper, Record oRecord)
		{
			Wrapper = oWrapper;
			// The notifications raised by these assignments reach no one, because no handler can
			// be attached yet; NotifyPropertyChanged returns early on a null PropertyChanged.
			Record = oRecord;
		}

		#endregion

		#region methods

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="szPropertyName">Description</param>
		public void NotifyPropertyChanged(string szPropertyName)
		{
			if (PropertyChanged == null) return;

			// With a dispatcher and a foreign calling thread, the call is re-run synchronously on
			// the dispatcher thread.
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

			// One event per name, in array order.
			foreach (string szPropertyName in aPropertyNames)
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
		}

		/// <summary>Notify the listener, that one of the properties has changed</summary>
		/// <param name="oExpression">Description</param>
		protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
		{
			// For reference-typed properties such as Record, the body is already a
			// MemberExpression; value-typed ones arrive wrapped in a Convert node and are
			// unwrapped through its operand.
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

		public GroupWrapper Wrapper 
		{ 
			get
			{
				return mWrapper;
			}
			private set
			{
				mWrapper = value;
				NotifyPropertyChanged(() => Wrapper);
			}
		}

		public Record Record 
		{ 
			get
			{
				return mRecord;
			}
			private set
			{
				mRecord = value;
				NotifyPropertyChanged(() => Record);
			}
		}

		#endregion
	}
}
