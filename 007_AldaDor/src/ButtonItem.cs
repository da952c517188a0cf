/*
 * Shows the title of the Property in Data as a button's content and passes the button's clicks on
 * as this control's Click event. The title binding is set on load and on each RefreshData call,
 * and ItemBase then resyncs Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using RalleRex.Data;

namespace AldaDor
{
    /// <summary>
    /// Interaktionslogik für ButtonItem.xaml
    /// </summary>
    public partial class ButtonItem : ItemBase
    {
        public event RoutedEventHandler Click
        {
            add
            {
                // Handlers go onto the inner ValueControl's routed Button.ClickEvent, so
                // subscribers receive the embedded button's clicks.
                ValueControl.AddHandler(Button.ClickEvent, value);
            }
            remove
            {
                ValueControl.RemoveHandler(Button.ClickEvent, value);
            }
        }

        public ButtonItem()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Aktualisiert alle Daten der Registerkarte
        /// </summary>
        public override void RefreshData()
        {
            try
            {
                if (Data != null)
                {
                    var Binding = new Binding();
                    // One-way from Data.Title: the title is only read, formatted by the converter
                    // PropertyControl.GetConverter picks for Data.
                    Binding.Path = new PropertyPath(nameof(Property.Title));
                    Binding.Source = Data;
                    Binding.Mode = BindingMode.OneWay;
                    Binding.Converter = PropertyControl.GetConverter(Data);
                    ValueControl.SetBinding(ContentControl.ContentProperty, Binding);
                }
            }
            catch { }

            // Still reached when building the binding throws, because the catch is empty.
            base.RefreshData();
        }
    }
}
