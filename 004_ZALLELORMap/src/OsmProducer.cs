/*
 * Produces map tiles either from an optional IRender or by downloading a PNG over HTTP, which is
 * decoded into a BitmapFrame and wrapped in TileData. GetMapTile runs on the caller's thread: it
 * checks the TileCache first and, on a miss, coordinates through a RequestMutex shared by every
 * instance, so one caller produces a tile while others wait and then reread the cache.
 * GetMapTileAsync instead queues requests for a worker thread started in the constructor, which
 * produces each tile, caches it when caching is on and calls the request's delegate. Dispose
 * clears the queue, stops that thread and then disposes the cache.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Collections.Concurrent;

namespace ZALLELOR.Map
{
    internal class OsmProducer : IProducer
    {
        /// <summary>
        /// Static, so every OsmProducer shares one lock table: callers on any instance wait for a
        /// tile that another instance is producing, and CancelAllRequests on any instance cancels
        /// those waits too.
        /// </summary>
        private static RequestMutex RequestMutex = new RequestMutex();

        #region Instance Data

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsRenderEnable = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IRender mRender = null;

        /// <summary>
        /// Set only by Dispose. AsyncMain checks it on every 10 ms poll and exits once it is true.
        /// </summary>
        private bool CancelAsyncMain;
        private Thread TAsyncMain;
        /// <summary>
        /// Filled by GetMapTileAsync from any thread and drained only by the worker thread or by
        /// CancelAllRequests.
        /// </summary>
        private ConcurrentQueue<MapRequest> Requests = new ConcurrentQueue<MapRequest>();
        #endregion

        #region IDispose
        public void Dispose()
        {
            // Emptying the queue first keeps the worker from taking new requests while it is being
            // stopped.
            CancelAllRequests();

            if (TAsyncMain != null)
            {
                CancelAsyncMain = true;
                // The worker polls every 10 ms, so one second is normally enough for it to see the
                // flag. A worker still inside a download is aborted instead.
                if (!TAsyncMain.Join(1000))
                    TAsyncMain.Abort();

            }

            this.Cache.Dispose();
        }
        #endregion

        #region IProducer

        #region CacheAble
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsCacheEnable = true;
        public bool IsCacheEnable
        {
            get { return mIsCacheEnable; }
            set { mIsCacheEnable = value; }
        }

        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TileCache mCache = new TileCache();
        internal TileCache Cache
        {
            get { return this.mCache; }
            private set { this.mCache = value; }
        }

        #region CachePath
        public string CachePath
        {
            // Returns null while caching is off, although the setter still passes the path on to
            // the cache.
            get { return this.IsCacheEnable == false ? null : this.Cache.CachePath; }
            set { this.Cache.CachePath = value; }
        }
        #endregion

        #region IsRenderEnable
        public bool IsRenderEnable
        {
            get
            {
                return mIsRenderEnable;
            }
            set
            {
                mIsRenderEnable = value;
            }
        }
        #endregion // IsRenderEnable

        #region Render
        public IRender Render
        {
            get
            {
                return mRender;
            }
            set
            {
                mRender = value;
            }
        }
        #endregion // Render

        #endregion



        #region Nested classes

        /// <summary>
        /// One queued asynchronous request. Its callback receives the produced tile, or null when
        /// production failed.
        /// </summary>
        private class MapRequest
        {
            public int Zoom;
            public int X;
            public int Y;
            public MapProducedDelegate Delegate;
        }



        #endregion

        #region Create and Destroy

        /// <summary>
        /// The worker starts at once and is not marked as a background thread, so it keeps the
        /// process alive until Dispose stops it.
        /// </summary>
        public OsmProducer()
        {

            TAsyncMain = new Thread(new ThreadStart(this.AsyncMain));
            TAsyncMain.Name = "OsmProducer.AsyncMain ";
            TAsyncMain.Start();

        }

        #endregion



        #region IProducer

        public bool IsAvailable(int nZoom, int nX, int nY)
        {
            if (this.IsCacheEnable == false)
                return false;
            return this.Cache.IsAvailable(nZoom, nX, nY);
        }




        public TileData GetMapTile(int nZoom, int nX, int nY)
        {

            TileData tmp_oMapTile = null;

            // With caching off, the else branch below produces the tile on every call without
            // locking, so concurrent callers may each download it.
            if (this.IsCacheEnable)
            {
                tmp_oMapTile = this.Cache.GetMapTile(nZoom, nX, nY);

                if (tmp_oMapTile == null)
                {

                    // Waits up to five seconds. Locked means this caller produces the tile and
                    // must release the lock, which the finally block does even if production
                    // throws. Released means another caller has finished, so the cache is read
                    // again. TimeOut and Canceled leave the result null.
                    switch (RequestMutex.WaitOfRequest(nZoom, nX, nY, 5000))
                    {
                        case RequestMutex.WaitResult.Locked:
                            try
                            {
                                tmp_oMapTile = this.ProducerMapTile(nZoom, nX, nY);
                                // A null result is not cached, so a later call tries again.
                                if (tmp_oMapTile != null)
                                    this.Cache.AddMapTile(tmp_oMapTile);
                            }
                            finally
                            {
                                RequestMutex.Release(nZoom, nX, nY);
                            }
                            break;

                        case RequestMutex.WaitResult.Released:
                            tmp_oMapTile = this.Cache.GetMapTile(nZoom, nX, nY);
                            break;

                        case RequestMutex.WaitResult.TimeOut:
                        case RequestMutex.WaitResult.Canceled:
                        default:
                            break;
                    }
                }
            }
            else
                tmp_oMapTile = this.ProducerMapTile(nZoom, nX, nY);

            return tmp_oMapTile;
        }

        /// <summary>
        /// The renderer is tried first when rendering is on, and a null from it falls through to a
        /// download. Download errors return null. A decoding error propagates to the caller after
        /// the temp file is deleted.
        /// </summary>
        private TileData ProducerMapTile(int nZoom, int nX, int nY)
        {
            TileData tmp_oTileData = null;

            if (IsRenderEnable)
            {
                tmp_oTileData = Render.RenderMapTile(nZoom, nX, nY);
            }

            if (tmp_oTileData == null)
            {
                // GetTempFileName creates an empty file on disk. Both the failure path and the
                // finally block below delete it.
                string tmp_sTempFile = System.IO.Path.GetTempFileName();
                
                string tmp_sUrl = "";

                // Source 0 is a fixed OpenStreetMap server, 1 the configured BaseUrl, 2 a styled
                // tile service using AppId and AppCode, and any other value a second OpenStreetMap
                // server. For zoom 3, x 4 and y 2, the paths end in /3/4/2.png.
                switch (this.mapTilesSource)
                {
                    case 0:
                        tmp_sUrl = @"https://tile.openstreetmap.de/"
                          + string.Format("{0}/{1}/{2}.png", nZoom, nX, nY);
                        break;

                    case 1:
                        // URL Template für den simulierten Trimble
                        tmp_sUrl = string.Format(this.baseUrl + @"/{0}/{1}/{2}.png", nZoom, nX, nY);
                        break;

                    case 2:
                        // URL Template für HERE API Anfragen
                        string stilHere = "";
                        // Style values outside 0 to 3 use the same URL as style 3.
                        switch (mapTileStyle)
                        {
                            case 0:
                                stilHere = "https://1.base.maps.cit.api.here.com/maptile/2.1/basetile/newest/normal.day";
                                break;
                            case 1:
                                stilHere = "https://1.base.maps.cit.api.here.com/maptile/2.1/maptile/newest/normal.day";
                                break;
                            case 2:
                                stilHere = "https://1.aerial.maps.cit.api.here.com/maptile/2.1/basetile/newest/satellite.day";
                                break;
                            case 3:
                                stilHere = "https://1.aerial.maps.cit.api.here.com/maptile/2.1/maptile/newest/hybrid.day";
                                break;
                            default:
                                stilHere = "https://1.aerial.maps.cit.api.here.com/maptile/2.1/maptile/newest/hybrid.day";
                                break;
                        }

                        // Adds zoom, x, y, a 256 pixel tile size and the png8 format, with AppId
                        // and AppCode as query parameters.
                        tmp_sUrl = stilHere + @"/" + string.Format("{0}/{1}/{2}/256/png8?app_id={3}&app_code={4}", nZoom, nX, nY, this.appId, this.appCode);
                        break;
                    default:
                        tmp_sUrl = @"https://tile.openstreetmap.org/"
                           + string.Format("{0}/{1}/{2}.png", nZoom, nX, nY);
                        break;
                }

                
                // These are process-wide ServicePointManager settings, so they also apply to other
                // connections in the application.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // The log line below prints only the part before '?', so AppId and AppCode are not
                // written to the console.
                using (var client = new System.Net.WebClient()) // WebClient class inherits IDisposable
                {
                    //Use the WebClient to donwload the file.
                    System.Console.WriteLine("Laden der Teilkarte von OSM: \"{0}\"", tmp_sUrl.Split('?')[0]);
                    try
                    {
                        client.DownloadFile(tmp_sUrl, tmp_sTempFile);
                    }
                    catch (System.Exception ex)
                    {
                        // A failed download is logged and no tile is produced.
                        System.Console.WriteLine("{0} Exception caught.", ex);
                        System.IO.File.Delete(tmp_sTempFile);
                        return null;
                    }
                }




                BitmapFrame tmp_oBitmap;
                try
                {
                    // OnLoad decodes the whole image while the stream is open, so the bitmap stays
                    // usable after the stream is disposed and the file is deleted.
                    using (var tmp_oStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(tmp_sTempFile)))
                        tmp_oBitmap = BitmapFrame.Create(tmp_oStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                finally
                {
                    System.IO.File.Delete(tmp_sTempFile);
                }

                tmp_oTileData = new TileData(nZoom, nX, nY, tmp_oBitmap);
            }


            return tmp_oTileData;
        }

        /// <summary>
        /// On a cache hit, the delegate runs synchronously on the caller's thread. Otherwise it
        /// runs later on the worker thread, possibly with null.
        /// </summary>
        public void GetMapTileAsync(int nZoom, int nX, int nY, MapProducedDelegate farDelegate)
        {
            TileData tmp_oMapTile = this.IsCacheEnable == false ? null : this.Cache.GetMapTile(nZoom, nX, nY);

            if (tmp_oMapTile != null)
                farDelegate(tmp_oMapTile);
            else
                Requests.Enqueue(new MapRequest { Zoom = nZoom, X = nX, Y = nY, Delegate = farDelegate });
        }

        /// <summary>
        /// An exception from production is logged and the delegate receives null. An exception
        /// thrown by the delegate itself is swallowed by the outer catch, and the loop continues.
        /// </summary>
        private void AsyncMain()
        {

            while (CancelAsyncMain == false)
            {

                try
                {
                    while (CancelAsyncMain == false)
                    {
                        if (this.Requests.Count > 0)
                            break;
                        Thread.Sleep(10);
                    }
                    
                    MapRequest request;
                    // After cancellation the queue may be empty; request then stays null and
                    // nothing happens.
                    Requests.TryDequeue(out request);
                    if (request != null && request.Delegate != null)
                    {
                        TileData tile = null;
                        try
                        {
                            tile = this.ProducerMapTile(request.Zoom, request.X, request.Y);
                            if (this.IsCacheEnable && tile != null)
                                this.Cache.AddMapTile(tile);
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("{0} Exception caught.", ex);
                        }

                        request.Delegate(tile);
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch { }
            }
        }


        /// <summary>
        /// Dropped requests never get their delegates called. A request the worker has already
        /// taken still completes.
        /// </summary>
        public void CancelAllRequests()
        {

            while (Requests.TryDequeue(out _))
            {};
            // This lock table is static, so waiters of every other OsmProducer are released as
            // well.
            RequestMutex.CancelAllRequests();
        }



        #endregion

        #region New Instance Methods



        #endregion


        #region New Instance Properties

        #region AppId
        private string appId;
        public string AppId
        {
            get { return appId; }
            set { appId = value; }
        }
        #endregion // AppId

        #region AppCode
        private string appCode;
        public string AppCode
        {
            get { return appCode; }
            set { appCode = value; }
        }
        #endregion // AppCode

        #region BaseUrl
        /// <summary>
        /// Prefix of source 1 URLs, followed by /zoom/x/y.png.
        /// </summary>
        private string baseUrl;
        public string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }
        #endregion // BaseUrl

        #region MapTilesSource
        /// <summary>
        /// Selects the URL scheme in the switch of ProducerMapTile.
        /// </summary>
        private int mapTilesSource;
        public int MapTilesSource
        {
            get { return mapTilesSource; }
            set { mapTilesSource = value; }
        }
        #endregion // MapTilesSource

        #region MapTileStyle
        private int mapTileStyle;
        public int MapTileStyle
        {
            get { return mapTileStyle; }
            set { mapTileStyle = value; }
        }
        #endregion // MapTileStyle

        #region MapTileCopyrightText
        private string mapTileCopyrightText;
        public string MapTileCopyrightText
        {
            get { return mapTileCopyrightText; }
            set { mapTileCopyrightText = value; }
        }
        #endregion // MapTileCopyrightText

        #region MapTileCopyrightLink
        private string mapTileCopyrightLink;
        public string MapTileCopyrightLink
        {
            get { return mapTileCopyrightLink; }
            set { mapTileCopyrightLink = value; }
        }
        #endregion // MapTileCopyrightLink

        #endregion

    }


}
