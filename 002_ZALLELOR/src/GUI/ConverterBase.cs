/*
 * Lets each derived converter be used directly as a XAML markup extension that returns one shared
 * instance, and supplies single- and multi-value converter entry points that throw
 * NotImplementedException unless a derived class overrides them.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZALLELOR.GUI
{
	public abstract class ConverterBase<T> : MarkupExtension, IValueConverter, IMultiValueConverter where T : class, new()
	{
		/// <summary>
		/// Static on the closed generic type, so each T keeps its own instance, created on the
		/// first ProvideValue call and reused after that.
		/// </summary>
		static private T mConverter = null;
		override public object ProvideValue(IServiceProvider iServiceProvider)
		{
			// Verify existence
			if (mConverter == null) mConverter = new T();
			// Done
			return mConverter;
		}

		// IValueConverter
		public virtual object Convert(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) { throw new NotImplementedException(); }
		public virtual object ConvertBack(object oValue, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) { throw new NotImplementedException(); }

		// IMultiValueConverter
		public virtual object Convert(object[] aValues, Type oTargetType, object oParameter, System.Globalization.CultureInfo oCulture) { throw new NotImplementedException(); }
		public virtual object[] ConvertBack(object oValue, Type[] aTargetTypes, object oParameter, System.Globalization.CultureInfo oCulture) { throw new NotImplementedException(); }
	}
}
