/*
 * Provides map layers that draw geographic shapes through a ShapeRender. MapPolyline exposes its
 * points and its track and point styling as dependency properties. Each change callback forwards
 * the new value to its PolylineRender and then invalidates the layer so its tiles are redrawn.
 * Points can be read or written from any thread: off the UI thread, reads are marshalled
 * synchronously and writes asynchronously. MapPolygon passes a null render and, in this code, only
 * sets its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Specialized;
using ZALLELOR;
using ZALLELOR.Map;

namespace ZALLELOR.Map
{
    public class MapPolyline : ShapeLayer
    {
        /// <summary>
        /// The callback moves the CollectionChanged subscription from the old collection to the new
        /// one. It then hands the new collection to the render, whose Points setter discards cached
        /// tile lists.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(GeoPointCollection),
            typeof(MapPolyline),
            new UIPropertyMetadata(null,
            (d, e) =>
                {
                    MapPolyline oMapPolyline = (d as MapPolyline);
                    GeoPointCollection oOldValue = e.OldValue as GeoPointCollection;
                    GeoPointCollection oNewValue = e.NewValue as GeoPointCollection;

                    if (oOldValue != null)
                    {
                        oOldValue.CollectionChanged -= oMapPolyline.OnPointsCollectionChanged;
                    }
                    if (oNewValue != null)
                    {
                        oNewValue.CollectionChanged += oMapPolyline.OnPointsCollectionChanged;
                    }
                    // The as-cast and null check make the callback do nothing to the render when
                    // Render isn't a PolylineRender.
                    PolylineRender render = (oMapPolyline.Render as PolylineRender);
                    if (render != null)
                    {
                        render.Points = oNewValue;
                    }
                    oMapPolyline.InvalidateLayer(true);
                })
            );

        public static readonly DependencyProperty IsShowTrackProperty = DependencyProperty.Register("IsShowTrack", typeof(bool),
            typeof(MapPolyline),
            new UIPropertyMetadata(false,
            (d, e) =>
                {
                    MapPolyline oMapPolyline = (d as MapPolyline);
                    PolylineRender render = (oMapPolyline.Render as PolylineRender);
                    if (render != null)
                    {
                        render.IsShowTrack = (bool)e.NewValue;
                    }
                    oMapPolyline.InvalidateLayer(true);
                })
            );
        public static readonly DependencyProperty TrackColorProperty = DependencyProperty.Register("TrackColor", typeof(Color),
            typeof(MapPolyline),
            new UIPropertyMetadata(default(Color),
            (d, e) =>
                {
                    MapPolyline oMapPolyline = (d as MapPolyline);
                    PolylineRender render = (oMapPolyline.Render as PolylineRender);
                    if (render != null)
                    {
                        render.TrackColor = (Color)e.NewValue;
                    }
                    oMapPolyline.InvalidateLayer(true);
                })
            );
        public static readonly DependencyProperty IsShowPointsProperty = DependencyProperty.Register("IsShowPoints", typeof(bool),
            typeof(MapPolyline),
            new UIPropertyMetadata(false,
            (d, e) =>
                {
                    MapPolyline oMapPolyline = (d as MapPolyline);
                    PolylineRender render = (oMapPolyline.Render as PolylineRender);
                    if (render != null)
                    {
                        render.IsShowPoints = (bool)e.NewValue;
                    }
                    oMapPolyline.InvalidateLayer(true);
                })
            );
        public static readonly DependencyProperty PointColorProperty = DependencyProperty.Register("PointColor", typeof(Color),
            typeof(MapPolyline),
            new UIPropertyMetadata(default(Color),
            (d, e) =>
            {
                MapPolyline oMapPolyline = (d as MapPolyline);
                PolylineRender render = (oMapPolyline.Render as PolylineRender);
                if (render != null)
                {
                    render.PointColor = (Color)e.NewValue;
                }
                oMapPolyline.InvalidateLayer(true);
            })
        );

        public GeoPointCollection Points
        {
            get
            {
                if (!Dispatcher.CheckAccess())
                {
                    // Invoke blocks the calling thread until the UI thread has read the value at
                    // Background priority.
                    return (GeoPointCollection)Dispatcher.Invoke(DispatcherPriority.Background,
                                                new DispatcherOperationCallback(delegate { return GetValue(PointsProperty); }),
                                                PointsProperty);
                }
                return (GeoPointCollection)GetValue(PointsProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    // BeginInvoke returns at once and applies the value later, so a read straight
                    // afterwards from the same thread can still return the previous collection.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.SendOrPostCallback(delegate { SetValue(PointsProperty, value); }), value);
                }
                else
                {
                    SetValue(PointsProperty, value);
                }
            }
        }
        public bool IsShowTrack
        {
            get { return (bool)GetValue(IsShowTrackProperty); }
            set { SetValue(IsShowTrackProperty, value); }
        }
        public Color TrackColor
        {
            get { return (Color)GetValue(TrackColorProperty); }
            set { SetValue(TrackColorProperty, value); }
        }
        public bool IsShowPoints
        {
            get { return (bool)GetValue(IsShowPointsProperty); }
            set { SetValue(IsShowPointsProperty, value); }
        }
        public Color PointColor
        {
            get { return (Color)GetValue(PointColorProperty); }
            set { SetValue(PointColorProperty, value); }
        }

        /// <summary>
        /// The base receives the render first, so the property assignments below already find a
        /// PolylineRender and forward their values. IsShowPoints keeps its false default, which
        /// raises no callback; the render's own default is also false.
        /// </summary>
        public MapPolyline() : base(new PolylineRender())
        {
            // Bindings without an explicit source resolve against this control's own properties.
            DataContext = this;
            IsShowTrack = true;
            TrackColor = Colors.Red;
            PointColor = Colors.Brown;
            // Each instance gets its own collection, and assigning it runs the Points callback,
            // which subscribes to it and passes it to the render.
            Points = new GeoPointCollection();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Z-index 1 places polylines below pushpins, which use 3.
            Panel.SetZIndex(this, 1);
        }

        /// <summary>
        /// Edits to the collection's items run this empty handler, so they don't change the
        /// render's cached tile lists; only replacing Points does.
        /// </summary>
        private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public override void OnRedrawLayer()
        {
            // Drawing is skipped while the layer has no size, for example before the first layout
            // pass.
            if (ActualHeight == 0 || ActualWidth == 0) return;
            base.OnRedrawLayer();
        }
    }

    public class MapPolygon : ShapeLayer
    {
        public MapPolygon() : base(null)
        {
            DataContext = this;
        }
    }
}
