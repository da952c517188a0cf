/*
 * Edits a time value through a TimeBox. On load or refresh, when Data is set, the box's Time is
 * bound two-way to this item's Value through a converter taken from Data. The box's IsInvalid is
 * bound back into this item's IsInvalid, so the flag flows out of the box. The Now button writes
 * the current time into the box, and the two-way binding carries it on to Value.
 */
using System;
using System.Windows;

namespace AldaDor
{
    public partial class TimeItem : ItemBase
    {
        /// <summary>
        /// Written by the TimeBox through the OneWayToSource binding below; false until the box
        /// reports otherwise.
        /// </summary>
        public static readonly DependencyProperty IsInvalidProperty = DependencyProperty.Register("IsInvalid", typeof(bool), typeof(TimeItem), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(TimeItem), new UIPropertyMetadata(AldaDor.RES.Strings.TimeBoxOverrideError));

        public bool IsInvalid { get { return (bool)GetValue(IsInvalidProperty); } set { SetValue(IsInvalidProperty, value); } }
        public string ErrorMessage { get { return (string)GetValue(ErrorMessageProperty); } set { SetValue(ErrorMessageProperty, value); } }

        public TimeItem()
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
                // With no Data there is nothing to choose a converter from, so no bindings are
                // made and only the base refresh runs.
                if (Data != null)
                {
                    System.Windows.Data.Binding Bind = new System.Windows.Data.Binding();
                    Bind.Path = new PropertyPath("Value");
                    Bind.Source = this;
                    Bind.Mode = System.Windows.Data.BindingMode.TwoWay;
                    Bind.Converter = PropertyControl.GetConverter(Data);
                    // Each edit in the box reaches Value at once instead of waiting for focus to
                    // leave.
                    Bind.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                    ValueControl.SetBinding(ZALLELOR.GUI.Control.TimeBox.TimeProperty, Bind);

                    // OneWayToSource: the box pushes its invalid state into IsInvalid, but setting
                    // IsInvalid on this item never changes the box.
                    ValueControl.SetBinding(ZALLELOR.GUI.Control.TimeBox.IsInvalidProperty, new System.Windows.Data.Binding("IsInvalid") { Source = this, Mode = System.Windows.Data.BindingMode.OneWayToSource });
                }
            }
            catch { }
            // Runs even when binding setup throws, because the catch above discards the exception.
            base.RefreshData();
        }

        private void OnClickNow(object sender, RoutedEventArgs e)
        {
            ValueControl.Time = DateTime.Now;
        }
    }
}
