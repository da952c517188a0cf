/*
 * Fills a canvas layer with one TileGrid per visible tile of the current Orientation and keeps the
 * grids placed as the view moves. The map repeats horizontally, and Replay counts how many map
 * widths a copy is shifted. Preview handlers on Orientation clamp the zoom and the vertical
 * position before they are applied. Replacing Provider disposes the old one and rebuilds every
 * grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;

using System.Windows.Media.Effects;


namespace ZALLELOR.Map
{
    public class TileLayer : Layer, IDisposable
    {
        /// <summary>
        /// The old provider is always disposed. A new non-null provider clears the layer and
        /// redraws. Setting null, as Dispose does, only disposes the old provider.
        /// </summary>
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(
                                                                        "Provider",
                                                                        typeof(IProvider),
                                                                        typeof(TileLayer),
                                                                        new UIPropertyMetadata(null, (d, e) =>
        {
            var oldProvider = e.OldValue as IProvider;
            var newProvider = e.NewValue as IProvider;

            if (oldProvider != null)
                oldProvider.Dispose();

            var tileLayer = d as TileLayer;
            if (tileLayer != null)
            {
                if (newProvider != null) tileLayer.InvalidateLayer(true);
            }
        }));


        public void Dispose()
        {
            this.Provider = null;
        }



        #region Instance Data

        #endregion Instance Data
        #region New Instance Properties




        #endregion New Instance Properties





        #region DependencyProperties

        #region Property Provider
        [Bindable(true),
        Browsable(false)]
        public IProvider Provider
        {
            get { return (IProvider)GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }
        #endregion Property Provider
        #endregion DependencyProperties


        #region Create and destroy

        public TileLayer()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        #endregion Create and destroy

        #region Eventhandling


        /// <summary>
        /// OnRedrawLayer returns early until IsLoaded is true, so this call draws the first tiles.
        /// Orientation events are hooked only if Orientation is set at load time.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            if (this.Orientation != null)
            {
                this.Orientation.PreviewZoomChange += new ZoomChangedEventHandler(OnPreviewZoomChange);
                this.Orientation.PreviewYPosChange += new PositionChangedEventHandler(OnPreviewYPosChange);
                this.Orientation.ZoomChanged += new ZoomChangedEventHandler(OnZoomChanged);
            }

            OnRedrawLayer();
        }

        /// <summary>
        /// Raises the zoom to the minimum that CalcMinZoomForGuiSize returns for the new height.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            if (this.Orientation == null)
                return;
            var minZoom = this.Orientation.CalcMinZoomForGuiSize(ActualHeight);

            if (this.Orientation.Zoom < minZoom)
            {
                Orientation.Zoom = minZoom;
            }
        }
        public override void OnMapPanelClosed(object sender, EventArgs e)
        {
            base.OnMapPanelClosed(sender, e);
            if (this.Provider != null)
                this.Provider.Dispose();
        }
        /// <summary>
        /// Applies the same minimum to the pending zoom before it takes effect.
        /// </summary>
        private void OnPreviewZoomChange(object oSender, ZoomChangedEventArgs oArgs)
        {
            var _minZoom = this.Orientation.CalcMinZoomForGuiSize(ActualHeight);
            if (oArgs.NewZoom < _minZoom)
                oArgs.NewZoom = _minZoom;
        }

        /// <summary>
        /// Positions are in tiles. With ActualHeight 600 and TileSize 256, the view shows 2.34
        /// tiles. With TileCount 2 the map is centred at -(2.34 - 2) / 2 = -0.17. With TileCount 4
        /// the position is clamped to the range 0 to 1.66.
        /// </summary>
        private void OnPreviewYPosChange(object oSender, PositionChangedEventArgs oArgs)
        {
            if (Orientation.TileCount < (ActualHeight / Orientation.TileSize))
            {
                oArgs.NewPosition = -((ActualHeight / Orientation.TileSize - Orientation.TileCount) / 2);
                return;
            }

            var _now = Math.Min(Orientation.TileCount, ActualHeight / Orientation.TileSize);
            var _max = Orientation.TileCount - _now;
            if (oArgs.NewPosition < 0)
                oArgs.NewPosition = 0;
            if (oArgs.NewPosition > _max)
                oArgs.NewPosition = _max;
        }

        /// <summary>
        /// Only a change of the integer part of the zoom cancels pending requests, for example 3.9
        /// to 4.1 but not 3.2 to 3.8.
        /// </summary>
        private void OnZoomChanged(object oSender, ZoomChangedEventArgs oArgs)
        {
            if ((int)oArgs.NewZoom != (int)oArgs.OldZoom && this.Provider != null)
                this.Provider.CancelAllRequests();
        }



        #endregion Eventhandling

        #region Instance Methods



        #region Overrides


        public override void OnRedrawLayer()
        {
            if (this.IsLoaded == false)
                return;

            // This return also guards the division and modulo by TileCount below.
            if (Orientation.TileCount <= 0)
                return;

            if (Provider == null)
                return;

            int nMaxReplay = 0;
            // One column more than fits, because the XInTile offset leaves a partial tile at each
            // edge. Width 1000 and TileSize 256 give ceil(3.9) + 1 = 5.
            int xCount = (int)(Math.Ceiling(ActualWidth / Orientation.TileSize)) + 1;
            int yCount = (int)Math.Min(Orientation.TileCount, Math.Ceiling(ActualHeight / Orientation.TileSize) + 1);

            // With TileCount 4, XIndex 2 and 5 columns, nMaxReplay is 7 / 4 = 1, and tiles 4 to 6
            // become X 0 to 2 with Replay 1.
            if (Orientation.TileCount < Orientation.XIndex + xCount)
                nMaxReplay = (Orientation.XIndex + xCount) / Orientation.TileCount;

            // YIndex is negative when the map is centred. Rows still start at 0, while placement
            // below uses the raw YIndex, which moves the tiles down.
            var _yIndex = Orientation.YIndex < 0 ? 0 : Orientation.YIndex;


            // Pixel offset of the fractional position inside the first tile, applied to every
            // grid.
            var pre_left = Orientation.XInTile * Orientation.TileSize * -1;
            var pre_down = Orientation.YInTile * Orientation.TileSize * -1;

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    var tmp_yTile = _yIndex + y;
                    var tmp_xTile = Orientation.XIndex + x;
                    var tmp_nReplay = 0;

                    if (tmp_xTile >= Orientation.TileCount)
                    {
                        tmp_nReplay = tmp_xTile / Orientation.TileCount;
                        tmp_xTile = tmp_xTile % Orientation.TileCount;
                    }

                    var tmp_oTileData = new TileData(this.Orientation.TileLevel, tmp_xTile, tmp_yTile);

                    if (Provider.IsTileNeeded(tmp_oTileData) == false)
                        continue;

                    // Replay is part of the key because one tile can show twice. In the example
                    // above, X 2 appears with Replay 0 and with Replay 1.
                    if (GetTileGrid(tmp_oTileData, tmp_nReplay) != null)
                        continue;

                    var tmp_tiGrid = new TileGrid();
                    tmp_tiGrid.Provider = Provider;
                    tmp_tiGrid.Tile = tmp_oTileData;
                    tmp_tiGrid.Replay = tmp_nReplay;
                    this.Children.Add(tmp_tiGrid);
                }
            }

            // Walking backward keeps RemoveAt from shifting children that have not been visited.
            // The upper bounds are inclusive, so one extra row and column survive.
            for (var i = this.Children.Count - 1; i >= 0; i--)
            {
                var tmp_tiGrid = this.Children[i] as TileGrid;
                if (tmp_tiGrid != null)
                {
                    if (tmp_tiGrid.Tile.Zoom != this.Orientation.TileLevel) //OutRange oder abgekapselt
                        this.Children.RemoveAt(i);
                    else if (tmp_tiGrid.Replay > nMaxReplay)
                        this.Children.RemoveAt(i);
                    else if (tmp_tiGrid.Tile.Y < _yIndex || tmp_tiGrid.Tile.Y > _yIndex + yCount)
                        this.Children.RemoveAt(i);
                    else
                    {
                        // X 1 with Replay 1 and TileCount 4 becomes column 5.
                        var tmp_tmpX = tmp_tiGrid.Tile.X + this.Orientation.TileCount * tmp_tiGrid.Replay;   //Adjust x for long abroad scroll
                        if (tmp_tmpX < Orientation.XIndex || tmp_tmpX > Orientation.XIndex + xCount)
                            this.Children.RemoveAt(i);
                    }
                }
            }

            foreach (var tmp_oChild in this.Children)
            {
                var tmp_tiGrid = tmp_oChild as TileGrid;
                if (tmp_tiGrid != null)
                {
                    tmp_tiGrid.Height = this.Orientation.TileSize;
                    tmp_tiGrid.Width = this.Orientation.TileSize;

                    // With TileSize 256, XInTile 0.25, XIndex 2 and TileCount 4, tile 3 lands at
                    // -64 + 256 = 192, and tile 0 with Replay 1 lands at -64 - 512 + 1024 = 448.
                    var _top = pre_down + (tmp_tiGrid.Tile.Y - this.Orientation.YIndex) * Orientation.TileSize;
                    var _left = pre_left + (tmp_tiGrid.Tile.X - this.Orientation.XIndex) * Orientation.TileSize + tmp_tiGrid.Replay * Orientation.TileSize * Orientation.TileCount;

                    Canvas.SetTop(tmp_tiGrid, _top);
                    Canvas.SetLeft(tmp_tiGrid, _left);
                }
            }
        }



        #endregion Overrides


        private TileGrid GetTileGrid(TileData oTile, int nReplay)
        {
            return GetTileGrid(oTile.Zoom, oTile.X, oTile.Y, nReplay);
        }
        /// <summary>
        /// A negative nReplay matches any copy of the tile.
        /// </summary>
        private TileGrid GetTileGrid(int nZoom, int nX, int nY, int nReplay)
        {
            foreach (var oChild in this.Children)
            {
                var _oTileGrid = oChild as TileGrid;
                if (_oTileGrid == null)
                    continue;

                if (_oTileGrid.Tile.Zoom != nZoom || _oTileGrid.Tile.X != nX || _oTileGrid.Tile.Y != nY)
                    continue;

                if (nReplay >= 0 && _oTileGrid.Replay != nReplay)
                    continue;


                return _oTileGrid;
            }
            return null;
        }


        /// <summary>
        /// Takes the grid found at the decremented zoom level of pos, with any Replay, and shows a
        /// 96 dpi snapshot of it as BackImage.
        /// </summary>
        private void CreateBackground(TileGrid oTileGrid)
        {
            var pos = new TilePoint(Orientation.TileLevel, (double)oTileGrid.Tile.X, (double)oTileGrid.Tile.Y);
            var tileGrid = GetTileGrid(--pos.ZoomLevel, pos.XIndex, pos.YIndex, -1);
            if (tileGrid != null)
            {
                var png = new RenderTargetBitmap((int)tileGrid.ActualWidth, (int)tileGrid.ActualHeight, 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
                png.Render(tileGrid);
                oTileGrid.BackImage.Source = png;

            }
        }

        /// <summary>
        /// Removing every child makes all grids rebuild. Only a ShapeProvider also has its cache
        /// cleared.
        /// </summary>
        public void InvalidateLayer(bool bClearCache)
        {
            if (bClearCache == true)
            {
                var tmp_oShapeProvider = this.Provider as ShapeProvider;
                if (tmp_oShapeProvider != null)
                    tmp_oShapeProvider.Cache.Clear();
                this.Children.RemoveRange(0, this.Children.Count);
            }
            this.OnRedrawLayer();
        }

        #endregion Instance Methods
    }
}
