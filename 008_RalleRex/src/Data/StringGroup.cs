/*
 * Holds observable string data: StringInfo is a key/value entry that keeps a reference to its
 * StringGroup, and StringGroup is a named group holding a StringInfos collection. Every property
 * has a public getter and an internal setter, so only code in the same assembly can change values.
 * Each setter stores the new value and then raises PropertyChanged with the property's name,
 * without comparing to the old value, so assigning an equal value still notifies listeners.
 */
namespace RalleRex.Data
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    public sealed class StringInfo :
	   INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached; callers pass the property name as a
        /// literal, which must match the property exactly for listeners to refresh the right value.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StringGroup mParent = null;
        public StringGroup Parent
        {
            get
            {
                return mParent;
            }
            internal set
            {
                mParent = value;
                NotifyPropertyChanged("Parent"); 
            }
        }

        /// <summary>
        /// As a ushort, RequestIndex ranges from 0 to 65535 and starts at 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex = 0;
        public ushort RequestIndex
        {
            get
            {
                return mRequestIndex;
            }
            internal set
            {
                mRequestIndex = value;
                NotifyPropertyChanged("RequestIndex");  
            }
        }
        /// <summary>
        /// Key and Value start as empty strings rather than null, so ToString always has text to
        /// format until a setter assigns null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mKey = "";
        public string Key
        {
            get
            {
                return mKey;
            }
            internal set
            {
                mKey = value;
                NotifyPropertyChanged("Key");  
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mValue = "";
        public string Value
        {
            get
            {
                return mValue;
            }
            internal set
            {
                mValue = value;
                NotifyPropertyChanged("Value");  
            }
        }


        /// <summary>
        /// Assigns through the Parent setter, which raises PropertyChanged, but no handler can be
        /// attached yet during construction.
        /// </summary>
        public StringInfo(StringGroup oParent)
        {
            this.Parent = oParent;
        }

        public override string ToString()
        {
            // For example, Key "a" and Value "b" give "a: b".
            return string.Format("{0}: {1}", this.Key, this.Value);
		}
 	}


    public sealed class StringGroup :
 INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex = 0;
        public ushort RequestIndex
        {
            get
            {
                return mRequestIndex;
            }
            internal set
            {
                mRequestIndex = value;
                NotifyPropertyChanged("RequestIndex");  
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mName = "";
        public string Name
        {
            get
            {
                return mName;
            }
            internal set
            {
                mName = value;
                NotifyPropertyChanged("Name");  
            }
        }
        /// <summary>
        /// Starts as a new collection, so ToString can read Values.Count without setup; replacing
        /// it through the setter raises "Values".
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StringInfos mValues = new StringInfos();
		public StringInfos Values
        {
            get
            {
                return mValues;
            }
            internal set
            {
                mValues = value;
                NotifyPropertyChanged("Values");  
            }
        }

        public override string ToString()
        {
            // For example, Name "Menu" with a Count of 3 gives "Menu [3]".
            return string.Format("{0} [{1}]", this.Name, this.Values.Count);
        }
    }
}
