/*
 * Tests the reader application's data model without its window. AppData takes the developer flag
 * from a registry key under the current user and enables commands by device state and licence.
 * GroupWrapper stores each record group's visibility in the registry.
 */
using System;
using Microsoft.Win32;
using RalleRex;
using TORREROReader.DAT;
using TORREROReader.Properties;
using Xunit;

namespace Tests
{
    /// <summary>The reader's data behind its window (the registry works under Mono too).</summary>
    public class ReaderTests
    {
        [Fact]
        public void AppDataReadsItsConfigAndGrantsNoLicensedCommandWithoutAKey()
        {
            // The flag is written as a DWORD before AppData is made, and a new AppData is needed
            // to see a changed value.
            using (var oKey = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig))
                oKey.SetValue("IsDeveloper", 1, RegistryValueKind.DWord);
            var oData = new AppData();
            Assert.True(oData.IsDeveloper);
            // With no device open, even a developer cannot erase memory.
            Assert.False(oData.CanEraseMemory);

            oData.Device = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            Assert.True(oData.IsDeviceOpen);
            // Erasing memory and statistics and downgrading records stay false with a device open,
            // because no key grants them; erasing records and the long-term log are granted.
            Assert.False(oData.CanEraseMemory);
            Assert.False(oData.CanEraseStatistics);
            Assert.False(oData.CanRecordsDowngreate);
            Assert.True(oData.CanEraseRecords);
            Assert.True(oData.CanEraseLongTermLog);

            using (var oKey = Registry.CurrentUser.CreateSubKey(AppResources.szRegKeyConfig))
                oKey.SetValue("IsDeveloper", 0, RegistryValueKind.DWord);
            Assert.False(new AppData().IsDeveloper);
        }

        [Fact]
        public void ARecordGroupKeepsItsVisibilityInTheRegistry()
        {
            // A new GUID in the name gives a group that the registry has not stored yet, and such
            // a group is visible by default.
            string szGroup = "Gruppe " + Guid.NewGuid();
            Assert.True(new GroupWrapper(szGroup).IsVisible);
            // Each wrapper reads the registry afresh, so a new instance sees the value that
            // another one stored.
            new GroupWrapper(szGroup).IsVisible = false;
            Assert.False(new GroupWrapper(szGroup).IsVisible);
        }
    }
}
