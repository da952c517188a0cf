/*
 * Binds a check box's IsChecked two-way to Value through a CheckBoxConverter built from Data, so
 * each toggle sets Value, and ItemBase writes it on into Data.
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
	/// Interaktionslogik für CheckBoxItem.xaml
	/// </summary>
	public partial class CheckBoxItem : ItemBase
	{
		public CheckBoxItem()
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
					Binding.Path = new PropertyPath(nameof(Value));
					Binding.Source = this;
					Binding.Mode = BindingMode.TwoWay;
					Binding.Converter = new CheckBoxConverter(Data);
					// PropertyChanged pushes every click into Value at once instead of waiting for
					// focus loss.
					Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					ValueControl.SetBinding(ToggleButton.IsCheckedProperty, Binding);
				}
			}
			catch { }

			base.RefreshData();
		}
	}
}
