using System.Diagnostics;
using System.Windows;

namespace ZALLELOR.Map
{
	/// <summary>
	/// Adds a cache and per-tile request locking in front of an IProducer.
	/// </summary>
	internal class TileProvider : IProvider
	{

        /// <summary>
        /// Separate lock table from the one in OsmProducer, one per provider to match its own cache.
        /// </summary>
        private RequestMutex RequestMutex = new RequestMutex();
        #region Instance Data

        #endregion

        #region IDispose
        public void Dispose()
        {
            this.CancelAllRequests();

            this.Cache.Dispose();
		}

        #endregion

		#region IProvider

        #region DependencyProperties
        #endregion

        #region Producer

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IProducer mProducer;
        
        public IProducer Producer
        {
            get { return this.mProducer; }
            set { this.mProducer = value; }
        }

        #endregion


        #region CacheEnable
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsCacheEnable = true;
        public bool IsCacheEnable
        {
            get { return mIsCacheEnable; }
            set { mIsCacheEnable = value; }
        }
        #endregion

        #region Cache

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TileCache mCache = new TileCache();
        internal TileCache Cache
        {
            get { return this.mCache; }
            private set { this.mCache = value; }
        }
        #endregion

        #region CachePath
        public string CachePath
        {
            get { return this.IsCacheEnable == false ? null : this.Cache.CachePath; }
            set { this.Cache.CachePath = value; }
        }
        #endregion

        #endregion

        #region Create and Destroy

		public TileProvider() { }

        public TileProvider(IProducer iProducer) : this()
		{
			this.SetProducer(iProducer);
		}

        #endregion Create and destroy

        #region Instance Methods

        #region New Instance Methods

		public void SetProducer(IProducer iProducer)
		{
			this.SetProducer(iProducer, true);
		}

		public void SetProducer(IProducer iProducer, bool bClearCache)
		{
			this.Producer = iProducer;
			if (bClearCache == true)
				this.Cache.Clear();

		}




        #endregion

        #region IProvider





        public bool IsTileNeeded(TileData oMapTile)
        {
            return IsTileNeeded(oMapTile.Zoom, oMapTile.X, oMapTile.Y);
        }
        public bool IsTileNeeded(int nZoom, int nX, int nY)
        {
            // Every tile coordinate is treated as needed.
            return true;
        }

        public bool IsAvailable(TileData oMapTile)
        {
            return IsAvailable(oMapTile.Zoom, oMapTile.X, oMapTile.Y);
        }
        public bool IsAvailable(int nZoom, int nX, int nY)
        {
            if (IsCacheEnable == false || this.Cache == null)
                return false;
            return this.Cache.IsAvailable(nZoom, nX, nY);
        }


        /// <summary>
        /// Liefert die angeforderde Tile oder null. 
        /// </summary>
        /// <param name="oMapTile">Anzufordernde Tile</param>
        /// <param name="nTimeOut">Die Zeit, wniger auf die angeforderte Tile zu warten.
        /// - Wenn ungleich 0, wird im interen Cache gesucht. Wird eine Tile in der Warteschlage gefunden, wird gewartet
        /// - Wenn 0, wird gewartet, bis die Tile im Cache gefunden wurde.
        /// </param>
        /// <returns></returns>
        public TileData GetMapTile(TileData oMapTile, int nTimeOut)
        {
            var tmp_oTileData = this.GetMapTile(oMapTile.Zoom, oMapTile.X, oMapTile.Y, nTimeOut);
			if (tmp_oTileData == null)
				return null;
			// The result is merged into the caller's tile object rather than returning the cached
			// one.
			return oMapTile.Adopt(tmp_oTileData);
        }
        /// <summary>
        /// Liefert die angeforderde Tile oder null. 
        /// </summary>
        /// <param name="nZoom"></param>
        /// <param name="nX"></param>
        /// <param name="nY"></param>
        /// <param name="nTimeOut">Die Zeit, wniger auf die angeforderte Tile zu warten.
        /// - Wenn ungleich 0, wird im interen Cache gesucht. Wird eine Tile in der Warteschlage gefunden, wird gewartet
        /// - Wenn 0, wird gewartet, bis die Tile im Cache gefunden wurde.
        /// </param>
        /// <returns></returns>
        public TileData GetMapTile(int nZoom, int nX, int nY, int nTimeOut)
        {

            TileData tmp_oMapTile = null;

            if (this.IsCacheEnable)
            {
                tmp_oMapTile = this.Cache.GetMapTile(nZoom, nX, nY);

                if (tmp_oMapTile == null)
                {

                    // Losers of the lock wait up to nTimeOut and then read the cache; timeout or
                    // cancel yields null.
                    switch (RequestMutex.WaitOfRequest(nZoom, nX, nY, nTimeOut))
                    {
                        case RequestMutex.WaitResult.Locked:
                            try
                            {
                                tmp_oMapTile = this.Producer.GetMapTile(nZoom, nX, nY);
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
                tmp_oMapTile = this.Producer.GetMapTile(nZoom, nX, nY);

            return tmp_oMapTile;
        }

        /// <summary>
        /// Liefert die angeforderde Tile oder null. 
        /// </summary>
        /// <param name="oMapTile">Anzufordernde Tile</param>
        public void GetMapTileAsync(TileData oMapTile, MapProvidedDelegate farDelegate)
        {
            this.GetMapTileAsync(oMapTile.Zoom, oMapTile.X, oMapTile.Y, farDelegate);
        }
        public void GetMapTileAsync(int nZoom, int nX, int nY, MapProvidedDelegate farDelegate)
        {
            var tmp_oMapTile = this.IsCacheEnable == false ? null : this.Cache.GetMapTile(nZoom, nX, nY);

            if (tmp_oMapTile != null)
               farDelegate(tmp_oMapTile);
            else
               this.Producer.GetMapTileAsync(nZoom, nX, nY, new MapProducedDelegate(
                     (d)=>
                     {
                          // Caches the produced tile before passing it on, so the next sync or
                          // async call finds it.
                          if (this.IsCacheEnable)
                                this.Cache.AddMapTile(d); 
                          farDelegate(d); 
                     }));
        }





        public void CancelAllRequests()
        {
            // Throws if no producer is set.
            this.Producer.CancelAllRequests();
            RequestMutex.CancelAllRequests();
        }
        #endregion

        #endregion Instance Methods
    }
}
