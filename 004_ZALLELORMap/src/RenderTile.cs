/*
 * Groups the points to draw inside one map tile, and keeps the tiles of one zoom level in a list
 * sorted by X, then Y. RenderCollection.GetRenderTile finds a tile with a binary search followed
 * by a linear one, creates and inserts it when it is missing, and caches the last tile it
 * returned. RenderTile converts TilePoint positions into in-tile RenderPoints and finds
 * neighboring tiles through its owning collection, so Collection must be set before
 * GetNeighborTile is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;

namespace ZALLELOR.Map
{
    //
    // eine Collection zum Rendern einer Kachel
    //
    [DebuggerDisplay("Zoom: {Zoom.ToString(\"D\"),nq}; X: {X.ToString(\"D\"),nq}; Y: {Y.ToString(\"D\"),nq}")]
    internal sealed class RenderTile
    {
        /// <summary>
        /// Set by RenderCollection when it creates the tile; GetNeighborTile throws while it is
        /// null.
        /// </summary>
        internal RenderCollection Collection;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mZoom;
        public int Zoom
        {

            get { return mZoom; }
            set
            {
                // Changing the zoom rescales the tile index by a power of two. From zoom 3 to 5, X
                // 2 becomes 8; from 5 back to 3, X 9 becomes 2 through integer division.
                if (mZoom != value)
                {
                    if (mZoom < value)
                    {
                        int nFactor = (int)Math.Pow(2, (value - mZoom));
                        X *= nFactor;
                        Y *= nFactor;
                    }
                    if (mZoom > value)
                    {
                        int nFactor = (int)Math.Pow(2, (mZoom - value));
                        X /= nFactor;
                        Y /= nFactor;
                    }
                    mZoom = value;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mX;
        public int X { get => mX;
            private set => mX = value;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mY;
        public int Y
        {
            get => mY;
            private set => mY = value;
        }

        internal Collection<RenderPoint> Points = new Collection<RenderPoint>();
        public RenderTile(int nZoom, int nX, int nY)
        {
            // Zoom is set first, while X and Y are still 0, so the rescaling in its setter has no
            // effect before the real indices are assigned.
            Zoom = nZoom;
            X = nX;
            Y = nY;
        }

        public void AddPoint(RenderPoint oPoint)
        {
            Points.Add(oPoint);
        }
        public void AddPoint(TilePoint oPoint, RenderPoint.Types ePointType)
        {
            // Points outside this tile are dropped without notice.
            RenderPoint oRenderPoint = GetRenderPoint(oPoint);
            if (oRenderPoint != null)
            {
                oRenderPoint.Type = ePointType;
                AddPoint(oRenderPoint);
            }
        }

        public RenderPoint GetRenderPoint(TilePoint oPoint)
        {
            // The ranges include X+1 and Y+1, so a point on the far border belongs both to this
            // tile and to the neighbor whose range starts there.
            if (oPoint.X < X || oPoint.X > (X + 1))
            {
                return null;
            }
            if (oPoint.Y < Y || oPoint.Y > (Y + 1))
            {
                return null;
            }

            RenderPoint oRenderPoint = new RenderPoint(oPoint.XInTile, oPoint.YInTile);
            // A point that passes the range check but is indexed to another tile is pinned to 1 on
            // that axis, which places it on this tile's far edge.
            if (oPoint.XIndex != X)
            {
                oRenderPoint.X = 1;
            }
            if (oPoint.YIndex != Y)
            {
                oRenderPoint.Y = 1;
            }
            return oRenderPoint;
        }
        // liefert die an einer angegebenen Kachelgrenze angrenzende Kachel
        public RenderTile GetNeighborTile(TilePoint oSharePoint, TilePoint oTargetPoint)
        {
            if (Collection == null)
            {
                throw new InvalidOperationException("Das Objekt ist keiner Collection zugeordnet.");
            }

            // Kachelnummer nur für alle internen Punkte
            int nTileX = oSharePoint.XIndex;
            int nTileY = oSharePoint.YIndex;

            // Allgemeinfall untere oder linke Seite
            if (oSharePoint.XInTile == 0 && oSharePoint.YInTile == 0)
            {
                // On a corner, the neighbor is one step back on each axis where the target lies
                // before the share point; on any other axis the share point's own index is kept.
                if (oTargetPoint.X < oSharePoint.X)
                {
                    nTileX = oSharePoint.XIndex - 1;
                }
                if (oTargetPoint.Y < oSharePoint.Y)
                {
                    nTileY = oSharePoint.YIndex - 1;
                }
            }
            else // rechte oder untere Seite sind auszuweiten
            {
                // On an X border, a share point indexed to this tile marks the near side, so the
                // neighbor is one lower, for example tile 4 gives 3. Otherwise the neighbor is the
                // share point's own index, for example 5.
                if (oSharePoint.XInTile == 0)
                {
                    if (oSharePoint.XIndex == X)
                    {
                        nTileX = oSharePoint.XIndex - 1;
                    }
                    else
                    {
                        nTileX = oSharePoint.XIndex;
                    }
                }
                // The Y border works the same way. A share point on neither border yields its own
                // tile.
                if (oSharePoint.YInTile == 0)
                {
                    if (oSharePoint.YIndex == Y)
                    {
                        nTileY = oSharePoint.YIndex - 1;
                    }
                    else
                    {
                        nTileY = oSharePoint.YIndex;
                    }
                }
            }
            // Creates the neighbor in the collection if it does not exist yet, and gives null if
            // the collection's lock is not obtained within one second.
            return Collection.GetRenderTile(nTileX, nTileY);
        }
    }
    //
    // Sammlung von RenderTile 
    //
    internal class RenderCollection : IEnumerable<RenderTile>
    {
        public IEnumerator<RenderTile> GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        //
        // Primärschlüssels
        //
        public int Zoom { get; private set; }

        //
        // Zugriff auf das letzte Element...
        //
        private RenderTile LastUsed;
        // 
        // Anzahl der vorgehaltenen RenderTile
        //
        public int Count
        {
            get { return Items.Count; }
        }

        public RenderTile this[int nIndex]
        {
            get { return Items[nIndex]; }
        }

        //
        // zur Aufnahme der Elemente
        //
        Collection<RenderTile> Items = new Collection<RenderTile>();
        /// <summary>
        /// Serializes lookups and insertions in GetRenderTile.
        /// </summary>
        Mutex Mutex = new Mutex();
        //
        // CTOR
        //
        public RenderCollection(int nZoom)
        {
            Zoom = nZoom;
        }

        //
        // liefert ein RenderTile für eine Kachel
        //
        public RenderTile GetRenderTile(int nX, int nY)
        {
            if (Mutex.WaitOne(1000))
            {
                try
                {
                    // LastUsed skips the search when the same tile is requested again.
                    if (LastUsed == null || LastUsed.X != nX || LastUsed.Y != nY)
                    {
                        // IndexOf returns the index of a match, or the bitwise complement of the
                        // insertion point. Complementing again gives the position that keeps Items
                        // sorted by X, then Y.
                        int nIndex = IndexOf(nX, nY);
                        if (nIndex < 0) // nicht vorhanden
                        {
                            // lege neu an
                            nIndex = ~nIndex;
                            Items.Insert(nIndex, new RenderTile(Zoom, nX, nY) { Collection = this } );
                        }
                        LastUsed = Items[nIndex];
                    }
                    return LastUsed;
                }
                finally
                {
                    Mutex.ReleaseMutex();
                }
            }
            // Reached only when the lock is not obtained within one second.
            return null;
        }
        //
        // indexOf nach ZALLELOR Chapter 5
        //
        private int IndexOf(int nX, int nY) {
            // Seltene Funktionsaufrufe CLAUSE:TRIV
            if (Items.Count <= 0) {
                // An empty list gives -1, whose complement 0 puts the first tile at the start.
                return -1; // Rückgabe Element nicht gefunden
            }
            int nFrom = 0;  // initialisiere L0
            int nTo = Items.Count - 1; // initupto
            // The binary phase halves the interval while it spans more than five items. Bounds
            // move onto the middle instead of past it, so the final interval still contains the
            // match or the insertion point.
            int nIndex = nTo / 2;
            // solange ein angemessener Suchintervallbereich vorliegt  CLAUSE:INV
            while (nTo - nFrom > 5) {
                // bestimme neuen Index und den darunterliegenden Wert
                nIndex = nFrom + (nTo - nFrom) / 2;
                RenderTile oTile = Items[nIndex];
                // suche Element
                if (oTile.Zoom == Zoom)
                {
                    if (oTile.X < nX) {
                        // im oberen Feldbereich suchen  CLAUSE:GAME itemform
                        nFrom = nIndex;
                    }
                    else if (oTile.X > nX)
                    {
                        // im unteren Feldbereich suchen CLAUSE:GAME itemform
                        nTo = nIndex;
                    }
                    else if (oTile.Y < nY)
                    {
                        // im oberen Feldbereich suchen  CLAUSE:GAME itemform
                        nFrom = nIndex;
                    }
                    else if (oTile.Y > nY)
                    {
                        // im unteren Feldbereich suchen CLAUSE:GAME itemform
                        nTo = nIndex;
                    }
                    else
                    {
                        // Name entspricht dem Suchargument  CLAUSE:GAME finish
                        return nIndex;
                    }
                }
            }
            // zeilengenaue Suche CLAUSE:TRIV
            nIndex = nFrom;
            // The linear phase scans the narrowed interval and stops at the first tile beyond (nX,
            // nY); running through to nTo + 1 puts the insertion point after the interval.
            // Example: for tiles (1,1),(1,3),(2,0) and a search for (1,2), the scan passes (1,1)
            // and stops at (1,3) at index 1, so ~1 = -2 is returned and GetRenderTile inserts at
            // 1.
            for (; nIndex <= nTo; nIndex++) // Merke: untere Grenze <= obere Grenze !
            {
                RenderTile oTile = Items[nIndex];
                // Only tiles with this collection's zoom are compared; all others are stepped
                // over.
                if ( oTile.Zoom == Zoom)
                {
                    if (oTile.X >= nX)
                    {
                        if (oTile.X > nX) // alle Elemente ungleich bestehen  CLAUSE:GAME lasttest
                        {
                            break; // mit eingefügter Rückgabe entf.
                        }
                        else if (oTile.Y >= nY)
                        {
                            if (oTile.Y > nY) // alle Elemente ungleich bestehen  CLAUSE:GAME lasttest
                            {
                                break; // mit eingefügter Rückgabe entf.
                            }
                            else
                            {
                                // Element gefunden
                                return nIndex; // CLAUSE:GAME finish
                            }
                        }
                    }
                }
            }
            // Element nicht gefunden - nIndex ist um eine Stelle zu weit!
            return ~nIndex;
        }

        public bool IsExistTile(int nZoom, int nX, int nY)
        {
            // Any zoom other than the collection's own reports false without a search.
            return nZoom != Zoom ? false : IndexOf(nX, nY) >= 0;
        }

        //
        // Zugriff auf definierte Elemente
        //
        public bool Remove(RenderTile oTile)
        {
            // The cache is dropped along with the tile, so GetRenderTile cannot return a removed
            // tile.
            if (LastUsed == oTile)
            {
                LastUsed = null;
            }
            return Items.Remove(oTile);
        }

        public void Clear()
        {
            Items.Clear();
            // Resetting the cache stops GetRenderTile from returning a tile that is no longer in
            // Items.
            LastUsed = null;
        }

    }
}
