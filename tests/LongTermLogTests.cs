/*
 * Builds a raw long-term log byte by byte as a device sends it, parses it, writes it through
 * LtlWriter and reads the file back with LtlReader. A carrier that answers log-info requests
 * itself checks that a device lists its logs until an error answer. A read of an empty log checks
 * that the failure is reported through OnDeviceError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleRex;
using RalleRex.Carrier;
using RalleRex.Data;
using RalleRex.IO;
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Frame;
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
            var oRecords = new List<byte>();
            // Record one holds one data set with 30, record two holds two with 50 and 55. Each
            // record starts with its sync number and time, then ten times the time and 32 zero
            // bytes.
            foreach (var oRecord in new[] { new { Time = 1000u, Values = new ushort[] { 30 } }, new { Time = 2000u, Values = new ushort[] { 50, 55 } } })
            {
                oRecords.AddRange(BitConverter.GetBytes(LtlRecord.SyncNumber));
                oRecords.AddRange(BitConverter.GetBytes(oRecord.Time));
                oRecords.AddRange(BitConverter.GetBytes(oRecord.Time * 10));
                oRecords.AddRange(new byte[32]);
                foreach (ushort wValue in oRecord.Values)
                {
                    // Each data set is its sync number, a 16-bit 1 and the 2-byte value.
                    oRecords.AddRange(BitConverter.GetBytes(LtlDataSet.SyncNumber));
                    oRecords.AddRange(BitConverter.GetBytes((ushort)1));
                    oRecords.AddRange(BitConverter.GetBytes(wValue));
                }
            }
            var oRaw = new List<byte>(new ZALLELOR.Version("PSTUDSAT 1.0.0 LTLG").ToArray());
            // The header carries the byte length of all records, so the records are built first.
            oRaw.AddRange(BitConverter.GetBytes((uint)oRecords.Count));
            oRaw.AddRange(BitConverter.GetBytes(0u));
            oRaw.AddRange(BitConverter.GetBytes((ushort)10));
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));
            oRaw.AddRange(BitConverter.GetBytes((ushort)0x0110));    // signal id
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));         // SI factor
            oRaw.AddRange(BitConverter.GetBytes((ushort)1));         // SI divisor
            oRaw.AddRange(new byte[] { 1, 2, 1, 0 });                // unsigned, 2 bytes, 1 axis, unit
            // Each name is padded with zero characters to 16 bytes; casting each char to a byte
            // keeps these ASCII texts intact.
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

            // LtlWriter takes a device as well as the log; this one is a file device built from
            // DeviceTests' config.
            var oDevice = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            string szFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ltl");
            using (var oStream = File.Create(szFile))
                new LtlWriter(oStream).Write(oDevice, oLog);

            LongTermLog oRead;
            using (var oReader = new LtlReader(szFile))
                oRead = oReader.ReadLongTermLog();
            Assert.Equal("Tacho", oRead.Signals[0].SensorName);
            Assert.Equal(new[] { 1, 2 }, oRead.Records.Select(r => r.DataSets.Count));
            // Record two's time, 2000, comes back as a time stamp 2000 seconds after the reference
            // date.
            Assert.Equal(new DateTime(2000, 1, 1).AddSeconds(2000), oRead.Records[1].RunTimeStamp);
            // Record two's second data set holds 55, compared in BitConverter's byte order.
            Assert.Equal(BitConverter.GetBytes((ushort)55), oRead.Records[1].DataSets[1].Data);
        }

        /// <summary>A file device that holds two long-term logs: it answers their infos itself.</summary>
        class TwoLogsCarrier : ICarrier
        {
            /// <summary>
            /// Every request other than a log-info request goes on to this file carrier.
            /// </summary>
            readonly FileCarrier mFile;
            /// <summary>
            /// Answers made up here wait in this queue and are handed out before anything the file
            /// carrier has.
            /// </summary>
            readonly Queue<byte[]> mAnswers = new Queue<byte[]>();

            public TwoLogsCarrier(string szFile) { mFile = new FileCarrier(szFile); }

            public bool WriteCommand(byte[] aCommand)
            {
                // The frame is unpacked with a CCITT CRC to get the bare request.
                byte[] aRequest = DleStxOpt.ExtractMsg(aCommand, CrcTypes.CCITT);
                // A log-info request is 3 bytes: 0x49, then a 16-bit log index.
                if (aRequest.Length != 3 || aRequest[0] != 0x49) // MEMGetLTLogInfo
                    return mFile.WriteCommand(aCommand);
                // Logs 0 and 1 answer their info; index 2 is past the end (error EndOfElements).
                byte[] aAnswer = BitConverter.ToUInt16(aRequest, 1) < 2 ? new byte[] { 0xC9 }
                    : new byte[] { 0x8F }.AddArray(BitConverter.GetBytes(1u)).AddArray(BitConverter.GetBytes(uint.MaxValue)).AddArray("end".ToUtf8ByteArray(true));
                // Index 0 and 1 get the single byte 0xC9, and higher indexes get 0x8F, 1,
                // uint.MaxValue and the text "end". The answer is framed as a device would send
                // it, and the lock keeps a write and a read on different threads from using the
                // queue at once.
                lock (mAnswers)
                    mAnswers.Enqueue(DleStxOpt.MakeFrame(aAnswer, RleTypes.None, CryptTypes.None, CrcTypes.CCITT));
                return true;
            }

            public byte[] ReadCommand()
            {
                // Queued answers come before the file carrier's, so a log-info request gets the
                // frame queued for it.
                lock (mAnswers)
                    return mAnswers.Count > 0 ? mAnswers.Dequeue() : mFile.ReadCommand();
            }

            public bool Equally(ICarrier iCarrier) => ReferenceEquals(iCarrier, this);
            public bool IsOpen => mFile.IsOpen;
            public bool Open() => mFile.Open();
            public void Close() => mFile.Close();
            public void WriteFromStreamRun(Stream oStream, bool bRewindFile, bool bStreamAutoClose) => mFile.WriteFromStreamRun(oStream, bRewindFile, bStreamAutoClose);
            public void WriteFromStreamEnd() => mFile.WriteFromStreamEnd();
            public void ReadToStreamRun(Stream oStream, bool bCancelByIdle, bool bStreamAutoClose) => mFile.ReadToStreamRun(oStream, bCancelByIdle, bStreamAutoClose);
            public void ReadToStreamEnd() => mFile.ReadToStreamEnd();
        }

        [Fact]
        public void ADeviceListsEachOfItsLongTermLogs()
        {
            var oDevice = new UdsDevice(new TwoLogsCarrier(DeviceTests.WriteConfig(DeviceTests.MakeConfig())));
            Assert.True(oDevice.Open());
            // Two infos come back, so the error answer for index 2 ends the list without adding an
            // entry.
            Assert.Equal(new ushort[] { 0, 1 }, oDevice.ReadLongTermLogInfos().Select(l => l.RequestIndex));
        }

        [Fact]
        public void AnEmptyLongTermLogReadEndsInItsError()
        {
            var oDevice = new UdsDevice(DeviceTests.WriteConfig(DeviceTests.MakeConfig()));
            var oErrors = new List<string>();
            oDevice.OnDeviceError += (d, e) => oErrors.Add(e.Message);
            // A new LongTermLog holds no data, so the read returns false and its reason arrives
            // through the event rather than as an exception.
            Assert.False(oDevice.ReadLongTermLogData(new LongTermLog()));
            Assert.Contains("The long-term log could not be read: no data.", oErrors);
        }
    }
}
