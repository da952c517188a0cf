/*
 * A row of text boxes, as many as ViewCount, spread evenly across the width of the grid. Changes
 * to ViewCount, ItemSpace, SingleBorder or the grid size all run ReSizeItems, which sets each
 * box's width, margins, border and alignment. In single-border mode, the boxes lose their own
 * borders and one surrounding border element is shown in their place.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.GUI.Control {
    /// <summary>
    /// Interaction logic for EditRadix.xaml
    /// </summary>
    public partial class EditRadix : System.Windows.Controls.UserControl {

        public static readonly DependencyProperty ViewCountProperty = DependencyProperty.Register(
            "ViewCount", typeof(int), typeof(EditRadix), new UIPropertyMetadata(1, new PropertyChangedCallback(OnViewCountPropertyChanged)));

        public int ViewCount {
            get { return (int)GetValue(ViewCountProperty); }
            set { SetValue(ViewCountProperty, value); }
        }

        private static void OnViewCountPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            EditRadix oEdit = (source as EditRadix);

            // Changing the count discards the existing boxes and their text, then builds fresh
            // empty ones.
            oEdit.spItemGrid.Children.Clear();
            for(int i = 0; i < (int)e.NewValue; i++) {
                oEdit.spItemGrid.Children.Add(new TextBox());
            }


            oEdit.ReSizeItems();
        }

        public static readonly DependencyProperty ItemSpaceProperty = DependencyProperty.Register(
            "ItemSpace", typeof(int), typeof(EditRadix), new UIPropertyMetadata(0, new PropertyChangedCallback(OnItemSpacePropertyChanged)));

        public int ItemSpace {
            get { return (int)GetValue(ItemSpaceProperty); }
            set { SetValue(ItemSpaceProperty, value); }
        }

        private static void OnItemSpacePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            (source as EditRadix).ReSizeItems();
        }

        public static readonly DependencyProperty SingleBorderProperty = DependencyProperty.Register(
            "SingleBorder", typeof(bool), typeof(EditRadix), new UIPropertyMetadata(false, new PropertyChangedCallback(OnSingleBorderPropertyChanged)));

        public bool SingleBorder {
            get { return (bool)GetValue(SingleBorderProperty); }
            set { SetValue(SingleBorderProperty, value); }
        }

        private static void OnSingleBorderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            (source as EditRadix).ReSizeItems();
        }


        public EditRadix() {
            InitializeComponent();
            // The control is its own data context, so its XAML can bind to its own properties.
            this.DataContext = this;
        }

        private void SizeChangedGrid(object sender, SizeChangedEventArgs e) {
            ReSizeItems();
        }

        private void ReSizeItems() {
            // An empty row is skipped, which also avoids dividing by zero below.
            if (spItemGrid.Children.Count == 0) { return; }
            double defaultMargin = ItemSpace;
            // Each box has ItemSpace as its right margin, so the margin is added once before
            // dividing. For example, width 300, space 10 and 3 boxes give 310/3 ≈ 103.3 per slot,
            // then 93.3 for each box after the margin.
            double Width = (gItemGrid.ActualWidth + defaultMargin) / spItemGrid.Children.Count;

            // Skips when the grid is too narrow to leave a positive width for each box.
            if (Width < defaultMargin) {
                return;
            }

            Thickness bordThick = new Thickness(SingleBorder == false ? 1u : 0u);
            // In single-border mode, each box is inset by the surrounding border's top thickness
            // on every side. Its width shrinks by twice that, so the slot total stays the same.
            double topHeight = SingleBorder == false ? 0 : tbItemGrid.BorderThickness.Top;
            tbItemGrid.Visibility = SingleBorder == false ? Visibility.Collapsed : Visibility.Visible;

            Width -= defaultMargin;
            foreach (TextBox tb in spItemGrid.Children) {
                tb.Width = Width - topHeight * 2;
                tb.Margin = new Thickness(topHeight, topHeight, defaultMargin + topHeight, topHeight); ;
                tb.Background = this.Background;
                tb.BorderThickness = bordThick;
                tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
        }
    }

}
