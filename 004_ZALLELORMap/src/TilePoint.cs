/*
 * Represents a position in tile units at a zoom level. The integer part of X or Y names the tile,
 * and the fractional part gives the position inside it. Setters raise PropertyChanged for the
 * value and for the derived properties it affects. Changing ZoomLevel rescales X and Y by a power
 * of two through their own setters, so their notifications follow as well. The Coerce methods
 * return their input unchanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ZALLELOR.Map
{
    [DebuggerDisplay("Zoom: {ZoomLevel.ToString(\"D\"),nq}; X: {X.ToString(\"F4\"),nq}; Y: {Y.ToString(\"F4\"),nq}")]
    internal class TilePoint : INotifyPropertyChanged
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mZoomLevel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double mX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double mY;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string szPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
        }

        public int ZoomLevel
        {
            get
            {
                return mZoomLevel;
            }
            set
            {
                // The old level is kept for the rescale factor. TileCount is announced because it
                // is derived from the level.
                int nOldValue = mZoomLevel;
                mZoomLevel = CoerceZoomLevelValue(value);
                if (nOldValue != mZoomLevel)
                {
                    NotifyPropertyChanged("TileCount");
                    NotifyPropertyChanged("ZoomLevel");
                    OnZoomLevelChanged(nOldValue, mZoomLevel);
                }
            }
        }

        public double X
        {
            get
            {
                return mX;
            }
            set
            {
                double dOldValue = mX;
                mX = CoerceXValue(value);
                if (dOldValue != mX)
                {
                    NotifyPropertyChanged("X");
                    // XIndex is announced when the truncated value changes, and XInTile when the
                    // fractional part changes. Moving X from 1.5 to 2.5 raises X and XIndex but
                    // not XInTile.
                    if ((int)dOldValue != (int)mX)
                        NotifyPropertyChanged("XIndex");
                    if ((dOldValue - (int)dOldValue) != (mX - (int)mX))
                        NotifyPropertyChanged("XInTile");
                }
            }
        }

        public double Y
        {
            get
            {
                return mY;
            }
            set
            {
                double dOldValue = mY;
                mY = CoerceYValue(value);
                if (dOldValue != mY)
                {
                    NotifyPropertyChanged("Y");
                    if ((int)dOldValue != (int)mY)
                        NotifyPropertyChanged("YIndex");
                    if ((dOldValue - (int)dOldValue) != (mY - (int)mY))
                        NotifyPropertyChanged("YInTile");
                }
            }
        }

        public int TileCount
        {
            get
            {
                // Tiles per axis: zoom 0 gives 1, zoom 3 gives 8.
                return (int)(Math.Pow(2, ZoomLevel));
            }
        }

        public int XIndex
        {
            get
            {
                // The remainder wraps X by TileCount: at zoom 2, X 2.75 gives 2 and X 5.25 gives
                // 1.
                return (int)(X % TileCount);
            }
        }

        public int YIndex
        {
            get
            {
                return (int)(Y % TileCount);
            }
        }

        public double XInTile
        {
            get
            {
                // At zoom 2, X 2.75 gives XIndex 2 and XInTile 0.75.
                return X - XIndex;
            }
        }

        public double YInTile
        {
            get
            {
                return Y - YIndex;
            }
        }

        public TilePoint()
        { }

        public TilePoint(int nZoomLevel, double dX, double dY)
        {
            // The level is set while X and Y are still zero, so the rescale changes nothing and
            // the given coordinates stay as passed.
            ZoomLevel = nZoomLevel;
            X = dX;
            Y = dY;
        }

        private int CoerceZoomLevelValue(int nZoomLevel)
        {
            return nZoomLevel;
        }

        private void OnZoomLevelChanged(int nOldZoomLevel, int nNewZoomLevel)
        {
            if (nOldZoomLevel < nNewZoomLevel)
            {
                // Scaling is done in doubles without truncation: zoom 1 to 3 gives factor 4, so X
                // 1.5 becomes 6.
                double dScale = Math.Pow(2, nNewZoomLevel - nOldZoomLevel);
                X *= dScale;
                Y *= dScale;
            }
            if (nOldZoomLevel > nNewZoomLevel)
            {
                double dScale = Math.Pow(2, (double)(nOldZoomLevel - nNewZoomLevel));
                X /= dScale;
                Y /= dScale;
            }
        }

        private double CoerceXValue(double dX)
        {
            return dX;
        }

        private double CoerceYValue(double dY)
        {
            return dY;
        }
    }
}
