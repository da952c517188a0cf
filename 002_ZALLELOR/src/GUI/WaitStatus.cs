/*
 * Holds the progress state of a wait dialog (step name, index, count and a progress value) and
 * raises PropertyChanged on each change so bindings update. When Dispatcher is set, the event is
 * raised on that dispatcher's thread, which lets a worker thread write these properties while the
 * UI binds to them; without it, handlers run on the writing thread.
 */
using System;
using System.Windows.Threading;

namespace ZALLELOR.GUI
{
    public class WaitStatus : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the owner after construction; while it is null, notifications run synchronously
        /// on whichever thread changes a property.
        /// </summary>
        internal Dispatcher Dispatcher = null;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                if (this.Dispatcher != null)
                {
                    // The handler is copied before the delegate captures it, so the handler
                    // invoked is the one present at the null check. The one-second timeout limits
                    // how long the writing thread waits for the dispatcher to start the call.
                    System.ComponentModel.PropertyChangedEventHandler oHandler = PropertyChanged;

                    this.Dispatcher.Invoke(
                        new Action(
                            delegate 
                            {
                                oHandler(this, new System.ComponentModel.PropertyChangedEventArgs(szPropertyName));
                            }), TimeSpan.FromSeconds(1)
                            );
                }
                else
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(szPropertyName));
                }
            }
        }

        private static String mDefaultName = "Warten ...";
        private String mStepName = mDefaultName;
        public String StepName 
        {
            get { return this.mStepName; }
            set 
            {
                this.mStepName = value;
                this.NotifyPropertyChanged("StepName");
            }
        }

        private int mIndex = 0;
        public int Index
        {
            get { return this.mIndex; }
            set
            {
                this.mIndex = value;
                this.NotifyPropertyChanged("Index");
            }
        }

        private int mCount = 0;
        public int Count
        {
            get { return this.mCount; }
            set
            {
                this.mCount = value;
                this.NotifyPropertyChanged("Count");
            }
        }

        private double mProgress = 0;
        public double Progress
        {
            get { return this.mProgress; }
            set
            {
                this.mProgress = value;
                this.NotifyPropertyChanged("Progress");
            }
        }

        public WaitStatus()
        { 
        }

        /// <summary>
        /// Resets all four properties to their initial values; each setter raises its own
        /// notification, so four PropertyChanged events fire.
        /// </summary>
        public void Invalidate()
        {
            this.StepName = mDefaultName;
            this.Index = 0;
            this.Count = 0;
            this.Progress = 0D;
        }
    }
}
