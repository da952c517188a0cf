/*
 * Base user control that ties a Property (Data) to a working Value, both held as dependency
 * properties. Assigning Data copies its value into Value, or null for write-only properties. Each
 * change of Value is written back into Data.Value, raises ValueChanged, and raises StatusChanged
 * when Data.Status differs afterwards. Subclasses bind their inner control in RefreshData and then
 * call the base version, which resyncs Value from Data. The NotifyPropertyChanged overloads raise
 * PropertyChanged on NotifyDispatcher's thread when one is set.
 */
using ZALLELOR.Extensions;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RalleRex.Data;

namespace AldaDor
{
    /// <summary>
    /// Dient zum Anzeigen und Editieren des Datenwerts einer Eigenschaft.
    /// </summary>
    public class ItemBase : UserControl, INotifyPropertyChanged
    {
        #region EventHandler

        /// <summary>
        /// When set, notifications from other threads are run synchronously on this dispatcher;
        /// when null they are raised on the calling thread.
        /// </summary>
        [NonSerialized]
        public Dispatcher NotifyDispatcher;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Die Eigenschaft an alle registrierten vertretenen Properties weiterleiten.
        /// </summary>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            // With no subscribers the call ends here, before any dispatcher hop.
            if (PropertyChanged == null)
            {
                return;
            }

            if (NotifyDispatcher != null && !NotifyDispatcher.CheckAccess())
            {
                // Invoke blocks until the re-entered call has raised the event on the dispatcher
                // thread, where CheckAccess now passes.
                NotifyDispatcher.Invoke(() =>
                {
                    NotifyPropertyChanged(szPropertyName);
                });

                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }

        /// <summary>
        /// Die Eigenschaft an alle registrierten vertretenen Properties weiterleiten.
        /// </summary>
        public void NotifyPropertyChanged(string[] aPropertyNames)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            if (NotifyDispatcher != null && !NotifyDispatcher.CheckAccess())
            {
                // The whole array is marshalled in one Invoke rather than one per name.
                NotifyDispatcher.Invoke(() =>
                {
                    NotifyPropertyChanged(aPropertyNames);
                });
                return;
            }

            // Names are raised one by one in array order.
            foreach (var szPropertyName in aPropertyNames)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        /// <summary>
        /// Die Eigenschaft an alle registrierten vertretenen Properties weiterleiten (Lambda-Ausdruck unterstützt).
        /// </summary>
        protected void NotifyPropertyChanged(Expression<Func<Object>> oExpression)
        {
            // Accepts () => SomeProperty; a value-type property arrives wrapped in a Convert
            // UnaryExpression because the lambda returns Object, so the operand is unwrapped. For
            // example, () => Count with an int Count yields the name "Count". Fields and other
            // members raise nothing.
            var oBody = oExpression.Body as MemberExpression;

            var oBodyUnary = oExpression.Body as UnaryExpression;
            oBody = oBody ?? (oBodyUnary == null ? null : oBodyUnary.Operand as MemberExpression);

            if (oBody != null)
            {
                var oProperty = oBody.Member as PropertyInfo;
                if (oProperty != null)
                {
                    NotifyPropertyChanged(oProperty.Name);
                }
            }
        }

        public delegate void ValueChangedEvent(object sender, EventArgs e);

        public event ValueChangedEvent ValueChanged;

        public delegate void StatusChangedEvent(object sender, EventArgs e);

        public event StatusChangedEvent StatusChanged;

        #endregion EventHandler

        #region DependencyProperty

        /// <summary>
        /// Zugewisene Adresse
        /// </summary>
        public Property Data
        {
            get
            {
                return (Property)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Zugewisener Wert
        /// </summary>
        internal object Value
        {
            get
            {
                return (object)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Default null; every change is routed through OnDataChanged.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(Property), typeof(ItemBase),
            new FrameworkPropertyMetadata(null, OnDataChanged));

        /// <summary>
        /// Default null; every change is routed through OnValueChanged, which writes the value into
        /// Data.
        /// </summary>
        internal static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(ItemBase),
            new FrameworkPropertyMetadata(null, OnValueChanged));

        #endregion DependencyProperty

        public ItemBase()
        {
        }

        protected void RaiseValueChangedEvent()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseStatusChangedEvent()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void OnDataChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            // The static metadata callback forwards to the instance's virtual handler so
            // subclasses can override it.
            if (oObject is ItemBase o)
            {
                o.OnDataChanged();
            }
        }

        /// <summary>
        /// Wird wenn sich die Adresse des Control ändert. 
        /// </summary>
        public virtual void OnDataChanged()
        {
            // Assigning Value here goes through OnValueChanged when it differs from the current
            // Value, so the copied value, or null for a write-only Property, is also written back
            // into Data.Value.
            if (Data != null && !Data.IsWriteOnly)
            {
                Value = Data.Value;
            }
            else
            {
                Value = null;
            }
        }

        private static void OnValueChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            if (oObject is ItemBase o)
            {
                o.OnValueChanged();
            }
        }

        /// <summary>
        /// Wird wenn sich der Wert ändert.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // The status is captured before the write so a change caused by the assignment can be
            // detected. Without Data it stays at its default and only ValueChanged fires.
            var iStatus = default(PropertyFits);
            if (Data != null)
            {
                iStatus = Data.Status;
                Data.Value = Value;
            }

            // Raised on every Value change, with or without Data.
            RaiseValueChangedEvent();

            // For example, if assigning Value moves Data.Status to a different PropertyFits value,
            // StatusChanged follows ValueChanged.
            if (Data != null && iStatus != Data.Status)
            {
                RaiseStatusChangedEvent();
            }
        }

        private static object OnValueCoerce(DependencyObject oObject, object oValue)
        {
            if (oObject is ItemBase o)
            {
                return o.OnValueCoerce(oValue);
            }
            return oValue;
        }

        /// <summary>
        /// Default leaves the value unchanged; overrides may return a replacement.
        /// </summary>
        protected virtual object OnValueCoerce(object oValue)
        {
            return oValue;
        }

        /// <summary>
        /// Aktualisiert alle Daten
        /// </summary>
        public virtual void RefreshData()
        {
            // The base version only resyncs the value; subclasses set up their bindings first and
            // then call it.
            RefreshValue();
        }

        /// <summary>
        /// Aktualisiert den Datenwert.
        /// </summary>
        public virtual void RefreshValue()
        {
            // Value is only assigned when it differs from Data's value, so an unchanged value does
            // not pass through OnValueChanged and write itself back into Data.
            if (!Value.IsValueEqually(Data?.Value))
            {
                Value = Data?.Value;
            }
        }

        /// <summary>
        /// Aktualisiert den Status des Controls.
        /// </summary>
        public virtual void RefreshStatus()
        {
        }
    }
}
