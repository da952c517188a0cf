/*
 * Code-behind for the logo control; it only loads its layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace AldaDor
{
    /// <summary>
    /// Interaktionslogik für Logo.xaml
    /// </summary>
    public partial class Logo : UserControl
    {
        public Logo()
        {
            InitializeComponent();
        }
    }
}
