/*
 * Routes numbered events to subscribed callbacks through one background worker thread. Subscribe
 * and UnSubscribe edit a map from event number to callback list under mapLock. Notify enqueues an
 * Event under qLock and then starts or wakes the worker, which drains the queue and posts each
 * subscriber's callback to the WPF application dispatcher. RemoveEvent and Reset prune
 * subscriptions, with Reset(false) keeping lists marked LOCKED, and Exit stops the worker and
 * clears every subscription.
 */
using System;
using UDSDMLIB.MESSAGING;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Timers;

namespace UDSDMLIB.MESSAGING {
    public static class Messenger {

        static private Dictionary<uint, ActionList> eventMap = new Dictionary<uint, ActionList>();
        static private Dictionary<uint, ActionList> eventMapBackup = new Dictionary<uint, ActionList>();
        static private Queue<Event> eventQ = new Queue<Event>();
        static ParameterizedThreadStart ts = new ParameterizedThreadStart(NotifyThreadWorker);
        static Thread thread = new Thread(ts);
        /// <summary>
        /// Starts signaled, so the worker's first WaitOne returns at once and the queue is checked
        /// again before the worker parks.
        /// </summary>
        static AutoResetEvent processQ = new AutoResetEvent(true);
        static readonly object qLock = new object();
        static readonly object mapLock = new object();
        /// <summary>
        /// Cleared when the worker dequeues EVENT_APP_CLOSING, or by Exit. While it is set, an
        /// empty queue parks the worker instead of ending the thread.
        /// </summary>
        static bool run;
        static System.Timers.Timer timer;

        public static void InitWatchdog() {
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += OnTimedEvent; ;
        }

        /// <summary>
        /// The Locked flag only takes effect when this call creates the event's list. Later
        /// subscribers to the same number join the existing list whatever they pass. Null actions
        /// are ignored.
        /// </summary>
        public static void Subscribe(uint eventval, Action<object> action, bool Locked = false) {
            lock (mapLock)
            if (action != null) {
                if (eventMap.ContainsKey(eventval)) {
                    eventMap[eventval].Add(action);
                } else {
                    ActionList al = new ActionList() { LOCKED = Locked };
                    al.Add(action);
                    eventMap.Add(eventval, al);
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching delegate, so an action subscribed twice stays
        /// subscribed once. The list remains in the map even when it is empty.
        /// </summary>
        public static void UnSubscribe(uint eventval, Action<object> action) {
            lock (mapLock)
            if (action != null) {
                if (eventMap.ContainsKey(eventval)) {
                    eventMap[eventval].Remove(action);
                }
            }
        }

        public static void Notify(uint eventval, object param = null) {
            lock (qLock) {
            eventQ.Enqueue(new Event(eventval, param));
            if (!thread.IsAlive) {
                // A finished Thread cannot be restarted, so a new one is created once the worker
                // has ended, for example after EVENT_APP_CLOSING.
                if (thread.ThreadState != System.Threading.ThreadState.Unstarted) thread = new Thread(ts);
                thread.Start(param);
            } else {
                // Wakes the worker; if it is not parked yet, its next WaitOne returns at once.
                processQ.Set();
            }
            }
        }

        public static void RemoveEvent(uint eventval) {
            lock (mapLock)
            if (eventMap.ContainsKey(eventval)) {
                eventMap[eventval].Clear();
                eventMap.Remove(eventval);
            }
        }

        public static void Reset(bool all = true) {
            lock (mapLock)
            if (!all) {
                //create not locked copy
                foreach (KeyValuePair<uint, ActionList> pair in eventMap) {
                    // Example: with lists for event 1 (LOCKED) and event 2 (not locked), only
                    // event 1 is copied, and the rebuilt map holds just event 1.
                    if (pair.Value.LOCKED) { //copy those that are locked
                        eventMapBackup.Add(pair.Key, pair.Value);
                    }
                }
                eventMap.Clear(); //clear the complete list
                eventMap = new Dictionary<uint, ActionList>(eventMapBackup); //create new list again with the locked objects
                eventMapBackup.Clear(); //clear the backup map
            } else {
                eventMap.Clear(); //clear the complete list include locked objects  
            }

        }



        static private void NotifyThreadWorker(object param) {
            run = true;
            thread.Priority = ThreadPriority.AboveNormal;
            do {
                while (eventQ.Count > 0) {
                    Event eventFromQ;
                    lock (qLock) eventFromQ = eventQ.Count > 0 ? eventQ.Dequeue() : null;
                    if (eventFromQ != null) {
                        lock (mapLock)
                        if (eventMap.ContainsKey(eventFromQ.Eventval)) //call from last to first
                            foreach (Action<object> action in eventMap[eventFromQ.Eventval].AsEnumerable().Reverse()) {
                                if (timer != null) timer.Start();
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => action(eventFromQ.Param)));
                                if (timer != null) timer.Stop();
                            }
                        if (eventFromQ.Eventval == (uint)EVENTROOT.APPCONTROL.EVENT_APP_CLOSING) {
                            run = false;
                        }
                    }
                }
                if (run) processQ.WaitOne();
            } while (run);
        }

        public static void Exit() {
            run = false;
            thread.Abort();
            Reset();
        }

        /// <summary>
        /// True while the worker thread is alive, including while it is parked waiting for new
        /// events.
        /// </summary>
        public static bool IsBusy {
            get {
                return thread.IsAlive;
            }
        }

        private static void OnTimedEvent(Object source, ElapsedEventArgs e) {
            timer.Stop();
            throw new Exception("Too long operation on the messaging system thread!");
        }


    }

}
