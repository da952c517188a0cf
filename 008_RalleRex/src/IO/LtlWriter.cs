/*
 * Saves a long-term log to a sector stream together with the device data needed to read it. When
 * the stream is at position 0, it first writes a version marker taken from LongTermLog.MaxVersion.
 * It then writes three sectors in a fixed order: value infos and string groups read from the
 * device as logical sectors, then the log itself as a content sector. Each step runs in its own
 * try block, so one failure does not stop the others. Failures come back as an array, which the
 * two-argument overload turns into an exception.
 */
using System;
using RalleRex.Data;
using System.Collections.Generic;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using RalleRex;
using System.IO;
using ZALLELOR;

namespace RalleRex.IO
{
    public sealed class LtlWriter : SectorWriter
    {
        public LtlWriter(Stream oStream)
            : base(oStream)
        {

        }

        /// <summary>
        /// FileMode.Create replaces any existing file, so the stream starts at position 0 and
        /// receives the version marker.
        /// </summary>
        public LtlWriter(String szFileName)
            : base(new FileStream(szFileName, FileMode.Create))
        {

        }


        /// <summary>
        /// Built anew on every read: GZip compression, AddByte checksum and NibbleXOR encryption.
        /// </summary>
        public static SectorOption DefaultOption
        {
            get
            {
                return new SectorOption() { ZipType = SectorZips.GZip, CrcType = SectorCrcs.AddByte, CryptType = SectorCrypts.NibbleXOR };
            }
        }

        /// <summary>
        /// Failures collected by the option overload are raised here as an exception, so they are
        /// reported through this overload.
        /// </summary>
        public void Write(UdsDevice oDevice, RalleRex.Data.LongTermLog oLongTermLog)
        {
            Exception[] aErrors = this.Write(oDevice, oLongTermLog, DefaultOption);
            if (aErrors.Length > 0)
            {
                throw new System.IO.IOException("Not all sectors of the long term log could be written.", aErrors[0]);
            }
        }

        public void Write(UdsDevice oDevice, RalleRex.Data.LongTermLog oLongTermLog, SectorZips eZipType, SectorCrcs eCrcType, SectorCrypts eCryptType)
        {
            this.Write(oDevice, oLongTermLog, new SectorOption() { ZipType = eZipType, CrcType = eCrcType, CryptType = eCryptType });
        }

        public Exception[] Write(UdsDevice oDevice, RalleRex.Data.LongTermLog oLongTermLog, SectorOption oOptions)
        {
            List<Exception> oErrorList = new List<Exception>();

            if (this.BaseStream.Position == 0)
            {
                ZALLELOR.Version oVersion = RalleRex.Data.LongTermLog.MaxVersion;

                base.BaseStream.Write(oVersion.Binary, 0, oVersion.Binary.Length);
            }

            // Write ValueInfo
            try
            {
                RalleRex.Data.ValueInfos oVi = oDevice.ReadValueInfos(true);
                base.WriteSector(Sector.CreateLogicalSector(oVi, oOptions));
            }
            catch (Exception oX)
            {
                oErrorList.Add(oX);
            }

            // Write GroupInfos
            try
            {
                RalleRex.Data.StringGroups oGroups = oDevice.ReadStringGroups(true);
                base.WriteSector(Sector.CreateLogicalSector(oGroups, oOptions));
            }
            catch (Exception oX)
            {
                oErrorList.Add(oX);
            }

            // Write LongTermLog
            try
            {
                base.WriteSector(Sector.CreateContentSector(oLongTermLog, oOptions));
            }
            catch (Exception oX)
            {
                oErrorList.Add(oX);
            }


            // Empty when all three steps succeeded; otherwise it holds one exception per failed
            // step, in step order.
            return oErrorList.ToArray();
        }
    }
}
