/*
 * Provides a user control that marks a geographic position on a MapPanel. Replacing GeoPoint
 * reports a change through a delegate, and so do the Latitude and Longitude setters, which write
 * into the current GeoPoint. That delegate is wired only when the pushpin loads as a direct child
 * of a MapPanel, so earlier changes go unreported. Center follows half the rendered size on each
 * resize. XMirror, YMirror and CornerRadius have no callbacks here and are plain values for
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using ZALLELOR;
using System.Windows.Media;



namespace ZALLELOR.Map
{
    public class MapPushpin : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This callback fires only when the GeoPoint instance is replaced; editing its Latitude or
        /// Longitude bypasses it, which is why those setters notify on their own.
        /// </summary>
        public static readonly DependencyProperty GeoPointProperty = DependencyProperty.Register("GeoPoint", typeof(GeoPoint),
            typeof(MapPushpin),
            new UIPropertyMetadata(new GeoPoint(),
                                    (d, e) =>
                                    {
                                        (d as MapPushpin).RaisePushpinChanged();
                                    })
            );

        public static readonly DependencyProperty XMirrorProperty = DependencyProperty.Register("XMirror", typeof(bool),
            typeof(MapPushpin),
            new UIPropertyMetadata(false)
            );

        public static readonly DependencyProperty YMirrorProperty = DependencyProperty.Register("YMirror", typeof(bool),
            typeof(MapPushpin),
            new UIPropertyMetadata(false)
            );

        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point),
            typeof(MapPushpin),
            new UIPropertyMetadata(default(Point))
            );

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
            typeof(MapPushpin),
            new UIPropertyMetadata(default(CornerRadius))
            );

        public double Latitude
        {
            get => GeoPoint.Latitude.Value;
            set
            {
                // This mutates the existing GeoPoint in place, so no dependency-property change is
                // raised; the explicit call keeps the panel informed.
                GeoPoint.Latitude.Value = value;
                RaisePushpinChanged();
            }
        }
        public double Longitude
        {
            get => GeoPoint.Longitude.Value;
            set
            {
                GeoPoint.Longitude.Value = value;
                RaisePushpinChanged();
            }
        }
        public GeoPoint GeoPoint
        {
            get => (GeoPoint)GetValue(GeoPointProperty);
            set => SetValue(GeoPointProperty, value);
        }
        public bool XMirror
        {
            get => (bool)GetValue(XMirrorProperty);
            set => SetValue(XMirrorProperty, value);
        }
        public bool YMirror
        {
            get => (bool)GetValue(YMirrorProperty);
            set => SetValue(YMirrorProperty, value);
        }

        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public MapPushpin()
        {
            Background = Brushes.White;
            Padding = new Thickness(2, 2, 2, 2);
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(1);
            // The metadata default is a single GeoPoint shared by every pushpin, and the Latitude
            // and Longitude setters mutate it in place, so each instance gets its own object here.
            SetCurrentValue(GeoPointProperty, new GeoPoint());

            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Parent is MapPanel oMapPanel)
            {
                // The delegate is assigned rather than combined, so it holds only this panel's
                // handler. Z-index 3 places pins above polylines, which set 1.
                PushpinChanged = oMapPanel.OnPushpinChanged;
                Panel.SetZIndex(this, 3);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, a 40 by 20 control gives a Center of (20, 10).
            Center = new Point(ActualWidth / 2, ActualHeight / 2);
        }
        private void RaisePushpinChanged()
        {
            if (PushpinChanged != null)
            {
                PushpinChanged(this);
            }
        }

        /// <summary>
        /// This stays null until OnLoaded finds a MapPanel parent; RaisePushpinChanged skips the
        /// call while it is null.
        /// </summary>
        private MapPanel.PushpinChangedDelegate PushpinChanged;
    }
}
