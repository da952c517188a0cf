/*
 * Drives an LED indicator from Value. The LED's IsOn is bound one-way through a
 * ValueToBoolConverter built from Data, so the control only displays state and never writes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using ZALLELOR.Extensions;
using RalleRex.Data;

namespace AldaDor
{
	/// <summary>
	/// Interaktionslogik für LEDColorItem.xaml
	/// </summary>
	public partial class LEDColorItem : ItemBase
	{
		public LEDColorItem()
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
					// One-way: a change of Value switches the LED, but the LED cannot change
					// Value.
					Binding.Mode = BindingMode.OneWay;
					Binding.Converter = new ValueToBoolConverter(Data);
					Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					ValueControl.SetBinding(ZALLELOR.GUI.Control.LEDColor.IsOnProperty, Binding);
				}
			}
			catch { }

			base.RefreshData();
		}
	}
}
