/*
 * Fills a combo box with the Property's Values and binds its selection two-way to Value through a
 * ComboBoxConverter built from Data. Picking an entry therefore sets Value, which ItemBase writes
 * back into Data.
 */
using ZALLELOR.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using RalleRex.Data;

namespace AldaDor
{
	/// <summary>
	/// Interaktionslogik für ComboBoxItem.xaml
	/// </summary>
	public partial class ComboBoxItem : ItemBase
	{
		public ComboBoxItem()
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
					// The item list comes from Data.Values, one-way; it is bound before the
					// selection so the selected-item binding resolves against a filled list.
					Binding.Path = new PropertyPath(nameof(Property.Values));
					Binding.Source = Data;
					Binding.Mode = BindingMode.OneWay;
					ValueControl.SetBinding(ItemsControl.ItemsSourceProperty, Binding);

					// The same variable is reused for a second, independent binding; the first
					// stays attached to ItemsSource.
					Binding = new Binding();
					Binding.Path = new PropertyPath(nameof(Value));
					Binding.Source = this;
					Binding.Mode = BindingMode.TwoWay;
					Binding.Converter = new ComboBoxConverter(Data);
					Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					ValueControl.SetBinding(Selector.SelectedItemProperty, Binding);
				}
			}
			catch { }

			base.RefreshData();
		}
	}
}
