/*
 * Holds a setup firmware image and the version span it targets. Its version is parsed from the
 * binary on first read and cached until another binary is assigned.
 */
using ZALLELOR;
using RalleRex.Bolo;
using System;
using System.Diagnostics;
using System.IO;
using Version = ZALLELOR.Version;

namespace RalleRex.Data.Setup
{
    public class SetupFirmware
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never)]
        private byte[]? mBinary = null;

        public VersionSpan TargetRange
        {
            get { return mTargetRange; }
            set { mTargetRange = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VersionSpan mTargetRange = VersionSpan.Empty;


        public byte[]? Binary
        {
            get { return mBinary; }
            // Clearing the cached version here makes the next Version read parse the new image
            // instead of returning the old one.
            set 
            {
                mBinary = value;
                mVersion = null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Version? mVersion = null;
        public Version? Version
        {
            get
            {
                // A null binary yields a null version; otherwise parsing runs once and its result
                // is reused on later reads.
                if (mVersion == null && mBinary != null)
                {
                    using (MemoryStream stream = new MemoryStream(Binary!))
                    {
                        UdsFirmware firmware = new UdsFirmware(stream, 0, 256);

                        mVersion = new Version(firmware.Data, 272);
                    }
                }
                return mVersion;
            }
        }
    }
}
