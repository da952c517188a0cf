/*
 * Provides a base canvas for map overlays that sizes itself to a parent MapPanel and redraws
 * whenever something changes. When it is loaded inside a MapPanel, it pins itself at the top-left
 * and copies the panel's actual size. It also subscribes to the panel's size changes and to its
 * Closed event. It takes the panel's shared LayerOrientation once and listens for its RedrawNeeded
 * event. Load, own resize, parent resize and orientation requests all go through RedrawLayer,
 * which calls the subclass's OnRedrawLayer only once the layer is loaded.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.Map
{
    public abstract class Layer : Canvas
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerOrientation mOrientation;

        #region Konstruktoren
        public Layer()
        {
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }
        #endregion

        #region Eigenschaften
        public abstract void OnRedrawLayer();

        internal LayerOrientation Orientation
        {
            get { return mOrientation; }
            private set { mOrientation = value; }
        }

        #endregion ###
        

        #region Ereignisbehandlung
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Parent is MapPanel oMapPanel)
            {
                Canvas.SetTop(this, 0);
                Canvas.SetLeft(this, 0);
                Height = oMapPanel.ActualHeight;
                Width = oMapPanel.ActualWidth;

                oMapPanel.SizeChanged += OnParentSizeChanged;
                oMapPanel.Closed += OnMapPanelClosed;
            }
            ProvideOrientation();
            RedrawLayer();
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react when the hosting panel closes.
        /// </summary>
        public virtual void OnMapPanelClosed(object sender, System.EventArgs e)
        {

        }
        private void ProvideOrientation()
        {
            // The orientation is taken only while none is held, so RedrawNeeded is subscribed at
            // most once per layer.
            if (Orientation == null)
            {
                if (Parent is MapPanel oMapPanel)
                {
                    Orientation = oMapPanel.Orientation;
                    Orientation.RedrawNeeded += OnRedrawNeeded;
                }
            }
        }
        private void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is MapPanel oMapPanel)
            {
                Height = oMapPanel.ActualHeight;
                Width = oMapPanel.ActualWidth;
            }
            RedrawLayer();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawLayer();
        }
        private void OnRedrawNeeded(object oSender)
        {
            RedrawLayer();
        }
        private void RedrawLayer()
        {
            ProvideOrientation();
            // Size or orientation events can arrive before Loaded; subclasses are asked to draw
            // only after the layer is loaded.
            if (IsLoaded)
            {
                OnRedrawLayer();
            }
        }
        #endregion ###
    }
}
