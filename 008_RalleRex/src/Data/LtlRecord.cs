/*
 * Decodes a record header from bytes: magic number, timestamp, distance and two fixed-width driver
 * strings, copied into the packed tagHeader through ByteArrayToStruct. The factories fill only the
 * header, so DataSets starts empty and stays empty until callers add to it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
    [DebuggerDisplay("{RunTimeStamp.ToString(\"g\")}", Type = "{GetType().Name,nq}")]
    public class LtlRecord
    {
        public static readonly uint SyncNumber = 0x7066E444;
        /// <summary>
        /// 4 + 4 + 4 + 16 + 16 = 44 bytes, since ByValTStr with the default ANSI character set
        /// takes one byte per character.
        /// </summary>
        public static readonly int HeaderSize = Marshal.SizeOf(typeof(tagHeader));

        private tagHeader RawHeader;

        private LtlDataSetList mDataSets = new LtlDataSetList();

        public uint MagicNumber
        {
            get { return RawHeader.nMagicNumber; }
        }

        public DateTime RunTimeStamp
        {
            // The raw 32-bit value is converted through the AsTime extension on every access.
            get { return RawHeader.nTimeStamp.AsTime(); }
        }

        public uint RunDistance
        {
            get { return RawHeader.nDistance; }
        }

        public string DriverID
        {
            get { return RawHeader.szDriverID; }
        }

        public string DriverName
        {
            get { return RawHeader.szDriverName; }
        }

        public LtlDataSetList DataSets
        {
            get { return mDataSets; }
        }

        private LtlRecord()
        {
        }

        public static LtlRecord FromStream(FileStream oStream)
        {
            var abyHeader = new Byte[HeaderSize];
            oStream.Read(abyHeader, 0, abyHeader.Length);

            return FromByteArray(abyHeader);
        }

        public static LtlRecord FromByteArray(Byte[] aData)
        {
            return FromByteArray(aData, 0);
        }

        public static LtlRecord FromByteArray(Byte[] aData, Int32 nPosition)
        {
            var oRecord = new LtlRecord();
            oRecord.RawHeader = aData.ByteArrayToStruct<tagHeader>(nPosition);
            return oRecord;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct tagHeader
        {
            public uint nMagicNumber;
            public uint nTimeStamp;
            public UInt32 nDistance;
            /// <summary>
            /// Fixed 16-byte field; the marshaller reads the text up to the first zero byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szDriverID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szDriverName;
        }
    }
}
