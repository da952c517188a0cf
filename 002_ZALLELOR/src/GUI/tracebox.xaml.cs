/*
 * Provides a WPF control that shows a protocol trace together with display options held in
 * dependency properties: which columns appear, which trace types are included, which processing
 * stages are shown, and whether the list scrolls automatically. The constructor makes the control
 * itself the list box's data context, so the list box's bindings resolve against these properties.
 * Assigning Trace gives the new trace this control's Dispatcher and sets the old trace's
 * Dispatcher to null. Click handlers toggle single flags in ShowTypes, clear the trace, or write
 * it to a file filtered by the current ShowTypes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ZALLELOR.Protocol;

namespace ZALLELOR.GUI
{
    public partial class TraceBox : UserControl
    {
        #region Dependency Property
        /// <summary>
        /// Defaults to null and registers OnPropertyTraceChanged, so each replacement of the trace
        /// object moves the Dispatcher from the old trace to the new one.
        /// </summary>
        public static readonly DependencyProperty TraceProperty = DependencyProperty.Register("Trace", typeof(ObservableTraceData), typeof(TraceBox), new UIPropertyMetadata(null, OnPropertyTraceChanged));
        #region Linenumber
        public static readonly DependencyProperty IsShowLineNumberProperty = DependencyProperty.Register("IsShowLineNumber", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(true));
        #endregion
        #region Timestamp
        public static readonly DependencyProperty IsShowTimeStampProperty = DependencyProperty.Register("IsShowTimeStamp", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(true));
        #endregion
        #region TraceType
        public static readonly DependencyProperty IsShowTraceTypeProperty = DependencyProperty.Register("IsShowTraceType", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(true));
        #endregion
        #region Size of Data
        /// <summary>
        /// Unlike the other column switches, the data length column starts hidden.
        /// </summary>
        public static readonly DependencyProperty IsShowDataLengthProperty = DependencyProperty.Register("IsShowDataLength", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(false));
        #endregion
        #region ShowTypes
        /// <summary>
        /// The starting filter combines received, transmitted and critical-error entries; Null,
        /// handled errors, information and customer entries start excluded.
        /// </summary>
        public static readonly DependencyProperty ShowTypesProperty = DependencyProperty.Register("ShowTypes", typeof(TraceTypes), typeof(TraceBox), new UIPropertyMetadata(TraceTypes.ReceivedData | TraceTypes.TransmitData | TraceTypes.ErrorCritical));
        #endregion
        #region IsAutoScroll
        public static readonly DependencyProperty IsAutoScrollProperty = DependencyProperty.Register("IsAutoScroll", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(true));
        #endregion
        #region Display stages
        /// <summary>
        /// Of the display stage switches, only the transmitted stage starts visible; unframed,
        /// uncrypt, uncompress and interpreted start off.
        /// </summary>
        public static readonly DependencyProperty IsShowTransmittedProperty = DependencyProperty.Register("IsShowTransmitted", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsShowUnframedProperty = DependencyProperty.Register("IsShowUnframed", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsShowUncryptProperty = DependencyProperty.Register("IsShowUncrypt", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsShowUncompressProperty = DependencyProperty.Register("IsShowUncompress", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsShowInterpretedProperty = DependencyProperty.Register("IsShowInterpreted", typeof(Boolean), typeof(TraceBox), new UIPropertyMetadata(false));
        #endregion
        #endregion
        #region properties
        #region Properties
        #region Trace
        /// <summary>
        /// Stays null until a trace is assigned; the save and clear handlers dereference it, so it
        /// must be set before those buttons are used.
        /// </summary>
        public ObservableTraceData Trace {
            get { return (ObservableTraceData) GetValue(TraceProperty); }
            set { SetValue(TraceProperty, value); } 
        }
        #endregion
        #region Linenumber
        public Boolean IsShowLineNumber {
            get { return (Boolean) GetValue(IsShowLineNumberProperty); }
            set { SetValue(IsShowLineNumberProperty, value); } 
        }
        #endregion
        #region Timestamp
        public Boolean IsShowTimeStamp {
                  get { return (Boolean) GetValue(IsShowTimeStampProperty); }
                  set { SetValue(IsShowTimeStampProperty, value); } 
        }
        #endregion
        #region TraceType
        public Boolean IsShowTraceType {
                  get { return (Boolean) GetValue(IsShowTraceTypeProperty); }
                  set { SetValue(IsShowTraceTypeProperty, value); } 
        }
        #endregion
        #region Data size
        public Boolean IsShowDataLength {
                  get { return (Boolean) GetValue(IsShowDataLengthProperty); }
                  set { SetValue(IsShowDataLengthProperty, value); } 
        }
        #endregion
        #region Show types
        public TraceTypes ShowTypes {
                  get { return (TraceTypes) GetValue(ShowTypesProperty); }
                  set { SetValue(ShowTypesProperty, value); } 
        }
        #endregion
        #region AutoScroll
        /// <summary>
        /// Only this CLR setter forwards the value to the list box's auto-scroll; a value set
        /// through SetValue or a binding changes the property without making that call.
        /// </summary>
        public Boolean IsAutoScroll
        {
          get { return (Boolean)GetValue(IsAutoScrollProperty); }
          set
          {
            SetValue(IsAutoScrollProperty, value);
            // Runs after SetValue, so the stored property value and the list box setting match
            // once the setter returns.
            GUI.Control.ListBox.SetAutoScroll(
                                         lbBaseBox, value);
          }
        }
        #endregion
        public Boolean IsShowTransmitted
        {
            get
            {
                return (bool) GetValue(IsShowTransmittedProperty);
            }
            set { 
                SetValue(IsShowTransmittedProperty, value);
                }
        }
        public Boolean IsShowUnframed
        {
            get
            {
                return (bool)GetValue(IsShowUnframedProperty);
            }
            set
            {
                SetValue(IsShowUnframedProperty, value);
            }
        }
        public Boolean IsShowUncrypt
        {
            get
            {
                return (bool)GetValue(IsShowUncryptProperty);
            }
            set
            {
                SetValue(IsShowUncryptProperty, value);
            }
        }
        public Boolean IsShowUncompress
        {
            get
            {
                return (bool)GetValue(IsShowUncompressProperty);
            }
            set
            {
                SetValue(IsShowUncompressProperty, value);
            }
        }

        public Boolean IsShowInterpreted
        {
            get
            {
                return (bool)GetValue(IsShowInterpretedProperty);
            }
            set
            {
                SetValue(IsShowInterpretedProperty, value);
            }
        }
        #endregion
        #endregion
        #region creation
        public TraceBox()
        {
            InitializeComponent();
            // Without this, bindings inside the list box would resolve against an inherited data
            // context instead of this control's properties.
            lbBaseBox.DataContext = this;
        }
        #endregion
        #region methods
        
        #region DependencyProperty
        #region Trace Data
        /// <summary>
        /// Static callback required by the property metadata; the cast guards against the property
        /// being set on an object that is not a TraceBox.
        /// </summary>
        public static void OnPropertyTraceChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            TraceBox oTraceBox = oObject as TraceBox;
            if (oTraceBox != null)
              oTraceBox.OnPropertyTraceChanged(oArgs);
        }
        //----------------------------------------------------------------------
        public void OnPropertyTraceChanged(DependencyPropertyChangedEventArgs oArgs)
        {
            // Either value may be null, for example when the first trace is assigned or when Trace
            // is reset to null, so each side is handled on its own.
            ObservableTraceData oOldTrace = oArgs.OldValue as ObservableTraceData;
            ObservableTraceData oNewTrace = oArgs.NewValue as ObservableTraceData;

            // The replaced trace keeps no reference to this control's Dispatcher.
            if (oOldTrace != null)
              oOldTrace.Dispatcher = null;

            // The new trace receives the Dispatcher of the thread that owns this control.
            if (oNewTrace != null)
              oNewTrace.Dispatcher = this.Dispatcher;
        }
        #endregion
        #endregion

        #region evens
        #region traceoperations
        /// <summary>
        /// Lets the user choose a file and writes the trace to it, passing ShowTypes so the file
        /// holds the same entry types the filter currently selects.
        /// </summary>
        private void OnClickSaveTrace(object sender, RoutedEventArgs e)
        {
          SaveFileDialog dlgSave = new SaveFileDialog();
          dlgSave.CheckPathExists = true;
          dlgSave.DefaultExt = "txt";
          dlgSave.RestoreDirectory = true;
          dlgSave.Title = "Wählen Sie die Ausgabedatei";
          // ShowDialog returns a nullable bool, so comparing with true skips both cancel (false)
          // and null.
          if (dlgSave.ShowDialog() == true)
          {
            System.IO.FileStream oFile = null;
            try
            {
              // FileMode.Create overwrites an existing file of the same name.
              oFile = new System.IO.FileStream(dlgSave.FileName, System.IO.FileMode.Create);
              Trace.SaveToStream(oFile, ShowTypes);
            }
            catch (Exception e1)
            {
              // Any error from opening the file or writing the trace is only shown to the user;
              // the method then continues to close the stream.
              System.Windows.MessageBox.Show(e1.Message);
            }
            // Reached after both success and a caught error; oFile is still null when the
            // FileStream constructor itself threw.
            if (oFile != null)
              oFile.Close();
          }
        }
        //----------------------------------------------------------------------
        
        private void OnClickClearTrace(object sender, RoutedEventArgs e)
        {
            // Removes the entries from the shared trace object itself, not only from this view.
            Trace.Clear();
        }
        #endregion
        #region Data
        #region Data direction
        /// <summary>
        /// Toggles the Null flag: clears it with AND-NOT when set, otherwise sets it with OR.
        /// </summary>
        private void OnClickTraceTypeEmpty(object sender, RoutedEventArgs e)
        {
            if ((ShowTypes & TraceTypes.Null) != 0)
                ShowTypes &= ~TraceTypes.Null;
            else
                ShowTypes |= TraceTypes.Null;
        }

        /// <summary>
        /// The XOR runs only when the bit is already set, so it clears it, the same result as
        /// AND-NOT. Example: starting from the default Received|Transmit|ErrorCritical, one click
        /// leaves Transmit|ErrorCritical and a second click restores the default.
        /// </summary>
        private void OnClickTraceTypeReceived(object sender, RoutedEventArgs e)
        {
          if ((ShowTypes & TraceTypes.ReceivedData) != 0)
            ShowTypes ^= TraceTypes.ReceivedData;
          else 
            ShowTypes |= TraceTypes.ReceivedData;
        }
        //----------------------------------------------------------------------
        private void OnClickTraceTypeTransmit(object sender, RoutedEventArgs e)
        {
          if ((ShowTypes & TraceTypes.TransmitData) != 0)
            ShowTypes ^= TraceTypes.TransmitData;
          else 
            ShowTypes |= TraceTypes.TransmitData;
        }
        #endregion

        #region data content
        /// <summary>
        /// Toggles the critical-error flag; because it is in the default filter, the first click
        /// hides those entries.
        /// </summary>
        private void OnClickTraceTypeErrorCritical(object sender, RoutedEventArgs e)
        {
            if ((ShowTypes & TraceTypes.ErrorCritical) != 0)
                ShowTypes ^= TraceTypes.ErrorCritical;
            else
                ShowTypes |= TraceTypes.ErrorCritical;
        }
        //----------------------------------------------------------------------
        private void OnClickTraceTypeErrorHandled(object sender, RoutedEventArgs e)
        {
            if ((ShowTypes & TraceTypes.ErrorHandled) != 0)
                ShowTypes ^= TraceTypes.ErrorHandled;
            else
                ShowTypes |= TraceTypes.ErrorHandled;
        }
        //----------------------------------------------------------------------
        private void OnClickTraceTypeInformation(object sender, RoutedEventArgs e)
        {
            if ((ShowTypes & TraceTypes.Information) != 0)
                ShowTypes ^= TraceTypes.Information;
            else
                ShowTypes |= TraceTypes.Information;
        }
        #endregion
        #region cutomertype
        /// <summary>
        /// Toggles customer entries, which start excluded; they are set or cleared like the other
        /// flags.
        /// </summary>
        private void OnClickTraceTypeCustomer(object sender, RoutedEventArgs e)
        {
            if ((ShowTypes & TraceTypes.Customer) != 0)
                ShowTypes ^= TraceTypes.Customer;
            else
                ShowTypes |= TraceTypes.Customer;
        }
        #endregion
        #endregion
        #endregion
        #endregion

    }
}
