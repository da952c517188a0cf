using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ZALLELOR.Map
{
    //
    // Texteanzeige für Textblock
    //
    public class Lizence : TextBlock
    {

        public double XGap
        {
            get => GetXGap(this);
            set => SetXGap(this, value);
        }
        /// <summary>
        /// The callback acts only when the target is a MapPanel, so copying the value onto the
        /// panel's Lizence just stores it there and does not call back again.
        /// </summary>
        public static readonly DependencyProperty XGapProperty = DependencyProperty.RegisterAttached("XGap", typeof(double), typeof(Lizence), new PropertyMetadata(0.0, (d, e) =>
        {
            if (d is MapPanel oMapPanel)
            {
                oMapPanel.Lizence.XGap = (double)e.NewValue;
                (d as MapPanel).OnLizenceGapChanged();
            }
        }));

        public static double GetXGap(DependencyObject d)
        {
            return (double)d.GetValue(XGapProperty);
        }
        public static void SetXGap(DependencyObject d, double value)
        {
            d.SetValue(XGapProperty, value);
        }

        public double YGap
        {
            get => GetYGap(this);
            set => SetYGap(this, value);
        }
        /// <summary>
        /// Each of these setters clears Inlines before calling Init, because Init only appends.
        /// </summary>
        int mapTileSource;
        public int MapTileSource
        {
            get => mapTileSource;
            set
            {
                mapTileSource = value;
                Inlines.Clear();
                Init();
            }
        }

        string mapTileCopyrightText;
        public string MapTileCopyrightText
        {
            get => mapTileCopyrightText;
            set
            {
                mapTileCopyrightText = value;
                Inlines.Clear();
                Init();
            }

        }
        string mapTileCopyrightLink;
        public string MapTileCopyrightLink
        {
            get => mapTileCopyrightLink;
            set
            {
                mapTileCopyrightLink = value;
                Inlines.Clear();
                Init();
            }
        }

        public static readonly DependencyProperty YGapProperty = DependencyProperty.RegisterAttached("YGap", typeof(double), typeof(Lizence), new PropertyMetadata(0.0, (d, e) =>
        {
            if (d is MapPanel oMapPanel)
            {
                oMapPanel.Lizence.YGap = (double)e.NewValue;
                (d as MapPanel).OnLizenceGapChanged();
            }
        }));

        public static double GetYGap(DependencyObject d)
        {
            return (double)d.GetValue(YGapProperty);
        }
        public static void SetYGap(DependencyObject d, double value)
        {
            d.SetValue(YGapProperty, value);
        }

        void OnClickHyperlink(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to Process.Start, and marks the event handled so it
            // does not route further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        internal void Init()
        {
            // Init appends to Inlines without clearing them, so callers must clear them first, as
            // the property setters do.
            FontSize = 10;
            FontWeight = FontWeights.Bold;
            Padding = new Thickness(4, 2, 4, 2);
            Background = new SolidColorBrush(Colors.White) { Opacity = 0.9 };

            if (mapTileSource == 0 )
            {
                Inlines.Add("© ");
                Hyperlink hpl = new Hyperlink(new Run("OpenStreetMap")) { NavigateUri = new Uri("http://www.openstreetmap.org") };
                hpl.RequestNavigate += OnClickHyperlink;
                Inlines.Add(hpl);
                Inlines.Add(" - Licenses ");
                Hyperlink hplOdbl = new Hyperlink(new Run("ODbL")) { NavigateUri = new Uri("http://opendatacommons.org/licenses/odbl") };
                hplOdbl.RequestNavigate += OnClickHyperlink;
                Inlines.Add(hplOdbl);
            }
            else if (mapTileSource == 1)
            {
                Inlines.Add("© ");
                if (!String.IsNullOrWhiteSpace(mapTileCopyrightLink))
                {
                    if (String.IsNullOrWhiteSpace(mapTileCopyrightText))
                    {
                        // A blank text falls back to the link itself. This overwrites the stored
                        // field, so MapTileCopyrightText then returns the link.
                        mapTileCopyrightText = mapTileCopyrightLink;
                    }
                    // soll ganzer Text hyperlink sein
                    try
                    {
                        // new Uri throws for a link that is not an absolute URI; the text is then
                        // shown without a link.
                        Hyperlink hpl = new Hyperlink(new Run(mapTileCopyrightText))
                        {
                            NavigateUri = new Uri(mapTileCopyrightLink)
                        };
                        hpl.RequestNavigate += OnClickHyperlink;
                        Inlines.Add(hpl);
                    }
                    catch (Exception)
                    {
                        Inlines.Add(mapTileCopyrightText);
                    }
                }
                else
                {
                    Inlines.Add(" by map provider");
                }
            }
            else if (mapTileSource == 2)
            {
                Inlines.Add("© ");
                Hyperlink hpl = new Hyperlink(new Run("HERE")) { NavigateUri = new Uri("http://www.here.com") };
                hpl.RequestNavigate += OnClickHyperlink;
                Inlines.Add(hpl);
                Inlines.Add(" - ");
                Hyperlink hplSupplier = new Hyperlink(new Run("Supplier Terms")) { NavigateUri = new Uri("https://legal.here.com/en-gb/terms/general-content-supplier-terms-and-notices") };
                hplSupplier.RequestNavigate += OnClickHyperlink;
                Inlines.Add(hplSupplier);
            }
            else
            {
                Inlines.Add("© by map provider");
            }
            // Forces a layout pass at once, so the new size is known right away.
            UpdateLayout();
        }

    }
}
