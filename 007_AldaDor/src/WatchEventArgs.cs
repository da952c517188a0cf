/*
 * Event data carrying a RalleRex device and a property record together, exposed to handlers as
 * public fields.
 */
using System;

namespace AldaDor
{
    public class WatchEventArgs : EventArgs
    {
        public RalleRex.UdsDevice Device;
        public RalleRex.Data.Property PropertyData;

        public WatchEventArgs(RalleRex.UdsDevice Device, RalleRex.Data.Property PropertyData)
        {
            this.Device = Device;
            this.PropertyData = PropertyData;
        }
    }
}
