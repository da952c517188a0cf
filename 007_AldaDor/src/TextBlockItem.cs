/*
 * Shows Value as read-only text. A one-way binding passes it through the converter
 * PropertyControl.GetConverter picks for Data.
 */
using ZALLELOR.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using RalleRex.Data;

namespace AldaDor
{
	/// <summary>
	/// Interaktionslogik für TextBlockItem.xaml
	/// </summary>
	public partial class TextBlockItem : ItemBase
	{
		public TextBlockItem()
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
					Binding.Mode = BindingMode.OneWay;
					// Unlike ButtonItem, which shows Data.Title, this binds to Value, so the text
					// follows each value change.
					Binding.Converter = PropertyControl.GetConverter(Data);
					Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					ValueControl.SetBinding(TextBlock.TextProperty, Binding);
				}
			}
			catch { }

			base.RefreshData();
		}
	}
}
