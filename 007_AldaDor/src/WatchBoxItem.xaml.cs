/*
 * Shows the item's Value as read-only text. On load or refresh, when Data is set, the TextBlock's
 * Text is bound one-way to Value through a converter taken from Data, and then the base refresh
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AldaDor
{
    public partial class WatchBoxItem : ItemBase
    {
        public WatchBoxItem()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshData();
        }

        public override void RefreshData()
        {
            try
            {
                if (Data != null)
                {
                    Binding Bind = new Binding();
                    Bind.Path = new PropertyPath("Value");
                    Bind.Source = this;
                    // Changes to Value update the shown text, and nothing typed flows back.
                    Bind.Mode = BindingMode.OneWay;
                    Bind.Converter = PropertyControl.GetConverter(Data);
                    Bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    ValueControl.SetBinding(TextBlock.TextProperty, Bind);
                }
            }
            catch { }
            // Runs whether or not the binding setup above succeeded.
            base.RefreshData();
        }
    }
}
