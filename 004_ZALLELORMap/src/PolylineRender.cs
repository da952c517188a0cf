/*
 * Renders a geographic polyline as 256-pixel bitmap tiles. For a zoom level it projects every
 * point to tile coordinates. It then walks each segment from tile to tile, recording where the
 * segment leaves one tile (ShareOut) and enters the next (ShareIn), so each crossed tile holds its
 * piece of the line. The per-zoom RenderCollection is cached in NeededMaps and reused by
 * IsTileNeeded and CreateTile, and assigning Points clears that cache. CreateTile draws the
 * recorded points into a DrawingVisual with a pen width that grows with zoom, then freezes the
 * bitmap into TileData.
 */
using ZALLELOR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZALLELOR.Map
{
    class PolylineRender : ShapeRender
    {
        public PolylineRender()
        {
            TrackColor = Colors.Red;
            PointColor = Colors.Brown;
        }


        private GeoPointCollection _Points;
        /// <summary>
        /// Clearing forces every zoom's tile list to be rebuilt from the new points. The colour and
        /// visibility setters don't clear it, because they don't change which tiles are touched.
        /// </summary>
        public GeoPointCollection Points { set { _Points = value; NeededMaps.Clear(); } get { return _Points; } }
        public Color TrackColor { set; get; }
        public Color PointColor { set; get; }
        public bool IsShowTrack { set; get; }
        public bool IsShowPoints { set; get; }

        /// <summary>
        /// Tile coordinates are fractional tile units; multiplying by this converts them to pixels
        /// within a tile.
        /// </summary>
        private int TileSize = 256;
        private bool IsDrawHelpTile = false; //Hilfsdaten für die Tilesuche anzeigen, in RELEASE auf false setzen
        private float DpiX = 96; // 96 is default
        private float DpiY = 96; // 96 is default
        /// <summary>
        /// This is indexed by zoom level; a null entry means the list for that zoom hasn't been
        /// built yet.
        /// </summary>
        List<RenderCollection> NeededMaps = new List<RenderCollection>();


        public RenderCollection GetNeededTileList(int nZoom, GeoPointCollection oPoints)
        {
            RenderCollection oResult = new RenderCollection(nZoom);

            // A standalone orientation at the requested zoom, so projecting the points doesn't
            // depend on the state of the visible map.
            LayerOrientation oOrientation = new LayerOrientation() { Zoom = nZoom, TileLevelMax = nZoom };

            for (int i = 0; i < oPoints.Count; i++)
            {
                GeoPoint oCurrentPoint = oPoints[i];
                TilePoint oCurrentTilePoint = oOrientation.GeoToTile(oCurrentPoint);

                RenderTile oCurrentTile = oResult.GetRenderTile(oCurrentTilePoint.XIndex, oCurrentTilePoint.YIndex);
                oCurrentTile.AddPoint(oCurrentTilePoint, RenderPoint.Types.Normal);

                if (i + 1 < oPoints.Count)
                {
                    //Ist noch ein weiterer Punkt vorhanden, dann werden auch die Kachel in die
                    //Schnitt gehen muss
                    TilePoint oEndTilePoint = oOrientation.GeoToTile(oPoints[i + 1]);
                    // GetSharePoint returns null once the walk reaches the end point's tile, which
                    // ends the loop. Each crossing point is stored twice, as ShareOut in the tile
                    // being left and as ShareIn in the tile entered, so both tiles draw up to
                    // their shared edge.
                    TilePoint oSharePoint = GetSharePoint(oCurrentTile, oCurrentTilePoint, oEndTilePoint);
                    while (oSharePoint != null)
                    {
                        oCurrentTile.AddPoint(oSharePoint, RenderPoint.Types.ShareOut);
                        oCurrentTile = oCurrentTile.GetNeighborTile(oSharePoint, oEndTilePoint);
                        oCurrentTile.AddPoint(oSharePoint, RenderPoint.Types.ShareIn);

                        oSharePoint = GetSharePoint(oCurrentTile, oSharePoint, oEndTilePoint);
                    }
                }
            }

            return oResult;
        }

        /// <summary>
        /// Returns where the line from oRunPoint toward oEndPoint exits oRenderTile, in tile units,
        /// or null when oRenderTile already contains the end point.
        /// </summary>
        private TilePoint GetSharePoint(RenderTile oRenderTile, TilePoint oRunPoint, TilePoint oEndPoint)
        {
            if (oEndPoint.ZoomLevel != oRunPoint.ZoomLevel) throw new ArgumentException("Die übergebenen Punkte weisen ein unterschiedliches ZoomLevel auf. Der Schnittpunkt kann nicht berechnet werden.");

            TilePoint oResult = null;
            if (oRenderTile.X != oEndPoint.XIndex || oRenderTile.Y != oEndPoint.YIndex)
            {
                oResult = new TilePoint() { ZoomLevel = oRunPoint.ZoomLevel };
                double dDELTAX = oEndPoint.X - oRunPoint.X;
                double dDELTAY = oEndPoint.Y - oRunPoint.Y;

                // For a vertical segment, the exit is on the top edge when moving up (negative Y)
                // and on the bottom edge otherwise.
                if (dDELTAX == 0)
                {
                    oResult.X = oRunPoint.X;
                    oResult.Y = dDELTAY < 0 ? oRenderTile.Y : oRenderTile.Y + 1;
                }
                else if (dDELTAY == 0)
                {
                    // For a horizontal segment, the exit is on the left edge when moving left and
                    // on the right edge otherwise.
                    oResult.X = dDELTAX < 0 ? oRenderTile.X : oRenderTile.X + 1;
                    oResult.Y = oRunPoint.Y;
                }
                else
                {
                    //Nach der x-Shnittpunkt mit Linie
                    double RunX = oRunPoint.X - oRenderTile.X;
                    // RunX and RunY are the start's offset inside the tile (0 to 1); DELTAX2 and
                    // DELTAY2 are the distances to the edge the line heads for.
                    double RunY = oRunPoint.Y - oRenderTile.Y;

                    double DELTAX2 = (dDELTAX < 0 ? 0 : 1) - RunX;
                    double DELTAY2 = (dDELTAY < 0 ? 0 : 1) - RunY;

                    // Each axis gives a candidate where the line meets the target edge, and
                    // clamping to 0..1 makes the nearer edge win. Example: tile (3,5), run
                    // (3.5,5.5), end (4.5,5.75) gives deltas 1 and 0.25. X is min(1*0.5/0.25+0.5,
                    // 1)+3 = 4 and Y is (0.25*0.5/1+0.5)+5 = 5.625, so the exit is (4, 5.625) on
                    // the right edge.
                    oResult.X = (Math.Min(Math.Max(0, dDELTAX * DELTAY2 / dDELTAY + RunX), 1) + oRenderTile.X);
                    oResult.Y = (Math.Min(Math.Max(0, dDELTAY * DELTAX2 / dDELTAX + RunY), 1) + oRenderTile.Y);
                }
            }

            return oResult;
        }

        /// <summary>
        /// Builds the tile list for a zoom lazily and keeps it; setting Points resets NeededMaps.
        /// </summary>
        public override bool IsTileNeeded(int nZoom, int nX, int nY)
        {
            if (NeededMaps.Count <= nZoom)
            {
                // This pads the list with nulls up to the requested index; for example, 3 entries
                // and zoom 5 add 3 nulls so indexes 0 to 5 exist.
                NeededMaps.AddRange(Enumerable.Repeat((RenderCollection)null, nZoom + 1 - NeededMaps.Count));
            }
            if (NeededMaps[nZoom] == null)
            {
                // Points must be set before tiles are queried, because the list is built by
                // reading its Count and items.
                NeededMaps[nZoom] = GetNeededTileList(nZoom, Points);
            }

            return NeededMaps[nZoom].IsExistTile(nZoom, nX, nY);
        }

        public override TileData RenderMapTile(int nZoom, int nX, int nY)
        {
            // This also builds NeededMaps[nZoom], which CreateTile reads directly. Tiles the line
            // doesn't touch yield null.
            if (IsTileNeeded(nZoom, nX, nY))
            {
                return CreateTile(nZoom, nX, nY);
            }
            return null;
        }

        private TileData CreateTile(int nZoom, int nX, int nY)
        {
            RenderCollection check = NeededMaps[nZoom];
            RenderTile oTile = check.GetRenderTile(nX, nY);
            if (oTile.Zoom != nZoom) throw new InvalidOperationException("Beim Erstellen der Fliese in der gewünschten Zoomstufe ist ein Fehler aufgetretten.");

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // The pen width grows linearly with zoom; at zoom 10 it is 2 pixels.
                double TrackWidth = 1 * 0.2 * nZoom;

                if (IsShowTrack)
                {
                    Pen TrackPen = new Pen(new SolidColorBrush(TrackColor), TrackWidth);
                    TrackPen.StartLineCap = PenLineCap.Square;
                    TrackPen.EndLineCap = PenLineCap.Square;
                    Point? last = null;
                    foreach (RenderPoint point in oTile.Points)
                    {
                        Point currentPoint = new Point(point.X * TileSize, point.Y * TileSize);
                        if (last != null)
                        {
                            dc.DrawLine(TrackPen, (Point)last, currentPoint);
                        }
                        // Clearing last after a ShareOut point stops a line from joining this exit
                        // to the next stored point, which belongs to a later pass of the line
                        // through the tile.
                        last = (point.Type == RenderPoint.Types.ShareOut) ? null : (Point?)currentPoint;
                    }
                }
                if (IsShowPoints)
                {
                    // At zoom 10 the radius is (2 + 2) / 2 = 2 pixels.
                    double PointRadius = (TrackWidth + 0.2 * nZoom) / 2;
                    Brush PointBrush = new SolidColorBrush(PointColor);
                    foreach (RenderPoint point in oTile.Points)
                    {
                        Point currentPoint = new Point(point.X * TileSize, point.Y * TileSize);
                        switch (point.Type)
                        {
                            // Only the polyline's own vertices get dots; edge crossings are drawn
                            // as line ends only.
                            case RenderPoint.Types.Normal: dc.DrawEllipse(PointBrush, null, currentPoint, PointRadius, PointRadius); break;
                            default: break;
                        }
                    }
                }
                if (IsDrawHelpTile)
                {
                    // The diagnostic overlay uses 32-pixel squares (256 >> 3), an 8 by 8
                    // checkerboard. Blue edges mark sides whose neighbouring tile isn't needed.
                    double nRectSize = TileSize >> 3;
                    Pen HelpPen = new Pen(Brushes.Blue, 2);
                    Brush HelpFill = new SolidColorBrush(Colors.Black) { Opacity = 0.1 };

                    for (int i = 0; i < TileSize / nRectSize; i++)
                    {
                        for (int j = 0; j < TileSize / nRectSize; j++)
                        {
                            if (((i + j) & 1) == 1)
                            {
                                dc.DrawRectangle(HelpFill, null, new Rect(i * nRectSize, j * nRectSize, nRectSize, nRectSize));
                            }
                        }
                    }
                    if (!check.IsExistTile(nZoom, nX - 1, nY))
                    {
                        dc.DrawLine(HelpPen, new Point(1, 0), new Point(1, TileSize));
                    }
                    if (!check.IsExistTile(nZoom, nX + 1, nY))
                    {
                        dc.DrawLine(HelpPen, new Point(TileSize - 1, 0), new Point(TileSize - 1, TileSize));
                    }
                    if ((nY == 0) || !check.IsExistTile(nZoom, nX, nY - 1))
                    {
                        dc.DrawLine(HelpPen, new Point(0, 1), new Point(TileSize, 1));
                    }
                    if (!check.IsExistTile(nZoom, nX, nY + 1))
                    {
                        dc.DrawLine(HelpPen, new Point(0, TileSize - 1), new Point(TileSize, TileSize - 1));
                    }
                }
            }
            // At 96 DPI, one drawing unit equals one pixel, so the tile is exactly 256 by 256
            // pixels.
            RenderTargetBitmap oTileImage = new RenderTargetBitmap(TileSize, TileSize, DpiX, DpiY, PixelFormats.Pbgra32);

            oTileImage.Render(visual);
            // Freezing makes the bitmap read-only and usable from other threads, such as the
            // provider's background worker.
            oTileImage.Freeze();
            return new TileData(nZoom, nX, nY, oTileImage);
        }

    }
}
