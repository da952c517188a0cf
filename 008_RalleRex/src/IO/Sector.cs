/*
 * Encodes and decodes a nested binary container in which every sector is one frame: a header, a
 * payload that may be compressed and encrypted, and a CRC over the stored payload. A sector whose
 * header marks it as a data sector carries its own bytes in Content, while any other sector's
 * payload is the back-to-back frames of its Childs, so ToByteArray and FromByteArray recurse
 * through the tree. The Create*Sector builders turn domain objects such as settings, properties,
 * setups, pages, records, signals, statistics, string groups and value infos into such trees. For
 * many of them a Content* or Logical* reader turns a decoded sector back into an object after
 * checking its sector type. Writing means building a tree and then serializing it; reading means
 * Extract or FromByteArray first, then the reader for the root's type, which walks the children
 * already decoded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;
using RalleRex.Data;
using RalleRex.Data.Setup;

namespace RalleRex.IO
{
    /// <summary>
    /// The debugger shows a sector by its SectorType and by whether Header.IsDataSector marks it as
    /// a content sector with raw bytes or a logical sector with child sectors. Every method here
    /// keeps the two apart: ToByteArray and FromByteArray use Content for one kind and Childs for
    /// the other.
    /// </summary>
    [DebuggerDisplay("Type: {Header.SectorType} ({Header.IsDataSector ? \"Content\" : \"Logical\",nq})", Type = "{GetType().Name,nq}")]
    public class Sector
    {
        #region GetterSetter

        /// <summary>
        /// The header drives both directions. Its SectorType decides which converter accepts the
        /// sector, and its crypt, zip and CRC types decide the transforms that the argument-less
        /// ToByteArray applies.
        /// </summary>
        public SectorHeader Header { get { return mHeader; } set { mHeader = value; } }
        /// <summary>
        /// Children are serialized only when the header is not a data sector. For a data sector
        /// they are ignored by ToByteArray and cleared by FromByteArray.
        /// </summary>
        public SectorList Childs { get { return mChilds; } set { mChilds = value; } }
        /// <summary>
        /// Raw payload of a data sector, before compression and encryption. It is unused for
        /// logical sectors, whose payload is rebuilt from Childs on every serialization.
        /// </summary>
        public Byte[] Content { get { return mContent; } set { mContent = value; } }

        #endregion

        #region Brushes

        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show. Each
        /// starts non-null (a new header, an empty list, a zero-length array), so a freshly
        /// constructed sector can be serialized at once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SectorHeader mHeader = new SectorHeader();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SectorList mChilds = new SectorList();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Byte[] mContent = new Byte[0];

        #endregion

        #region Construction

        /// <summary>
        /// Parameterless form used by Extract before FromByteArray fills the header, content and
        /// children.
        /// </summary>
        public Sector()
        { }
        /// <summary>
        /// Sets type and options on the header created by the field initializer. Every
        /// Create*Sector builder goes through here and passes its oOptions down, so one option set
        /// given to a top-level builder reaches every descendant.
        /// </summary>
        internal Sector(Types eSectorType, SectorOption oOptions)
        {
            Header.SectorType = eSectorType;
            Header.Options = oOptions;
        }
        #endregion

        /// <summary>
        /// Sector type byte. The logical builders in this class use the types below 0x80 (Global,
        /// Record, Statistic, Config, Setup, Signal), and every payload-carrying type is 0x80 or
        /// higher, which lines up with DataSectorMask. ValueInfos shares the value 0x80 with
        /// DataSectorMask, so a comparison with either name matches the same sectors.
        /// </summary>
        public enum Types : byte
        {
            Undefined = 0x00,
            DataSectorMask = 0x80,

            [EnumExtendedValue(1)]
            Global = 0x01,
            [EnumExtendedValue(1)]
            Record = 0x02,
            [EnumExtendedValue(1)]
            Statistic = 0x03,
            [EnumExtendedValue(1)]
            Config = 0x04,
            [EnumExtendedValue(1)]
            Setup = 0x05,
            [EnumExtendedValue(1)]
            Signal = 0x11,

            [EnumExtendedValue(1)]
            ValueInfos = 0x80,
            [EnumExtendedValue(1)]
            StringGroup = 0x81,
            [EnumExtendedValue(1)]
            ConfigHeader = 0x82,
            /// <summary>
            /// RecordHeader and SetupOptions are the only members whose EnumExtendedValue is 3;
            /// every other tagged member carries 1.
            /// </summary>
            [EnumExtendedValue(3)]
            RecordHeader = 0x83,
            [EnumExtendedValue(1)]
            StatisticHeader = 0x84,
            [EnumExtendedValue(1)]
            SetupPage = 0x85,
            [EnumExtendedValue(1)]
            PriExtendedInfo = 0x86,

            [EnumExtendedValue(3)]
            SetupOptions = 0x87,
            [EnumExtendedValue(1)]
            SetupDescription = 0x88,
            [EnumExtendedValue(1)]
            Firmware = 0x89,
            [EnumExtendedValue(1)]
            Extension = 0x8A,

            [EnumExtendedValue(1)]
            SignalHeader = 0x91,

            [EnumExtendedValue(1)]
            BaseData = 0xA1,
            [EnumExtendedValue(1)]
            HighData = 0xA2,
            [EnumExtendedValue(1)]
            ThenData = 0xA3,
            [EnumExtendedValue(1)]
            M100Data = 0xA4,
            [EnumExtendedValue(1)]
            StatisticData = 0xA5,

            [EnumExtendedValue(1)]
            Property = 0xB1,
            [EnumExtendedValue(1)]
            LTLData = 0xC1,
            [EnumExtendedValue(1)]
            Exceptions = 0xE0,

            [EnumExtendedValue(1)]
            NonSpecificData = 0xFF,
        }

        #region Conversion

        /// <summary>
        /// Serializes with each sector's own header settings. A data sector encodes Content
        /// directly. A logical sector first serializes every child with that child's settings,
        /// concatenates them in list order and encodes the result as its payload. The tree is
        /// therefore written depth-first, and every level is compressed, encrypted and CRC-checked
        /// on its own.
        /// </summary>
        public Byte[] ToByteArray()
        {
            if (Header.IsDataSector)
                return ToByteArray(Header, Content);

            // Starts empty so that a logical sector with no children still yields a valid frame: a
            // header, an empty payload and the CRC of that empty payload.
            Byte[] aBuffer = new Byte[0];
            foreach (var oSector in Childs)
                aBuffer = aBuffer.AddArray(oSector.ToByteArray());

            return ToByteArray(Header, aBuffer);
        }
        /// <summary>
        /// Same recursion, but one crypt, zip and CRC choice is forced on this sector and every
        /// descendant, overriding their headers. Only the sector type is still taken from each
        /// header.
        /// </summary>
        public Byte[] ToByteArray(SectorCrypts eCryptType, SectorZips eZipType, SectorCrcs eCrcType)
        {
            if (Header.IsDataSector)
                return ToByteArray(Header.SectorType, eCryptType, eZipType, eCrcType, Content);

            Byte[] aBuffer = new Byte[0];
            foreach (var oSector in Childs)
                aBuffer = aBuffer.AddArray(oSector.ToByteArray(eCryptType, eZipType, eCrcType));

            return ToByteArray(Header.SectorType, eCryptType, eZipType, eCrcType, aBuffer);
        }
        /// <summary>
        /// Convenience overloads: they take the three transform choices from a header or from an
        /// option set and forward to the five-argument encoder.
        /// </summary>
        public static Byte[] ToByteArray(SectorHeader oHeader, Byte[] aContent)
        {
            return ToByteArray(oHeader.SectorType, oHeader.CryptType, oHeader.ZipType, oHeader.CrcType, aContent);
        }
        public static Byte[] ToByteArray(Sector.Types eSectorType, SectorOption oOptions, Byte[] aContent)
        {
            return ToByteArray(eSectorType, oOptions.CryptType, oOptions.ZipType, oOptions.CrcType, aContent);
        }
        /// <summary>
        /// Encodes one frame in this order: compress, fall back to uncompressed data when
        /// compression fails or grows the data, encrypt, compute the CRC over the encrypted bytes,
        /// then emit header, encrypted payload and CRC. The header is written with the zip type
        /// actually used, so a reader decompresses only when compression was kept.
        /// </summary>
        public static Byte[] ToByteArray(Sector.Types eSectorType, SectorCrypts eCryptType, SectorZips eZipType, SectorCrcs eCrcType, Byte[] aContent)
        {
            Byte[] aZipContent = Zip.Compress(aContent, (ZipTypes)eZipType.ExtendedValue(), false);
            // Only a strictly larger result is rejected; an equal-length compressed payload is
            // kept. For example, 100 bytes that compress to 112 are stored raw under
            // SectorZips.None, while 100 bytes that compress to 100 stay compressed.
            if (aZipContent == null || aZipContent.Length > aContent.Length)
            {
                eZipType = SectorZips.None;
                aZipContent = aContent;
            }
            Byte[] aCryptContent = Crypt.Encrypt(aZipContent, (CryptTypes)eCryptType.ExtendedValue());
            // The CRC covers the bytes exactly as stored, after encryption. FromByteArray
            // recomputes it over the same bytes before it decrypts anything.
            Byte[] aCrcBuffer = Crc.ByArrayCrc(aCryptContent, (CrcTypes)eCrcType.ExtendedValue());

            // The header is built with the stored payload length, while FromByteArray reads
            // Header.SectorSize as the size of the whole frame. The CRC goes last, which matches
            // the offsets used when reading.
            return SectorHeader.ToByteArray(eSectorType, eCryptType, eZipType, eCrcType, aCryptContent.Length)
                            .AddArray(aCryptContent)
                            .AddArray(aCrcBuffer);
        }

        /// <summary>
        /// Decodes one frame starting at nStartIndex and, for a logical sector, every nested child.
        /// The steps mirror the encoder in reverse: header, size and bounds checks, CRC check on
        /// the stored bytes, decryption, decompression, then either keeping the bytes or splitting
        /// them into children.
        /// </summary>
        public void FromByteArray(Byte[] aData, Int32 nStartIndex = 0)
        {
            // Resets first so that a reused instance never mixes old content or children with the
            // new frame, even when a later check throws.
            Content = new Byte[0];
            Childs.Clear();

            Header.FromByteArray(aData, nStartIndex);

            CryptTypes CryptType = (CryptTypes)Header.CryptType.ExtendedValue();
            ZipTypes ZipType = (ZipTypes)Header.ZipType.ExtendedValue();
            CrcTypes CrcType = (CrcTypes)Header.CrcType.ExtendedValue();

            var nCrcSize = Crc.GetCrcSize(CrcType);
            // The payload is what remains of SectorSize after the header and the trailing CRC. A
            // 50-byte frame whose header length and CRC size add up to 16 leaves 34 payload bytes.
            // A SectorSize smaller than header plus CRC gives a negative size, which is rejected
            // just below.
            var nContentSize = Header.SectorSize - SectorHeader.Length - nCrcSize;

            if (nContentSize < 0)
                throw new InvalidDataException(Strings.IOError.SectorContentLengthLess0);

            // Rejects a negative start or a declared frame that runs past the end of aData, so the
            // sub-arrays taken below stay inside the buffer.
            if (nStartIndex < 0 || Header.SectorSize > aData.Length - nStartIndex)
                throw new InvalidDataException(Strings.IOError.SectorContentLengthGreater);

            // The CRC bytes sit directly after the payload, at the end of the frame.
            var aByteCrc = aData.SubArray(nStartIndex + SectorHeader.Length + nContentSize, nCrcSize);
            var aCryptData = aData.SubArray(nStartIndex + SectorHeader.Length, nContentSize);

            var nCalcCrc = Crc.CalcCrc(aCryptData, CrcType);
            var nByteCrc = Crc.Convert(aByteCrc, CrcType);

            // A mismatch aborts the decode, and the message carries both the stored and the
            // computed value. Nothing from a corrupted frame is decrypted or kept.
            if (nCalcCrc != nByteCrc)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorInvalidCrc, nByteCrc, nCalcCrc));

            // Reverses the encoding order: decrypt first, then decompress with the zip type
            // recorded in the header.
            var aContent = Zip.Decompress(Crypt.Decrypt(aCryptData, CryptType), ZipType);

            if (Header.IsDataSector)
                Content = aContent;
            else
            {
                // Children are laid end to end, with no separators and no count, and each child's
                // SectorSize tells where the next begins. Example: a 90-byte payload holding
                // children of 30 and 60 bytes is read at offsets 0 and 30, and the loop ends with
                // i at 90.
                Int32 i = 0;
                while (i < aContent.Length)
                {
                    var oSector = Extract(aContent, i);
                    i += oSector.Header.SectorSize;
                    Childs.Add(oSector);
                }

                // The children must fill the payload exactly; a mismatch between the summed sizes
                // and the payload length invalidates the whole frame.
                if (i != aContent.Length)
                    throw new InvalidDataException(Strings.IOError.SectorContentLengthGreater);
            }
        }

        /// <summary>
        /// Creates a sector and decodes it in one step. Exceptions from FromByteArray propagate, so
        /// a partly decoded sector is never returned.
        /// </summary>
        public static Sector Extract(Byte[] aData, Int32 nStartIndex = 0)
        {
            var oSector = new Sector();
            oSector.FromByteArray(aData, nStartIndex);

            return oSector;
        }
        #endregion

        #region PriSpecificPart

        /// <summary>
        /// Builds a PriExtendedInfo data sector: the three numeric fields in BitConverter's byte
        /// layout, both timestamps as UInt32 whole seconds since 2000-01-01, then the reviser as a
        /// UTF-8 string.
        /// </summary>
        internal static Sector CreateContentSector(PriExtendedInfo oInfoExt, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.PriExtendedInfo, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oInfoExt.DongleID));
            oBuffer.AddRange(BitConverter.GetBytes(oInfoExt.DeviceMileage));
            oBuffer.AddRange(BitConverter.GetBytes(oInfoExt.SpeedoMileage));
            // TotalSeconds is a double and the cast drops its fraction, so a time 12.9 seconds
            // after the epoch is stored as 12.
            oBuffer.AddRange(BitConverter.GetBytes((UInt32)(oInfoExt.DeviceTime - new DateTime(2000, 1, 1)).TotalSeconds));
            oBuffer.AddRange(BitConverter.GetBytes((UInt32)(oInfoExt.PcUtcTime - new DateTime(2000, 1, 1)).TotalSeconds));
            oBuffer.AddRange(oInfoExt.Reviser.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        /// <summary>
        /// Stores an Int32 count of exceptions followed by each message as a UTF-8 string. Only the
        /// messages are kept.
        /// </summary>
        internal static Sector CreateContentSector(Exception[] aExceptions, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.Exceptions, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(aExceptions.Length));
            foreach (var oException in aExceptions)
                oBuffer.AddRange(oException.Message.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        #endregion

        #region ValueInfoSpecificPart
        /// <summary>
        /// Each value info becomes a size-prefixed record: Int32 total size, ID, one data-type
        /// byte, Count, raw Memory, then Name. The prefix counts itself. With a 4-byte ID, 3 memory
        /// bytes and a 6-byte encoded name, the record is 4+1+1+3+6 = 15 bytes plus 4, so the
        /// prefix is 19.
        /// </summary>
        internal static Sector CreateLogicalSector(ValueInfos oValueInfos, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.ValueInfos, oOptions);

            foreach (var oInfo in oValueInfos)
            {
                var oItemBuffer = new List<Byte>();
                oItemBuffer.AddRange(BitConverter.GetBytes(oInfo.ID));
                // Looks up which member of this class's DataTypes carries the in-memory
                // Property.DataTypes value as its extended value. The stored byte is therefore the
                // sector's own type code, not the in-memory enum's number.
                var dataType = (Sector.DataTypes)new EnumExtension(typeof(DataTypes)).FromExtendedValue((Byte)oInfo.DataType);
                oItemBuffer.Add((Byte)dataType);
                oItemBuffer.Add(oInfo.Count);
                oItemBuffer.AddRange(oInfo.Memory);
                oItemBuffer.AddRange(oInfo.Name.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

                // Marshal.SizeOf(Int32) is 4, the room taken by the size prefix inserted at the
                // front on the next step.
                var nItemSize = oItemBuffer.Count + Marshal.SizeOf(typeof(Int32));
                oItemBuffer.InsertRange(0, BitConverter.GetBytes(nItemSize));

                oBuffer.AddRange(oItemBuffer.ToArray());
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        /// <summary>
        /// Decodes the records written by CreateLogicalSector(ValueInfos). Each record's size
        /// prefix is read and discarded, and the record's end is recomputed from its data type and
        /// Count. The prefix and the computed length must therefore agree, or every later record is
        /// misaligned.
        /// </summary>
        public ValueInfos ContentToValueInfos()
        {
            // DataSectorMask has the same value, 0x80, as ValueInfos, so this check accepts
            // exactly ValueInfos sectors.
            if (Header.SectorType != Sector.Types.DataSectorMask)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToValueInfosTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oValueInfos = new ValueInfos();
            // Parses only while more than four bytes remain. A tail of four bytes or fewer, too
            // short for a size prefix plus anything after it, is left unread.
            while (nItemIndex + 4 < Content.Length)
            {
                var oInfo = new ValueInfo();

                Content.ToI32(ref nItemIndex);
                oInfo.ID = Content.ToUI32(ref nItemIndex);
                var dataType = Content.ToEnum<DataTypes>(ref nItemIndex);
                // Maps the stored code back through the same extended-value pairing that the
                // builder used, from the other side.
                oInfo.DataType = dataType.ToExtEnum<Property.DataTypes>();
                oInfo.Count = Content.ToUI8(ref nItemIndex);

                Int32 nItemContentLength = 0;
                // Memory length is element width times Count: Count 3 of Int16 gives 6 bytes, and
                // Count 2 of GpsPosition gives 16. Bool, which has no case, and any unknown code
                // throw NotSupportedException, which aborts the whole list.
                switch (dataType)
                {
                    case Sector.DataTypes.Empty:
                        nItemContentLength = 0;
                        break;
                    case Sector.DataTypes.Char:
                    case Sector.DataTypes.Int8:
                    case Sector.DataTypes.UInt8:
                        nItemContentLength = oInfo.Count;
                        break;
                    case Sector.DataTypes.Int16:
                    case Sector.DataTypes.UInt16:
                        nItemContentLength = oInfo.Count * 2;
                        break;
                    case Sector.DataTypes.Int32:
                    case Sector.DataTypes.UInt32:
                    case Sector.DataTypes.DateTime:
                    case Sector.DataTypes.TimeSpan:
                        nItemContentLength = oInfo.Count * 4;
                        break;
                    case Sector.DataTypes.Int64:
                    case Sector.DataTypes.UInt64:
                    case Sector.DataTypes.GpsPosition:
                        nItemContentLength = oInfo.Count * 8;
                        break;
                    case Sector.DataTypes.String:
                        // Strings have no fixed width. Each of the Count entries starts with a
                        // UInt16 byte length, so the loop walks from one entry to the next.
                        // Example: Count 2 with prefixes 3 and 5 gives (3+2)+(5+2) = 12 bytes.
                        for (int i = 0; i < oInfo.Count; i++)
                            nItemContentLength += BitConverter.ToUInt16(Content, nItemIndex + nItemContentLength) + 2;
                        break;
                    case Sector.DataTypes.Version:
                        nItemContentLength = oInfo.Count * 16;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Memory keeps the raw element bytes, including string length prefixes; the name
                // follows directly after them.
                oInfo.Memory = Content.SubArray(nItemIndex, nItemContentLength);
                nItemIndex += nItemContentLength;

                oInfo.Name = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);

                oValueInfos.Add(oInfo);
            }

            return oValueInfos;
        }

        /// <summary>
        /// Writes the group name, then each key and value in order as UTF-8 strings. There is no
        /// pair count; ContentToStringGroup stops at the end of the payload.
        /// </summary>
        internal static Sector CreateContentSector(StringGroup oStringGroup, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.StringGroup, oOptions);

            oBuffer.AddRange(oStringGroup.Name.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            foreach (var oValue in oStringGroup.Values)
            {
                oBuffer.AddRange(oValue.Key.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
                oBuffer.AddRange(oValue.Value.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Reverses the StringGroup builder: reads the name, then key/value pairs into StringInfo
        /// items.
        /// </summary>
        public StringGroup ContentToStringGroup()
        {
            if (Header.SectorType != Sector.Types.StringGroup)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToStringGroupTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oBuffer = new StringGroup();
            oBuffer.Name = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);
            // Pairs are read until the content is used up, so a short final key/value pair, such
            // as an empty key and value (four bytes of lengths), is read as well.
            while (nItemIndex < Content.Length)
            {
                // Each item is constructed with the new group passed in before it is added to that
                // group's Values.
                var oItem = new StringInfo(oBuffer);
                oItem.Key = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);
                oItem.Value = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);

                oBuffer.Values.Add(oItem);
            }

            return oBuffer;
        }
        #endregion

        #region StringGroupSpezificPart
        /// <summary>
        /// Wraps the string groups in one Global logical sector, with one StringGroup data sector
        /// per group in list order.
        /// </summary>
        internal static Sector CreateLogicalSector(StringGroups oInfoList, SectorOption oOptions)
        {
            Sector oInfoListSector = new Sector(Sector.Types.Global, oOptions);

            foreach (var oStringList in oInfoList)
                oInfoListSector.Childs.Add(CreateContentSector(oStringList, oOptions));

            return oInfoListSector;
        }

        /// <summary>
        /// Reads every StringGroup child of a Global sector in order. Children of other types are
        /// skipped rather than rejected.
        /// </summary>
        internal StringGroups LogicalToStringGroups()
        {
            if (Header.SectorType != Sector.Types.Global)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToStringGroupsTyp, Header.SectorType.ToString()));

            StringGroups oInfoList = new StringGroups();
            foreach (var oSearchSector in Childs)
            {
                if (oSearchSector.Header.SectorType == Sector.Types.StringGroup)
                    oInfoList.Add(oSearchSector.ContentToStringGroup());
            }

            return oInfoList;
        }
        #endregion

        #region ConfigSpzificPart
        /// <summary>
        /// Builds the ConfigHeader data sector for one setting node, without its children.
        /// ContentToSetting reads back IsRoot 1 byte, Handle 4, CRC 4, Level 1, Right 2, Flags 1
        /// and Extension 8: 21 fixed bytes, then the title. A field whose written width differs
        /// from these shifts every field after it.
        /// </summary>
        internal static Sector CreateContentSector(Setting oSetting, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.ConfigHeader, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oSetting.IsRoot));
            oBuffer.AddRange(BitConverter.GetBytes(oSetting.Handle));
            // A null CRC is written as 0. On reading, the value becomes null again whenever the
            // restored setting reports IsCrcPossible as false.
            oBuffer.AddRange(BitConverter.GetBytes(oSetting.CRC ?? 0));
            oBuffer.AddRange(new Byte[] { oSetting.Level });
            oBuffer.AddRange(BitConverter.GetBytes(oSetting.Right));
            // The stored flag byte is Flags passed through SetFlag(CompatCrcImpossible, false).
            oBuffer.Add((Byte)oSetting.Flags.SetFlag(SettingFlags.CompatCrcImpossible, false));
            oBuffer.AddRange(BitConverter.GetBytes(oSetting.Extension));
            oBuffer.AddRange(oSetting.Title.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        /// <summary>
        /// Fixed-offset reader; each step advances by the width the builder wrote for that field.
        /// </summary>
        internal Setting ContentToSetting()
        {
            if (Header.SectorType != Sector.Types.ConfigHeader)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSettingTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oSetting = new Setting();
            oSetting.IsRoot = BitConverter.ToBoolean(Content, nItemIndex);
            nItemIndex += 1;
            oSetting.Handle = BitConverter.ToUInt32(Content, nItemIndex);
            nItemIndex += 4;
            oSetting.CRC = BitConverter.ToUInt32(Content, nItemIndex);
            nItemIndex += 4;
            oSetting.Level = Content[nItemIndex];
            nItemIndex += 1;
            oSetting.Right = BitConverter.ToUInt16(Content, nItemIndex);
            nItemIndex += 2;
            oSetting.Flags = (SettingFlags)Content[nItemIndex];
            nItemIndex += 1;
            // This runs only after Handle, Level, Right and Flags have been restored, so
            // IsCrcPossible is evaluated on the values read rather than on defaults.
            if (!oSetting.IsCrcPossible)
                oSetting.CRC = null;
            oSetting.Extension = BitConverter.ToUInt64(Content, nItemIndex);
            nItemIndex += 8;
            oSetting.Title = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);

            return oSetting;
        }

        /// <summary>
        /// Builds a Config logical sector recursively: the node's own ConfigHeader first, then one
        /// nested Config sector per subfolder, then one Property sector per property. Nesting depth
        /// equals the folder depth of the setting tree.
        /// </summary>
        internal static Sector CreateLogicalSector(Setting oSetting, SectorOption oOptions)
        {
            Sector oConfigSector = new Sector(Sector.Types.Config, oOptions);

            oConfigSector.Childs.Add(CreateContentSector(oSetting, oOptions));

            foreach (var oChild in oSetting.SubFolder)
                oConfigSector.Childs.Add(CreateLogicalSector(oChild, oOptions));

            foreach (var oChild in oSetting.Properties)
                oConfigSector.Childs.Add(CreateContentSector(oChild, oOptions));

            return oConfigSector;
        }

        /// <summary>
        /// Reads in two passes. The first finds a ConfigHeader to create the node. The second
        /// attaches nested Config children as subfolders and Property children as properties, so
        /// the order of children within the sector does not matter.
        /// </summary>
        internal Setting LogicalToSetting()
        {
            if (Header.SectorType != Sector.Types.Config)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorLogicalToSettingTyp, Header.SectorType.ToString()));

            Setting oSetting = null;
            foreach (Sector oSearchSector in Childs)
            {
                if (oSearchSector.Header.SectorType == Sector.Types.ConfigHeader)
                {
                    oSetting = oSearchSector.ContentToSetting();
                    break;
                }
            }

            // A Config sector without a ConfigHeader child still yields a node, with default
            // header fields.
            if (oSetting == null)
                oSetting = new Setting();

            // Types other than Config and Property fall through the switch and are skipped,
            // including the ConfigHeader already used. Any ConfigHeader after the first is
            // ignored.
            foreach (Sector oSearchSector in Childs)
            {
                switch (oSearchSector.Header.SectorType)
                {
                    case Sector.Types.Config:
                        oSetting.SubFolder.Add(oSearchSector.LogicalToSetting());
                        break;
                    case Sector.Types.Property:
                        oSetting.Properties.Add(oSearchSector.ContentToProperty());
                        break;
                }
            }

            return oSetting;
        }

        /// <summary>
        /// Builds a Property data sector. The fixed part read by ContentToProperty is Handle 4, CRC
        /// 4, Right 2, then DataType, EditType, ViewType and Flags one byte each, Multiplier 2,
        /// Divisor 2 and Format 1, for 19 bytes. Then come two 8-byte extension blocks, Title,
        /// Unit, an Int32 count with that many UTF-8 strings, and finally the value bytes.
        /// </summary>
        internal static Sector CreateContentSector(Property oProperty, SectorOption oOptions) 
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.Property, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oProperty.Handle));
            oBuffer.AddRange(BitConverter.GetBytes(oProperty.CRC ?? 0));
            oBuffer.AddRange(BitConverter.GetBytes(oProperty.Right));
            oBuffer.AddRange(new Byte[] { (Byte)oProperty.DataType });
            oBuffer.AddRange(new Byte[] { (Byte)oProperty.EditType });
            oBuffer.AddRange(new Byte[] { (Byte)oProperty.ViewType });
            oBuffer.Add((Byte)oProperty.Flags);
            oBuffer.AddRange(BitConverter.GetBytes(oProperty.Multiplier));
            oBuffer.AddRange(BitConverter.GetBytes(oProperty.Divisor));
            oBuffer.Add(oProperty.Format);
            oBuffer.AddRange(oProperty.MemoryExtension.DataBase);
            oBuffer.AddRange(oProperty.ValueExtension.DataBase);
            oBuffer.AddRange(oProperty.Title.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oProperty.Unit.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(BitConverter.GetBytes(oProperty.Values.Count));
            foreach (var sValue in oProperty.Values)
                oBuffer.AddRange(sValue.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            // The value is written only for a property that is not write-only and has a memory
            // size above zero. Otherwise the sector ends after the value strings, and the reader
            // applies the same test.
            if (!oProperty.IsWriteOnly && oProperty.MemorySize > 0)
                oBuffer.AddRange(oProperty.GetByteArrayFromValue());

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        /// <summary>
        /// Reads the Property layout at fixed offsets first, then the variable-length strings and
        /// the optional value.
        /// </summary>
        internal Property ContentToProperty()
        {
            if (Header.SectorType != Sector.Types.Property)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToPropertyTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oProperty = new Property();

            oProperty.Handle = BitConverter.ToUInt32(Content, nItemIndex);
            nItemIndex += 4;
            oProperty.CRC = BitConverter.ToUInt32(Content, nItemIndex);
            nItemIndex += 4;
            oProperty.Right = BitConverter.ToUInt16(Content, nItemIndex);
            nItemIndex += 2;
            oProperty.DataType = (Property.DataTypes)Content[nItemIndex];
            nItemIndex += 1;
            oProperty.EditType = (Property.EditTypes)Content[nItemIndex];
            nItemIndex += 1;
            oProperty.ViewType = (Property.ViewTypes)Content[nItemIndex];
            nItemIndex += 1;
            oProperty.Flags = (PropertyFlags)Content[nItemIndex];
            nItemIndex += 1;
            oProperty.Multiplier = BitConverter.ToUInt16(Content, nItemIndex);
            nItemIndex += 2;
            oProperty.Divisor = BitConverter.ToUInt16(Content, nItemIndex);
            nItemIndex += 2;
            oProperty.Format = Content[nItemIndex];
            nItemIndex += 1;
            // As in ContentToSetting, the CRC is dropped to null only after the flags have been
            // read.
            if (!oProperty.IsCrcPossible)
                oProperty.CRC = null;

            // Each extension block is read as exactly 8 bytes whatever DataBase held when written,
            // so DataBase must stay 8 bytes long for the following fields to align.
            oProperty.MemoryExtension = new MemoryExtensions { DataBase = Content.SubArray(nItemIndex, 8) };
            nItemIndex += 8;
            oProperty.ValueExtension = new ValueExtensions { DataBase = Content.SubArray(nItemIndex, 8) };
            nItemIndex += 8;
            oProperty.Title = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);
            oProperty.Unit = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);
            Int32 nValueCount = BitConverter.ToInt32(Content, nItemIndex);
            nItemIndex += 4;
            for (int n = 0; n < nValueCount; n++)
                oProperty.Values.Add(Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/));

            // The value bytes are whatever follows the strings. An empty remainder leaves the
            // value untouched instead of calling SetValueFromByteArray with nothing.
            if (!oProperty.IsWriteOnly && oProperty.MemorySize > 0)
            {
                Byte[] bytes = Content.SubArray(nItemIndex);
                if (bytes.Length != 0)
                    oProperty.SetValueFromByteArray(bytes);
            }

            return oProperty;
        }
        #endregion

        #region SetupSpezificPart

        /// <summary>
        /// Builds the SetupOptions content. Every field is always written, CreatorID and
        /// NeededFeatures included.
        /// </summary>
        public static Sector CreateContentSector(SetupOptions oSetupOptions, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.SetupOptions, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.CreatorID));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.PermissionID));
            oBuffer.AddRange(oSetupOptions.SerialNumber.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oSetupOptions.VersionRange.ToArray());
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsPartialConfig));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsStorable));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.NeededFeatures));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsDescription));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsFirmware));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsExtensions));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsConfigData));
            oBuffer.AddRange(BitConverter.GetBytes(oSetupOptions.IsSetupPages));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        /// <summary>
        /// Reads according to header version. CreatorID is present only when Header.Version is 3 or
        /// higher, and NeededFeatures only from version 2, so data under older headers lacks those
        /// fields and every later offset moves up. Since the builder always writes both, reading
        /// its output back needs a header version of at least 3.
        /// </summary>
        public SetupOptions ContentToSetupOptions()
        {
            if (Header.SectorType != Sector.Types.SetupOptions)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupConfigTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oSetupOptions = new SetupOptions();
            if (Header.Version >= 3)
                oSetupOptions.CreatorID = Content.ToUI16(ref nItemIndex);
            oSetupOptions.PermissionID = Content.ToUI16(ref nItemIndex);
            oSetupOptions.SerialNumber = Content.ToUtf8String(ref nItemIndex, true /*Ziel hat das Nullbyte*/);
            // ToVersionSpan reads the bytes that VersionRange.ToArray produced in the builder.
            oSetupOptions.VersionRange = Content.ToVersionSpan(ref nItemIndex);
            oSetupOptions.IsPartialConfig = Content.ToBool(ref nItemIndex);
            oSetupOptions.IsStorable = Content.ToBool(ref nItemIndex);
            if (Header.Version >= 2)
                oSetupOptions.NeededFeatures = Content.ToUI64(ref nItemIndex);
            oSetupOptions.IsDescription = Content.ToBool(ref nItemIndex);
            oSetupOptions.IsFirmware = Content.ToBool(ref nItemIndex);
            oSetupOptions.IsExtensions = Content.ToBool(ref nItemIndex);
            oSetupOptions.IsConfigData = Content.ToBool(ref nItemIndex);
            oSetupOptions.IsSetupPages = Content.ToBool(ref nItemIndex);

            return oSetupOptions;
        }

        /// <summary>
        /// The description is stored as its raw RTF bytes, with no other fields.
        /// </summary>
        public static Sector CreateContentSector(SetupDescription oSetupDescription, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.SetupDescription, oOptions);

            oBuffer.AddRange(oSetupDescription.RTFBuffer);

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        public SetupDescription ContentToSetupDescription()
        {
            if (Header.SectorType != Sector.Types.SetupDescription)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupDescriptionTyp, Header.SectorType.ToString()));

            // The returned description refers to this sector's Content array itself, so any change
            // to its RTFBuffer changes the sector's Content as well.
            return new SetupDescription { RTFBuffer = Content };
        }

        /// <summary>
        /// Firmware sector: the TargetRange bytes followed by the binary, with no length field for
        /// either.
        /// </summary>
        public static Sector CreateContentSector(SetupFirmware oSetupFirmware, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.Firmware, oOptions);

            oBuffer.AddRange(oSetupFirmware.TargetRange.ToArray());
            oBuffer.AddRange(oSetupFirmware.Binary);

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        public SetupFirmware ContentToSetupFirmware()
        {
            if (Header.SectorType != Sector.Types.Firmware)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupFirmwareTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            // The target range is read from offset 0 and taken to occupy 32 bytes, and everything
            // after it is the binary. TargetRange.ToArray must therefore produce 32 bytes for the
            // binary to start in the right place.
            var oSetupFirmware = new SetupFirmware { TargetRange = new VersionSpan(Content, nItemIndex) };
            nItemIndex += 32;
            oSetupFirmware.Binary = Content.SubArray(nItemIndex);

            return oSetupFirmware;
        }

        /// <summary>
        /// Extension sector: the binary alone.
        /// </summary>
        public static Sector CreateContentSector(SetupExtension oSetupExtension, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.Extension, oOptions);

            oBuffer.AddRange(oSetupExtension.Binary);

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }
        public SetupExtension ContentToSetupExtension()
        {
            if (Header.SectorType != Sector.Types.Extension)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupExtensionTyp, Header.SectorType.ToString()));

            int nItemIndex = 0;
            return new SetupExtension { Binary = Content.SubArray(nItemIndex) };
        }

        /// <summary>
        /// SetupPage layout: Handle, read back as UInt32; Category and ShowIndex as one byte each;
        /// Title; then one entry per line, made of a LineTypes byte followed by either a UInt32
        /// property handle or a UTF-8 text.
        /// </summary>
        internal static Sector CreateContentSector(SetupPage oSetupPage, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.SetupPage, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oSetupPage.Handle));
            oBuffer.Add((byte)oSetupPage.Category);
            oBuffer.Add(oSetupPage.ShowIndex);
            oBuffer.AddRange(oSetupPage.Title.ToUtf8ByteArray(true));

            foreach (ISetupLine oLine in oSetupPage)
            {
                oBuffer.Add((byte)oLine.Type);
                switch (oLine.Type)
                {
                    case LineTypes.Property:
                        oBuffer.AddRange(BitConverter.GetBytes((oLine as PropertyLine).Handle));
                        break;
                    case LineTypes.FreeText:
                        oBuffer.AddRange((oLine as FreeTextLine).Text.ToUtf8ByteArray(true));
                        break;
                    // Any line type other than Property and FreeText aborts building the page; the
                    // reader rejects such a type byte in the same way.
                    default:
                        throw new InvalidDataException();
                }
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        internal SetupPage ContentToSetupPage()
        {
            if (Header.SectorType != Sector.Types.SetupPage)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupPageTyp, Header.SectorType.ToString()));

            var nItemIndex = 0;
            var oSetupPage = new SetupPage();

            oSetupPage.Handle = BitConverter.ToUInt32(Content, nItemIndex);
            nItemIndex += 4;
            oSetupPage.Category = (SetupPage.Categorys)Content[nItemIndex];
            nItemIndex += 1;
            oSetupPage.ShowIndex = Content[nItemIndex];
            nItemIndex += 1;
            oSetupPage.Title = Content.ToUtf8String(ref nItemIndex, true);

            // Lines run to the end of the payload with no count. While at least one byte is left,
            // it is taken as the next line's type.
            while (nItemIndex + 1 <= Content.Length)
            {
                switch ((LineTypes)Content[nItemIndex++])
                {
                    case LineTypes.Property:
                        oSetupPage.Add(new PropertyLine(BitConverter.ToUInt32(Content, nItemIndex)));
                        nItemIndex += 4;
                        break;
                    case LineTypes.FreeText:
                        oSetupPage.Add(new FreeTextLine(Content.ToUtf8String(ref nItemIndex, true)));
                        break;
                    default:
                        throw new InvalidDataException();
                }
            }

            return oSetupPage;
        }

        /// <summary>
        /// Builds a Setup logical sector with children in fixed order: options, always; the
        /// description, only with a non-empty RTF buffer; firmware and extension entries whose
        /// Binary is set; one Config tree per top-level setting when the list is not null; then the
        /// pages. Anything skipped here is simply absent on reading.
        /// </summary>
        internal static Sector CreateLogicalSector(Setup oSetup, SectorOption oOptions)
        {
            Sector oSetupSector = new Sector(Sector.Types.Setup
                , oOptions);

            oSetupSector.Childs.Add(CreateContentSector(oSetup.Options, oOptions));

            // The null-conditional operator skips this child for a null Description instead of
            // throwing.
            if (oSetup.Description?.RTFBuffer != null && oSetup.Description.RTFBuffer.Length > 0)
                oSetupSector.Childs.Add(CreateContentSector(oSetup.Description, oOptions));

            foreach (SetupFirmware oSetupFirmware in oSetup.FWList)
            {
                if (oSetupFirmware.Binary != null)
                    oSetupSector.Childs.Add(CreateContentSector(oSetupFirmware, oOptions));
            }

            foreach (SetupExtension oSetupExtension in oSetup.EXList)
            {
                if (oSetupExtension.Binary != null)
                    oSetupSector.Childs.Add(CreateContentSector(oSetupExtension, oOptions));
            }

            if (oSetup.Settings != null)
            {
                foreach (Setting oChild in oSetup.Settings)
                    oSetupSector.Childs.Add(CreateLogicalSector(oChild, oOptions));
            }

            foreach (SetupPage oSetupPage in oSetup.Pages)
                oSetupSector.Childs.Add(CreateContentSector(oSetupPage, oOptions));

            return oSetupSector;
        }

        /// <summary>
        /// Rebuilds the setup from its children by type, so their order mostly does not matter. A
        /// repeated SetupOptions or SetupDescription child overwrites the earlier one, while
        /// firmware, extensions, settings and pages accumulate in order.
        /// </summary>
        internal Setup LogicalToSetup()
        {
            if (Header.SectorType != Sector.Types.Setup)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToSetupTyp, Header.SectorType.ToString()));

            Setup oSetup = new Setup();

            foreach (Sector oSearchSector in Childs)
            {
                switch (oSearchSector.Header.SectorType)
                {
                    case Sector.Types.SetupOptions:
                        oSetup.Options = oSearchSector.ContentToSetupOptions();
                        break;
                    case Sector.Types.SetupDescription:
                        oSetup.Description = oSearchSector.ContentToSetupDescription();
                        break;
                    case Sector.Types.Firmware:
                        oSetup.FWList.Add(oSearchSector.ContentToSetupFirmware());
                        break;
                    case Sector.Types.Extension:
                        oSetup.EXList.Add(oSearchSector.ContentToSetupExtension());
                        break;
                    case Sector.Types.Config:
                        // Settings stays null when there is no Config child, the same state the
                        // builder skips. The list is created on the first Config child.
                        if (oSetup.Settings == null)
                            oSetup.Settings = new SettingList(null);

                        oSetup.Settings.Add(oSearchSector.LogicalToSetting());
                        break;
                    case Sector.Types.SetupPage:
                        oSetup.Pages.Add(oSearchSector.ContentToSetupPage());
                        break;

                    // PriExtendedInfo children are accepted and ignored; any other type without a
                    // case is skipped as well.
                    case Sector.Types.PriExtendedInfo:
                        break;
                }
            }

            return oSetup;
        }
        #endregion

        #region RecordSpezificPart

        /// <summary>
        /// RecordHeader content: firmware version bytes, the event time as UInt64 milliseconds
        /// since 2000-01-01, CrashDistance, the CrashPriority byte, the record-type byte, then
        /// serial number, driver ID and driver name as UTF-8 strings.
        /// </summary>
        internal static Sector CreateContentSector(Record oRecord, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.RecordHeader, oOptions);

            oBuffer.AddRange(oRecord.Header.FwVersion.Binary);
            var nEventTime = (UInt64)(oRecord.Header.EventTime - new DateTime(2000, 1, 1)).TotalMilliseconds;
            oBuffer.AddRange(BitConverter.GetBytes(nEventTime));
            oBuffer.AddRange(BitConverter.GetBytes(oRecord.Header.CrashDistance));
            oBuffer.Add(oRecord.Header.CrashPriority);
            // The record-type byte is RecordType after SetBit(7, IsRevaluated), so the revaluation
            // flag travels inside the type byte.
            oBuffer.Add(oRecord.Header.RecordType.SetBit(7, oRecord.IsRevaluated));
            oBuffer.AddRange(oRecord.Header.SerialNumber.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oRecord.Header.DriverID.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oRecord.Header.DriverName.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Record logical sector: the header data sector first, then one Signal logical sector per
        /// signal, in list order.
        /// </summary>
        internal static Sector CreateLogicalSector(Record oRecord, SectorOption oOptions)
        {
            Sector oRecordSector = new Sector(Sector.Types.Record
                , oOptions);

            oRecordSector.Childs.Add(CreateContentSector(oRecord, oOptions));

            foreach (Signal oSignal in oRecord.Signals)
                oRecordSector.Childs.Add(CreateLogicalSector(oSignal, oOptions));

            return oRecordSector;
        }
        #endregion

        #region Long Term Spezific Part

        /// <summary>
        /// The LTLData payload is the log's raw bytes, taken with SubArray from index 0; no fields
        /// are added.
        /// </summary>
        internal static Sector CreateContentSector(LongTermLog oLongTermLog, SectorOption oOptions)
        {
            var oSector = new Sector(Sector.Types.LTLData, oOptions);
            oSector.Content = oLongTermLog.RawData.SubArray(0);

            return oSector;
        }

        /// <summary>
        /// Wraps the payload in a new LongTermLog; nothing is parsed here.
        /// </summary>
        public LongTermLog ContentToLongTermLog()
        {
            if (Header.SectorType != Sector.Types.LTLData)
                throw new InvalidDataException(String.Format(Strings.IOError.SectorContentToLongTermLogTyp, Header.SectorType.ToString()));

            return new LongTermLog(Content);
        }

        #endregion

        #region SignalSpzificPart

        /// <summary>
        /// SignalHeader content: SignalID, BaseUnit bytes, AxisIndex as UInt16, start and end times
        /// as UInt64 milliseconds since 2000-01-01, then the sensor, channel and axis names as
        /// UTF-8 strings.
        /// </summary>
        internal static Sector CreateContentSector(Signal oSignal, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.SignalHeader, oOptions);

            oBuffer.AddRange(BitConverter.GetBytes(oSignal.SignalID));
            oBuffer.AddRange(oSignal.BaseUnit.GetBytes());
            // AxisIndex is cast to UInt16, so only two bytes are stored whatever its in-memory
            // type.
            oBuffer.AddRange(BitConverter.GetBytes((UInt16)oSignal.AxisIndex));

            var nRunRecord = (UInt64)(oSignal.RunRecord - new DateTime(2000, 1, 1)).TotalMilliseconds;
            oBuffer.AddRange(BitConverter.GetBytes(nRunRecord));
            var nEndRecord = (UInt64)(oSignal.EndRecord - new DateTime(2000, 1, 1)).TotalMilliseconds;
            oBuffer.AddRange(BitConverter.GetBytes(nEndRecord));

            oBuffer.AddRange(oSignal.SensorName.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oSignal.ChanelName.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(oSignal.AxisName.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Relatively timed data, with eType choosing which data sector it becomes. The layout is:
        /// start time in milliseconds, sampling interval as UInt32 milliseconds, type byte,
        /// element-size byte, then all lines concatenated with no count or separators.
        /// </summary>
        internal static Sector CreateContentSector(SignalRelData oData, Sector.Types eType, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(eType, oOptions);

            var nRunRecord = (UInt64)(oData.RunRecord - new DateTime(2000, 1, 1)).TotalMilliseconds;
            oBuffer.AddRange(BitConverter.GetBytes(nRunRecord));

            // The cast truncates, so a 2.5 ms sampling interval is stored as 2.
            oBuffer.AddRange(BitConverter.GetBytes((UInt32)oData.Sampling.TotalMilliseconds));

            var dataType = (SignalTypes)new EnumExtension(typeof(SignalTypes)).FromExtendedValue((Byte)oData.Type);
            oBuffer.Add((Byte)dataType);

            // Only the low byte of DataSize is kept; a size of 260 would be stored as 4.
            oBuffer.Add((Byte)(oData.DataSize & 0xff));
            foreach (byte[] aline in oData.Data)
                oBuffer.AddRange(aline);

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Absolutely timed data: type byte, element-size byte, then for each value an 8-byte
        /// millisecond timestamp followed by its value bytes.
        /// </summary>
        internal static Sector CreateContentSector(SignalAbsData oData, Sector.Types eType, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(eType, oOptions);

            var dataType = (SignalTypes)new EnumExtension(typeof(SignalTypes)).FromExtendedValue((Byte)oData.Type);
            oBuffer.Add((Byte)dataType);

            oBuffer.Add((Byte)(oData.DataSize & 0xff));
            foreach (SignalValue oValue in oData)
            {
                var nValueTime = (UInt64)(oValue.TimeStamp - new DateTime(2000, 1, 1)).TotalMilliseconds;
                oBuffer.AddRange(BitConverter.GetBytes(nValueTime));
                oBuffer.AddRange(oValue.Value);
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Signal logical sector whose children always come in this order: header, then Base, High,
        /// Then and M100 data. The collection initializer calls Add on the SectorList already
        /// created by the field initializer rather than replacing it.
        /// </summary>
        internal static Sector CreateLogicalSector(Signal oSignal, SectorOption oOptions)
        {
            return new Sector(Sector.Types.Signal, oOptions)
            {
                Childs =
                {
                    CreateContentSector(oSignal, oOptions),
                    CreateContentSector(oSignal.BaseRecord, Sector.Types.BaseData, oOptions),
                    CreateContentSector(oSignal.HighRecord, Sector.Types.HighData, oOptions),
                    CreateContentSector(oSignal.ThenRecord, Sector.Types.ThenData, oOptions),
                    CreateContentSector(oSignal.M100Record, Sector.Types.M100Data, oOptions)
                }
            };
        }
        #endregion

        #region StatisticSpezificPart
        /// <summary>
        /// StatisticHeader content: the name, an Int32 column count, then one size-prefixed record
        /// per column holding a type byte, Factor, Title and Unit. As in the ValueInfos records,
        /// the prefix counts its own 4 bytes.
        /// </summary>
        internal static Sector CreateContentSector(StatisticHeader oStatisticHeader, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.StatisticHeader, oOptions);

            oBuffer.AddRange(oStatisticHeader.Name.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
            oBuffer.AddRange(BitConverter.GetBytes(oStatisticHeader.ValueHeaders.Count));
            foreach (var oValueHeader in oStatisticHeader.ValueHeaders)
            {
                var oItemBuffer = new List<Byte>();
                var statisticType = Sector.StatisticTypes.Empty;
                switch (oValueHeader.StatisticType)
                {
                    // No member of Sector.StatisticTypes carries Utf8Fix as its extended value, so
                    // Utf8Fix columns are written with the String code. The data writer below
                    // stores their values in the same string form.
                    case RalleRex.Data.StatisticTypes.Utf8Fix:
                        statisticType = Sector.StatisticTypes.String;
                        break;
                    default:
                        statisticType = (Sector.StatisticTypes)new EnumExtension(typeof(Sector.StatisticTypes)).FromExtendedValue((Byte)oValueHeader.StatisticType);
                        break;
                }

                oItemBuffer.Add((Byte)statisticType);
                oItemBuffer.AddRange(BitConverter.GetBytes(oValueHeader.Factor));
                oItemBuffer.AddRange(oValueHeader.Title.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
                oItemBuffer.AddRange(oValueHeader.Unit.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));

                var nItemSize = oItemBuffer.Count + Marshal.SizeOf(typeof(Int32));
                oItemBuffer.InsertRange(0, BitConverter.GetBytes(nItemSize));

                oBuffer.AddRange(oItemBuffer.ToArray());
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Writes all rows: for each entry, each value's bytes in column order, with no row count.
        /// How the bytes split into values depends on the column types in the header.
        /// </summary>
        internal static Sector CreateContentSector(Statistic oStatistic, SectorOption oOptions)
        {
            var oBuffer = new List<Byte>();
            var oSector = new Sector(Sector.Types.StatisticData, oOptions);

            foreach (var oStatisticEntry in oStatistic.Entrys)
            {
                foreach (var oStatisticData in oStatisticEntry.Values)
                {
                    switch (oStatisticData.Header.StatisticType)
                    {
                        case RalleRex.Data.StatisticTypes.Array:
                        case RalleRex.Data.StatisticTypes.Utf8:
                            // Array and Utf8 values get a UInt16 length prefix, which holds the
                            // length modulo 65536: a 70000-byte value gets the prefix 4464, and
                            // all 70000 bytes follow it.
                            oBuffer.AddRange(BitConverter.GetBytes((UInt16)oStatisticData.RowData.Length));
                            oBuffer.AddRange(oStatisticData.RowData);
                            break;

                        case RalleRex.Data.StatisticTypes.Utf8Fix:
                            // The fixed-length bytes are decoded with the flag false and
                            // re-encoded with the flag true, the same encoding used for other
                            // string fields in this class.
                            var sValue = oStatisticData.RowData.ToUtf8String(false);
                            oBuffer.AddRange(sValue.ToUtf8ByteArray(true /*Ziel hat das Nullbyte*/));
                            break;

                        default:
                            oBuffer.AddRange(oStatisticData.RowData);
                            break;
                    }
                }
            }

            oSector.Content = oBuffer.ToArray();
            return oSector;
        }

        /// <summary>
        /// Statistic logical sector: the header sector first, then the data sector.
        /// </summary>
        internal static Sector CreateLogicalSector(Statistic oStatistic, SectorOption oOptions)
        {
            return new Sector(Sector.Types.Statistic, oOptions)
            {
                Childs =
                {
                    CreateContentSector(oStatistic.Header, oOptions),
                    CreateContentSector(oStatistic, oOptions)
                }
            };
        }
        #endregion

        /// <summary>
        /// Type codes stored in ValueInfos records. EnumExtendedValue pairs each code with a
        /// Property.DataTypes value, which drives the conversion in both directions; Bool, DateTime
        /// and TimeSpan all carry 255.
        /// </summary>
        public enum DataTypes : byte
        {
            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.None)]
            [EnumDescription("Die Daten enthalten keine Werte")]
            Empty = 0x00,

            [EnumExtendedValue(255)]
            [EnumDescription("Eine Schaltvariable im engeren Sinne, welche die Zustände true oder false annehmen kann.")]
            Bool = 0x01,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Char)]
            [EnumDescription("Eine 1Byte breite Variable welche ein ASCII-Zeichen representiert.")]
            Char = 0x02,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Int8)]
            [EnumDescription("Eine 1Byte breite, vorzeichenbehaftete Variable.")]
            Int8 = 0x03,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Int16)]
            [EnumDescription("Eine 2Byte breite, vorzeichenbehaftete Variable.")]
            Int16 = 0x04,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Int32)]
            [EnumDescription("Eine 4Byte breite, vorzeichenbehaftete Variable.")]
            Int32 = 0x05,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Int64)]
            [EnumDescription("Eine 8Byte breite, vorzeichenbehaftete Variable.")]
            Int64 = 0x06,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.UInt8)]
            [EnumDescription("Eine 1Byte breite, vorzeichenlose Variable.")]
            UInt8 = 0x07,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.UInt16)]
            [EnumDescription("Eine 2Byte breite, vorzeichenlose Variable.")]
            UInt16 = 0x08,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.UInt32)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable.")]
            UInt32 = 0x09,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.UInt64)]
            [EnumDescription("Eine 8Byte breite, vorzeichenlose Variable.")]
            UInt64 = 0x0A,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Utf8)]
            [EnumDescription("Eine Folge von UTF8-Zeichen. Vorangestellt wird ein 16Bit Wert welcher die Länge des Speichers in Byte enthält.")]
            String = 0x0B,

            [EnumExtendedValue(255)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable, welche die Anzahl in Sekunden, seit dem 01.01.2000 00:00:00, enthält.")]
            DateTime = 0x0C,

            [EnumExtendedValue(255)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable, welche eine Zeitspanne enthält. Die Zeitspanne ist als Anzahl in Millisekunden abgelegt.")]
            TimeSpan = 0x0D,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.Version)]
            [EnumDescription("Eine 16Byte breiter Speicherbereich, welcher sich aufteilt in: Produktname[8Char], Majorversion[1UInt8], Minorversion[1UInt8], Release[1UInt16], Erweiterung[4Char]")]
            Version = 0x0E,

            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.GpsPoint)]
            [EnumDescription("GPS-Position aus Latitude und Longitude (ggmm,mmmmm) zur Positionsbestimmung auf den Erdkugel.")]
            GpsPosition = 0x0F,

            /// <summary>
            /// Default is an alias of Empty, with the same byte 0x00 and the same extended value.
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Property.DataTypes.None)]
            [EnumDescription("")]
            Default = 0x00,
        }
        /// <summary>
        /// Column type codes in statistic headers. Char and TimeSpan carry 255, and Utf8Fix has no
        /// code of its own; the header writer maps it to String.
        /// </summary>
        public enum StatisticTypes : byte
        {
            [EnumExtendedValue(RalleRex.Data.StatisticTypes.None)]
            [EnumDescription("Die Daten enthalten keine Werte")]
            Empty = 0x00,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.BitField)]
            [EnumDescription("Eine Schaltvariable im engeren Sinne, welche die Zustände true oder false annehmen kann.")]
            Bool = 0x01,

            [EnumExtendedValue(255)]
            [EnumDescription("Eine 1Byte breite Variable welche ein ASCII-Zeichen representiert.")]
            Char = 0x02,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Int8)]
            [EnumDescription("Eine 1Byte breite, vorzeichenbehaftete Variable.")]
            Int8 = 0x03,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Int16)]
            [EnumDescription("Eine 2Byte breite, vorzeichenbehaftete Variable.")]
            Int16 = 0x04,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Int32)]
            [EnumDescription("Eine 4Byte breite, vorzeichenbehaftete Variable.")]
            Int32 = 0x05,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Int64)]
            [EnumDescription("Eine 8Byte breite, vorzeichenbehaftete Variable.")]
            Int64 = 0x06,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.UInt8)]
            [EnumDescription("Eine 1Byte breite, vorzeichenlose Variable.")]
            UInt8 = 0x07,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.UInt16)]
            [EnumDescription("Eine 2Byte breite, vorzeichenlose Variable.")]
            UInt16 = 0x08,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.UInt32)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable.")]
            UInt32 = 0x09,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.UInt64)]
            [EnumDescription("Eine 8Byte breite, vorzeichenlose Variable.")]
            UInt64 = 0x0A,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Utf8)]
            [EnumDescription("Eine Folge von UTF8-Zeichen welche mit einer 0x00 beendet ist.")]
            String = 0x0B,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.TimeStamp)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable, welche die Anzahl in Sekunden, seit dem 01.01.2000 00:00:00, enthält.")]
            DateTime = 0x0C,

            [EnumExtendedValue(255)]
            [EnumDescription("Eine 4Byte breite, vorzeichenlose Variable, welche eine Zeitspanne enthält. Die Zeitspanne ist als Anzahl in Millisekunden abgelegt.")]
            TimeSpan = 0x0D,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Version)]
            [EnumDescription("Eine 16Byte breiter Speicherbereich, welcher sich aufteilt in: Produktname[8Char], Majorversion[1UInt8], Minorversion[1UInt8], Release[1UInt16], Erweiterung[4Char]")]
            Version = 0x0E,

            [EnumExtendedValue(RalleRex.Data.StatisticTypes.GpsPosition)]
            [EnumDescription("GPS-Position aus Latitude und Longitude (ggmm,mmmmm) zur Positionsbestimmung auf den Erdkugel.")]
            GpsPosition = 0x0F,

            /// <summary>
            /// Default shares Empty's byte 0x00 but carries Undefined instead of None, so whichever
            /// of the two members a lookup returns, the stored byte is 0.
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.StatisticTypes.Undefined)]
            [EnumDescription("")]
            Default = 0x00,
        }
        /// <summary>
        /// Type codes for signal data sectors. Each maps to the RalleRex.Data.SignalTypes member of
        /// the same name, and both signal data writers translate through this enum.
        /// </summary>
        public enum SignalTypes : byte
        {
            [EnumExtendedValue(RalleRex.Data.SignalTypes.Empty)]
            [EnumDescription("Die Daten enthalten keine Werte")]
            Empty = 0x00,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.Bit)]
            [EnumDescription("Die Daten werden Bitweise interpretiert und können aus mehreren Bits bestehen. Dabei werden die Bits von links nach rechts (von 7 nach 0) abgearbeitet. Die Ausrichtung der Daten ist bitgenau.")]
            Bit = 0x01,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.Bool)]
            [EnumDescription("Die Daten werden Bitweise interpretiert und sind genau 1 Bit groß. Die Bits werden von rechts nach links (von 0 nach 7) abgearbeitet.")]
            Bool = 0x02,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.Unsigned)]
            [EnumDescription("Die Daten sind Vorzeichenlos und bestehen aus einem Vielfachen von 1 Byte.")]
            Unsigned = 0x03,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.Signed)]
            [EnumDescription("Die Daten bestehen aus einem Vielfachen von 1 Byte, wobei das hochwertigste Bit das Vorzeichen angibt.")]
            Signed = 0x04,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.ASCII)]
            [EnumDescription("Die Daten enthalten Texte im ASCII-Format.")]
            ASCII = 0x05,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.UTF8)]
            [EnumDescription("Die Daten enthalten Texte im UTF8-Format. Vorangestellt wird ein 16Bit Wert welcher die Länge des Speichers in Byte enthält.")]
            UTF8 = 0x06,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.GpsPoint)]
            [EnumDescription("GPS-Position aus Latitude und Longitude (ggmm,mmmmm) zur Positionsbestimmung auf den Erdkugel.")]
            GpsPoint = 0x07,

            [EnumExtendedValue(RalleRex.Data.SignalTypes.TimeStamp)]
            [EnumDescription("")]
            TimeStamp = 0x08,
        }
    }
}
