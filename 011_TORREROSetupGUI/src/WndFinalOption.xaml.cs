/*
 * A modal dialog that returns a Yes, No or Cancel answer and holds a SaveOptions choice. The
 * caller builds it with AppData and then calls ShowWindow. ShowWindow sets IsStorable, forces
 * SaveOptions to NotSave when storing is not allowed, shows the window modally, and returns the
 * button the user pressed. SaveOptions can still be read on the instance after ShowWindow returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace TORREROSetup.GUI
{
    /// <summary>
    /// Interaction logic for WndFinalOption.xaml
    /// </summary>
    public partial class WndFinalOption : Window
    {
        #region Dependancy properities
        /// <summary>
        /// The default is false, so the dialog counts as not storable until ShowWindow sets the
        /// value.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Published API")]
        public static readonly DependencyProperty IsStorableProperty =
             DependencyProperty.Register("IsStorable", typeof(bool), typeof(WndFinalOption),
                 new UIPropertyMetadata(false));

        public bool IsStorable
        {
            get { return (bool)GetValue(IsStorableProperty); }
            set { SetValue(IsStorableProperty, value); }
        }

        /// <summary>
        /// The default is SaveInToDevice, and it is kept whenever ShowWindow is called with storing
        /// allowed.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Published API")]
        public static readonly DependencyProperty SaveOptionsProperty =
            DependencyProperty.Register("SaveOptions", typeof(SaveOptions), typeof(WndFinalOption),
                new UIPropertyMetadata(SaveOptions.SaveInToDevice));

        public SaveOptions SaveOptions
        {
            get { return (SaveOptions)GetValue(SaveOptionsProperty); }
            set { SetValue(SaveOptionsProperty, value); }
        }
        #endregion

        /// <summary>
        /// It starts as Cancel, so closing the window without pressing a button reports Cancel.
        /// </summary>
        MessageBoxResult Result = MessageBoxResult.Cancel;

        DAT.AppData mData;
        public DAT.AppData Data
        {
            get { return mData; }
            set { mData = value; }
        }

        public WndFinalOption(DAT.AppData oData)
        {
            InitializeComponent();
            this.Data = oData;
            // The window is its own DataContext, so XAML bindings resolve against IsStorable,
            // SaveOptions and Data.
            this.DataContext = this;
        }

        private void OnClickYes(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        private void OnClickNo(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        public MessageBoxResult ShowWindow(Window oOwner, Boolean bIsStorable)
        {
            this.IsStorable = bIsStorable;

            // The value is overwritten before the dialog is shown, so a non-storable call always
            // starts at NotSave.
            if (!this.IsStorable)
            {
                this.SaveOptions = GUI.SaveOptions.NotSave;
            }

            Owner = oOwner;
            // A Window can be shown with ShowDialog only once, and it throws after it has closed,
            // so each instance serves a single ShowWindow call.
            this.ShowDialog();
            return this.Result;
        }
    }
}
