/*
 * Models the fixed-size header at the start of each sector and converts it to and from bytes. The
 * fields live in a packed sequential struct, so its marshalled size is the header length and its
 * field order is the byte layout. ToByteArray builds a fresh header from the type, the options and
 * the content size instead of serializing the stored values. FromByteArray and Extract fill the
 * struct back in from a buffer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ZALLELOR.IO;
using RalleRex.Data;
using RalleRex;
using RalleRex.Strings;
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;

namespace RalleRex.IO
{
    [DebuggerDisplay("Type: {SectorType} ({IsDataSector ? \"Content\" : \"Logical\",nq})", Type = "{GetType().Name,nq}")]
    public sealed class SectorHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal tagHeader tHeader = new tagHeader();

        public bool IsDataSector
        {
            // A sector counts as a content sector when any bit of DataSectorMask is set in its
            // type; otherwise it is logical.
            get { return (this.SectorType & Sector.Types.DataSectorMask) != 0; }
        }
        public static int Length
        {
            get { return Marshal.SizeOf(typeof(tagHeader)); }
        }

        public int SectorSize
        {
            get { return this.tHeader.SectorSize; }
            set { this.tHeader.SectorSize = value; }
        }

        public Sector.Types SectorType
        {
            get { return this.tHeader.SectorType; }
            set { this.tHeader.SectorType = value; }
        }

        public SectorCrypts CryptType
        {
            get { return this.tHeader.CryptType; }
            set { this.tHeader.CryptType = value; }
        }

        public SectorZips ZipType
        {
            get { return this.tHeader.ZipType; }
            set { this.tHeader.ZipType = value; }
        }

        public SectorCrcs CrcType
        {
            get { return this.tHeader.CrcType; }
            set { this.tHeader.CrcType = value; }
        }

        public ushort Version
        {
            get { return this.tHeader.Version; }
            set { this.tHeader.Version = value; }
        }

        /// <summary>
        /// Groups only the zip, CRC and crypt types; setting it leaves SectorSize, SectorType and
        /// Version unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SectorOption Options
        {
            get
            {
                return new SectorOption()
                {
                    ZipType = this.ZipType,
                    CrcType = this.CrcType,
                    CryptType = this.CryptType
                };
            }

            set
            {
                this.ZipType = value.ZipType;
                this.CrcType = value.CrcType;
                this.CryptType = value.CryptType;
            }
        }

        /// <summary>
        /// Uses only the stored type and options; SectorSize and Version are recomputed, not taken
        /// from this header.
        /// </summary>
        public byte[] ToByteArray(Int32 nContentSize)
        {
            return ToByteArray(this.SectorType, this.CryptType, this.ZipType, this.CrcType, nContentSize);
        }

        public static byte[] ToByteArray(Sector.Types eSectorType, SectorCrypts eCryptType, SectorZips eZipType, SectorCrcs eCrcType, Int32 nContentSize)
        {
            // SectorSize covers the whole sector: header, content and checksum. For example, 100
            // content bytes give Length + 100 + the CRC size for the chosen type. Version is
            // derived from the sector type.
            return new tagHeader()
            {
                SectorSize = Marshal.SizeOf(typeof(tagHeader)) + nContentSize + Crc.GetCrcSize((CrcTypes)eCrcType.ExtendedValue()),
                SectorType = eSectorType,
                CryptType = eCryptType,
                ZipType = eZipType,
                CrcType = eCrcType,
                Version = (UInt16)eSectorType.ExtendedValue()
            }.StructToByteArray();
        }

        public void FromByteArray(byte[] aData, int nStartIndex = 0)
        {
            // Rejects buffers with fewer than Length bytes from nStartIndex onward; for example, a
            // start of 4 needs at least 4 + Length bytes.
            if(aData.Length < nStartIndex + SectorHeader.Length)
            {
                throw new System.IO.InvalidDataException(IOError.SectorHeaderInvalidDataLength);
            }

            this.tHeader = aData.ByteArrayToStruct<tagHeader>(nStartIndex);
        }

        public static SectorHeader Extract(byte[] aData, int nStartIndex = 0)
        {
            var oMe = new SectorHeader();
            oMe.FromByteArray(aData, nStartIndex);
            return oMe;
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct tagHeader
        {
            public int SectorSize;
            public Sector.Types SectorType;
            public SectorCrypts CryptType;
            public SectorZips ZipType;
            public SectorCrcs CrcType;
            public UInt16 Version;
        }
    }
}
