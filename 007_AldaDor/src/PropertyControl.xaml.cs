/*
 * Shows one RalleRex property of a UdsDevice: it builds an editor item that matches the property's
 * edit type, and copies the property's status flags into its own dependency properties. Device
 * events and editor events all lead into RefreshData, RefreshValue and RefreshStatus. Those
 * methods raise the bubbling ValueChanged and StatusChanged events only when something actually
 * differs. While watching is on, a thread-pool timer polls the value at WatchTimeSpan, or at the
 * device poll cycle when WatchTimeSpan is unset. A 50 ms dispatcher timer turns a burst of user
 * edits into one AutoSaveValue event. Dispose turns watching off, disposes the watch timer and
 * unhooks the editor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using Extensions = ZALLELOR.Extensions.Extension;

using SD = System.Diagnostics;

using RalleRex;
using RalleRex.Data;

namespace AldaDor
{
    /// <summary>
    /// Interaction logic for Property.xaml
    /// </summary>
    [SD.DebuggerDisplay("{Title,nq}: {PropertyData.Value,nq}", Type = "{GetType().Name,nq}")]
    public partial class PropertyControl : System.Windows.Controls.UserControl, IDisposable
    {
        //------------------------------------------------------------------------------------------------
        // Static
        //------------------------------------------------------------------------------------------------
        static Action EmptyDelegate = delegate () { };

        //------------------------------------------------------------------------------------------------
        // Fields
        //------------------------------------------------------------------------------------------------
        public static readonly DependencyProperty DeviceProperty= DependencyProperty.Register("Device", typeof(UdsDevice), typeof(PropertyControl),
            new UIPropertyMetadata(null, OnDeviceChanged));

        /// <summary>
        /// Assigning a new reference rebuilds the editor through OnPropertyDataChanged. Assigning
        /// the same instance again raises no callback, so code that changes the property in place
        /// must call RefreshData itself.
        /// </summary>
        public static readonly DependencyProperty PropertyDataProperty= DependencyProperty.Register("PropertyData", typeof(RalleRex.Data.Property), typeof(PropertyControl),
            new FrameworkPropertyMetadata(null, OnPropertyDataChanged));

        public static readonly DependencyProperty TitleProperty= DependencyProperty.Register("Title", typeof(string), typeof(PropertyControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(PropertyControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Filled from the property's validation error text by RefreshStatus, or pushed in by a
        /// TimeItem editor through a binding.
        /// </summary>
        public static readonly DependencyProperty ToolTipErrorTextProperty = DependencyProperty.Register("ToolTipErrorText", typeof(string), typeof(PropertyControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ToolTipInfoTextProperty = DependencyProperty.Register("ToolTipInfoText", typeof(string), typeof(PropertyControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty IsShowHandelProperty = DependencyProperty.Register("IsShowHandel", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsShowTitleProperty = DependencyProperty.Register("IsShowTitle", typeof(bool), typeof(PropertyControl),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsShowUnitProperty= DependencyProperty.Register("IsShowUnit", typeof(bool), typeof(PropertyControl),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsWriteOnlyProperty= DependencyProperty.Register("IsWriteOnly", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so the control counts as not yet read until RefreshStatus copies the
        /// property's own flag.
        /// </summary>
        public static readonly DependencyProperty IsNotReadProperty = DependencyProperty.Register("IsNotRead", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsInvalidProperty = DependencyProperty.Register("IsInvalid", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsChangedProperty = DependencyProperty.Register("IsChanged", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsProcessProperty = DependencyProperty.Register("IsProcess", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Off by default. When on, OnValueChanged schedules an auto-save after each editor change
        /// that leaves PropertyData.IsChanged set.
        /// </summary>
        public static readonly DependencyProperty IsAutoSaveEnableProperty = DependencyProperty.Register("IsAutoSaveEnable", typeof(bool), typeof(PropertyControl),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to one second. OnCoerceAutoSaveTimeSpan raises anything below 500 ms to 500 ms.
        /// </summary>
        public static readonly DependencyProperty AutoSaveTimeSpanProperty = DependencyProperty.Register("AutoSaveTimeSpan", typeof(TimeSpan), typeof(PropertyControl),
            new FrameworkPropertyMetadata(TimeSpan.FromSeconds(1), null, OnCoerceAutoSaveTimeSpan));

        /// <summary>
        /// Tri-state: true or false forces watching on or off, and null lets IsWatchDefault decide.
        /// OnIsWatchEnableChanged and OnLoaded resolve it this way.
        /// </summary>
        public static readonly DependencyProperty IsWatchEnableProperty= DependencyProperty.Register("IsWatchEnable", typeof(bool?), typeof(PropertyControl),
            new UIPropertyMetadata(null, OnIsWatchEnableChanged));

        /// <summary>
        /// Only this class can write it. RefreshData sets it true for the WatchBox and LEDColor
        /// editors and false otherwise, and its callback starts or stops the timer while
        /// IsWatchEnable is null.
        /// </summary>
        static readonly DependencyPropertyKey IsWatchDefaultPropertyKey = DependencyProperty.RegisterReadOnly("IsWatchDefault", typeof(bool), typeof(PropertyControl),
            new UIPropertyMetadata(false, OnIsWatchDefaultChanged));
        /// <summary>
        /// Public identifier for reading and binding; writes must go through
        /// IsWatchDefaultPropertyKey.
        /// </summary>
        public static readonly DependencyProperty IsWatchDefaultProperty = IsWatchDefaultPropertyKey.DependencyProperty;

        /// <summary>
        /// The default of Int32.MaxValue ms (about 24.8 days) means unset, and then the interval
        /// falls back to WatchDeviceTimeSpan. Any other value is coerced up to at least 100 ms.
        /// </summary>
        public static readonly DependencyProperty WatchTimeSpanProperty= DependencyProperty.Register("WatchTimeSpan", typeof(TimeSpan), typeof(PropertyControl),
            new UIPropertyMetadata(TimeSpan.FromMilliseconds(Int32.MaxValue), OnWatchTimeSpanChanged, OnCoerceWatchTimeSpan));

        /// <summary>
        /// Poll cycle read from the property's value extension in RefreshData. It drives the timer
        /// only while WatchTimeSpan still holds its unset value.
        /// </summary>
        static readonly DependencyPropertyKey WatchDeviceTimeSpanPropertyKey = DependencyProperty.RegisterReadOnly("WatchDeviceTimeSpan", typeof(TimeSpan), typeof(PropertyControl),
            new UIPropertyMetadata(TimeSpan.FromMilliseconds(Int32.MaxValue), OnWatchDeviceTimeSpanChanged, OnCoerceWatchTimeSpan));
        public static readonly DependencyProperty WatchDeviceTimeSpanProperty = WatchDeviceTimeSpanPropertyKey.DependencyProperty;

        /// <summary>
        /// The editor item currently shown in ValueCell. RefreshData replaces it and moves the
        /// ValueChanged and StatusChanged subscriptions along with it.
        /// </summary>
        internal static readonly DependencyProperty ValueControlProperty= DependencyProperty.Register("ValueControl", typeof(ItemBase), typeof(PropertyControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Bubbling routed events, so an ancestor element can handle the events of many
        /// PropertyControls with one handler.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyControl));

        public static readonly RoutedEvent StatusChangedEvent = EventManager.RegisterRoutedEvent("StatusChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyControl));

        public static readonly RoutedEvent AutoSaveValueEvent = EventManager.RegisterRoutedEvent("AutoSaveValue", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyControl));

        public static readonly RoutedEvent ClickButtonEvent = EventManager.RegisterRoutedEvent("ClickButton", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyControl));

        /// <summary>
        /// Thread-pool timer behind watching, whose callback RaiseWatchValue runs off the UI
        /// thread. Dispose sets it to null, so later switching of watching has no timer to act on.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        System.Threading.Timer WatchTimer;
        /// <summary>
        /// Backing flag for mWatchSwitch. The span callbacks read it directly to tell whether the
        /// timer is currently armed.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        bool mIsWatchEnable = false;
        /// <summary>
        /// Effective watch interval, taken from WatchTimeSpan or WatchDeviceTimeSpan. It starts at
        /// Int32.MaxValue ms, so a timer armed before either is set practically never fires.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        TimeSpan mWatchTimeSpan = TimeSpan.FromMilliseconds(Int32.MaxValue);
        /// <summary>
        /// Deadline of the pending auto-save. DateTime.MaxValue means that none has been scheduled
        /// yet.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        DateTime mAutoSaveTime = DateTime.MaxValue;
        /// <summary>
        /// Checks the deadline every 50 ms on the UI thread, so AutoSaveValue fires at most about
        /// 50 ms after mAutoSaveTime.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        System.Windows.Threading.DispatcherTimer mTimerAutoSave = new System.Windows.Threading.DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(50)
        };

        //------------------------------------------------------------------------------------------------
        // Events
        //------------------------------------------------------------------------------------------------
        public delegate void WatchEventHandler(Object sender, WatchEventArgs a);
        /// <summary>
        /// Raised from the watch timer on a thread-pool thread, not the UI thread. Handlers get a
        /// WatchEventArgs built from Device and PropertyData, and any UI work they do must go
        /// through the Dispatcher.
        /// </summary>
        public event WatchEventHandler WatchValue;
        public event RoutedEventHandler ValueChanged 
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        public event RoutedEventHandler StatusChanged
        {
            add { AddHandler(StatusChangedEvent, value); }
            remove { RemoveHandler(StatusChangedEvent, value); }
        }
        public event RoutedEventHandler AutoSaveValue
        {
            add { AddHandler(AutoSaveValueEvent, value); }
            remove { RemoveHandler(AutoSaveValueEvent, value); }
        }

        public event RoutedEventHandler ClickButton
        {
            add { AddHandler(ClickButtonEvent, value); }
            remove { RemoveHandler(ClickButtonEvent, value); }
        }

        //------------------------------------------------------------------------------------------------
        // Constructor
        //------------------------------------------------------------------------------------------------
        public PropertyControl()
        {
            // The watch timer is created with due time and period of Int32.MaxValue ms, so it
            // stays dormant until mWatchSwitch arms it. The auto-save tick handler is attached
            // once for the control's lifetime.
            InitializeComponent();

            // Timer
            WatchTimer = new System.Threading.Timer(RaiseWatchValue, null, Int32.MaxValue, Int32.MaxValue);
            mTimerAutoSave.Tick += OnTimerAutoSaveTick;
        }

        #region Dispose

        /* Dispose
         * 
         * 
         */
        public void Dispose()
        {
            // IsWatchEnable false runs OnIsWatchEnableChanged, which parks the timer through
            // mWatchSwitch before the timer is disposed. IsAutoSaveEnable false stops later editor
            // changes from scheduling an auto-save.
            IsWatchEnable = false;
            IsAutoSaveEnable = false;

            WatchTimer?.Dispose();
            // With the field null, the null-conditional timer calls in mWatchSwitch do nothing if
            // watching is switched again.
            WatchTimer = null;

            // Detaches from the editor so that it stops calling back into this control.
            if (ValueControl != null)
            {
                ValueControl.ValueChanged -= OnValueChanged;
                ValueControl.StatusChanged -= OnStatusChanged;
            }
        }

        #endregion

        #region Property

        /* Device
         * 
         */
        public UdsDevice Device
        {
            get { return (UdsDevice)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        /* PropertyData
         * 
         */
        public RalleRex.Data.Property PropertyData
        {
            get { return (RalleRex.Data.Property)this.GetValue(PropertyDataProperty); }
            set { this.SetValue(PropertyDataProperty, value); }
        }

        /* Title
         * 
         */
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /* Unit
         * 
         */
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        /* ToolTipText
         * 
         */
        public string ToolTipErrorText
        {
            get { return (string)GetValue(ToolTipErrorTextProperty); }
            set { SetValue(ToolTipErrorTextProperty, value); }
        }

        /* ToolTipText
         * 
         */
        public string ToolTipInfoText
        {
            get { return (string)GetValue(ToolTipInfoTextProperty); }
            set { SetValue(ToolTipInfoTextProperty, value); }
        }

        /* IsShowHandel
         * 
         */
        public bool IsShowHandel
        {
            get { return (bool)GetValue(IsShowHandelProperty); }
            set { SetValue(IsShowHandelProperty, value); }
        }

        /* IsShowTitle
         * 
         */
        public bool IsShowTitle
        {
            get { return (bool)GetValue(IsShowTitleProperty); }
            set { SetValue(IsShowTitleProperty, value); }
        }

        /* IsShowUnit
         * 
         */
        public bool IsShowUnit
        {
            get { return (bool)GetValue(IsShowUnitProperty); }
            set { SetValue(IsShowUnitProperty, value); }
        }

        /* IsWriteOnly
         * 
         */
        public bool IsWriteOnly
        {
            get { return (bool)GetValue(IsWriteOnlyProperty); }
            // RefreshData copies this from PropertyData.IsWriteOnly, which is why the setter is
            // internal.
            internal set { SetValue(IsWriteOnlyProperty, value); }
        }

        /* IsNotRead
         * 
         */
        public bool IsNotRead
        {
            get { return (bool)GetValue(IsNotReadProperty); }
            // RefreshStatus keeps this in step with PropertyData.IsNotRead and compares against it
            // to decide whether to raise StatusChanged.
            internal set { SetValue(IsNotReadProperty, value); }
        }

        /* IsInvalid [Read-only]
         * 
         */
        public bool IsInvalid
        {
            // Besides RefreshStatus, a TimeItem editor writes this through the OneWayToSource
            // binding set up in RefreshData.
            get { return (bool)GetValue(IsInvalidProperty); }
            internal set { SetValue(IsInvalidProperty, value); }
        }

        /* IsChanged [Read-only]
         * 
         */
        public bool IsChanged
        {
            get { return (bool)GetValue(IsChangedProperty); }
            internal set { SetValue(IsChangedProperty, value); }
        }

        /* IsProcess [Read-only]
         * 
         */
        public bool IsProcess
        {
            get { return (bool)GetValue(IsProcessProperty); }
            internal set { SetValue(IsProcessProperty, value); }
        }

        /* IsAutoSaveEnable
         * 
         */
        public bool IsAutoSaveEnable
        {
            get { return (bool)this.GetValue(IsAutoSaveEnableProperty); }
            set { this.SetValue(IsAutoSaveEnableProperty, value); }
        }

        /* AutoSaveTimeSpan
         * 
         */
        public TimeSpan AutoSaveTimeSpan
        {
            get { return (TimeSpan)this.GetValue(AutoSaveTimeSpanProperty); }
            set { this.SetValue(AutoSaveTimeSpanProperty, value); }
        }

        /* IsWatchEnable
         * 
         */
        public bool? IsWatchEnable
        {
            get { return (bool?)this.GetValue(IsWatchEnableProperty); }
            set
            {
                this.SetValue(IsWatchEnableProperty, value);
            }
        }

        /// <summary>
        /// Acts only on transitions. Off-to-on arms the timer with mWatchTimeSpan as both due time
        /// and period, and on-to-off parks it at Int32.MaxValue ms. Assigning the current value
        /// leaves the timer alone, so the span callbacks call Change themselves to apply a new
        /// interval.
        /// </summary>
        [SD.DebuggerBrowsable(SD.DebuggerBrowsableState.Never)]
        bool mWatchSwitch
        {
            get { return mIsWatchEnable; }
            set
            {
                if (mIsWatchEnable && !value)
                {
                    WatchTimer?.Change(Int32.MaxValue, Int32.MaxValue);
                }
                if (!mIsWatchEnable && value)
                {
                    WatchTimer?.Change(mWatchTimeSpan, mWatchTimeSpan);
                }
                // Stored only after the transition checks, because they compare against the old
                // value.
                mIsWatchEnable = value;
            }
        }

        /* IsWatchDefault
         * 
         */
        public bool IsWatchDefault
        {
            get { return (bool)GetValue(IsWatchDefaultProperty); }
            // Written through the read-only key, so outside code can read and bind to it but not
            // set it.
            private set { this.SetValue(IsWatchDefaultPropertyKey, value); }
        }

        /* WatchTimeSpan
         * 
         */
        public TimeSpan WatchTimeSpan
        {
            get { return (TimeSpan)GetValue(WatchTimeSpanProperty); }
            set { SetValue(WatchTimeSpanProperty, value); }
        }

        /* WatchDeviceTimeSpan
         * Device polling cycle
         */
        public TimeSpan WatchDeviceTimeSpan
        {
            get { return (TimeSpan)GetValue(WatchDeviceTimeSpanProperty); }
            private set { SetValue(WatchDeviceTimeSpanPropertyKey, value); }
        }

        /* ValueControl
         * 
         */
        internal ItemBase ValueControl
        {
            get { return (ItemBase)this.GetValue(ValueControlProperty); }
            set { this.SetValue(ValueControlProperty, value); }
        }

        #endregion

        #region private

        /// <summary>
        /// Called by RefreshValue only when the editor's value differed from the property's value.
        /// </summary>
        private void RaiseValueChanged()
        {
            var oArgs = new RoutedEventArgs(ValueChangedEvent);
            RaiseEvent(oArgs);
        }

        /// <summary>
        /// Called by RefreshStatus only when at least one of the four status flags changed.
        /// </summary>
        private void RaiseStatusChanged()
        {
            var oArgs = new RoutedEventArgs(StatusChangedEvent);
            RaiseEvent(oArgs);
        }

        /// <summary>
        /// Called by OnTimerAutoSaveTick once the deadline has passed; the tick then calls
        /// RefreshValue to pick up any value the handlers wrote.
        /// </summary>
        private void RaiseAutoSaveValue()
        {
            var oArgs = new RoutedEventArgs(AutoSaveValueEvent);
            RaiseEvent(oArgs);
        }

        private void RaiseClickButton()
        {
            var oArgs = new RoutedEventArgs(ClickButtonEvent);
            RaiseEvent(oArgs);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. The handler list is copied to a local first, so
        /// an unsubscribe on another thread can't null it between the check and the call.
        /// Dispatcher.Invoke is synchronous, so Device and PropertyData are read on the UI thread
        /// and oArgs is ready before the handler runs. The handler runs on the timer thread, then
        /// the value is refreshed on the UI thread. Callbacks can overlap if a handler takes longer
        /// than the period.
        /// </summary>
        void RaiseWatchValue(object o)
        {
            var oHandler = WatchValue;
            if(oHandler == null) { return; }

            WatchEventArgs oArgs = null;

            // Method
            Dispatcher?.Invoke(() =>
            {
                oArgs = new WatchEventArgs(Device, PropertyData);
            });
            oHandler(this, oArgs);

            Dispatcher?.Invoke(() =>
            {
                RefreshValue();
            });
        }

        #endregion

        #region Event handles

        /* OnLoaded
         * 
         */
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Window.GetWindow returns null when the control isn't inside a window. Inside a
                // window, closing it stops watching the same way unloading does. Any exception
                // here is swallowed, so the rest of loading still runs.
                Window oWindow = Window.GetWindow(this);
                if(oWindow != null)
                {
                    oWindow.Closing += delegate (object s1, CancelEventArgs e1)
                    {
                        // Passes null for the routed args, since OnUnloaded does not read them.
                        OnUnloaded(s1, null);
                    };
                }
            }
            catch
            {
            }

            // Resolves the tri-state: an explicit IsWatchEnable wins, otherwise IsWatchDefault
            // decides. RefreshData then rebuilds the editor, and while IsWatchEnable is null the
            // IsWatchDefault callback adjusts the switch again.
            mWatchSwitch = IsWatchEnable ?? IsWatchDefault;
            RefreshData();
        }

        /* OnUnloaded
         * 
         */
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Parks the watch timer through mWatchSwitch; OnLoaded restores it from IsWatchEnable
            // or IsWatchDefault.
            mWatchSwitch = false;
        }

        /* OnCoerceAutoSaveTimeSpan
         * Limit AuoSaveTimeSpan
         */
        static object OnCoerceAutoSaveTimeSpan(DependencyObject oObject, object oValue)
        {
            // The as-cast yields null for anything that isn't a TimeSpan, and the check maps that
            // to the minimum too. For example, 200 ms becomes 500 ms and 2 s stays 2 s.
            var oSpan = oValue as TimeSpan?;

            if(oSpan.HasValue == false || oSpan < TimeSpan.FromMilliseconds(500))
            {
                oValue = TimeSpan.FromMilliseconds(500);
            }

            return oValue;
        }

        // Check auto save timer
        private void OnTimerAutoSaveTick(object sender, EventArgs e)
        {
            // Exceptions from handlers or the refresh are swallowed, so the tick never throws into
            // the dispatcher loop.
            try
            {
                // Each editor change pushes mAutoSaveTime forward. With a 1 s span and changes at
                // 0 s and 0.7 s, the event fires on the first tick at or after 1.7 s. Stopping the
                // timer first means it fires once per deadline until the next change restarts it.
                if(mAutoSaveTime <= DateTime.Now)
                {
                    mTimerAutoSave.Stop();

                    RaiseAutoSaveValue();
                    RefreshValue();
                }
            }
            catch
            {
            }
        }

        /* OnValueChanged
         * User changed the vallue
         */
        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a change that leaves the property marked as changed schedules a save, and
                // only while auto-save is on. Calling Start on a running DispatcherTimer keeps it
                // running, so a repeat change only moves the deadline.
                if(IsAutoSaveEnable && PropertyData != null && PropertyData.IsChanged)
                {
                    // Auto save
                    mAutoSaveTime = DateTime.Now + AutoSaveTimeSpan;
                    mTimerAutoSave.Start();
                }

                // Pulls the property's value into the editor if the two differ, and updates the
                // status flags.
                RefreshValue();
            }
            catch
            {
            }
        }
        
        /* OnStatusChanged
         * Property data changed by user or device
         */
        private void OnStatusChanged(object sender, EventArgs e)
        {
            // The editor reported a status change. RefreshStatus copies the flags and raises
            // StatusChanged only if any of them differ.
            RefreshStatus();
        }

        /* OnDeviceChanged
         * 
         */
        private static void OnDeviceChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            // Moves the config event subscriptions from the old device to the new one, so only the
            // current device can refresh this control. A null on either side just skips that half.
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                // Unregister device events
                UdsDevice oOldDevice = oArgs.OldValue as UdsDevice;

                if (oOldDevice != null)
                {
                    oOldDevice.OnConfigPropertyChanged -= oControl.OnPropertyChangedByDevice;
                    oOldDevice.OnConfigValueChanged -= oControl.OnValueChangedByDevice;
                }

                // Register device events
                UdsDevice oNewDevice = oArgs.NewValue as UdsDevice;

                if (oNewDevice != null)
                {
                    oNewDevice.OnConfigPropertyChanged += oControl.OnPropertyChangedByDevice;
                    oNewDevice.OnConfigValueChanged += oControl.OnValueChangedByDevice;
                }
            }
        }

        /* OnPropertyChangedByDevice
         * 
         */
        void OnPropertyChangedByDevice(UdsDevice oDevice, Setting oSetting, RalleRex.Data.Property oProperty)
        {
            // Whatever thread raises this, the work is queued to the UI thread with BeginInvoke,
            // without blocking the caller. The incoming property is matched by IsSameProperty, not
            // by reference, and a match replaces PropertyData with the device's instance. A
            // different instance already rebuilds the editor through OnPropertyDataChanged. The
            // explicit RefreshData covers the same-instance case, where no change callback runs.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new Action(()=>
                {
                    if (PropertyData != null && oProperty.IsSameProperty(PropertyData))
                    {
                        PropertyData = oProperty;
                        RefreshData();
                    }
                }));
            }
        }

        /* OnValueChangedByDevice
         * 
         */
        void OnValueChangedByDevice(UdsDevice oDevice, Setting oSetting, RalleRex.Data.Property oProperty)
        {
            // Same hand-off to the UI thread and same matching as OnPropertyChangedByDevice, but
            // here only the value and status are refreshed and the editor is kept.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new Action(()=>
                {
                    if (PropertyData != null && oProperty.IsSameProperty(PropertyData))
                    {
                        RefreshValue();
                    }
                }));
            }
        }

        /* OnPropertyDataChanged
         * 
         */
        private static void OnPropertyDataChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            // Every new PropertyData reference rebuilds the editor from scratch.
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                oControl.RefreshData();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds everything from PropertyData. It detaches and drops the old editor and resets
        /// the watch defaults. It then copies title, unit, access and tooltip, adjusts the title
        /// layout, creates the editor for EditType, hooks it up, and refreshes status and value.
        /// Exceptions are shown in a message box, not rethrown.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                // Unregister value control events
                if (ValueControl != null)
                {
                    // Unhooking first stops a discarded editor from calling OnValueChanged or
                    // OnStatusChanged on this control.
                    ValueControl.ValueChanged -= OnValueChanged;
                    ValueControl.StatusChanged -= OnStatusChanged;
                }

                ValueControl = null;
                // These resets run their callbacks. With IsWatchEnable null, IsWatchDefault false
                // stops watching, and the device span returns to Int32.MaxValue ms, so an editor
                // without a poll cycle doesn't keep the previous one's interval.
                IsWatchDefault = false;
                WatchDeviceTimeSpan = TimeSpan.FromMilliseconds(Int32.MaxValue);

                // Without a property the control stays empty: no editor, no watching, and no
                // status refresh, which needs PropertyData.
                if (PropertyData == null) { return; }

                // Copy property data
                this.Title = PropertyData.Title;
                this.Unit = PropertyData.Unit;

                // Edit access
                this.IsWriteOnly = PropertyData.IsWriteOnly;

                // Tool tip
                this.ToolTipInfoText = PropertyData.ValidationConditionText;

                // Binding property data to value control.
                Binding oBinding = new Binding() { Path = new PropertyPath("PropertyData") };

                // Change layout by type
                switch (PropertyData.EditType)
                {
                    // Big Title
                    case RalleRex.Data.Property.EditTypes.Title:
                        // Title and InfoText only change the title cell and let it span all three
                        // columns. Neither has a case in the editor switch below, so ValueControl
                        // stays null for them.
                        this.TitleCell.FontWeight = FontWeights.Bold;
                        this.PropertyBorder.Background = Brushes.Transparent;
                        Grid.SetColumnSpan(this.TitleCell, 3);
                        break;

                    // Multi-line
                    case RalleRex.Data.Property.EditTypes.InfoText:
                        this.TitleCell.TextWrapping = TextWrapping.Wrap;
                        Grid.SetColumnSpan(this.TitleCell, 3);
                        break;
                }

                // Update the edit controls
                switch (PropertyData.EditType)
                {
                    // Read-only value
                    case RalleRex.Data.Property.EditTypes.TextBlock:
                        {
                            TextBlockItem oItem = new TextBlockItem();
                            // The shared Binding has no Source, so the path PropertyData is
                            // resolved against the item's DataContext. Every case reuses the same
                            // Binding object.
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);

                            ValueControl = oItem;
                        }
                        break;

                    // Edit by text box
                    case RalleRex.Data.Property.EditTypes.TextBox:
                        {
                            TextBoxItem oItem = new TextBoxItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);

                            ValueControl = oItem;
                            // Items that take input are made focusable; the TextBlock, WatchBox
                            // and LEDColor items keep their default.
                            ValueControl.Focusable = true;
                        }
                        break;

                    // Read-only value
                    case RalleRex.Data.Property.EditTypes.WatchBox:
                        // Value
                        {
                            WatchBoxItem oItem = new WatchBoxItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);

                            // The device cycle is stored before IsWatchDefault turns on. So when
                            // the switch flips with IsWatchEnable null, the timer starts with the
                            // poll cycle, or with WatchTimeSpan if that is set.
                            ValueControl = oItem;

                            // Device cycle time
                            WatchDeviceTimeSpan = PropertyData.ValueExtension.PollCycle.Cycle;
                            IsWatchDefault = true;
                        }
                        break;

                    // Edit by combo box
                    case RalleRex.Data.Property.EditTypes.ComboBox:
                        {
                            ComboBoxItem oItem = new ComboBoxItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);

                            ValueControl = oItem;
                            ValueControl.Focusable = true;
                        }
                        break;

                    // Edit by check box
                    case RalleRex.Data.Property.EditTypes.CheckBox:
                        {
                            CheckBoxItem oItem = new CheckBoxItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);

                            ValueControl = oItem;
                            ValueControl.Focusable = true;
                        }
                        break;

                    // Edit by button
                    case RalleRex.Data.Property.EditTypes.Button:
                        {
                            // Hidden rather than Collapsed, so the title cell still takes up its
                            // layout space.
                            TitleCell.Visibility = Visibility.Hidden; // Hide the title

                            ButtonItem oItem = new ButtonItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);
                            // Clicks are passed on as the bubbling ClickButton event.
                            oItem.Click += OnButtonClick;

                            ValueControl = oItem;
                            ValueControl.Focusable = true;
                        }
                        break;

                    // Edit by time
                    case RalleRex.Data.Property.EditTypes.Time:
                        {
                            TimeItem oItem = new TimeItem();
                            oItem.SetBinding(TextBoxItem.DataProperty, oBinding);
                            // OneWayToSource pushes the TimeItem's own validation result into
                            // IsInvalid and ToolTipErrorText. RefreshStatus can later overwrite
                            // both from PropertyData.
                            oItem.SetBinding(TimeItem.IsInvalidProperty, new Binding("IsInvalid") { Source = this, Mode = BindingMode.OneWayToSource });
                            oItem.SetBinding(TimeItem.ErrorMessageProperty, new Binding("ToolTipErrorText") { Source = this, Mode = BindingMode.OneWayToSource });

                            ValueControl = oItem;
                            ValueControl.Focusable = true;
                        }
                        break;

                    // LED Color
                    case RalleRex.Data.Property.EditTypes.LEDColor:
                        {
                            LEDColorItem oItem = new LEDColorItem();
                            oItem.SetBinding(LEDColorItem.DataProperty, oBinding);

                            // LED colour values are watched as well, with the cycle from the
                            // LEDColor extension, in the same order as the WatchBox case.
                            ValueControl = oItem;

                            // Device cycle time
                            WatchDeviceTimeSpan = PropertyData.ValueExtension.LEDColor.Cycle;
                            IsWatchDefault = true;
                        }
                        break;

                    // Edit by password box
                    case RalleRex.Data.Property.EditTypes.Password:
                        {
                            PasswordBoxItem oItem = new PasswordBoxItem();
                            oItem.SetBinding(PasswordBoxItem.DataProperty, oBinding);

                            ValueControl = oItem;
                            ValueControl.Focusable = true;
                        }
                        break;
                }

                // Set the value control
                if (ValueControl != null)
                {
                    // Data and Value are also assigned directly, so the editor starts on the
                    // current value and RefreshValue below normally finds the two equal.
                    ValueControl.Data = PropertyData;
                    ValueControl.Value = PropertyData.Value;

                    // Subscribing after the initial assignment keeps any change notice caused by
                    // that assignment away from OnValueChanged and the auto-save.
                    ValueControl.ValueChanged += OnValueChanged;
                    ValueControl.StatusChanged += OnStatusChanged;

                    // Control
                    ValueCell.Content = ValueControl;
                }

                // Status first, then value. RefreshValue calls RefreshStatus again, which raises
                // StatusChanged only if a flag moved in between.
                RefreshStatus();
                RefreshValue();
            }
            catch(Exception oEx)
            {
                MessageBox.Show(oEx.Message);
            }
        }

        /* RefreshValue
         * 
         */
        public void RefreshValue()
        {
            // Syncs the editor from PropertyData. Extensions.IsValueEqually compares the editor's
            // value with the property's, and only when they differ is the editor refreshed and
            // ValueChanged raised. Status is refreshed either way, and nothing happens without
            // both an editor and a property. Exceptions are swallowed, since this runs from timers
            // and device callbacks that have no handler above them.
            try
            {
                if (ValueControl != null && PropertyData != null)
                {
                    // Refresh value to edit control
                    if(Extensions.IsValueEqually(ValueControl.Value, PropertyData.Value) == false)
                    {
                        ValueControl.RefreshValue();

                        // Value changed event
                        RaiseValueChanged();
                    }

                    // Update status
                    RefreshStatus();
                }
            }
            catch
            {
            }
        }

        /* RefreshStatus
         * 
         */
        public void RefreshStatus()
        {
            // Tool tip of error
            if (PropertyData.ValidationResult.IsValid == false)
            {
                // Reads PropertyData without a null check, so it must only run while a property is
                // set. The callers here arrange this. The error text is copied only while
                // validation fails.
                ToolTipErrorText = PropertyData.ValidationErrorText;
            }

            // Update flags
            bool bChanged = (IsNotRead != PropertyData.IsNotRead ||
                IsInvalid != PropertyData.IsInvalid ||
                IsChanged != PropertyData.IsChanged ||
                IsProcess != PropertyData.IsProcess);

            // The comparison above is taken before these assignments, so StatusChanged fires once
            // for each real change of any of the four flags, not on every refresh.
            IsNotRead = PropertyData.IsNotRead;
            IsInvalid = PropertyData.IsInvalid;
            IsChanged = PropertyData.IsChanged;
            IsProcess = PropertyData.IsProcess;

            if(bChanged)
            {
                // Status changed event
                RaiseStatusChanged();
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseClickButton();
        }

        /* GetConverter
         * 
         */
        public static IValueConverter GetConverter(RalleRex.Data.Property oProperty)
        {
            // Picks a value converter for a property. The edit types ComboBox, CheckBox and
            // LEDColor decide on their own, and every other edit type falls through to the view
            // type. For example, a TextBox with Hexadecimal view gets a NumericConverter, and a
            // CheckBox gets a CheckBoxConverter whatever its view type. A null property or an
            // unlisted view type returns null.
            if (oProperty != null)
            {
                // Match view type
                switch (oProperty.EditType)
                {
                    // ComboBox
                    case RalleRex.Data.Property.EditTypes.ComboBox:
                        return new ComboBoxConverter(oProperty);

                    // CheckBox
                    case RalleRex.Data.Property.EditTypes.CheckBox:
                        return new CheckBoxConverter(oProperty);

                    // LED Color
                    case RalleRex.Data.Property.EditTypes.LEDColor:
                        return new ValueToBoolConverter(oProperty);

                    default:
                        // Match view type
                        switch (oProperty.ViewType)
                        {
                            // Decimal
                            case RalleRex.Data.Property.ViewTypes.Decimal:
                            // Hex
                            case RalleRex.Data.Property.ViewTypes.Hexadecimal:
                            // Binary
                            case RalleRex.Data.Property.ViewTypes.Binary:
                                return new NumericConverter(oProperty);

                            // Float
                            case RalleRex.Data.Property.ViewTypes.Float:
                                return new FloatConverter(oProperty);

                            // UTF
                            case RalleRex.Data.Property.ViewTypes.Utf8:
                                return new Utf8Converter(oProperty);

                            // Time
                            case RalleRex.Data.Property.ViewTypes.Clock:
                            case RalleRex.Data.Property.ViewTypes.Time:
                            case RalleRex.Data.Property.ViewTypes.Date:
                                return new TimeConverter(oProperty);

                            // Software version
                            case RalleRex.Data.Property.ViewTypes.Version:
                                return new VersionConverter(oProperty);

                            // Geo point
                            case RalleRex.Data.Property.ViewTypes.GpsDmsX:
                            case RalleRex.Data.Property.ViewTypes.GpsDmsY:
                            case RalleRex.Data.Property.ViewTypes.GpsDmmX:
                            case RalleRex.Data.Property.ViewTypes.GpsDmmY:
                            case RalleRex.Data.Property.ViewTypes.GpsDddX:
                            case RalleRex.Data.Property.ViewTypes.GpsDddY:
                                return new GeoPointConverter(oProperty);
                        }
                        break;
                }
            }

            return null;
        }
        

        #endregion

        #region Watch

        /* OnIsWatchEnableChanged
         * 
         */
        static void OnIsWatchEnableChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            // An explicit true or false sets the switch directly. Going back to null hands control
            // to IsWatchDefault, so watching follows the editor type again.
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                if (oControl.IsWatchEnable != null)
                {
                    oControl.mWatchSwitch = ((bool?)oArgs.NewValue == true) ? true : false;
                }
                else
                {
                    oControl.mWatchSwitch = oControl.IsWatchDefault;
                }
            }
        }

        /* OnIsWatchDefaultChanged
         * 
         */
        static void OnIsWatchDefaultChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            // A change of the default matters only while IsWatchEnable is null; an explicit
            // setting keeps priority.
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                if (oControl.IsWatchEnable == null)
                {
                    oControl.mWatchSwitch = (bool)oArgs.NewValue;
                }
            }
        }

        /* OnWatchTimeSpanChanged
         * 
         */
        static void OnWatchTimeSpanChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                // WatchTimeSpan already holds the coerced new value here, and Int32.MaxValue ms
                // means the interval was cleared, so the device cycle takes over. For example,
                // setting 50 ms is coerced to 100 ms and a running timer switches to 100 ms.
                if (oControl.WatchTimeSpan != TimeSpan.FromMilliseconds(Int32.MaxValue))
                {
                    oControl.mWatchTimeSpan = (TimeSpan)oArgs.NewValue;
                }
                else
                {
                    oControl.mWatchTimeSpan = oControl.WatchDeviceTimeSpan;
                }

                // The timer is rescheduled only while watching. A stopped timer picks up
                // mWatchTimeSpan when mWatchSwitch next turns on.
                if (oControl?.WatchTimer != null && oControl.mIsWatchEnable)
                {
                    oControl.WatchTimer.Change(oControl.mWatchTimeSpan, oControl.mWatchTimeSpan);
                    oControl.mWatchSwitch = oControl.mIsWatchEnable;
                }
            }
        }

        /* OnWatchDeviceTimeSpanChanged
         * 
         */
        static void OnWatchDeviceTimeSpanChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs oArgs)
        {
            PropertyControl oControl = oObject as PropertyControl;

            if (oControl != null)
            {
                // The device cycle is applied only while WatchTimeSpan is unset. Otherwise it is
                // held in the property but not used until WatchTimeSpan goes back to
                // Int32.MaxValue ms.
                if(oControl.WatchTimeSpan == TimeSpan.FromMilliseconds(Int32.MaxValue))
                {
                    oControl.mWatchTimeSpan = (TimeSpan)oArgs.NewValue;
                   
                    if (oControl?.WatchTimer != null && oControl.mIsWatchEnable)
                    {
                        oControl.WatchTimer.Change(oControl.mWatchTimeSpan, oControl.mWatchTimeSpan);
                        oControl.mWatchSwitch = oControl.mIsWatchEnable;
                    }
                }
            }
        }

        /* OnCoerceWatchTimeSpan
         * 
         */
        static object OnCoerceWatchTimeSpan(DependencyObject oObject, object oValue)
        {
            // Shared by WatchTimeSpan and WatchDeviceTimeSpan. Anything under 100 ms, or anything
            // that isn't a TimeSpan, becomes 100 ms, and Int32.MaxValue ms passes unchanged. A
            // zero device cycle therefore polls every 100 ms.
            var oSpan = oValue as TimeSpan?;

            if(oSpan.HasValue == false || oSpan < TimeSpan.FromMilliseconds(100))
            {
                oValue = TimeSpan.FromMilliseconds(100);
            }

            return oValue;
        }

        #endregion
    }
}
