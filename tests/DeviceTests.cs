using System;
using System.IO;
using System.Linq;
using RalleRex;
using RalleRex.Data;
using RalleRex.Data.Setup;
using RalleRex.IO;
using ZALLELOR.Extensions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A device emulated from a file (FileCarrier) with the program's own writers, as both
    /// programs open one.
    /// </summary>
    public class DeviceTests
    {
        internal static Setting MakeConfig()
        {
            var oRoot = new Setting { IsRoot = true, Handle = 1, Title = "Gerät" };
            var oFolder = new Setting { Handle = 2, Title = "Fahrzeug", Parent = oRoot };
            oRoot.SubFolder.Add(oFolder);
            var oMileage = new Property { Handle = 0x100, Title = "Kilometerstand", Unit = "km", DataType = Property.DataTypes.UInt32, EditType = Property.EditTypes.TextBox, ViewType = Property.ViewTypes.Decimal };
            // The UInt32 value is stored as its 4 bytes, so ReadValue must give 4711u back.
            oMileage.SetValueFromByteArray(BitConverter.GetBytes(4711u));
            var oPlate = new Property { Handle = 0x101, Title = "Kennzeichen", DataType = Property.DataTypes.Utf8, EditType = Property.EditTypes.TextBox, ViewType = Property.ViewTypes.Utf8 };
            // The field holds 16 bytes, so the 8-byte plate fits with room to spare.
            oPlate.MemoryExtension.ValueInfo.Size = 16;
            oPlate.SetValueFromByteArray("M-AB 123".ToUtf8ByteArray(true));
            oFolder.Properties.Add(oMileage);
            oFolder.Properties.Add(oPlate);
            return oRoot;
        }

        internal static string WriteConfig(Setting oRoot, string szExtension = ".cfg")
        {
            // A random name keeps parallel tests apart. The file is left in the temp folder.
            string szFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + szExtension);
            using (var oStream = File.Create(szFile))
                new ConfigWriter(oStream).Write(oRoot);
            return szFile;
        }

        [Fact]
        public void AConfigFileOpensAsADevice()
        {
            var oDevice = new UdsDevice(WriteConfig(MakeConfig()));
            Assert.True(oDevice.IsOpen);
            Setting oRoot = oDevice.ReadSettings();
            Setting oFolder = oRoot.SubFolder.Single();
            Assert.Equal("Fahrzeug", oFolder.Title);
            var oProperties = oDevice.ReadProperties(oFolder);
            Assert.Equal(new[] { "Kilometerstand", "Kennzeichen" }, oProperties.Select(p => p.Title));
            // ReadValue types each value by its DataType: uint for the mileage and string for the
            // plate.
            Assert.Equal(4711u, oDevice.ReadValue(oProperties[0]));
            Assert.Equal("M-AB 123", oDevice.ReadValue(oProperties[1]));

            oProperties[0].Value = 4712u;
            oDevice.WriteValue(oProperties[0]);
            // ReadProperty fetches the property anew, so this checks the stored value, not the
            // edited object.
            Assert.Equal(4712u, oDevice.ReadValue(oDevice.ReadProperty(oProperties[0])));
        }

        [Fact]
        public void AnImportedConfigAndAnEditChangeAClockValue()
        {
            // Builds the test config plus a third, clock-viewed property at handle 0x102 that
            // holds the given seconds.
            Func<uint, Setting> fConfig = nDate =>
            {
                Setting oConfig = MakeConfig();
                var oDate = new Property { Handle = 0x102, Title = "Einbaudatum", DataType = Property.DataTypes.UInt32, EditType = Property.EditTypes.TextBox, ViewType = Property.ViewTypes.Clock };
                oDate.SetValueFromByteArray(BitConverter.GetBytes(nDate));
                oConfig.SubFolder.Single().Properties.Add(oDate);
                return oConfig;
            };
            // The device starts at 700000000. The import must bring in the other file's 762527655.
            var oDevice = new UdsDevice(WriteConfig(fConfig(700000000u)));
            using (var oReader = new ConfigReader(WriteConfig(fConfig(762527655u))))
                Assert.True(oDevice.ImportSettings(oReader.ReadSettingList(), true));
            // Index 2 is the clock property, added after mileage and plate.
            Property oProperty = oDevice.ReadProperties(oDevice.ReadSettings().SubFolder.Single())[2];
            Assert.Equal(762527655u, oDevice.ReadValue(oProperty));

            // The editor hands back the seconds as a uint.
            oProperty.Value = 762595200u;
            // A new value differing from the stored one must be valid and mark the property
            // changed.
            Assert.False(oProperty.IsInvalid);
            Assert.True(oProperty.IsChanged);
        }

        [Fact]
        public void AFileThatTheDeviceDoesNotGiveKeepsItsData()
        {
            var oDevice = new UdsDevice(WriteConfig(MakeConfig()));
            // The config holds no file, so the read fails and the 13 bytes must stay as they were.
            var oFile = new BinFile(new MemoryStream(new byte[13]));
            Assert.False(oDevice.ReadFileData(oFile));
            Assert.Equal(13, oFile.RawData.Length);
        }

        [Fact]
        public void AConfigFileOfAnotherVersionIsRefused()
        {
            string szFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cfg");
            // The file holds only a version record. Opening must fail with a message that names
            // it.
            File.WriteAllBytes(szFile, new ZALLELOR.Version("PSTUDSAT 2.0.0 CFG").ToArray());
            var oException = Assert.Throws<InvalidDataException>(() => new UdsDevice(szFile));
            Assert.Equal("The config file version PSTUDSAT 2.0.0 CFG is not supported.", oException.Message);
        }

        [Fact]
        public void ASetupRoundTripsAndItsPageListsItsProperties()
        {
            var oSetup = new Setup();
            oSetup.Description.RTFBuffer = System.Text.Encoding.ASCII.GetBytes(@"{\rtf1 Einbau}");
            oSetup.Options.CreatorID = 7;
            oSetup.Options.IsStorable = true;
            var oPage = new SetupPage { Handle = 5, Title = "Fahrzeugdaten", Category = SetupPage.Categorys.Install, ShowIndex = 1 };
            oPage.Add(new FreeTextLine("Bitte eintragen"));
            oPage.Add(new PropertyLine(0x100));
            oSetup.Pages.Add(oPage);

            string szFile = WriteConfig(MakeConfig(), ".UdsSetup");
            // Append puts the setup after the config in one file, which is the layout SetupReader
            // and UdsDevice open.
            using (var oStream = new FileStream(szFile, FileMode.Append))
                new SetupWriter(oStream).Write(oSetup);

            Setup oRead;
            using (var oReader = new SetupReader(szFile))
                oRead = oReader.ReadSetup();
            Assert.Equal(oSetup.Description.RTFBuffer, oRead.Description.RTFBuffer);
            Assert.Equal(7, oRead.Options.CreatorID);
            Assert.True(oRead.Options.IsStorable);
            SetupPage oReadPage = oRead.Pages.Single();
            Assert.Equal("Fahrzeugdaten", oReadPage.Title);
            Assert.Equal(2, oReadPage.Count);

            var oDevice = new UdsDevice(szFile);
            // The free text line shows as an entry titled by its text, and PropertyLine 0x100
            // resolves to the mileage property.
            var oProperties = oDevice.GetProperties(oDevice.GetSetup().Pages.Single(), true);
            Assert.Equal(new[] { "Bitte eintragen", "Kilometerstand" }, oProperties.Select(p => p.Title));
            // The value comes from the config part of the file, not from the setup.
            Assert.Equal(4711u, oProperties[1].Value);
        }
    }
}
