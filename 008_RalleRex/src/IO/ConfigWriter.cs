/*
 * Serializes configuration settings into a sector stream, writing each setting as one logical
 * sector through the base SectorWriter. A device is first turned into a setting tree with
 * Setting.ListToTree, and a list is walked setting by setting. Overloads without options fall back
 * to SectorOption.DefaultInternal. The version marker is written only while the stream is still at
 * position 0, so a fresh stream gets one header and a stream already past its start is appended to
 * without one.
 */
using System;
using RalleRex.Data;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.Extensions;
using RalleRex;
using System.IO;
using ZALLELOR;

namespace RalleRex.IO
{
    public sealed class ConfigWriter : SectorWriter
    {
        public ConfigWriter(Stream oStream)
            : base(oStream)
        {

        }

        public void Write(UdsDevice oDevice)
        {
            this.Write(oDevice, SectorOption.DefaultInternal);
        }

        public void Write(UdsDevice oDevice, SectorOption oOptions)
        {
            this.Write(oDevice, oOptions.ZipType, oOptions.CrcType, oOptions.CryptType);
        }

        public void Write(UdsDevice oDevice, SectorZips eZipType, SectorCrcs eCrcType, SectorCrypts eCryptType)
        {
            this.Write(Data.Setting.ListToTree(oDevice.Settings), eZipType, eCrcType, eCryptType);
        }

        public void Write(RalleRex.Data.SettingList oSettingList)
        {
            this.Write(oSettingList, SectorOption.DefaultInternal);
        }

        public void Write(RalleRex.Data.SettingList oSettingList, SectorOption oOptions)
        {
            this.Write(oSettingList, oOptions.ZipType, oOptions.CrcType, oOptions.CryptType);
        }

        public void Write(RalleRex.Data.SettingList oSettingList, SectorZips eZipType, SectorCrcs eCrcType, SectorCrypts eCryptType)
        {
            // An empty list still gets the version marker on a fresh stream; the per-setting calls
            // below then see a nonzero position and skip it.
            if (this.BaseStream.Position == 0)
            {
                ZALLELOR.Version oVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 CFG");

                base.BaseStream.Write(oVersion.Binary, 0, oVersion.Binary.Length);
            }

            foreach (RalleRex.Data.Setting tSetting in oSettingList)
            {
                this.Write(tSetting, eZipType, eCrcType, eCryptType);
            }
        }

        public void Write(RalleRex.Data.Setting oSetting)
        {
            Write(oSetting, SectorOption.DefaultInternal);
        }

        public void Write(RalleRex.Data.Setting oSetting, SectorZips eZipType, SectorCrcs eCrcType, SectorCrypts eCryptType)
        {
            Write(oSetting, new SectorOption() { ZipType = eZipType, CrcType = eCrcType, CryptType = eCryptType });
        }

        public void Write(RalleRex.Data.Setting oSetting, SectorOption oOptions)
        {
            // Checked here as well so that a single setting written directly to a fresh stream
            // also starts with the marker.
            if (this.BaseStream.Position == 0)
            {
                ZALLELOR.Version oVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 CFG");

                base.BaseStream.Write(oVersion.Binary, 0, oVersion.Binary.Length);
            }


            base.WriteSector(Sector.CreateLogicalSector(oSetting, oOptions));
        }
    }
}
