/*
 * Builds a long-term log in the raw byte layout the device sends, parses it, writes it to an .ltl
 * file along with a device made from the shared test config, and reads it back. The read-back
 * checks the signal name, the record sizes, a time stamp and raw data. A second test checks that
 * reading an empty log returns false and reports its text through the device's error event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleRex;
using RalleRex.Data;
using RalleRex.IO;
using ZALLELOR.Extensions;
using Xunit;

namespace Tests
{
    public class LongTermLogTests
    {
        /// <summary>
        /// A long-term log as the device sends it: file header, one 2-byte signal, then two records
        /// of one and two data sets.
        /// </summary>
        static byte[] MakeRawLog()
        {
            // Each record is its sync number, its run time, ten times that value, 32 zero bytes
            // and then its data sets.
            var oRecords = new List<byte>();
            foreach (var oRecord in new[] { new { Time = 1000u, Values = new ushort[] { 30 } }, new { Time = 2000u, Values = new ushort[] { 50, 55 } } })
            {
                oRecords.AddRange(BitConverter.GetBytes(LtlRecord.SyncNumber));
                oRecords.AddRange(BitConverter.GetBytes(oRecord.Time));
                oRecords.AddRange(BitConverter.GetBytes(oRecord.Time * 10));
                oRecords.AddRange(new byte[32]);
                foreach (ushort wValue in oRecord.Values)
                {
                    // Each data set is its own sync number, a ushort 1 and then the value, all in
                    // machine byte order from BitConverter.
                    oRecords.AddRange(BitConverter.GetBytes(LtlDataSet.SyncNumber));
                    oRecords.AddRange(BitConverter.GetBytes((ushort)1));
                    oRecords.AddRange(BitConverter.GetBytes(wValue));
                }
            }
            // The file header is the version text, then the byte length of all records, a zero,
            // the value 10 and the signal count 1, followed by the single signal description.
            var oRaw = new List<byte>(new ZALLELOR.Version("PSTUDSAT 1.0.0 LTLG").ToArray());
            oRaw.AddRange(BitConverter.GetBytes((uint)oRecords.Count));
            oRaw.AddRange(BitConverter.GetBytes(0u));
            oRaw.AddRange(BitConverter.GetBytes((ushort)10));
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));
            oRaw.AddRange(BitConverter.GetBytes((ushort)0x0110));    // signal id
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));         // SI factor
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));         // SI divisor
            oRaw.AddRange(new byte[] { 1, 2, 1, 0 });                // unsigned, 2 bytes, 1 axis, unit
            // The three names are fixed 16-byte fields padded with NUL; the read-back expects the
            // first one as SensorName.
            oRaw.AddRange("Tacho".PadRight(16, '\0').Select(c => (byte)c));
            oRaw.AddRange("Geschwindigkeit".PadRight(16, '\0').Select(c => (byte)c));
            oRaw.AddRange("X".PadRight(16, '\0').Select(c => (byte)c));
            oRaw.AddRange(oRecords);
            return oRaw.ToArray();
        }

        [Fact]
        public void ALongTermLogRoundTripsThroughItsFile()
        {
            var oLog = new LongTermLog(MakeRawLog());
            Assert.Equal(2, oLog.Records.Count);

            var oDevice = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            string szFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ltl");
            using (var oStream = File.Create(szFile))
                new LtlWriter(oStream).Write(oDevice, oLog);

            LongTermLog oRead;
            using (var oReader = new LtlReader(szFile))
                oRead = oReader.ReadLongTermLog();
            Assert.Equal("Tacho", oRead.Signals[0].SensorName);
            Assert.Equal(new[] { 1, 2 }, oRead.Records.Select(r => r.DataSets.Count));
            // Run times count seconds from 2000-01-01, so the second record's 2000 becomes
            // 00:33:20 on that day.
            Assert.Equal(new DateTime(2000, 1, 1).AddSeconds(2000), oRead.Records[1].RunTimeStamp);
            // The second data set of the second record holds 55, and its two raw bytes must come
            // through the file unchanged.
            Assert.Equal(BitConverter.GetBytes((ushort)55), oRead.Records[1].DataSets[1].Data);
        }

        [Fact]
        public void AnEmptyLongTermLogReadEndsInItsError()
        {
            var oDevice = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            var oErrors = new List<string>();
            oDevice.OnDeviceError += (d, e) => oErrors.Add(e.Message);
            // A log with no records makes the read return false and raise OnDeviceError with the
            // message instead of throwing.
            Assert.False(oDevice.ReadLongTermLogData(new LongTermLog()));
            Assert.Contains("The long-term log could not be read: no data.", oErrors);
        }
    }
}
