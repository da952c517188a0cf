using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZALLELOR.GUI.Control
{
    /// <summary>
    /// A round LED that is lit (green) while IsOn is true and dark (grey) otherwise.
    /// </summary>
    public class LEDColor : UserControl
    {
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register("IsOn", typeof(bool), typeof(LEDColor),
            new PropertyMetadata(false, (d, e) => ((LEDColor)d).mLed.Fill = (bool)e.NewValue ? Brushes.LimeGreen : Brushes.Gray));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        private readonly Ellipse mLed = new Ellipse { Width = 14, Height = 14, Fill = Brushes.Gray, Stroke = Brushes.Black };

        public LEDColor()
        {
            Content = mLed;
        }
    }
}
