/*
 * Checks that AppData reads its developer flag from the current user's registry config key and its
 * device status from a device built from a test configuration. A status property holding only the
 * config-written flag is added to that configuration before the device is built. The status
 * getters and the setup-complete setter are then read against it, while every licensed capability
 * stays false. The registry value outlives the test, so the test writes it itself and sets it back
 * to 0 at the end.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using RalleRex;
using RalleRex.Data;
using TORREROSetup.DAT;
using TORREROSetup.Properties;
using Xunit;

namespace Tests
{
    /// <summary>The setup wizard's data behind its window.</summary>
    public class SetupWizardTests
    {
        [Fact]
        public void AppDataReadsTheDeviceStatusAndGrantsNoLicensedStepWithoutAKey()
        {
            using (var oKey = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig))
                oKey.SetValue("IsDeveloper", 1, RegistryValueKind.DWord);
            var oData = new AppData();
            Assert.True(oData.IsDeveloper);

            // The device keeps its status flags in a property of a fixed handle.
            Setting oRoot = DeviceTests.MakeConfig();
            var oStatus = new Property { Handle = 0xFE010001, Title = "Status", DataType = Property.DataTypes.UInt32, EditType = Property.EditTypes.TextBlock };
            oStatus.SetValueFromByteArray(BitConverter.GetBytes((uint)UdsDevice.StatusFlages.ConfigWritten));
            // The property goes into the configuration's only subfolder; Single() throws if
            // MakeConfig yields more or fewer than one.
            oRoot.SubFolder.Single().Properties.Add(oStatus);
            oData.Device = new UdsDevice(DeviceTests.WriteConfig(oRoot));

            Assert.True(oData.IsDeviceValid);
            Assert.True(oData.IsConfigWritten);
            Assert.False(oData.IsSetupComplete);
            oData.IsSetupComplete = true;
            Assert.True(oData.IsSetupComplete);
            Assert.True(oData.IsConfigWritten);

            Assert.False(oData.CanFWUpdate);
            Assert.False(oData.CanSetupRun);
            Assert.False(oData.CanSetupSave);
            Assert.False(oData.CanConfigWrite);
            Assert.False(oData.HasSwitzerlandDongle);

            using (var oKey = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig))
                oKey.SetValue("IsDeveloper", 0, RegistryValueKind.DWord);
            Assert.False(new AppData().IsDeveloper);
        }
    }
}
