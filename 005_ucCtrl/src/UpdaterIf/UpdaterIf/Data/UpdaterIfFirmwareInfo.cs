/*
 * Holds firmware description blocks and reads them from binary data. A block starts with a Header
 * whose magic is FINF and whose version is 1.0.0 or 2.0.0. A UInt32 flag word follows, then a
 * version, a Y2K timestamp, and the text fields. Version 1 carries five strings and has no device;
 * version 2 carries six, starting with the device. Strings are either UInt16-length-prefixed
 * (ReadFirmwareInfo) or zero-terminated (ReadFirmwareDataZeroTermStrings).
 */
using System;
using System.Collections.Generic;
using System.IO;
using SEE;
using SEE.Extensions;
using ucCtrl.control;
using ucCtrl.control.Internal;
using ucCtrl.UpdaterIf.Data;

namespace ucCtrl.UpdaterIf.UpdaterIf.Data
{
    public class FirmwareInfo
    {
        public Header Header { get; }
        public FirmwareType Type { get; }
        public bool IsDebug { get; }
        public VersionExt FwVersion { get; }
        public DateTime BuildTime { get; }
        public string Device { get; }
        public string Name { get; }
        public string Comment { get; }
        public string Builder { get; }
        public string BuildID { get; }
        public string Extra { get; }

        public IBrand GetBrand() => new Brand(Name);

        public IBrand GetDeviceBrand() => new Brand(Device);

        #region Constructors

        internal FirmwareInfo(Header header, FirmwareType type, bool isDebug, VersionExt version, DateTime buildTime, string device,
                              string name, string comment, string builder, string buildID, string extra)
        {
            Header = header;
            Type = type;
            IsDebug = isDebug;
            FwVersion = version;
            BuildTime = buildTime;
            // Version 1 blocks pass a null device, so their Device, and the device brand built
            // from it, is always "undef".
            Device = device ?? "undef";
            Name = name;
            Comment = comment;
            Builder = builder;
            BuildID = buildID;
            Extra = extra;
        }

        #endregion
    }
    public static class FirmwareInfoFactory
    {
        /// <summary>
        /// The two accepted headers differ only in their version, which picks the field layout
        /// below.
        /// </summary>
        public static readonly Header Version1 = new Header(MagicNumber.FromString("FINF"), new SEE.Version(1, 0, 0));
        public static readonly Header Version2 = new Header(MagicNumber.FromString("FINF"), new SEE.Version(2, 0, 0));
        /// <summary>
        /// The low byte of the flag word is the firmware type and bit 8 is the debug flag. Example:
        /// 0x00000101 reads as Application with debug set.
        /// </summary>
        public const uint FlagIsDebug = 0x0100;

        #region Stream functions
        /// <summary>
        /// Reads a block with UInt16-length-prefixed strings; unlike the zero-terminated reader, an
        /// unknown header version throws instead of returning null.
        /// </summary>
        public static FirmwareInfo ReadFirmwareInfo(this BinaryReader reader)
        {
            Header header = HeaderExtension.ReadHeader(reader);
            if (header == default(Header))
            {
                return default(FirmwareInfo);
            }
            else if (header.Equals(Version1))
            {
                var idx = reader.ReadUInt32();
                // The byte is cast without checking, so values other than 0–3 become FirmwareType
                // values with no name.
                var type = (FirmwareType)(byte)(idx & 0xFF);
                var debug = (idx & FlagIsDebug) == FlagIsDebug;
                var version = reader.ReadVersionExt();
                DateTime ts = SEE.Y2KTimeTools.ReadFromY2KTimestamp(reader).Value;
                // C# evaluates arguments left to right, so the five strings are consumed in stream
                // order as name, comment, builder, build ID and extra.
                return new FirmwareInfo(header, type, debug, version, ts, null,
                                        reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16),
                                        reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16));
            }
            else if (header.Equals(Version2))
            {
                var idx = reader.ReadUInt32();
                var type = (FirmwareType)(byte)(idx & 0xFF);
                var debug = (idx & FlagIsDebug) == FlagIsDebug;
                var version = reader.ReadVersionExt();
                DateTime ts = SEE.Y2KTimeTools.ReadFromY2KTimestamp(reader).Value;
                // Six strings this time, the first being the device, again read in argument order.
                return new FirmwareInfo(header, type, debug, version, ts,
                    reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16),
                                        reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16), reader.ReadLenString(LenStringConverter.LenUInt16));

            }
            throw new IOException("Firmware Info Version not supported");
        }

        /// <summary>
        /// Same field layout as ReadFirmwareInfo but with zero-terminated strings. A missing header
        /// and an unknown version both return null here, which the image factories treat as "not an
        /// image".
        /// </summary>
        public static FirmwareInfo ReadFirmwareDataZeroTermStrings(this BinaryReader reader)
        {
            Header header = HeaderExtension.ReadHeader(reader);
            if (header == default(Header))
            {
                return default(FirmwareInfo);
            }
            else if (header.Equals(Version1))
            {
                var idx = reader.ReadUInt32();
                var type = (FirmwareType)(byte)(idx & 0xFF);
                var debug = (idx & FlagIsDebug) == FlagIsDebug;
                var version = reader.ReadVersionExt();
                DateTime ts = SEE.Y2KTimeTools.ReadFromY2KTimestamp(reader).Value;
                return new FirmwareInfo(header, type, debug, version, ts, null,
                                        reader.ReadZeroTermString(null), reader.ReadZeroTermString(null), reader.ReadZeroTermString(null),
                                        reader.ReadZeroTermString(null), reader.ReadZeroTermString(null));
            }
            else if (header.Equals(Version2))
            {
                var idx = reader.ReadUInt32();
                var type = (FirmwareType)(byte)(idx & 0xFF);
                var debug = (idx & FlagIsDebug) == FlagIsDebug;
                var version = reader.ReadVersionExt();
                DateTime ts = SEE.Y2KTimeTools.ReadFromY2KTimestamp(reader).Value;
                return new FirmwareInfo(header, type, debug, version, ts,
                                        reader.ReadZeroTermString(null), reader.ReadZeroTermString(null), reader.ReadZeroTermString(null), reader.ReadZeroTermString(null),
                                        reader.ReadZeroTermString(null), reader.ReadZeroTermString(null));

            }
            return default(FirmwareInfo);
        }
        #endregion

        #region Memory functions
        /// <summary>
        /// Parses a firmware info block held in memory, as extracted by UpdaterIfImageFactory from
        /// ImageInfoOffset and ImageInfoLen.
        /// </summary>
        public static FirmwareInfo FirmwareDataParse(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var reader = new BinaryReader(stream))
            {
                return reader.ReadFirmwareDataZeroTermStrings();
            }
        }

        /// <summary>
        /// Reads index-and-block pairs until ReadByteMaybe returns null, and collects them eagerly
        /// into a list. Each block is read with the length-prefixed reader, so an unknown version
        /// throws. A block whose header reads as default is stored as null.
        /// </summary>
        public static IEnumerable<Tuple<uint, FirmwareInfo>> ReadFirmwareInfos(this BinaryReader reader)
        {
            List<Tuple<uint, FirmwareInfo>> infos = new List<Tuple<uint, FirmwareInfo>>();
            while (true)
            {
                var idx = reader.ReadByteMaybe();
                if (idx == null)
                {
                    break;
                }
                var info = reader.ReadFirmwareInfo();
                // The index is one byte widened to uint; duplicate indices are kept in the order
                // read.
                infos.Add(new Tuple<uint, FirmwareInfo>(idx.Value, info));
            }
            return infos;
        }

        /// <summary>
        /// Plain static form of ReadFirmwareInfos, with the same stopping rule and exceptions.
        /// </summary>
        public static IEnumerable<Tuple<uint, FirmwareInfo>> ParseFirmwareInfos(BinaryReader reader) => reader.ReadFirmwareInfos();
        #endregion
    }

}
