using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.IO.Ethernet;

namespace RalleRex.Carrier
{
    /// <summary>
    /// Represents a collection of LanCarriers that are found on a single subnet/multicast group. This class is used to scan
    /// for discoverable LanCarriers on the network that are bound to the same protocol.
    /// </summary>
    public sealed class UdsLanGroup : IDisposable, INotifyPropertyChanged
    {
        #region Construction/Destruction -------------------------------------

        /// <summary>
        /// Create a new UdsLanGroup instance and associate the target for when a torreRo device joins the group, and when it
        /// issues a leave command (option)
        /// </summary>
        public UdsLanGroup(UdsJoinEventHandler farUdsJoin, UdsExitEventHandler farUdsExit = null)
        {
            // This is the only type accepted by default; more can be added through
            // AcceptedTypeIDs.
            AcceptedTypeIDs.Add(LanCarrierTypeIDs.HWRalleRex1);

            // Create a multicast group to communicate with TORRERO-Applications
            MCGroup.JoinEndPoint += OnUsedEndPoint;
            // Join, used and ping messages all raise the join event, so one unit is reported again
            // on every message and listeners must tolerate duplicates.
            MCGroup.UsedEndPoint += OnUsedEndPoint;
            MCGroup.PingEndPoint += OnUsedEndPoint;
            MCGroup.ExitEndPoint += OnExitEndPoint;

            // Add in the param listeners on creation
            OnUdsJoin += farUdsJoin;
            if (farUdsExit != null)
            {
                OnUdsExit += farUdsExit;
            }
        }

        /// <summary>
        /// This disposes this group of resources
        /// </summary>
        public void Dispose()
        {
            // Scanning is stopped before the handlers are detached.
            IsEnableScan = false;
            MCGroup.JoinEndPoint -= OnUsedEndPoint;
            MCGroup.UsedEndPoint -= OnUsedEndPoint;
            // This drops every join listener, including the one given to the constructor.
            this.OnUdsJoin = null;
        }
        #endregion

        #region Properties ---------------------------------------------------

        /// <summary>
        /// This is the multicast group that the scanner will join
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Mutex MutexEnableScan = new Mutex();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MulticastGroup MCGroup = new MulticastGroup();

        /// <summary>
        /// Conditionally join or leave the group when toggling this property
        /// </summary>
        public bool IsEnableScan
        {
            get { return mIsEnableScan; }
            set
            {
                // If the mutex is not acquired within one second the new value is dropped without
                // notice and no change event is raised.
                if (MutexEnableScan.WaitOne(1000))
                {
                    try
                    {
                        // Exit the group
                        if (mIsEnableScan)
                        {
                            // Leaving before joining means setting true while already scanning
                            // rejoins the group.
                            MCGroup.Exit();
                        }

                        // Join the group
                        if (value)
                        {
                            MCGroup.Join(LanCarrierTypeIDs.SWUdsDeviceDll);
                        }

                        // The flag is updated only after the group calls have returned.
                        mIsEnableScan = value; 
                        NotifyPropertyChanged("IsEnableScan");
                    }
                    finally
                    {
                        // A Mutex must be released by the thread that acquired it; the finally
                        // keeps it from staying held if Exit or Join throws.
                        MutexEnableScan.ReleaseMutex();
                    }
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsEnableScan = false;

        /// <summary>
        /// The TypeIDs that have been requested for the scan
        /// </summary>
        public ObservableCollection<Guid> AcceptedTypeIDs
        {
            get { return mAcceptedTypeIDs; }
            private set
            {
                mAcceptedTypeIDs = value; NotifyPropertyChanged("AcceptedTypeIDs");
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<Guid> mAcceptedTypeIDs = new ObservableCollection<Guid>();
        #endregion

        #region INotifyProperyChanged Implementation -------------------------

        /// <summary>
        /// The template to support two-way binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fire an event since a property has changed
        /// </summary>
        private void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
        #endregion

        #region Event Operations ---------------------------------------------

        private event UdsJoinEventHandler OnUdsJoin = null;
        private void RaiseUdsJoin(LanCarrier oCarrier)
        {
            if (OnUdsJoin != null)
            {
                OnUdsJoin(oCarrier);
            }
        }

        private event UdsExitEventHandler OnUdsExit = null;
        private void RaiseUdsExit(LanCarrier oCarrier)
        {
            if (OnUdsExit != null)
            {
                OnUdsExit(oCarrier);
            }
        }
        #endregion

        #region Private Methods ----------------------------------------------
        /// <summary>
        /// Determines whether the received TypeID is one that should be listened to
        /// </summary>
        public bool IsAcceptedTypeID(Guid oTypeID)
        {
            // With no accepted IDs every message is ignored.
            foreach (Guid oAcceptedTypeID in AcceptedTypeIDs)
            {
                if (oAcceptedTypeID == oTypeID) return true;
            }
            return false;
        }

        /// <summary>
        /// This is hit when a UdsApplication has joined the multicast group
        /// </summary>
        private void OnUsedEndPoint(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload)
        {
            if (!IsAcceptedTypeID(oTypeID)) return;

            // Payloads of 10 bytes or fewer are treated as carrying no port or serial, and the
            // carrier is reported with only the sender's endpoint.
            if (aPayload != null && aPayload.Length > 10)
            {
                Payload oData = ToPayloadBuffer(aPayload).ByteArrayToStruct<Payload>(0);
                // The data endpoint takes the sender's address with the port the unit reported.
                RaiseUdsJoin(new LanCarrier(oEndPoint, new IPEndPoint(oEndPoint.Address, oData.DataPort)) { SerialNumber = oData.SerialNumber });
            }
            else
            {
                RaiseUdsJoin(new LanCarrier(oEndPoint));
            }

        }

        private void OnExitEndPoint(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload)
        {
            if (!IsAcceptedTypeID(oTypeID)) return;

            if (aPayload != null && aPayload.Length > 10)
            {
                Payload oPayload = ToPayloadBuffer(aPayload).ByteArrayToStruct<Payload>(0);
                RaiseUdsExit(new LanCarrier(oEndPoint, new IPEndPoint(oEndPoint.Address, oPayload.DataPort)) { SerialNumber = oPayload.SerialNumber });
            }
            else
            {
                RaiseUdsExit(new LanCarrier(oEndPoint));
            }
        }

        /// <summary>
        /// Returns a buffer at least as large as the Payload structure, zero-padding shorter payloads
        /// </summary>
        private static byte[] ToPayloadBuffer(byte[] aPayload)
        {
            // Marshal.SizeOf gives 22 here: 2 bytes of port plus 20 bytes of serial text, with
            // Pack = 1 leaving no padding. A 15-byte payload is copied into a zeroed 22-byte
            // buffer, so the missing end of the serial reads as zeros. Payloads of 22 bytes or
            // more are returned as they are.
            int nSize = Marshal.SizeOf(typeof(Payload));
            if (aPayload.Length >= nSize) return aPayload;
            byte[] aBuffer = new byte[nSize];
            Buffer.BlockCopy(aPayload, 0, aBuffer, 0, aPayload.Length);
            return aBuffer;
        }
        #endregion

        #region Data Structures ----------------------------------------------
        /// <summary>
        /// The device will send back SN and UDP data port in packets E0, E1, E3, E4
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Payload
        {
            public UInt16 DataPort;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string SerialNumber;
        }
        #endregion
    }
}
