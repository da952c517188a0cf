/*
 * Plain data holder for a dongle ID, a reviser, two mileages, a device time and a flag for whether
 * a long-term log is included. The values start at zero, an empty string, DateTime.MinValue or
 * false. Setting DeviceTime also stamps PcUtcTime with the PC's current UTC time, and PcUtcTime
 * has no other public setter.
 */
using System;
using ZALLELOR;
using RalleRex.Data;
using ZALLELOR.Extensions;
using System.Diagnostics;
using ZALLELOR.IO.DataManipulation;

namespace RalleRex.IO
{
    public sealed class PriExtendedInfo
    {
        /// <summary>
        /// The backing fields are hidden from the debugger, so only the properties show up.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mDongleID = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mReviser = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong mSpeedoMileage = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong mDeviceMileage = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mDeviceTime = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mPcUtcTime = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mLtlIncluded = false;

        public PriExtendedInfo()
        {

        }

        public int DongleID
        {
            get { return this.mDongleID; }
            set { this.mDongleID = value; }
        }

        public string Reviser
        {
            get { return this.mReviser; }
            set { this.mReviser = value; }
        }

        public ulong SpeedoMileage
        {
            get { return this.mSpeedoMileage; }
            set { this.mSpeedoMileage = value; }
        }

        public ulong DeviceMileage
        {
            get { return this.mDeviceMileage; }
            set { this.mDeviceMileage = value; }
        }

        public DateTime DeviceTime
        {
            get { return this.mDeviceTime; }
            // Each assignment refreshes PcUtcTime, so it records the time of the last assignment,
            // not the first, even when the same value is set again.
            set { this.mDeviceTime = value; this.PcUtcTime = DateTime.UtcNow; }
        }

        public DateTime PcUtcTime
        {
            get { return this.mPcUtcTime; }
            private set { this.mPcUtcTime = value; }
        }

        public bool LtlIncluded
        {
            get { return this.mLtlIncluded; }
            set { this.mLtlIncluded = value; }
        }
    }
}
