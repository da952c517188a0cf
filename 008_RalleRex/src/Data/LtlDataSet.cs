/*
 * Parses a 4-byte data-set header of two 16-bit fields, a magic number and a count, from a stream
 * or byte array through ByteArrayToStruct. The factories fill only the header; Data stays null
 * until a caller sets it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using ZALLELOR.Extensions;

namespace RalleRex.Data
{
    public class LtlDataSetList : Collection<LtlDataSet>
    {
    }

    public class LtlDataSet
    {
        public static readonly ushort SyncNumber = 0xAA55;
        /// <summary>
        /// With Pack = 1, two UInt16 fields give 4 bytes.
        /// </summary>
        public static readonly int HeaderSize = Marshal.SizeOf(typeof(tagHeader));

        private tagHeader RawHeader;

        public ushort MagicNumber
        {
            get { return RawHeader.wMagicNumber; }
        }

        public int Count
        {
            get { return RawHeader.wCount; }
        }

        public Byte[] Data { set; get; }

        private LtlDataSet()
        {
        }

        public static LtlDataSet FromStream(FileStream oStream)
        {
            var abyHeader = new Byte[HeaderSize];
            oStream.Read(abyHeader, 0, abyHeader.Length);

            return FromByteArray(abyHeader);
        }

        public static LtlDataSet FromByteArray(Byte[] aData)
        {
            return FromByteArray(aData, 0);
        }

        public static LtlDataSet FromByteArray(Byte[] aData, int nPosition)
        {
            var oDataSet = new LtlDataSet();
            oDataSet.RawHeader = aData.ByteArrayToStruct<tagHeader>(nPosition);
            return oDataSet;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct tagHeader
        {
            public UInt16 wMagicNumber;
            public UInt16 wCount;
        }
    }
}
