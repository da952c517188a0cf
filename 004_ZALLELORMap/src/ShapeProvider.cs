/*
 * Serves shape tiles produced by a ShapeRender, with a TileCache in front of it. The synchronous
 * GetMapTile checks the cache first, then uses this provider's RequestMutex so concurrent callers
 * for the same tile render it once. Asynchronous requests go into a concurrent queue drained by a
 * worker thread started in the constructor, which renders, caches and calls back on that thread.
 * Dispose signals the worker, waits up to one second, aborts it if needed, and disposes the cache.
 * Render must be assigned before any tile is requested.
 */
using System.Collections.Concurrent;
using System.Diagnostics;

namespace ZALLELOR.Map
{
    public abstract class ShapeRender : IRender
    {
        public abstract bool IsTileNeeded(int nZoom, int nX, int nY);
        public abstract TileData RenderMapTile(int nZoom, int nX, int nY);
    }


    public class ShapeProvider : IProvider, System.IDisposable
    {
        #region object setup and tear down

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ShapeRender mRender;

        /// <summary>
        /// Dispose sets this flag, and the worker loop checks it on each pass.
        /// </summary>
        private bool CancelAsyncMain;
        private System.Threading.Thread TAsyncMain;

        public void Dispose()
        {
            if (this.TAsyncMain != null)
            {
                CancelAsyncMain = true;
                // The worker checks the flag about every 10 ms while idle, so a one-second join
                // normally suffices unless a render is still running.
                if (!TAsyncMain.Join(1000))
                {
                    TAsyncMain.Abort();
                }
            }

            Cache.Dispose();
        }
        #endregion

        #region public properties

        public bool IsCacheEnable
        {
            get { return mIsCacheEnable; }
            set { mIsCacheEnable = value; }
        }

        internal TileCache Cache
        {
            get { return mCache; }
            private set { mCache = value; }
        }

        public bool ClearCacheByClose
        {
            get
            {
                // With the cache disabled, these getters report false or null, but the setters
                // still write to the cache object.
                if (!IsCacheEnable) return false;
                return Cache.IsClearByClose;
            }
            set { Cache.IsClearByClose = value; }
        }

        public string CachePath
        {
            get
            {
                if (!IsCacheEnable) return null;
                return Cache.CachePath;
            }
            set { Cache.CachePath = value; }
        }

        public ShapeRender Render { get => mRender; set => mRender = value; }

        #endregion

        #region private fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsCacheEnable = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TileCache mCache = new TileCache("ProviderCache");

        #endregion

        #region Konstruktoren
        public ShapeProvider()
        {
            TAsyncMain = new System.Threading.Thread(AsyncMain) { Name = "ShapeProvider.AsyncMain" };
            TAsyncMain.Start();
        }
        #endregion

        #region public methods

        public bool IsTileNeeded(TileData oMapTile)
        {
            return IsTileNeeded(oMapTile.Zoom, oMapTile.X, oMapTile.Y);
        }

        public bool IsTileNeeded(int nZoom, int nX, int nY)
        {
            return Render.IsTileNeeded(nZoom, nX, nY);
        }

        public bool IsAvailable(TileData oMapTile)
        {
            return IsAvailable(oMapTile.Zoom, oMapTile.X, oMapTile.Y);
        }
        public bool IsAvailable(int nZoom, int nX, int nY)
        {
            // Only a cached tile counts as available; this never triggers a render.
            return IsCacheEnable && Cache != null && Cache.IsAvailable(nZoom, nX, nY);
        }

        public TileData GetMapTile(TileData oMapTile, int nTimeOut)
        {
            TileData oResultTile = GetMapTile(oMapTile.Zoom, oMapTile.X, oMapTile.Y, nTimeOut);
            if (oResultTile != null)
            {
                // This returns null when no tile was produced, whether from a timeout, a
                // cancellation, or a tile the shape doesn't touch.
                return oMapTile.Adopt(oResultTile);
            }
            return null;
        }

        public TileData GetMapTile(int nZoom, int nX, int nY, int nTimeOut)
        {
            TileData oResult = null;

            if (IsCacheEnable)
            {
                oResult = Cache.GetMapTile(nZoom, nX, nY);
                if (oResult == null)
                {
                    // Each provider has its own RequestMutex; only the caller that gets Locked
                    // renders a tile, and the others wait and then read it from the cache.
                    switch (RequestMutex.WaitOfRequest(nZoom, nX, nY, nTimeOut))
                    {
                        // A timeout or cancellation leaves the result null.
                        case RequestMutex.WaitResult.TimeOut: break;
                        case RequestMutex.WaitResult.Canceled: break;
                        case RequestMutex.WaitResult.Locked:
                            try
                            {
                                // The render returns null for tiles the shape doesn't touch; null
                                // isn't cached, so such tiles are rendered again on every request.
                                oResult = Render.RenderMapTile(nZoom, nX, nY);
                                if (oResult != null)
                                {
                                    Cache.AddMapTile(oResult);
                                }
                            }
                            finally
                            {
                                // Releasing in finally makes sure waiting callers get Released
                                // even if rendering throws.
                                RequestMutex.Release(nZoom, nX, nY);
                            }
                            break;
                        case RequestMutex.WaitResult.Released:
                            // Another caller rendered the tile; reading the cache gives it, or
                            // null if that render produced nothing.
                            oResult = Cache.GetMapTile(nZoom, nX, nY);
                            break;
                        default: break;
                    }
                }
            }
            else
            {
                // Without the cache, the tile is rendered on the calling thread without any mutex
                // coordination.
                oResult = Render.RenderMapTile(nZoom, nX, nY);
            }

            return oResult;
        }
        public void GetMapTileAsync(TileData oMapTile, MapProvidedDelegate farDelegate)
        {
            GetMapTileAsync(oMapTile.Zoom, oMapTile.X, oMapTile.Y, farDelegate);
        }

        public void GetMapTileAsync(int nZoom, int nX, int nY, MapProvidedDelegate farDelegate)
        {
            // On a cache hit, the delegate runs synchronously on the caller's thread; otherwise it
            // later runs on the worker thread.
            TileData oResult = IsCacheEnable ? Cache.GetMapTile(nZoom, nX, nY) : null;
            if (oResult != null)
            {
                farDelegate.Invoke(oResult);
                return;
            }

            Requests.Enqueue(new MapRequest()
            {
                Zoom = nZoom,
                X = nX,
                Y = nY,
                Delegate = farDelegate
            });
        }

        private class MapRequest
        {
            public int Zoom;
            public int X;
            public int Y;
            public MapProvidedDelegate Delegate;
        }

        ConcurrentQueue<MapRequest> Requests = new ConcurrentQueue<MapRequest>();

        private void AsyncMain()
        {
            while (!CancelAsyncMain)
            {
                try
                {
                    while (!CancelAsyncMain && Requests.Count <= 0) System.Threading.Thread.Sleep(10);
                    MapRequest oRequest;
                    // The dequeue can fail if CancelAllRequests emptied the queue; oRequest then
                    // stays null and the loop continues.
                    Requests.TryDequeue(out oRequest);
                    if (oRequest != null && oRequest.Delegate != null)
                    {
                        // This path bypasses the RequestMutex that GetMapTile uses.
                        TileData oResult = Render.RenderMapTile(oRequest.Zoom, oRequest.X, oRequest.Y);
                        if (IsCacheEnable && oResult != null)
                        {
                            Cache.AddMapTile(oResult);
                        }
                        // The callback receives null for tiles that aren't needed, and it runs on
                        // the worker thread, so UI code must marshal its own updates.
                        oRequest.Delegate(oResult);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // An abort from Dispose ends the loop; any other exception, including one
                    // thrown by the callback, is swallowed and the worker continues.
                    break;
                }
                catch
                {
                    // Immer ticken lassen, auch wenn es Fehler gegeben hat
                }
            }
        }

        /// <summary>
        /// Drops queued requests and wakes any threads waiting on this provider's mutex.
        /// </summary>
        public void CancelAllRequests()
        {
            MapRequest tmpRequest;
            // Requests dropped here never have their callbacks invoked.
            while (Requests.TryDequeue(out tmpRequest))
            {
                ;
            }
            RequestMutex.CancelAllRequests();
        }
        #endregion

        /// <summary>
        /// Each provider has its own mutex, so tile locking isn't shared with other providers.
        /// </summary>
        private RequestMutex RequestMutex = new RequestMutex();
    }
}
