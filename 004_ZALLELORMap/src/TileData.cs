/*
 * Holds one map tile's zoom level, integer column X and row Y, and an optional bitmap, and raises
 * PropertyChanged for each of them. Changing Zoom moves the tile to the matching tile at the new
 * level by scaling X and Y by a power of two, and it clears the bitmap. X and Y are set only in
 * this class: by the constructors, Adopt or a zoom change.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media.Imaging;

namespace ZALLELOR.Map
{
    [DebuggerDisplay("Zoom: {Zoom,nq}; X: {X,nq}; Y: {Y,nq}")]
    public class TileData : INotifyPropertyChanged
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mZoom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mX;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mY;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BitmapSource mImage;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string szPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
        }

        public int Zoom
        {
            get
            {
                return mZoom;
            }
            set
            {
                if (mZoom != value)
                {
                    // Going deeper multiplies both coordinates: zoom 3 to 5 gives scale 4, so X 5
                    // becomes 20.
                    if(mZoom < value)
                    {
                        int nScale = (int)(Math.Pow(2, value - mZoom));
                        X *= nScale;
                        Y *= nScale;
                    }
                    // Going up uses integer division, which truncates: zoom 5 to 3 with X 21 gives
                    // 21 / 4 = 5.
                    if(mZoom > value)
                    {
                        int nScale = (int)(Math.Pow(2, mZoom - value));
                        X /= nScale;
                        Y /= nScale;
                    }
                    mZoom = value;
                    Image = null;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }

        public int X
        {
            get
            {
                return mX;
            }
            private set
            {
                mX = value;
                NotifyPropertyChanged("X");
            }
        }

        public int Y
        {
            get
            {
                return mY;
            }
            private set
            {
                mY = value;
                NotifyPropertyChanged("Y");
            }
        }

        public BitmapSource Image
        {
            get
            {
                return mImage;
            }
            internal set
            {
                mImage = value;
                NotifyPropertyChanged("Image");
            }
        }

        public TileData(int nZoom, int nX, int nY)
        {
            // Zoom is set while X and Y are still zero, so its rescaling changes nothing and the
            // given coordinates are stored as passed.
            Zoom = nZoom;
            X = nX;
            Y = nY;
        }

        public TileData(int nZoom, int nX, int nY, BitmapSource oImage)
            : this(nZoom, nX, nY)
        {
            // The image is assigned after the chained constructor, whose Zoom setter may already
            // have cleared it.
            Image = oImage;
        }

        public TileData(TileData oMapTile)
        {
            Adopt(oMapTile);
        }

        public TileData Adopt(TileData oMapTile)
        {
            // Copying Zoom first rescales this tile's own coordinates and clears its image. X, Y
            // and Image are then overwritten from the source, so the result matches it and refers
            // to the same bitmap. A null argument throws on the first member access.
            Zoom = oMapTile.Zoom;
            X = oMapTile.X;
            Y = oMapTile.Y;
            Image = oMapTile.Image;
            return this;
        }


    }
}
