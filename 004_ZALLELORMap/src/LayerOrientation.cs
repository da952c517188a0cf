/*
 * Holds the view state of a tiled map layer and converts between GUI pixels, tile coordinates and
 * geographic longitude/latitude using the spherical Mercator tile formulas. The state is a
 * fractional zoom plus the X/Y tile position shown at the GUI origin. Zoom splits into an integer
 * TileLevel, capped by TileLevelMax, and a TileScale that stretches the base tile size for the
 * fractional rest. The Zoom, X, Y and TileLevelMax setters and the move/zoom helpers run between
 * BeginRelevantRedrawFunction and LeaveRelevantRedrawFunction. These hold a mutex and count
 * nesting, so RedrawNeeded fires once, when the outermost change ends. The Zoom, X and Y setters
 * first offer the coerced value to a preview event that may cancel it, then raise property and
 * change notifications.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using ZALLELOR.IO;

namespace ZALLELOR.Map
{
 #region LayerOrientation

  /// <summary>
  /// After each change, the setters compare old and new values of the derived properties
  /// (TileScale, TileLevel, index, in-tile fraction) and raise PropertyChanged only for those that
  /// differ.
  /// </summary>
  [DebuggerDisplay("Zoom: {Zoom,nq}; X: {X,nq}; Y: {Y,nq}")]
  class LayerOrientation : INotifyPropertyChanged
  {
    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    public void NotifyPropertyChanged(String szPropertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
    }

    #endregion

    #region Public Properties and Methods
    #region Funktionskritische Parameter

    /// <summary>
    /// Pixel size of one tile on screen. Example: base 200 and Zoom 3.5 with TileLevelMax 18 give
    /// level 3 and scale 1.5, so 300 px.
    /// </summary>
    public double TileSize
    {
      get { return (this.TileScale * this.TileBaseSize); }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double mTileBaseSize = 200;
    public double TileBaseSize
    {
      get
      {
        return this.mTileBaseSize;
      }
      set
      {
        this.mTileBaseSize = value;
      }
    }

    /// <summary>
    /// Upper bound for TileLevel. It defaults to 0, so until it is set every zoom only stretches
    /// the single level-0 tile: Zoom 2 then gives TileScale 3.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int mTileLevelMax;
    public int TileLevelMax
    {
      get 
      {
        return this.mTileLevelMax;
      }
      set 
      { 
        try
        {
          BeginRelevantRedrawFunction();
          // Old level and scale are captured first because moving the cap can shift TileLevel and
          // TileScale without Zoom changing.
          int nOldTileLevel = TileLevel;
          int nOldTileLevelMax = this.mTileLevelMax;
          double dOldTileScale = TileScale;
          this.mTileLevelMax = CoerceTileLevelMaxValue(value);
          if (nOldTileLevelMax != this.mTileLevelMax)
          {
            this.IsRedrawNeeded = true;
            NotifyPropertyChanged("TileLevelMax");
            if (dOldTileScale != TileScale)
              NotifyPropertyChanged("TileScale");
            if (nOldTileLevel != TileLevel)
            {
              NotifyPropertyChanged("TileLevel");
              NotifyPropertyChanged("TileCount");
              OnTileLevelChanged(nOldTileLevel, TileLevel);
            }
          }
        }
        finally
        {
          LeaveRelevantRedrawFunction();
        }
      }
    }
    #endregion
    #region Zoom

    public event ZoomChangedEventHandler PreviewZoomChange;

    public event ZoomChangedEventHandler ZoomChanged;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double mZoom;
    public double Zoom
    {
      get 
      { 
        return this.mZoom; 
      }
      set 
      {
        try
        {
          BeginRelevantRedrawFunction();
          int nOldTileLevel = TileLevel;
          double dOldTileScale = TileScale;
          // The request is made non-negative before handlers see it. A PreviewZoomChange handler
          // can set IsHandled to drop the change, and whatever NewZoom holds afterwards is stored
          // without another coercion.
          ZoomChangedEventArgs oEventArgs = new ZoomChangedEventArgs(
            this.mZoom,
            CoerceZoomValue(value));
          if (PreviewZoomChange != null)
            PreviewZoomChange(this, oEventArgs);
          // Returning here still runs the finally block, so the redraw bracket stays balanced.
          if (oEventArgs.IsHandled)
            return;
          this.mZoom = oEventArgs.NewZoom;
          if (oEventArgs.OldZoom != this.mZoom)
          {
            this.IsRedrawNeeded = true;
            NotifyPropertyChanged("Zoom");
            if (dOldTileScale != TileScale)
              NotifyPropertyChanged("TileScale");
            if (nOldTileLevel != TileLevel)
            {
              NotifyPropertyChanged("TileLevel");
              NotifyPropertyChanged("TileCount");
              // This assigns X and Y again through their setters, nesting inside the current
              // bracket.
              OnTileLevelChanged(nOldTileLevel, TileLevel);
            }
            if (ZoomChanged != null)
              ZoomChanged(this, oEventArgs);
          }
        }
        finally
        {
          LeaveRelevantRedrawFunction();
        }
      }
    }

    #endregion
    #region XPos

    public event PositionChangedEventHandler PreviewXPosChange;

    public event PositionChangedEventHandler XPosChanged;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double mX;
    public double X
    {
      get
      {
        return this.mX;
      }
      set
      {
        try
        {
          BeginRelevantRedrawFunction();

          // X is wrapped into the world width by CoerceXValue before the preview handlers see it.
          PositionChangedEventArgs oEventArgs = new PositionChangedEventArgs(this.mX, CoerceXValue(value));
          if (PreviewXPosChange != null)
            PreviewXPosChange(this, oEventArgs);
          if (oEventArgs.IsHandled)
            return;
          this.mX = oEventArgs.NewPosition;
          if (oEventArgs.OldPosition != this.mX)
          {
            this.IsRedrawNeeded = true;
            NotifyPropertyChanged("X");
            // XIndex is the integer tile column and XInTile the fraction, so each is notified only
            // when its own part changes. Going from 2.3 to 2.7 raises XInTile but not XIndex.
            if ((Int32)oEventArgs.OldPosition != (Int32)this.mX)
              NotifyPropertyChanged("XIndex");
            if ((oEventArgs.OldPosition - (Int32)oEventArgs.OldPosition) != (this.mX - (Int32)this.mX))
              NotifyPropertyChanged("XInTile");
            if (XPosChanged != null)
              XPosChanged(this, oEventArgs);
          }
        }
        finally
        {
          LeaveRelevantRedrawFunction();
        }
      }
    }

    #endregion
    #region YPos

    public event PositionChangedEventHandler PreviewYPosChange;

    public event PositionChangedEventHandler YPosChanged;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double mY;
    public double Y
    {
      get
      {
        return this.mY;
      }
      set
      {
        try
        {
          BeginRelevantRedrawFunction();

          // Unlike X, Y does not wrap; CoerceYValue only limits it at TileCount.
          PositionChangedEventArgs oEventArgs = new PositionChangedEventArgs(this.mY, CoerceYValue(value));
          if (PreviewYPosChange != null)
            PreviewYPosChange(this, oEventArgs);
          if (oEventArgs.IsHandled)
            return;

          this.mY = oEventArgs.NewPosition;
          if (oEventArgs.OldPosition != this.mY)
          {
            this.IsRedrawNeeded = true;
            NotifyPropertyChanged("Y");
            if ((Int32)oEventArgs.OldPosition != (Int32)this.mY)
              NotifyPropertyChanged("YIndex");
            if ((oEventArgs.OldPosition - (Int32)oEventArgs.OldPosition) != (this.mY - (Int32)this.mY))
              NotifyPropertyChanged("YInTile");
            if (YPosChanged != null)
              YPosChanged(this, oEventArgs);
          }
        }
        finally
        {
          LeaveRelevantRedrawFunction();
        }
      }
    }
    #endregion
    #region Abgeleitete Parameter

    /// <summary>
    /// Zoom truncated to an integer and capped at TileLevelMax.
    /// </summary>
    public int TileLevel
    {
      get { return (Math.Min((int)this.Zoom, this.TileLevelMax)); }
    }

    /// <summary>
    /// One plus the part of Zoom above TileLevel. Below the cap this stays in [1, 2); past it the
    /// scale grows linearly, so Zoom 20 with cap 18 gives 3.
    /// </summary>
    public double TileScale
    {
      get { return (1 + (this.Zoom - this.TileLevel)); }
    }

    /// <summary>
    /// Tiles per axis at the current level, 2^TileLevel; level 3 gives 8.
    /// </summary>
    public int TileCount
    {
      get { return (int)Math.Pow(2, this.TileLevel); }
    }

    public int XIndex
    {
      get { return ((int)this.X); }
    }

    public double XInTile
    {
      get { return (this.X - this.XIndex); }
    }

    public int YIndex
    {
      get { return ((int)this.Y); }
    }

    public double YInTile
    {
      get { return (this.Y - this.YIndex); }
    }
    #endregion
    #endregion

    #region Internal Properties and Methods

    internal event RedrawNeededEventHandler RedrawNeeded;
    private void RaiseRedrawNeeded()
    {
      if (this.RedrawNeeded != null)
        this.RedrawNeeded(this);
    }

    internal event RedrawingEventHandler Redrawing;
    private void RaiseRedrawing()
    {
      if (this.Redrawing != null)
        this.Redrawing(this);
    }

    internal event RedrawnEventHandler Redrawn;
    /// <summary>
    /// Handlers receive the zoom and the geographic point under the GUI origin, that is, X and Y
    /// converted at the current level.
    /// </summary>
    private void RaiseRedrawn()
    {
      if (this.Redrawn != null)
        this.Redrawn(this, this.Zoom, this.TileToGeo(new TilePoint(this.TileLevel, this.X, this.Y)));
    }
    #endregion

    #region Private Properties and Methods

    /// <summary>
    /// A Mutex is owned per thread and may be re-acquired by its owner, so nested brackets on one
    /// thread do not block. Another thread waits until every nested acquisition has been released.
    /// </summary>
    private Mutex ChangeMutex = new Mutex();

    /// <summary>
    /// Nesting depth of Begin/Leave brackets; a pending redraw is requested only when it drops back
    /// to zero.
    /// </summary>
    private int FunctionCount;

    /// <summary>
    /// Set by any setter whose value actually changed; cleared and turned into one RedrawNeeded
    /// when the outermost bracket ends.
    /// </summary>
    private bool IsRedrawNeeded;
    #endregion

    #region Constructor

    public LayerOrientation() { }
    /// <summary>
    /// X and Y pass through their setters, so they are coerced against TileCount at the default
    /// level 0, which is one tile. For example, X 3.5 becomes 0.5.
    /// </summary>
    public LayerOrientation(double dX, double dY)
      : this()
    {
      this.X = dX;
      this.Y = dY;
    }
    #endregion

    #region Position Calculation

    /// <summary>
    /// Returns the zoom at which the 2^level tiles of the scaled size span dGuiSize, assuming
    /// TileLevelMax does not cap the level. Example with base 200 and 1000 px: log2 5 truncates to
    /// 2, 1000 / 4 = 250, scale 1.25, result 2.25. At that zoom the level is 2 with 250 px tiles,
    /// and 4 tiles make 1000 px.
    /// </summary>
    public double CalcMinZoomForGuiSize(double dGuiSize)
    {
      Int32 nZoom = (int)Math.Log(dGuiSize / this.TileBaseSize, 2);
      Double dPow = Math.Pow(2, nZoom);
      Double dIntPow = dGuiSize / dPow;
      Double dScale = dIntPow / this.TileBaseSize;
      return nZoom + dScale - 1;
    }

    public double CalcZoomForGeoRect(GeoRect oGeoRect, System.Windows.Rect oViewRect)
    {
      // A scratch orientation at level 0 measures the rect in units of the whole-world tile
      // without touching this instance or its events.
      LayerOrientation oLayerOrientation = new LayerOrientation { Zoom = 0, TileLevelMax = 18 };
      TileRect oTileRect = oLayerOrientation.GeoToTile(oGeoRect);
      Double dGoalZoomByViewRectWidth = this.CalcMinZoomForGuiSize(oViewRect.Width);
      Double dGoalZoomByViewRectHeight = this.CalcMinZoomForGuiSize(oViewRect.Height);
      // Each halving of the rect's tile width allows one more zoom step, hence subtracting its
      // log2 from the zoom that fits the whole world.
      Double dZoomByGeoRectWidth = dGoalZoomByViewRectWidth - Math.Log(oTileRect.Width, 2);
      Double dZoomByGeoRectHeight = dGoalZoomByViewRectHeight - Math.Log(oTileRect.Height, 2);
      // The smaller candidate, truncated, picks a tile level at which the rect is measured again
      // for the fractional part.
      oLayerOrientation.Zoom = (int)Math.Min(dZoomByGeoRectWidth, dZoomByGeoRectHeight);
      oTileRect = oLayerOrientation.GeoToTile(oGeoRect);
      Double dWidthScale = oViewRect.Width / oTileRect.Width;
      Double dHeightScale = oViewRect.Height / oTileRect.Height;
      // Pixels per tile divided by the base size is the needed TileScale, and zoom = level + scale
      // − 1. Example: the rect is 2 tiles wide, the view 600 px and the base 200, so the scale is
      // 1.5 and the result is level + 0.5.
      return oLayerOrientation.Zoom + Math.Min(dWidthScale, dHeightScale) / this.TileBaseSize - 1;
    }
    #endregion
    #region Property Checks

    private int CoerceTileLevelMaxValue(int TileLevelMax)
    {
      if (TileLevelMax < 0) { return 0; }
      return TileLevelMax;
    }

    private double CoerceZoomValue(double dZoom)
    {
      if (dZoom < 0) { return 0; }
      return dZoom;
    }

    /// <summary>
    /// Keeps X and Y pointing at the same place when the level changes, since each level doubles
    /// the tiles per axis. X 3 going from level 2 to level 4 is multiplied by 4 and becomes 12.
    /// </summary>
    private void OnTileLevelChanged(int nOldTileLevel, int nNewTileLevel)
    {
      if (nOldTileLevel < nNewTileLevel)
      {
        Double dZoomFactor = Math.Pow(2, (nNewTileLevel - nOldTileLevel));
        this.X *= dZoomFactor;
        this.Y *= dZoomFactor;
      }
      if (nOldTileLevel > nNewTileLevel)
      {
        Double dZoomFactor = Math.Pow(2, (nOldTileLevel - nNewTileLevel));
        this.X /= dZoomFactor;
        this.Y /= dZoomFactor;
      }
    }

    /// <summary>
    /// Wraps X into the world width. With TileCount 4, −0.5 becomes 3.5 and 5 becomes 1, while
    /// exactly 4 is kept.
    /// </summary>
    private double CoerceXValue(double dX)
    {
      if (dX < 0) { return (this.TileCount + (dX % this.TileCount)); }
      if (dX > this.TileCount) { return (dX % this.TileCount); }
      return dX;
    }

    /// <summary>
    /// Values above TileCount are set to TileCount; all other values pass unchanged.
    /// </summary>
    private double CoerceYValue(double dY)
    {
      if (dY > this.TileCount) { return this.TileCount; }
      return dY;
    }
    #endregion
    #region Coordinates Conversion

    /// <summary>
    /// Redrawing is raised on every call, nested ones included.
    /// </summary>
    internal void BeginRelevantRedrawFunction()
    {
      this.ChangeMutex.WaitOne();
      this.FunctionCount++;
      RaiseRedrawing();
    }

    /// <summary>
    /// Redrawn is raised on every call after the mutex is released, so one operation with nested
    /// setters can raise it several times, while RedrawNeeded comes only once.
    /// </summary>
    internal void LeaveRelevantRedrawFunction()
    {
      this.FunctionCount--;
      if (this.FunctionCount <= 0)
      {
        this.FunctionCount = 0;
        if (this.IsRedrawNeeded)
        {
          this.IsRedrawNeeded = false;
          RaiseRedrawNeeded();
        }
      }
      this.ChangeMutex.ReleaseMutex();
      RaiseRedrawn();
    }

    #region Points

    /// <summary>
    /// X and Y are the tile position at GUI (0,0), so a pixel offset divided by TileSize adds
    /// tiles. Example: X 8.5, TileSize 200 and point x 400 give 10.5.
    /// </summary>
    public TilePoint GuiToTile(System.Windows.Point oPoint)
    {
      return new TilePoint
      {
        ZoomLevel = this.TileLevel,
        X = this.X + (oPoint.X / this.TileSize),
        Y = this.Y + (oPoint.Y / this.TileSize)
      };
    }

    /// <summary>
    /// Inverse of GuiToTile: the tile offset from the origin position times the current TileSize.
    /// </summary>
    public System.Windows.Point TileToGui(TilePoint oTilePoint)
    {
      return new System.Windows.Point
      {
        X = (oTilePoint.X - this.X) * this.TileSize,
        Y = (oTilePoint.Y - this.Y) * this.TileSize
      };
    }

    public TilePoint GeoToTile(GeoPoint oGeoPoint)
    {
      return new TilePoint
      {
        ZoomLevel = this.TileLevel,
        X = this.GetTileX(oGeoPoint.Longitude.Value),
        Y = this.GetTileY(oGeoPoint.Latitude.Value)
      };
    }

    /// <summary>
    /// Linear mapping: longitude −180 gives 0, 0 gives TileCount/2 and 180 gives TileCount.
    /// </summary>
    public double GetTileX(double dLongitude)
    {
      return ((dLongitude + 180) / 360 * Math.Pow(2, this.TileLevel));
    }

    /// <summary>
    /// Mercator projection: latitude 0 maps to half the tile count (2^(level−1)), and northern
    /// latitudes give smaller Y.
    /// </summary>
    public double GetTileY(double Latitude)
    {
      Double dLatitude = Latitude * Math.PI / 180;
      Double dTanCos = Math.Log(((Double)Math.Tan(dLatitude) + 1 / (Double)Math.Cos(dLatitude)));
      return (1 - (dTanCos / Math.PI)) * Math.Pow(2, (this.TileLevel - 1));
    }

    public GeoPoint TileToGeo(TilePoint oTilePoint)
    {
      return new GeoPoint
      {
        Longitude = { Value = GetLongitude(oTilePoint.X) },
        Latitude = { Value = GetLatitude(oTilePoint.Y) }
      };
    }

    public double GetLongitude(double dTileX)
    {
      // X is first brought into [0, TileCount), so the result lies in [-180, 180). X 0 is -180
      // and X TileCount / 2 is 0.
      return ((((dTileX % this.TileCount + this.TileCount) % this.TileCount) / this.TileCount * 360) % 360) - 180;
    }

    /// <summary>
    /// Inverse of GetTileY: Y 0 gives about 85.05° and Y equal to TileCount/2 gives 0.
    /// </summary>
    public double GetLatitude(double dTileY)
    {
      Double dLatitudeRest = 1 - 2 * dTileY / this.TileCount;
      return Math.Atan(Math.Sinh(Math.PI * dLatitudeRest)) * 180 / Math.PI;
    }

    public GeoPoint GuiToGeo(System.Windows.Point oPoint)
    {
      return this.TileToGeo(this.GuiToTile(oPoint));
    }

    public System.Windows.Point GeoToGui(GeoPoint oGeoPoint)
    {
      return this.TileToGui(this.GeoToTile(oGeoPoint));
    }
    #endregion
    #region Rects

    /// <summary>
    /// Each corner is converted separately with the point overload.
    /// </summary>
    public TileRect GuiToTile(System.Windows.Rect oRect)
    {
      return new TileRect(this.GuiToTile(oRect.TopLeft), this.GuiToTile(oRect.BottomRight));
    }

    public System.Windows.Rect TileToGui(TileRect oTileRect)
    {
      return new System.Windows.Rect(this.TileToGui(oTileRect.TopLeft), this.TileToGui(oTileRect.BottomRight));
    }

    public TileRect GeoToTile(GeoRect oGeoRect)
    {
      return new TileRect(this.GeoToTile(oGeoRect.TopLeft), this.GeoToTile(oGeoRect.BottomRight));
    }

    public GeoRect TileToGeo(TileRect oTileRect)
    {
      return new GeoRect(this.TileToGeo(oTileRect.TopLeft), this.TileToGeo(oTileRect.BottomRight));
    }

    public GeoRect GuiToGeo(System.Windows.Rect oRect)
    {
      return this.TileToGeo(this.GuiToTile(oRect));
    }

    public System.Windows.Rect GeoToGui(GeoRect oGeoRect)
    {
      return this.TileToGui(this.GeoToTile(oGeoRect));
    }
    #endregion
    #endregion
    #region Move and Zoom

    /// <summary>
    /// Zoom is set first because it can change TileLevel and TileSize, and also rescales X and Y.
    /// Then X and Y are placed so that oGuiPoint shows oTilePoint, using the inverse of GuiToTile:
    /// tile 10.5 at pixel 400 with TileSize 200 gives X 8.5. The surrounding bracket turns all
    /// these setter calls into one RedrawNeeded.
    /// </summary>
    public void MoveTilePtToGuiPt(Double dZoom, TilePoint oTilePoint, System.Windows.Point oGuiPoint)
    {
      this.BeginRelevantRedrawFunction();

      this.Zoom = dZoom;
      oTilePoint.ZoomLevel = this.TileLevel;
      this.X = oTilePoint.X - (oGuiPoint.X / this.TileSize);
      this.Y = oTilePoint.Y - (oGuiPoint.Y / this.TileSize);

      this.LeaveRelevantRedrawFunction();
    }

    public void MoveTilePtToGuiPt(TilePoint oTilePoint, System.Windows.Point oGuiPoint)
    {
      this.MoveTilePtToGuiPt(this.Zoom, oTilePoint, oGuiPoint);
    }

    public void MoveGeoPtToGuiPt(Double dZoom, GeoPoint oGeoPoint, System.Windows.Point oGuiPoint)
    {
      this.MoveTilePtToGuiPt(dZoom, this.GeoToTile(oGeoPoint), oGuiPoint);
    }

    public void MoveGeoPtToGuiPt(GeoPoint oGeoPoint, System.Windows.Point oGuiPoint)
    {
      this.MoveTilePtToGuiPt(this.Zoom, this.GeoToTile(oGeoPoint), oGuiPoint);
    }

    /// <summary>
    /// Keeps the tile position under oCenterPoint at that same pixel while the zoom changes.
    /// </summary>
    public void ZoomTo(double dNewZoom, System.Windows.Point oCenterPoint)
    {
      TilePoint oZoomCenter = this.GuiToTile(oCenterPoint);
      this.MoveTilePtToGuiPt(dNewZoom, oZoomCenter, oCenterPoint);
    }

    public void ZoomTo(System.Windows.Rect oZoomRect, System.Windows.Rect oViewRect)
    {
      System.Windows.Point oGuiCenterPoint = new System.Windows.Point(oViewRect.Width / 2, oViewRect.Height / 2);
      // Das Mittel der Zoom-Geste soll nicht zwangsläufig auch zum gewünschten Geo-Mittelpunkt führen
      System.Windows.Point oZoomCenterPoint = new System.Windows.Point(oZoomRect.X + oZoomRect.Width / 2, oZoomRect.Y + oZoomRect.Height / 2);
      TilePoint oZoomCenter = this.GuiToTile(oZoomCenterPoint);
      TilePoint oTileZoomRectTopLeft = this.GuiToTile(oZoomRect.TopLeft);
      TilePoint oTileZoomRectBottomRight = this.GuiToTile(oZoomRect.BottomRight);
      // Der Faktor, mit dem die Größe der Zoom-Geste korreliert, kann auch kleiner 1 ausfallen. In diesem
      // Beispiel soll die Region nach Möglichkeit in die aktuelle Ansicht passen. Daher wird der kleinere
      // der ermittelten Faktoren verwendet.
      double dFactor = Math.Min(
        oViewRect.Width / this.TileSize / (oTileZoomRectBottomRight.X - oTileZoomRectTopLeft.X),
        oViewRect.Height / this.TileSize / (oTileZoomRectBottomRight.Y - oTileZoomRectTopLeft.Y));
      // Example: an 800 px view with TileSize 200 is 4 tiles wide; a gesture spanning 1 tile gives
      // factor 4, so Zoom rises by 2.
      double dNewZoom = this.Zoom + Math.Log(dFactor, 2);
      this.MoveTilePtToGuiPt(dNewZoom, oZoomCenter, oGuiCenterPoint);
    }

    public void ZoomTo(GeoRect oGeoRect, System.Windows.Rect oViewRect)
    {
      // Zero extents would make the logarithms and divisions in CalcZoomForGeoRect infinite, so
      // they are rejected first.
      if (oGeoRect.Width == 0 || oGeoRect.Height == 0
        || oViewRect.Width == 0 || oViewRect.Height == 0)
        throw new ArgumentException("Das übergebene Rect darf keine Ausdehnung von 0 haben.");

      double dZoom = this.CalcZoomForGeoRect(oGeoRect, oViewRect);
      // Unlike the GUI-rect overload, this center includes the view's Left and Top offsets.
      System.Windows.Point oViewRectCenter = new System.Windows.Point(
        oViewRect.Left + oViewRect.Width / 2,
        oViewRect.Top + oViewRect.Height / 2);
      GeoPoint oGeoRectCenter = oGeoRect.Center;
      this.MoveGeoPtToGuiPt(dZoom, oGeoRectCenter, oViewRectCenter);
    }
    #endregion
  }
  #endregion
}
