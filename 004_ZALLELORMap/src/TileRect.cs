/*
 * Describes a rectangle in tile coordinates by two TilePoint corners. An IsEmpty flag lets the
 * rectangle be grown point by point through WarpUp. ArrangePoints brings both corners to the
 * higher zoom level and swaps coordinates so that TopLeft holds the smaller X and Y. The
 * constructor, Width, Height, Center and WarpUp call it before relying on that order. The corners
 * are held by reference, so arranging or growing the rectangle changes the TilePoint objects
 * passed in.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace ZALLELOR.Map
{
    [DebuggerDisplay("Top: {TopLeft.Y.ToString(\"F4\"),nq}; Left: {TopLeft.X.ToString(\"F4\"),nq}, Bottom: {BottomRight.Y.ToString(\"F4\"),nq}; Right: {BottomRight.X.ToString(\"F4\"),nq}")]
    internal class TileRect : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string szPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
        }

        public TilePoint TopLeft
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

        public TilePoint BottomRight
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

        public bool IsEmpty
        {
            get
            {
                return mIsEmpty;
            }
            set
            {
                // Setting true moves both corners to 0,0 at their current zoom level. Setting
                // false leaves them untouched.
                mIsEmpty = value;
                if (mIsEmpty)
                {
                    TopLeft.Y = 0;
                    TopLeft.X = 0;
                    BottomRight.Y = 0;
                    BottomRight.X = 0;
                }
                NotifyPropertyChanged("IsEmpty");
            }
        }
        
        public double Top
        {
            get
            {
                return TopLeft.Y;
            }
        }

        public double Left
        {
            get
            {
                return TopLeft.X;
            }
        }

        public double Right
        {
            get
            {
                return BottomRight.X;
            }
        }

        public double Bottom
        {
            get
            {
                return BottomRight.Y;
            }
        }

        public double Width
        {
            get
            {
                // Reading Width or Height can reorder and rescale the corners and so raise their
                // notifications. Top, Left, Right and Bottom return the stored values without
                // arranging them.
                ArrangePoints();
                return Right - Left;
            }
        }

        public double Height
        {
            get
            {
                ArrangePoints();
                return Bottom - Top;
            }
        }

        public TilePoint Center
        {
            get
            {
                // The corners are reordered before Top, Left and the zoom level are read.
                // With ordered corners, Top 2 and Height 4 give 4.
                ArrangePoints();
                return new TilePoint(TopLeft.ZoomLevel, Left + Width / 2, Top + Height / 2);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TilePoint mTopLeft = new TilePoint();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TilePoint mBottomRight = new TilePoint();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsEmpty = true;

        public TileRect()
        { }

        public TileRect(TilePoint oTopLeft, TilePoint oBottomRight)
            :this()
        {
            TopLeft = oTopLeft;
            BottomRight = oBottomRight;
            // IsEmpty is set false after the corners are stored, so the passed coordinates are not
            // zeroed.
            IsEmpty = false;
            ArrangePoints();
        }

        public void ArrangePoints()
        {
            // The corner at the lower zoom is raised, which rescales its coordinates. TopLeft at
            // zoom 2 with X 1 and BottomRight at zoom 4 with X 3 gives TopLeft X 4, and the swap
            // below leaves TopLeft X 3 and BottomRight X 4.
            if(TopLeft.ZoomLevel < BottomRight.ZoomLevel)
                TopLeft.ZoomLevel = BottomRight.ZoomLevel;
            if (BottomRight.ZoomLevel < TopLeft.ZoomLevel)
                BottomRight.ZoomLevel = TopLeft.ZoomLevel;
            if (TopLeft.Y > BottomRight.Y)
            {
                double dX = TopLeft.Y;
                TopLeft.Y = BottomRight.Y;
                BottomRight.Y = dX;
            }
            if (TopLeft.X > BottomRight.X)
            {
                double dX = TopLeft.X;
                TopLeft.X = BottomRight.X;
                BottomRight.X = dX;
            }
        }

        public void WarpUp(TilePoint oPoint)
        {
            if (IsEmpty)
            {
                // The first point becomes a zero-size rectangle. Its coordinates are copied, but
                // its ZoomLevel is read neither here nor below.
                IsEmpty = false;
                TopLeft.Y = oPoint.Y;
                TopLeft.X = oPoint.X;
                BottomRight.Y = oPoint.Y;
                BottomRight.X = oPoint.X;
            }
            else
            {
                ArrangePoints();
                // Edges only move outward. A rectangle from 1,1 to 3,3 grown by the point X 5, Y 0
                // ends up running from X 1, Y 0 to X 5, Y 3.
                if (TopLeft.Y > oPoint.Y)
                    TopLeft.Y = oPoint.Y;
                if (BottomRight.Y < oPoint.Y)
                    BottomRight.Y = oPoint.Y;
                if (TopLeft.X > oPoint.X)
                    TopLeft.X = oPoint.X;
                if (BottomRight.X < oPoint.X)
                    BottomRight.X = oPoint.X;
            }
        }
    }
}
