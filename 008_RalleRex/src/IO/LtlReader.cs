/*
 * Decodes a long-term log file in one pass: SectorRead walks all sectors and caches what the
 * data-mask, global and log-data sectors convert to, and each Read method triggers that pass on
 * first use while its field is still null.
 */
using System.IO;
using RalleRex.Data;
using RalleRex.Strings;

namespace RalleRex.IO
{
    /// <summary>
    /// 장기로그 리더
    /// </summary>
    public sealed class LtlReader : SectorReader
    {
        /// <summary>
        /// Filled only by SectorRead; when a sector type occurs more than once, the last one read
        /// wins.
        /// </summary>
        private ValueInfos mValueInfos;
        private StringGroups mStringInfos;
        private LongTermLog mLongTermLog;

        public LtlReader(byte[] aData) : base(new MemoryStream(aData)) { }
        public LtlReader(Stream oStream) : base(oStream) { }
        public LtlReader(string szFileName) : base(new FileStream(szFileName, FileMode.Open)) { }

        private void SectorRead()
        {
            if (FileVersion.IsInRange(LongTermLog.MinVersion, LongTermLog.MaxVersion))
            {
                try
                {
                    Sector oSector;
                    while ((oSector = ReadSector()) != null)
                    {
                        switch (oSector.Header.SectorType)
                        {
                            // Sectors of any type not listed here are read but never converted.
                            case Sector.Types.DataSectorMask:
                                mValueInfos = oSector.ContentToValueInfos();
                                break;
                            case Sector.Types.Global:
                                mStringInfos = oSector.LogicalToStringGroups();
                                break;
                            case Sector.Types.LTLData:
                                mLongTermLog = oSector.ContentToLongTermLog();
                                break;
                        }
                    }
                    // A normal end of sectors returns here; an EndOfStreamException instead
                    // reaches the throw below, so a truncated file is reported like an unsupported
                    // version.
                    return;
                }
                catch (EndOfStreamException) { }
            }
            throw new InvalidDataException(string.Format(IOError.LtlFileVersion, FileVersion));
        }

        public ValueInfos ReadValueInfos()
        {
            // Null means either not yet read or the sector was absent, and both cases run
            // SectorRead again.
            if (mValueInfos == null) SectorRead();
            return mValueInfos;
        }

        public StringGroups ReadStringInfos()
        {
            if (mStringInfos == null) SectorRead();
            return mStringInfos;
        }

        public LongTermLog ReadLongTermLog()
        {
            if (mLongTermLog == null) SectorRead();
            return mLongTermLog;
        }
    }
}
