/*
 * Shows a modal window while a work function runs on a separate thread, then closes the window
 * with a success flag. The constructors make the window its own binding source and give a
 * WaitStatus the window's dispatcher, so the work function can report progress from its thread.
 * ShowDialog records the calling method and shows the window. When the window is loaded, a short
 * timer starts the worker thread once, and the worker sets DialogResult through the dispatcher
 * after the work returns or throws, which ends the modal loop.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using System.Diagnostics;

namespace ZALLELOR.GUI
{
    /// <summary>
    /// Interaction logic for WaitWnd.xaml
    /// </summary>
    public partial class WaitWnd : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(szPropertyName));
            }
        }
        public MethodBase CallingMethod { get; private set; }

        private WorkFunctionDelegate WorkFunction;

        public delegate void WorkFunctionDelegate(WaitWnd oWaitWnd, WaitStatus oStatus);

        private WaitStatus mStatus;
        public WaitStatus Status
        {
            get { return this.mStatus; }
            set { this.mStatus = value; this.NotifyPropertyChanged("Status"); }
        }

        public WaitWnd()
        {
            this.InitializeComponent();
            // Bindings on the window resolve against the window's own properties, such as Status.
            this.DataContext = this;

            // Passing the window's Dispatcher makes status setters called from the worker thread
            // raise their notifications on the UI thread.
            this.Status = new WaitStatus() { Dispatcher = this.Dispatcher };
        }

        public WaitWnd(WorkFunctionDelegate oWorkFunction)
            : this()
        {
            this.WorkFunction = oWorkFunction;
        }

        public WaitWnd(WorkFunctionDelegate oWorkFunction, String szInitialText)
            : this(oWorkFunction)
        {
            this.Status.StepName = szInitialText;
        }

        /// <summary>
        /// Unlike Window.ShowDialog, this returns nothing, so the outcome is read from
        /// DialogResult. Frame 1 of the stack trace is the caller of this method. Once
        /// CallingMethod is set here, the overload below keeps that value instead of recording this
        /// method as the caller.
        /// </summary>
        public void ShowDialog()
        {
            try
            {
                if (this.CallingMethod == null)
                {
                    StackTrace oStackTrace = new StackTrace();
                    StackFrame oStackFrame = oStackTrace.GetFrame(1);
                    this.CallingMethod = oStackFrame.GetMethod();
                }
            }
            catch { }

            this.ShowDialog(Application.Current.MainWindow);
        }

        public void ShowDialog(Window oOwner)
        {
            try
            {
                if (this.CallingMethod == null)
                {
                    StackTrace oStackTrace = new StackTrace();
                    StackFrame oStackFrame = oStackTrace.GetFrame(1);
                    this.CallingMethod = oStackFrame.GetMethod();
                }
            }
            catch { }

            // Any exception from setting the owner or from running the dialog is caught here, and
            // the method then returns normally.
            try
            {
                this.Owner = oOwner;
                base.ShowDialog();
            }
            catch { }
        }

        /// <summary>
        /// The work starts only after the timer's first tick, at least 20 ms later on the UI
        /// thread, and not directly from the Loaded handler.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DispatcherTimer oDispatcherTimer = new DispatcherTimer();
            oDispatcherTimer.Tick += new EventHandler(this.OnTimeOffsetRun);
            oDispatcherTimer.Interval = TimeSpan.FromMilliseconds(20);
            oDispatcherTimer.Start();
        }

        /// <summary>
        /// Disabling the timer on its first tick makes the worker start only once. The window,
        /// status and delegate are copied to locals so the thread uses the references present at
        /// this moment. The thread is named after the recorded caller, for example "WaitWnd:
        /// Namespace.Type.Method", and is just "WaitWnd" when no caller was recorded or its type
        /// can't be read.
        /// </summary>
        private void OnTimeOffsetRun(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).IsEnabled = false;

            WaitWnd oWaitWnd = this;
            WaitStatus oStatus = this.Status;
            WorkFunctionDelegate oWorkFunction = this.WorkFunction;

            System.Threading.Thread oThread;

            String szThreadName = "WaitWnd";
            try
            {
                if (this.CallingMethod != null)
                {
                    szThreadName = String.Format(
                        "WaitWnd: {0}.{1}",
                        this.CallingMethod.DeclaringType.FullName,
                        this.CallingMethod.Name);
                }
            }
            catch { }

            oThread = new System.Threading.Thread(
                new System.Threading.ThreadStart(
                    delegate 
                    {
                        // This stays false if the work function throws. A null work function
                        // counts as success, so the dialog then closes with true at once.
                        Boolean bResult = false;

                        try
                        {
                            if (oWorkFunction != null) oWorkFunction(oWaitWnd, oStatus);
                            bResult = true;
                        }
                        catch (Exception ex) 
                        {
                            String szMessage = ex.Message;
                        }

                        // DialogResult can only be set on the UI thread, and setting it closes the
                        // modal dialog. Invoke waits until the operation has run.
                        oWaitWnd.Dispatcher.Invoke(
                            new Action(
                                delegate 
                                {
                                    oWaitWnd.DialogResult = bResult;
                                })
                                );
                    })
                    );
            oThread.Name = szThreadName;
            oThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            // The worker takes on the UI thread's cultures, so formatting and resource lookups in
            // the work function match the UI.
            oThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            oThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            oThread.Start();
        }
    }
}
