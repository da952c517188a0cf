/*
 * A Grid that shows one map tile: a back image under a tile image bound to Tile.Image, which
 * becomes visible once the tile has a picture. Setting Tile or Provider runs OnTileChanged. That
 * method skips coordinates outside the 2^zoom grid, loads available tiles synchronously and
 * otherwise requests them asynchronously. The async result is merged into the current tile on the
 * UI thread only if X, Y and zoom still match.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZALLELOR.Map
{
  [System.Diagnostics.DebuggerDisplay("Zoom: {Tile.Zoom,nq}; X: {Tile.X,nq}; Y: {Tile.Y,nq}; Peplay:{Replay,nq}")]
  internal class TileGrid : Grid
  {
    #region DependencyProperty

    public static readonly DependencyProperty ReplayProperty =
      DependencyProperty.Register("Replay", typeof(int), typeof(TileGrid), new UIPropertyMetadata(0));

    public static readonly DependencyProperty TileProperty =
      DependencyProperty.Register("Tile", typeof(TileData), typeof(TileGrid), new UIPropertyMetadata(null, TileHasChanged));
    public static readonly DependencyProperty ProviderProperty =
      DependencyProperty.Register("Provider", typeof(IProvider), typeof(TileGrid), new UIPropertyMetadata(null, TileHasChanged));
    /// <summary>
    /// Holds "[x,y]" text, shown only when the debug frame is enabled.
    /// </summary>
    public static readonly DependencyProperty TileInfoProperty =
      DependencyProperty.Register("TileInfo", typeof(string), typeof(TileGrid), new UIPropertyMetadata(""));

    public int Replay { get => (int)GetValue(ReplayProperty); set => SetValue(ReplayProperty, value); }
    public TileData Tile { get => (TileData)GetValue(TileProperty); set => SetValue(TileProperty, value); }
    public IProvider Provider { get => (IProvider)GetValue(ProviderProperty); set => SetValue(ProviderProperty, value); }
    public string TileInfo { get => (string)GetValue(TileInfoProperty); set => SetValue(TileInfoProperty, value); }

    #endregion DependencyProperty
    public Image BackImage = new Image { Stretch = Stretch.Uniform };
    private Image TileImage = new Image { Stretch = Stretch.Uniform, Opacity = 0 };
    /// <summary>
    /// When true, the constructor adds a gray frame and a TextBlock bound to TileInfo; the flag is
    /// read only there.
    /// </summary>
    private bool IsShowTileRect = false;

    public TileGrid()
    {
      this.Children.Add(BackImage);
      // The path Tile.Image on this grid means the picture follows a replaced Tile, and also a new
      // Image on the same tile if TileData raises change notifications.
      System.Windows.Data.Binding oBinding = new System.Windows.Data.Binding("Tile.Image");
      oBinding.Source = this;
      TileImage.SetBinding(Image.SourceProperty, oBinding);

      this.Children.Add(TileImage);
      if (IsShowTileRect)
      {
        Border oBorder = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0.5) };
        this.Children.Add(oBorder);
        TextBlock oTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        System.Windows.Data.Binding oBinding2 = new System.Windows.Data.Binding("TileInfo");
        oBinding2.Source = this;
        oTextBlock.SetBinding(TextBlock.TextProperty, oBinding2);
        this.Children.Add(oTextBlock);
      }
    }

    private static void TileHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as TileGrid).OnTileChanged();
    }

    private void OnTileChanged()
    {
      if (Provider == null || Tile == null) return;
      TileInfo = string.Format("[{0},{1}]", Tile.X, Tile.Y);
      // A tile that already has a picture is shown at once without asking the provider.
      if (Tile.Image != null) { this.TileImage.Opacity = 1; return; }

      //kontroly pro nemozne dlazdice
      if (Tile.Y < 0 || Tile.X < 0) return;
      // At zoom z there are 2^z tiles per side; at zoom 3 valid X and Y are 0..7, so X 8 is
      // skipped.
      int nTileCount = (int)System.Math.Pow(2, Tile.Zoom);
      if (Tile.Y >= nTileCount || Tile.X >= nTileCount) return;

      if (Provider.IsAvailable(Tile))
      {
        // An available tile is fetched synchronously and made fully visible without a fade.
        Provider.GetMapTile(Tile, 100);
        this.TileImage.Opacity = 1;
      }
      else
      {
        // The callback is queued back to this grid's dispatcher by OnMapProvidedDelegate before
        // touching the tile or the image.
        Provider.GetMapTileAsync(Tile, OnMapProvidedDelegate);
      }
    }

    /// <summary>
    /// A null result leaves the tile image transparent.
    /// </summary>
    private void OnMapProvidedDelegate(TileData oTileData)
    {
      if (oTileData != null)
      {
        this.Dispatcher.BeginInvoke((System.Action)(() =>
        {
          // Adopts the result only into a current tile that still has the requested coordinates.
          TileData oCurrent = this.Tile;
          if (oCurrent == null || oCurrent.X != oTileData.X || oCurrent.Y != oTileData.Y || oCurrent.Zoom != oTileData.Zoom) return;
          oCurrent.Adopt(oTileData);
          // Fades from the image's current opacity up to 1 over 500 ms.
          DoubleAnimation oAnimation = new DoubleAnimation(1, new Duration(System.TimeSpan.FromMilliseconds(500)));
          this.TileImage.BeginAnimation(Image.OpacityProperty, oAnimation);
        }));
      }
    }

  }
}
