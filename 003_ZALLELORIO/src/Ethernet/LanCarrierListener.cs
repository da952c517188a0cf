using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Windows.Threading;
using System.Threading;

using ZALLELOR.IO.Carrier;

namespace ZALLELOR.IO.Ethernet
{
    /// <summary>
    /// sucht im LAN nach UDS-Interfaces und nimmt die Steckergeber auf
    /// </summary>
    /// <remarks>
    /// Man sollte grundsätzlich nur einmal diesen Scanner instanzieren, sein Leben lang halten und die Schnittstelle IDisposable wenigstens behandeln.
    /// </remarks>
    public sealed class LanCarrierListener
        : System.IDisposable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Dispatcher für die Benachrichtigung
        /// </summary>
        /// <value>
        /// in der Regel ein Application.Current.Dispatcher <seealso cref="System.Windows.Application.Dispatcher">Application.Dispatcher</seealso>
        /// </value>
        public Dispatcher NotifyDispatcher;

        #region Life-time
        /// <summary>
        /// verlässt die Gruppe (falls noch nicht verlassen)
        /// </summary>
        public void Dispose()
        {
            // Leaves the group first, so no further membership events are raised while the
            // handlers are removed.
            IsEnableScan = false;

            MCGroup.JoinEndPoint -= new JoinEndPointEventHandler(OnUsedEndPoint);
            MCGroup.UsedEndPoint -= new UsedEndPointEventHandler(OnUsedEndPoint);
            OnJoinLan = null;
        }
        #endregion

        /// <summary>
        /// ein Property wurde geändert
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bekannt machen das sich ein Property geändert hat
        /// </summary>
        /// <param name="szPropertyName">geändertes Property</param>
        public void NotifyPropertyChanged(String szPropertyName)
        {
            if (PropertyChanged == null)
                return;


            if ((NotifyDispatcher != null) && !NotifyDispatcher.CheckAccess())
            {
                // A call from another thread is re-run synchronously on the dispatcher thread;
                // without a dispatcher, handlers run on the caller.
                NotifyDispatcher.Invoke(new Action(() => NotifyPropertyChanged(szPropertyName)), null);
                return;
            }


            PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
        }
        /// <summary>
        /// Bekannt machen das sich ein Property geändert hat
        /// mit LINQ-Expression
        /// </summary>
        /// <param name="expression">LINQ-Expression</param>
        public void NotifyPropertyChanged(Expression<Func<object>> expression)
        {
            var lambda = expression as LambdaExpression;

            MemberExpression memberExpression;
            if (lambda.Body is UnaryExpression)
            {
                memberExpression = ((lambda.Body as UnaryExpression).Operand as MemberExpression);
            }
            else
                memberExpression = (lambda.Body as MemberExpression);

            if (memberExpression != null)
            {
                PropertyInfo propertyInfo = (memberExpression.Member as PropertyInfo);
                if (propertyInfo != null)
                    NotifyPropertyChanged(propertyInfo.Name);
            }
        }


        /// <summary>
        /// beim Joinen wurde die Adresse eines _LanCarrier_ bekannt
        /// </summary>
        private event JoinLanEventHandler OnJoinLan;
        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaiseJoinLan(ZALLELOR.IO.Carrier.LanCarrier oLanCarrier, Guid oTypeID)
        {
            // Runs on the group's receive or timeout thread, not through NotifyDispatcher.
            if (OnJoinLan != null)
                OnJoinLan(oLanCarrier, oTypeID);
        }

        /// <summary>
        /// beim Beenden wurde die Adresse eines SteckerGebers im Lan bekannt gegeben
        /// </summary>
        private event ExitLanEventHandler OnExitLan;
        /// <summary>
        /// auslösen der Notifikation
        /// </summary>
        private void RaiseExitLan(LanCarrier oLanCarrier)
        {
            if (OnExitLan != null)
                OnExitLan(oLanCarrier);
        }

        /// <summary>
        /// ruft die Adressen der Steckergeber im LAN ab
        /// </summary>
        /// <value>
        /// true, wenn auf dem UDP-Port Steckergeber gesucht werden sollen
        /// und auf diesen hören
        /// </value>
        /// <remarks>
        /// Man sollte hier nicht manuell ändern - angemessen ist es, Bindungen zu nutzen.
        /// </remarks>
        public bool IsEnableScan
        {
            get
            {
                return mIsEnableScan;
            }
            set
            {
                // If the mutex is not obtained within 1 s, the change is dropped and no
                // notification is raised.
                if (MutexEnableScan.WaitOne(1000))
                {
                    try
                    {
                        // Leaves before joining, so setting true while already scanning rejoins
                        // the group.
                        if (mIsEnableScan)
                            MCGroup.Exit();

                        if (value)
                            MCGroup.Join(LanCarrierTypeIDs.SWZallelorMCScanner, 0, null, 0);

                        // Reached only if Join succeeded; if Join throws, the flag keeps its old
                        // value and the exception propagates.
                        mIsEnableScan = value;
                        NotifyPropertyChanged("IsEnableScan");
                    }
                    finally
                    {
                        MutexEnableScan.ReleaseMutex();
                    }
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsEnableScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Mutex MutexEnableScan = new Mutex();    //manuell einstellbarer IsEnabledScan

        /// <summary>
        /// diese TypeIDs können genutzt werden
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Guid> AcceptedTypeIDs
        {
            get
            {
                return mAcceptedTypeIDs;
            }
            set
            {
                mAcceptedTypeIDs = value;
                NotifyPropertyChanged("AcceptedTypeIDs");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<Guid> mAcceptedTypeIDs;

        /// <summary>
        /// Steckergeber, die auf dem UDS/UDP: Port 4011 hören
        /// </summary>

        #region MulticastGroup
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Ethernet.MulticastGroup MCGroup
            = new Ethernet.MulticastGroup();

        public LanCarrierListener(JoinLanEventHandler farUdsJoin, ExitLanEventHandler farUdsExit = null)
        {
            // Join, Used and Ping all report as a join, so the join handler is called again for
            // the same peer on every ping.
            MCGroup.JoinEndPoint += new JoinEndPointEventHandler(OnUsedEndPoint);
            MCGroup.UsedEndPoint += new UsedEndPointEventHandler(OnUsedEndPoint);
            // Ping stays subscribed after Dispose, as does Exit.
            MCGroup.PingEndPoint += new PingEndPointEventHandler(OnUsedEndPoint);
            MCGroup.ExitEndPoint += new ExitEndPointEventHandler(OnExitEndPoint);
            OnJoinLan += farUdsJoin;
            if (farUdsExit != null)
                OnExitLan += farUdsExit;
        }
        #endregion

        /// <summary>
        /// akzeptiert den TypeIDs?
        /// </summary>
        /// <param name="oTypeID">TypeID</param>
        /// <returns>true, wenn die TypeID akzeptiert wird</returns>
        public bool IsAcceptedTypeID(Guid oTypeID)
        {
            // A null collection accepts every type; an empty one accepts none.
            if (AcceptedTypeIDs == null)
                return true;

            foreach (Guid t in AcceptedTypeIDs)
                if (t == oTypeID)
                    return true;

            return false;
        }

        /// <summary>
        /// nach einem Join
        /// </summary>
        /// <param name="oEndPoint">Endpoint des Annoucers im LAN</param>
        /// <param name="oTypeID">UTypeID des Annoncers</param>
        /// <param name="aPayload">Payload-Erweiterungsfeld im LAN</param>
        private void OnUsedEndPoint(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload)
        {
            if (!IsAcceptedTypeID(oTypeID))
                return;

            // A new LanCarrier is created for each event; repeated joins of one peer are not
            // merged.
            RaiseJoinLan(new LanCarrier(oEndPoint), oTypeID);
        }
        /// <summary>
        /// nach einem Exit
        /// </summary>
        private void OnExitEndPoint(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload)    //Fremde Steckergeber hören auf zu kommunizieren
        {
            if (!IsAcceptedTypeID(oTypeID))
                return;

            // Called both for an Exit datagram and for a ping timeout.
            RaiseExitLan(new LanCarrier(oEndPoint));
        }
    }
}
