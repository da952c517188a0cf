/*
 * Decodes a fixed binary file header laid out by the packed tagHeader struct: a 16-byte version, a
 * buffer address, an overflow flag, an interval in seconds and a signal count. Instances are only
 * built by the factories, which copy HeaderSize bytes from a stream or array into the struct.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ZALLELOR;
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
    [DebuggerDisplay("{Version.ToString()} - SignalCount: {SignalCount}", Type = "{GetType().Name,nq}")]
    public class LtlFileHeader
    {
        /// <summary>
        /// 16 + 4 + 4 + 2 + 2 = 28 bytes with Pack = 1.
        /// </summary>
        public static readonly int HeaderSize = Marshal.SizeOf(typeof(tagHeader));
        
        private tagHeader RawHeader;
        
        public ZALLELOR.Version Version
        {
            get { return new ZALLELOR.Version(RawHeader.aVersion); }
        }

        public int BufferAddr
        {
            // The UInt32 is cast unchecked, so values above 2147483647 come out negative.
            get { return (int) RawHeader.nBufferAddr; }
        }

        public bool IsOverflow
        {
            // Any nonzero value counts as overflow.
            get { return RawHeader.nHasOverflow != 0; }
        }

        public TimeSpan Intervall
        {
            // A stored 60, for example, becomes one minute.
            get { return TimeSpan.FromSeconds(RawHeader.wIntervall); }
        }

        public int SignalCount
        {
            get { return RawHeader.wSignalCount; }
        }

        private LtlFileHeader()
        {
        }

        public static LtlFileHeader FromStream(FileStream oStream)
        {
            var abyHeader = new Byte[HeaderSize];
            oStream.Read(abyHeader, 0, abyHeader.Length);
            return FromByteArray(abyHeader, 0);
        }

        public static LtlFileHeader FromByteArray(Byte[] aData, Int32 nPosition)
        {
            var oFileHeader = new LtlFileHeader();
            oFileHeader.RawHeader = aData.ByteArrayToStruct<tagHeader>(nPosition);
            return oFileHeader;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct tagHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=16, ArraySubType = UnmanagedType.U1)]
            public Byte[] aVersion;
            public UInt32 nBufferAddr;
            public UInt32 nHasOverflow;	// ist Boolean
            public UInt16 wIntervall;	// in sec
            public UInt16 wSignalCount;
        }
    }
}
