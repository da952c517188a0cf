/*
 * A WPF Canvas that draws a tiled map and overlays the polygons, polylines and pushpins held in
 * its observable collections, keeping those items in step with its Children. Position and zoom
 * live in a LayerOrientation. Mouse wheel, left-drag and right-drag rectangles change them, and
 * the orientation's RedrawNeeded event makes the panel re-place every pushpin child. Tiles come
 * from a TileLayer whose TileProvider gets its producer from the Producer dependency property. The
 * string and int map settings read and write one static OsmProducer shared by every MapPanel
 * instance. The public methods convert between screen points and geographic values by forwarding
 * to the orientation.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ZALLELOR.Map
{
  public class MapPanel : Canvas
  {
    /// <summary>
    /// Shared by all panels: it is the Producer default, the provider's starting producer and the
    /// store behind the Map* settings properties, and it is disposed when the application exits.
    /// </summary>
    private static OsmProducer DefaultProducer = new OsmProducer();

    #region DependencyProperty

    /// <summary>
    /// A new Producer value is handed to the private TileProvider by PropertyHasChanged, which then
    /// invalidates the visual.
    /// </summary>
    public static readonly DependencyProperty ProducerProperty =
      DependencyProperty.Register("Producer", typeof(IProducer), typeof(MapPanel),
                                  new UIPropertyMetadata(DefaultProducer, PropertyHasChanged));

    /// <summary>
    /// The default collection is created once at registration, so the constructor assigns a fresh
    /// collection per instance; this keeps each panel's overlay list separate.
    /// </summary>
    public static readonly DependencyProperty PolygonsProperty =
      DependencyProperty.Register("Polygons", typeof(ObservableCollection<MapPolygon>), typeof(MapPanel),
                                  new UIPropertyMetadata(new ObservableCollection<MapPolygon>(),
                                    PolygonsPropertyHasChanged));

    public static readonly DependencyProperty PolylinesProperty =
      DependencyProperty.Register("Polylines", typeof(ObservableCollection<MapPolyline>), typeof(MapPanel),
                                  new UIPropertyMetadata(new ObservableCollection<MapPolyline>(),
                                    PolylinesPropertyHasChanged));

    public static readonly DependencyProperty PushpinsProperty =
      DependencyProperty.Register("Pushpins", typeof(ObservableCollection<MapPushpin>), typeof(MapPanel),
                                  new UIPropertyMetadata(new ObservableCollection<MapPushpin>(),
                                    PushpinsPropertyHasChanged));

    public event EventHandler Closed;

    public event RedrawingEventHandler Redrawing;

    public event RedrawnEventHandler Redrawn;

    public event PushpinMovedDelegate PushpinMoved;

    /// <summary>
    /// Zoom, Latitude and Longitude are not stored here: they read and write Orientation, whose X
    /// and Y are tile coordinates converted to and from degrees.
    /// </summary>
    public double Zoom { get => Orientation.Zoom; set => Orientation.Zoom = value; }

    public double Latitude { get => Orientation.GetLatitude(Orientation.Y); set => Orientation.Y = Orientation.GetTileY(value); }

    public double Longitude
                                { get => Orientation.GetLongitude(Orientation.X); set => Orientation.X = Orientation.GetTileX(value); }

    public IProducer Producer { get => (IProducer)GetValue(ProducerProperty); set => SetValue(ProducerProperty, value); }

    public ObservableCollection<MapPolygon> Polygons
                                { get => (ObservableCollection<MapPolygon>)GetValue(PolygonsProperty); set => SetValue(PolygonsProperty, value); }

    public ObservableCollection<MapPolyline> Polylines
                                { get => (ObservableCollection<MapPolyline>)GetValue(PolylinesProperty); set => SetValue(PolylinesProperty, value); }

    public ObservableCollection<MapPushpin> Pushpins
                                { get => (ObservableCollection<MapPushpin>)GetValue(PushpinsProperty); set => SetValue(PushpinsProperty, value); }
    #endregion DependencyProperty

    /// <summary>
    /// Kept above the overlays with z-index 5 and placed in the bottom-right corner by
    /// OnLizenceGapChanged.
    /// </summary>
    internal Lizence Lizence = new Lizence();
    internal MapSource MapSource = new MapSource();
    private TileLayer OsmLayer = new TileLayer();
    /// <summary>
    /// The constructor sets Producer to the value it already has by default, so the property
    /// callback does not fire; this initializer is what first links the provider to the default
    /// producer.
    /// </summary>
    private TileProvider Provider = new TileProvider { Producer = DefaultProducer };
    internal LayerOrientation Orientation = new LayerOrientation();
    private Border ScaleBorder =
      new Border
      {
        BorderBrush = Brushes.DodgerBlue,
        BorderThickness = new Thickness(1),
        CornerRadius = new CornerRadius(1),
        Visibility = Visibility.Hidden
      };

    /// <summary>
    /// Anchor of the right-drag zoom rectangle, in tile-layer coordinates; null when no rectangle
    /// is being drawn, including after Escape.
    /// </summary>
    private Point? ScalePosition;
    /// <summary>
    /// Pixel threshold. While dragging, a rectangle with both sides at most this size gets a pink
    /// border. On right-button release such a rectangle is ignored.
    /// </summary>
    private double SizeToAccept = 5;
    /// <summary>
    /// Set on left-button down and cleared on release; while it is set, mouse moves keep this tile
    /// point under the cursor.
    /// </summary>
    private TilePoint MapHoldPosition;  //bod, ktery se drzi pri tahnuti mysi pro posun mapy
    internal delegate void PushpinChangedDelegate(MapPushpin oPushpin);

    public MapPanel()
    {
      // Caps the process-wide thread pool at 100 worker and 100 completion-port threads, which
      // affects the whole application.
      System.Threading.ThreadPool.SetMaxThreads(100, 100);
      // Replacing the shared defaults triggers the *PropertyHasChanged callbacks, which subscribe
      // this panel to the new collections' CollectionChanged.
      Polygons = new ObservableCollection<MapPolygon>();
      Pushpins = new ObservableCollection<MapPushpin>();
      Polylines = new ObservableCollection<MapPolyline>();
      Producer = DefaultProducer;
      OsmLayer.Provider = Provider;
      Panel.SetZIndex(Lizence, 5);
      Children.Add(Lizence);
      ClipToBounds = true;
      SnapsToDevicePixels = true;
      Background = Brushes.Transparent;

      this.MouseWheel += this.OnMouseWheel;
      this.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
      this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
      this.MouseRightButtonDown += this.OnMouseRightButtonDown;
      this.MouseRightButtonUp += this.OnMouseRightButtonUp;
      this.MouseMove += this.OnMouseMove;
      // Escape drops a zoom rectangle: the panel takes the keyboard focus when one is started.
      Focusable = true;
      this.KeyDown += this.OnKeyDown;
      this.SizeChanged += this.OnSizeChanged;
      this.Loaded += this.OnLoaded;
      // Every position or zoom change that raises RedrawNeeded leads to all pushpin children being
      // placed again.
      Orientation.RedrawNeeded += this.OnRedrawNeeded;

      // The tile layer is pinned to the top-left corner below every other child. Mouse positions,
      // the zoom rectangle and the centre helpers are all measured relative to it.
      Panel.SetZIndex(OsmLayer, -1);
      Canvas.SetTop(OsmLayer, 0);
      Canvas.SetLeft(OsmLayer, 0);
      Children.Add(OsmLayer);

      // The zoom rectangle uses z-index 4: above the tiles and overlays, below Lizence.
      ScaleBorder.Effect = new DropShadowEffect { BlurRadius = 20, ShadowDepth = 0 };
      ScaleBorder.Background = new SolidColorBrush(Colors.DodgerBlue) { Opacity = 0.15 };
      Panel.SetZIndex(ScaleBorder, 4);
      Children.Add(ScaleBorder);
    }
    #region private methodes

    /// <summary>
    /// Casts the owner to MapPanel and passes the new producer, null included, straight to its
    /// provider.
    /// </summary>
    private static void PropertyHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MapPanel map = d as MapPanel;
      IProducer oldProducer = e.OldValue as IProducer;
      IProducer newProducer = e.NewValue as IProducer;
      map.Provider.Producer = newProducer;
      map.InvalidateVisual();
    }

    /// <summary>
    /// Moves the CollectionChanged handler from the old collection to the new one, so edits to a
    /// replaced collection no longer reach this panel. Children is brought in line on the new
    /// collection's next change.
    /// </summary>
    private static void PolygonsPropertyHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ObservableCollection<MapPolygon> oldCol = e.OldValue as ObservableCollection<MapPolygon>;
      ObservableCollection<MapPolygon> newCol = e.NewValue as ObservableCollection<MapPolygon>;
      if (oldCol != null)
        oldCol.CollectionChanged -= (d as MapPanel).OnPolygonsChanged;
      if (newCol != null)
        newCol.CollectionChanged += (d as MapPanel).OnPolygonsChanged;
    }

    /// <summary>
    /// Same handler swap as for polygons, applied to polylines.
    /// </summary>
    private static void PolylinesPropertyHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ObservableCollection<MapPolyline> oldCol = e.OldValue as ObservableCollection<MapPolyline>;
      ObservableCollection<MapPolyline> newCol = e.NewValue as ObservableCollection<MapPolyline>;
      if (oldCol != null)
        oldCol.CollectionChanged -= (d as MapPanel).OnPolylinesChanged;
      if (newCol != null)
        newCol.CollectionChanged += (d as MapPanel).OnPolylinesChanged;
    }

    /// <summary>
    /// Same handler swap as for polygons, applied to pushpins.
    /// </summary>
    private static void PushpinsPropertyHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ObservableCollection<MapPushpin> oldCol = e.OldValue as ObservableCollection<MapPushpin>;
      ObservableCollection<MapPushpin> newCol = e.NewValue as ObservableCollection<MapPushpin>;
      if (oldCol != null)
        oldCol.CollectionChanged -= (d as MapPanel).OnPushpinsChanged;
      if (newCol != null)
        newCol.CollectionChanged += (d as MapPanel).OnPushpinsChanged;
    }

    //priradi eventy k mape
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Sets the highest tile level to 18 and installs the zoom clamp. It then forwards the
      // hosting window's Closed to this panel's Closed event, and ties application exit to
      // disposing the shared producer.
      if (Orientation != null)
      {
        Orientation.TileLevelMax = 18;
        Orientation.PreviewZoomChange += this.OnPreviewZoomChange; //Rizeni prubehu zmeny zoomu
      }
      // When the panel is not inside a Window, GetWindow returns null and this panel never raises
      // Closed.
      Window window = Window.GetWindow(this);
      if (window != null)
      {
        window.ContentRendered += (s, a) => OnContentRendered();
        window.Closed += (s, a) => OnClosed();
      }
      Application.Current.Exit += OApplication_Exit;
      this.Polylines.CollectionChanged += this.OnPolylinesChanged;
      this.Polygons.CollectionChanged += this.OnPolygonsChanged;
      this.Pushpins.CollectionChanged += this.OnPushpinsChanged;
      this.Lizence.MapTileSource = this.MapTilesSource;
      this.Lizence.MapTileCopyrightText = this.MapTileCopyrightText;
      this.Lizence.MapTileCopyrightLink = this.MapTileCopyrightLink;
      OnLizenceGapChanged();
    }

    private void OApplication_Exit(object sender, ExitEventArgs e)
    {
      // Disposes the static producer shared by all panels.
      DefaultProducer.Dispose();
    }

    private void OnContentRendered()
    {
    }

    private void OnClosed()
    {
      this.RaiseClosed();
    }

    /// <summary>
    /// Each Raise helper invokes its event only when a handler is attached.
    /// </summary>
    private void RaiseClosed()
    {
      if (this.Closed != null)
      {
        this.Closed(this, EventArgs.Empty);
      }
    }

    private void RaiseRedrawing()
    {
      if (this.Redrawing != null)
      {
        this.Redrawing(this);
      }
    }

    private void RaiseRedrawn()
    {
      if (this.Redrawn != null)
      {
        // Redrawn reports the current zoom and the geographic position of the orientation's X/Y
        // tile point at its current tile level.
        this.Redrawn(this, this.Orientation.Zoom, this.Orientation.TileToGeo(new TilePoint(Orientation.TileLevel, Orientation.X, Orientation.Y)));
      }
    }

    //refreshe polyline
    private void OnPolylinesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Ignores the event details and syncs from scratch. It walks Children backwards so RemoveAt
      // does not shift unvisited indices, removing each MapPolyline not in Polylines. It then
      // appends each listed polyline that is not yet a child, so one listed twice is added once.
      for (int i = this.Children.Count - 1; i >= 0; i--)
      {
        MapPolyline polyline = this.Children[i] as MapPolyline;
        if (polyline != null)
        {
          if (Polylines.IndexOf(polyline) < 0) this.Children.RemoveAt(i);
        }
      }
      foreach (MapPolyline polyline in Polylines)
      {
        if (this.Children.IndexOf(polyline) < 0) this.Children.Add(polyline);
      }
    }
    //refreshe polygon
    private void OnPolygonsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Same two-pass sync for polygons; newly added polygons are appended, so they draw above
      // earlier children that share their z-index.
      for (int i = this.Children.Count - 1; i >= 0; i--)
      {
        MapPolygon polygon = this.Children[i] as MapPolygon;
        if (polygon != null)
        {
          if (Polygons.IndexOf(polygon) < 0) this.Children.RemoveAt(i);
        }
      }
      foreach (MapPolygon polygon in Polygons)
      {
        if (this.Children.IndexOf(polygon) < 0) this.Children.Add(polygon);
      }
    }

    //refreshe znacky
    private void OnPushpinsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Same sync as for polylines, but each newly added pushpin is placed at once by MovePushpin;
      // pushpins already present keep their position until the next redraw.
      for (int i = this.Children.Count - 1; i >= 0; i--)
      {
        MapPushpin pushpin = this.Children[i] as MapPushpin;
        if (pushpin != null)
        {
          if (Pushpins.IndexOf(pushpin) < 0) this.Children.RemoveAt(i);
        }
      }
      foreach (MapPushpin pushpin in Pushpins)
      {
        if (this.Children.IndexOf(pushpin) < 0)
        {
          this.Children.Add(pushpin);
          this.MovePushpin(pushpin);
        }
      }
    }

    //limity zoomu
    private void OnPreviewZoomChange(object oSender, ZoomChangedEventArgs oArgs)
    {
      // Clamps the requested zoom into 0..19 before the orientation applies it; a request of 19.12
      // becomes 19. Events from any other sender are left unchanged.
      if (oSender is LayerOrientation == false) return;
      if (oArgs.NewZoom < 0) oArgs.NewZoom = 0;
      if (oArgs.NewZoom > 19) oArgs.NewZoom = 19;
    }
    /// <summary>
    /// Insets Lizence from the bottom-right corner by its XGap and YGap. Example: an 800x600 panel,
    /// a 200x20 Lizence and gaps of 5 put it at left 595, top 575.
    /// </summary>
    internal void OnLizenceGapChanged()
    {
      if (this.Lizence == null) return;
      Canvas.SetTop(this.Lizence, this.ActualHeight - this.Lizence.ActualHeight - this.Lizence.YGap);
      Canvas.SetLeft(this.Lizence, this.ActualWidth - this.Lizence.ActualWidth - this.Lizence.XGap);
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      this.OnLizenceGapChanged();
    }

    //zoom
    private void OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Zoom changes by Delta/1000, so a usual wheel step of 120 adds or removes 0.12; the cursor
      // position relative to the tile layer is passed to ZoomTo as the anchor.
      Orientation.ZoomTo(Orientation.Zoom + (double)e.Delta / 1000, Mouse.GetPosition(OsmLayer));
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Remembers which tile point was grabbed; OnMouseMove then shifts the map so that point
      // follows the cursor.
      MapHoldPosition = Orientation.GuiToTile(Mouse.GetPosition(OsmLayer));
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      MapHoldPosition = null;
    }

    private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Starts a zero-size rectangle at the cursor and takes keyboard focus so that Escape reaches
      // OnKeyDown.
      ScalePosition = Mouse.GetPosition(OsmLayer);
      Focus();
      this.ScaleBorder.Width = 0;
      this.ScaleBorder.Height = 0;
      Canvas.SetTop(this.ScaleBorder, this.ScalePosition.Value.Y);
      Canvas.SetLeft(this.ScaleBorder, this.ScalePosition.Value.X);
      this.ScaleBorder.Visibility = Visibility.Visible;
    }

    //zoom na konkretni ctverec
    private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Hides the rectangle and zooms so the dragged area fills the whole tile layer. A drag of at
      // most SizeToAccept in both directions, such as 3x4 pixels, counts as a click and changes
      // nothing.
      Rect oRect = new Rect(
        Canvas.GetLeft(this.ScaleBorder),
        Canvas.GetTop(this.ScaleBorder),
        this.ScaleBorder.ActualWidth,
        this.ScaleBorder.ActualHeight);

      Rect oGeoRect = new Rect(0, 0, this.OsmLayer.ActualWidth, this.OsmLayer.ActualHeight);
      this.ScaleBorder.Visibility = Visibility.Hidden;
      if ((oRect.Height <= this.SizeToAccept) && (oRect.Width <= this.SizeToAccept))
        return;
      this.Orientation.ZoomTo(oRect, oGeoRect);
    }

    //presun mapy
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      // Left drag pans: the tile point grabbed on button down is moved to the current cursor
      // position.
      Point position = Mouse.GetPosition(OsmLayer);
      if (e.LeftButton == MouseButtonState.Pressed)
        if (this.MapHoldPosition != null)
          this.Orientation.MoveTilePtToGuiPt(this.MapHoldPosition, position);

      //plocha zoomovaci plochy
      if (e.RightButton == MouseButtonState.Pressed)
        if (this.ScalePosition.HasValue)
        {
          // The rectangle is normalised between anchor and cursor. Example: anchor (100,100) and
          // cursor (60,130) give left 60, top 100, width 40, height 30. The border is DeepPink
          // while both sides are at most SizeToAccept, showing that release would be ignored.
          Vector oVector = position - ScalePosition.Value;
          Canvas.SetTop(this.ScaleBorder, oVector.Y < 0 ? position.Y : this.ScalePosition.Value.Y);
          Canvas.SetLeft(this.ScaleBorder, oVector.X < 0 ? position.X : this.ScalePosition.Value.X);
          this.ScaleBorder.Width = Math.Abs(oVector.X);
          this.ScaleBorder.Height = Math.Abs(oVector.Y);
          this.ScaleBorder.BorderBrush =
            Math.Abs(oVector.X) > this.SizeToAccept ||
            Math.Abs(oVector.Y) > this.SizeToAccept
            ? Brushes.DodgerBlue : Brushes.DeepPink;
        }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        this.ScalePosition = null;
        this.ScaleBorder.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Escape cancels the zoom rectangle: with ScalePosition null, OnMouseMove stops resizing it.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        this.ScalePosition = null;
        this.ScaleBorder.Visibility = Visibility.Hidden;
      }
    }

    //zajistuje refresh znacek pri zmene mapy
    private void OnRedrawNeeded(object oSender)
    {
      // Places each MapPushpin found among Children again after the orientation changed.
      foreach (object oChild in this.Children)
        if (oChild is MapPushpin oPushpin) this.MovePushpin(oPushpin);
    }

    /// <summary>
    /// Lets other code in the assembly re-place a single pushpin.
    /// </summary>
    internal void OnPushpinChanged(MapPushpin oPushpin)
    {
      this.MovePushpin(oPushpin);
    }
    private void MovePushpin(MapPushpin oPushpin)
    {
      Point oPoint = this.Orientation.GeoToGui(oPushpin.GeoPoint);
      // The mirror flags use hysteresis. XMirror turns on when the pin would cross the right edge
      // and turns off only once the point is more than two pin widths from that edge. Example with
      // panel width 800 and pin width 50: X 760 mirrors, X 720 keeps the previous flag, X 690
      // clears it.
      if (oPoint.X + oPushpin.ActualWidth > this.ActualWidth)
        oPushpin.XMirror = true;
      else
      if (oPoint.X < this.ActualWidth - (oPushpin.ActualWidth * 2))
        oPushpin.XMirror = false;


      if (oPoint.Y + oPushpin.ActualHeight > this.ActualHeight)
        oPushpin.YMirror = true;
      else
      if (oPoint.Y < this.ActualHeight - (oPushpin.ActualHeight * 2))
        oPushpin.YMirror = false;

      // A mirrored pin is shifted so that its right or bottom edge, instead of its top-left
      // corner, sits on the geographic point.
      if (oPushpin.XMirror) oPoint.X -= oPushpin.ActualWidth;
      if (oPushpin.YMirror) oPoint.Y -= oPushpin.ActualHeight;
      Canvas.SetTop(oPushpin, oPoint.Y);
      Canvas.SetLeft(oPushpin, oPoint.X);
      // Raised after every placement, including each redraw.
      if (this.PushpinMoved != null) PushpinMoved(this, oPushpin);
    }

    #endregion private methodes

    #region public methodes

    /// <summary>
    /// Returns the geographic point at the centre of the tile layer's current size.
    /// </summary>
    public GeoPoint GetCenterGeoPoint()
    {
      Point oPoint = new Point(OsmLayer.ActualWidth / 2, OsmLayer.ActualHeight / 2);
      return this.Orientation.GuiToGeo(oPoint);
    }

    public void SetCenterGeoPoint(GeoPoint oGeoPoint)
    {
      this.SetCenterGeoPoint(this.Orientation.Zoom, oGeoPoint);
    }

    /// <summary>
    /// Moves the map so the point sits at the layer centre at the given zoom; the overload without
    /// a zoom keeps the current one.
    /// </summary>
    public void SetCenterGeoPoint(double dZoom, GeoPoint oGeoPoint)
    {
      Point oPoint = new Point(OsmLayer.ActualWidth / 2, OsmLayer.ActualHeight / 2);
      this.Orientation.MoveGeoPtToGuiPt(dZoom, oGeoPoint, oPoint);
    }

    /// <summary>
    /// Without an argument, the whole tile layer is converted.
    /// </summary>
    public GeoRect GetGeoRect()
    {
      return this.GetGeoRect(new Rect(0, 0, OsmLayer.ActualWidth, OsmLayer.ActualHeight));
    }

    public GeoRect GetGeoRect(Rect oViewRect)
    {
      return this.Orientation.GuiToGeo(oViewRect);
    }

    public void SetGeoRect(GeoRect oGeoRect)
    {
      SetGeoRect(oGeoRect, new Rect(0, 0, OsmLayer.ActualWidth, OsmLayer.ActualHeight));
    }

    /// <summary>
    /// Returns without change for an empty geographic rectangle or for either rectangle having a
    /// zero side, so ZoomTo is only reached with areas of nonzero size.
    /// </summary>
    public void SetGeoRect(GeoRect oGeoRect, Rect oViewRect)
    {
      if (oGeoRect.IsEmpty)
        return;
      if (oGeoRect.Width == 0 || oGeoRect.Height == 0)
        return;

      if (oViewRect.Width == 0 || oViewRect.Height == 0)
        return;
      this.Orientation.ZoomTo(oGeoRect, oViewRect);
    }

    /// <summary>
    /// Clears the tile cache through a short-lived TileCache created with a null argument and
    /// disposed right after.
    /// </summary>
    public void ClearTileCache()
    {
      TileCache oCache = new TileCache(null);
      oCache.Clear();
      oCache.Dispose();
    }

    /// <summary>
    /// The conversions below forward to Orientation and use its current zoom and position.
    /// </summary>
    public GeoPoint GuiToGeo(Point oPoint)
    {
      return this.Orientation.GuiToGeo(oPoint);
    }

    public Point GeoToGui(GeoPoint oGeoPoint)
    {
      return this.Orientation.GeoToGui(oGeoPoint);
    }

    public GeoRect GuiToGeo(Rect oRect)
    {
      return this.Orientation.GuiToGeo(oRect);
    }

    public Rect GeoToGui(GeoRect oGeoRect)
    {
      return this.Orientation.GeoToGui(oGeoRect);
    }
    #endregion public methodes

    #region public properties

    /// <summary>
    /// The Map* properties read and write the static DefaultProducer, so a value set on one panel
    /// is seen by every panel, and it stays there even when Producer is set to another producer.
    /// </summary>
    public string MapAppId
    {
      get
      {
        return MapPanel.DefaultProducer.AppId;
      }

      set
      {
        MapPanel.DefaultProducer.AppId = value;
      }
    }

    public string MapAppCode
    {
      get
      {
        return MapPanel.DefaultProducer.AppCode;
      }

      set
      {
        MapPanel.DefaultProducer.AppCode = value;
      }
    }

    public string MapTileCopyrightText
    {
      get
      {
        return DefaultProducer.MapTileCopyrightText;
      }

      set
      {
        DefaultProducer.MapTileCopyrightText = value;
      }
    }

    public string MapTileCopyrightLink
    {
      get
      {
        return DefaultProducer.MapTileCopyrightLink;
      }

      set
      {
        DefaultProducer.MapTileCopyrightLink = value;
      }
    }

    public string MapBaseUrl
    {
      get
      {
        return DefaultProducer.BaseUrl;
      }

      set
      {
        DefaultProducer.BaseUrl = value;
      }
    }

    public int MapTilesSource
    {
      get
      {
        return DefaultProducer.MapTilesSource;
      }
      set
      {
        DefaultProducer.MapTilesSource = value;
      }
    }

    public int MapTileStyle
    {
      get
      {
        return DefaultProducer.MapTileStyle;
      }

      set
      {
        DefaultProducer.MapTileStyle = value;
      }
    }

    #endregion public properties
  }

}
