/*
 * Holds a geographic position as a latitude and a longitude GeoSquare, and can be used directly in
 * XAML because ProvideValue returns the instance itself. A point is built from two doubles, from
 * two GeoSquare objects, or from a byte buffer in which latitude starts at the given index and
 * longitude starts four bytes later; GetBytes produces bytes in the same latitude-then-longitude
 * order. Replacing either coordinate raises PropertyChanged, which is marshalled onto
 * NotifyDispatcher when one is set and the caller is on another thread. Changing a coordinate's
 * Value in place raises nothing here.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using System.Linq.Expressions;
using System.Reflection;
using ZALLELOR.Extensions;

namespace ZALLELOR.Map
{
    [DebuggerDisplay("{Latitude.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Latitude),nq}/{Longitude.ToString(GeoSquare.Formats.DMM, GeoSquare.Directions.Longitude),nq}", Type = "{GetType().Name,nq}")]
    public class GeoPoint :
        MarkupExtension,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Optional; when it is null, change events are raised on whichever thread sets the
        /// property.
        /// </summary>
        public Dispatcher NotifyDispatcher;
                                                                                
        #region MarkupExtension
        
        /// <summary>
        /// Wird von innerhalb von XAML ein interner Wert gesucht wird diese Methode von WPF automatisch aufgerufen.
        /// </summary>
        public override object ProvideValue(IServiceProvider iServiceProvider)
        {
            // Every XAML use yields this instance with the coordinates set in XAML.
            return this;
        }

        #endregion

        #region Property changeed

        /// <summary>
        /// Wird von außen herangezogen und sollte nicht durch irgendwas anderes ersetzt werden
        /// sonst werden Gui Controls die von INotify abhängig sind keine Events mehr sehen da sie alle bisher gesetzt Subs verlieren.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns early when nobody is subscribed, so no dispatcher hop is made. From a foreign
        /// thread it blocks on Invoke and re-enters itself on the dispatcher thread, where
        /// CheckAccess is true and the event is raised.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if(PropertyChanged == null)
            {
                return;
            }
            if(NotifyDispatcher != null && !NotifyDispatcher.CheckAccess())
            {
                NotifyDispatcher.Invoke(() =>
                {
                    NotifyPropertyChanged(szPropertyName);
                });
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }             

        /// <summary>
        /// Marshals the whole array in a single Invoke rather than one per name, then raises one
        /// event per entry in array order.
        /// </summary>
        public void NotifyPropertyChanged(string[] aPropertyNames)
        {
            if(PropertyChanged == null)
            {
                return;
            }
            if(NotifyDispatcher != null && !NotifyDispatcher.CheckAccess())
            {
                NotifyDispatcher.Invoke(() =>
                {
                    NotifyPropertyChanged(aPropertyNames);
                });
                return;
            }
            foreach(var sz in aPropertyNames)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sz));
            }
        }


        /// <summary>
        /// Turns a lambda such as () =&gt; Latitude into the name "Latitude". A value-typed
        /// property arrives wrapped in a Convert UnaryExpression because the lambda returns object,
        /// so that operand is unwrapped. Anything that is not a property access raises nothing.
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<object>> oExpression)
        {
            var oMemberExpression = oExpression.Body as MemberExpression;
            var oUnaryExpression = oExpression.Body as UnaryExpression;
            oMemberExpression = oMemberExpression ?? (oUnaryExpression?.Operand as MemberExpression);

            if (oMemberExpression != null)
            {
                var oProperty = oMemberExpression.Member as PropertyInfo;
                if (oProperty != null)
                {
                    NotifyPropertyChanged(oProperty.Name);
                }
            }
        }
        #endregion

        #region Public Attributes

        /// <summary>
        /// Starts as a fresh GeoSquare so Latitude.Value can be set without a null check, as the
        /// double constructor and FromBytes do.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GeoSquare mLatitude = new GeoSquare();
        public GeoSquare Latitude
        {
            get
            {
                return mLatitude;
            }
            set
            {
                mLatitude = value;
                NotifyPropertyChanged(() => Latitude);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GeoSquare mLongitude = new GeoSquare();
        public GeoSquare Longitude
        {
            get
            {
                return mLongitude;
            }
            set
            {
                mLongitude = value;
                NotifyPropertyChanged(() => Longitude);
            }
        }

        #endregion

        public GeoPoint()
        { 
        }

        public GeoPoint(byte[] aData)
            : this(aData, 0)
        {
        }

        public GeoPoint(byte[] aData, int nStartIndex)
        {
            FromBytes(aData, nStartIndex);
        }
        
        /// <summary>
        /// Writes through the default GeoSquare objects' Value instead of the setters, so no
        /// PropertyChanged is raised.
        /// </summary>
        public GeoPoint(double dLatitude, double dLongitude)
        {
            Latitude.Value = dLatitude;
            Longitude.Value = dLongitude;
        }

        /// <summary>
        /// Stores the given GeoSquare references themselves, so later changes to their Value show
        /// up in this point too.
        /// </summary>
        public GeoPoint(GeoSquare oLatitude, GeoSquare oLongitude)
        {
            Latitude = oLatitude;
            Longitude = oLongitude;
        }

        public void FromBytes(byte[] aData)
        {
            FromBytes(aData, 0);
        }

        /// <summary>
        /// Fills the existing GeoSquare objects in place, with latitude at nStartIndex and
        /// longitude at nStartIndex + 4, without raising PropertyChanged.
        /// </summary>
        public void FromBytes(byte[] aData, int nStartIndex)
        {
            Latitude.FromBytes(aData, nStartIndex);
            Longitude.FromBytes(aData, nStartIndex + 4);
        }

        /// <summary>
        /// Latitude's bytes are the receiver and longitude's bytes are passed to AddArray, matching
        /// the order FromBytes reads.
        /// </summary>
        public byte[] GetBytes()
        {
            return Latitude.GetBytes().AddArray(Longitude.GetBytes());
        }

        /// <summary>
        /// Uses the DMM format, with latitude then longitude separated by one space.
        /// </summary>
        public override string ToString()
        {
            return ToString(GeoSquare.Formats.DMM);
        }

        public string ToString(GeoSquare.Formats eFormat)
        {
            return Latitude.ToString(eFormat, GeoSquare.Directions.Latitude) + " " + Longitude.ToString(eFormat, GeoSquare.Directions.Longitude);
        }

    }
}
