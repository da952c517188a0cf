/*
 * Describes a latitude/longitude box by a TopLeft and a BottomRight GeoPoint. After ArrangePoints
 * runs, the top-left corner holds the larger latitude and the smaller longitude. Top, Left, Right
 * and Bottom read those corners, and Width, Height and Center are derived from them. WarpUp grows
 * the box to include a point, starting from that single point when the box is empty, while Inflate
 * and its percent and deflate variants return a new, resized box. PropertyChanged fires only when
 * a corner object or IsEmpty is replaced, not for the derived values.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace ZALLELOR.Map
{
    [DebuggerDisplay("Top: {TopLeft.Latitude.ToString(\"F4\"),nq}; Left: {TopLeft.Longitude.ToString(\"F4\"),nq}, Bottom: {BottomRight.Latitude.ToString(\"F4\"),nq}; Right: {BottomRight.Longitude.ToString(\"F4\"),nq}")]
    public class GeoRect : INotifyPropertyChanged{

        #region Property changeed

        /// <summary>
        /// Wird von außen herangezogen und sollte nicht durch irgendwas anderes ersetzt werden
        /// sonst werden Gui Controls die von INotify abhängig sind keine Events mehr sehen da sie alle bisher gesetzt Subs verlieren.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on the calling thread; unlike GeoPoint, there is no dispatcher
        /// marshalling.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
        #endregion

        #region Public Attributes

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GeoPoint mTopLeft = new GeoPoint();
        public GeoPoint TopLeft
        {
            get
            {
                return mTopLeft;
            }
            set
            {
                mTopLeft = value;
                NotifyPropertyChanged("TopLeft");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GeoPoint mBottomRight = new GeoPoint();
        public GeoPoint BottomRight
        {
            get
            {
                return mBottomRight;
            }
            set
            {
                mBottomRight = value;
                NotifyPropertyChanged("BottomRight");
            }
        }

        /// <summary>
        /// Setting true zeroes the four coordinate Values in place on the current corner objects,
        /// which may be GeoSquares shared with points passed in by callers. Setting false leaves
        /// the coordinates untouched.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsEmpty = true;
        public bool IsEmpty
        {
            get
            {
                return mIsEmpty;
            }
            set
            {
                mIsEmpty = value;
                if (mIsEmpty)
                {
                    TopLeft.Latitude.Value = 0;
                    TopLeft.Longitude.Value = 0;
                    BottomRight.Latitude.Value = 0;
                    BottomRight.Longitude.Value = 0;
                }
                NotifyPropertyChanged("IsEmpty");
            }
        }

        public double Top
        {
            get
            {
                return TopLeft.Latitude.Value;
            }
        }

        public double Left
        {
            get
            {
                return TopLeft.Longitude.Value;
            }
        }

        public double Right
        {
            get
            {
                return BottomRight.Longitude.Value;
            }
        }

        public double Bottom
        {
            get
            {
                return BottomRight.Latitude.Value;
            }
        }

        /// <summary>
        /// Positive only once ArrangePoints has run; for example, Left 5 and Right 10 give 5.
        /// </summary>
        public double Width
        {
            get
            {
                return Right - Left;
            }
        }

        /// <summary>
        /// Computed as Top minus Bottom because Top is the larger latitude; Top 50 and Bottom 40
        /// give 10.
        /// </summary>
        public double Height
        {
            get
            {
                return Top - Bottom;
            }
        }

        /// <summary>
        /// Midpoint built from the sizes: Top 50, Height 10, Left 5 and Width 5 give (45, 7.5).
        /// Each call returns a new GeoPoint.
        /// </summary>
        public GeoPoint Center
        {
            get
            {
                return new GeoPoint(Top - Height / 2, Left + Width / 2);
            }
        }
        #endregion

        public GeoRect()
        { 
        }

        /// <summary>
        /// Keeps the caller's GeoPoint objects, so ArrangePoints swaps latitude and longitude
        /// references inside them. IsEmpty is set to false before arranging, because setting it
        /// true would zero the given points.
        /// </summary>
        public GeoRect(GeoPoint oTopLeft, GeoPoint oBottomRight) : this()
        {
            TopLeft = oTopLeft;
            BottomRight = oBottomRight;
            IsEmpty = false;

            ArrangePoints();
        }

        /// <summary>
        /// Swaps GeoSquare references rather than values so that TopLeft ends with the larger
        /// latitude and the smaller longitude. For example, TopLeft latitude 40 and BottomRight
        /// latitude 50 become 50 and 40. Each axis is checked on its own.
        /// </summary>
        public void ArrangePoints()
        {
            if (TopLeft.Latitude < BottomRight.Latitude) // LT < BR
            {
                GeoSquare oHelper = TopLeft.Latitude;
                TopLeft.Latitude = BottomRight.Latitude;
                BottomRight.Latitude = oHelper;
            }
            if (TopLeft.Longitude > BottomRight.Longitude) // LT > BR
            {
                GeoSquare oHelper = TopLeft.Longitude;
                TopLeft.Longitude = BottomRight.Longitude;
                BottomRight.Longitude = oHelper;
            }
        }

        /// <summary>
        /// An empty box takes the point as both corners, sharing oPoint's GeoSquare objects rather
        /// than copying them. Otherwise the corners are arranged first, and each edge moves outward
        /// only if the point lies beyond it: Top 50, Bottom 40, Left 5 and Right 10 with point (55,
        /// 3) give Top 55 and Left 3.
        /// </summary>
        public void WarpUp(GeoPoint oPoint)
        {
            if (IsEmpty)
            {
                IsEmpty = false;
                TopLeft.Latitude = oPoint.Latitude;
                TopLeft.Longitude = oPoint.Longitude;
                BottomRight.Latitude = oPoint.Latitude;
                BottomRight.Longitude = oPoint.Longitude;
            }
            else
            {
                ArrangePoints();
                if (TopLeft.Latitude < oPoint.Latitude)
                    TopLeft.Latitude = oPoint.Latitude;
                if (BottomRight.Latitude > oPoint.Latitude)
                    BottomRight.Latitude = oPoint.Latitude;
                if (TopLeft.Longitude > oPoint.Longitude)
                    TopLeft.Longitude = oPoint.Longitude;
                if (BottomRight.Longitude < oPoint.Longitude)
                    BottomRight.Longitude = oPoint.Longitude;
            }
        }

        /// <summary>
        /// Grows the box by dLatitude and dLongitude in total, half on each side: Top 50 and Bottom
        /// 40 with dLatitude 2 give 51 and 39. The result owns fresh GeoSquares, so the source
        /// stays unchanged, and its points are not rearranged.
        /// </summary>
        public GeoRect Inflate(double dLatitude, double dLongitude)
        {
            GeoRect oResult = new GeoRect();
            // Copied before the values are written, because setting IsEmpty to true afterwards
            // would zero them.
            oResult.IsEmpty = IsEmpty;
            oResult.TopLeft.Latitude.Value = TopLeft.Latitude.Value + dLatitude / 2;
            oResult.BottomRight.Latitude.Value = BottomRight.Latitude.Value - dLatitude / 2;
            oResult.TopLeft.Longitude.Value = TopLeft.Longitude.Value - dLongitude / 2;
            oResult.BottomRight.Longitude.Value = BottomRight.Longitude.Value + dLongitude / 2;

            return oResult;
        }

        /// <summary>
        /// Shrinks by the same halves; a shrink larger than Height or Width leaves Top below Bottom
        /// or Left past Right.
        /// </summary>
        public GeoRect Deflate(double dLatitude, double dLongitude)
        {
            return Inflate(-dLatitude, -dLongitude);
        }

        /// <summary>
        /// Sizes the change as a percent of the current size: Height 10, Width 20 and 10 percent
        /// inflate by 1 and 2, so each side moves by 0.5 and 1.
        /// </summary>
        public GeoRect InflatePercent(double dPercent)
        {
            double dRangeLatitude = Height * dPercent / 100;
            double dRangeLongitude = Width * dPercent / 100;

            return Inflate(dRangeLatitude, dRangeLongitude);
        }

        /// <summary>
        /// Uses the same sizing as InflatePercent, applied through Deflate.
        /// </summary>
        public GeoRect DeflatePercent(double dPercent)
        {
            double dRangeLatitude = Height * dPercent / 100;
            double dRangeLongitude = Width * dPercent / 100;

            return Deflate(dRangeLatitude, dRangeLongitude);
        }
    }
}
