/*
 * Writes a PRI readout of a device made from the shared test config, with an AddByte CRC on the
 * public sectors and a SumOfDigits CRC plus InvertRotate encryption on the internal ones, then
 * reads the sectors back. It checks the version text, that the extended info sector comes first,
 * and that the config sector decodes to its folder. Flipping one content bit must then make the
 * sector check fail.
 */
using System.IO;
using System.Linq;
using RalleRex;
using RalleRex.IO;
using Xunit;

namespace Tests
{
    public class PriTests
    {
        [Fact]
        public void APriReadoutIsWrittenAndItsSectorsCheckedByTheirCrc()
        {
            var oDevice = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            var oStream = new MemoryStream();
            var oWriter = new PriWriter(oStream)
            {
                OptionPublic = new SectorOption { CrcType = SectorCrcs.AddByte },
                OptionInternal = new SectorOption { CrcType = SectorCrcs.SumOfDigits, CryptType = SectorCrypts.InvertRotate }
            };
            oWriter.Write(oDevice, new PriExtendedInfo { Reviser = "Prüfer", SpeedoMileage = 12345 });
            byte[] aPri = oStream.ToArray();

            var oSectors = new SectorReader(new MemoryStream(aPri)).ReadSectors();
            Assert.Equal("PSTUDSAT 1.0.0 PRI", new ZALLELOR.Version(aPri).ToString());
            Assert.Equal(Sector.Types.PriExtendedInfo, oSectors[0].Header.SectorType);
            var oConfig = oSectors.Single(s => s.Header.SectorType == Sector.Types.Config);
            // The config sector must decode back to settings whose only subfolder is titled
            // "Fahrzeug".
            Assert.Equal("Fahrzeug", oConfig.LogicalToSetting().SubFolder.Single().Title);

            // The first content byte of the info sector is changed: its CRC no longer fits.
            aPri[16 + SectorHeader.Length] ^= 0x01;
            // The offset skips the 16 leading bytes and the first sector's header, so it lands on
            // that sector's first content byte.
            var oException = Assert.Throws<InvalidDataException>(() => new SectorReader(new MemoryStream(aPri)).ReadSectors());
            Assert.StartsWith("The sector check sum", oException.Message);
        }
    }
}
