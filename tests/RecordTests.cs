/*
 * Builds a raw event record byte by byte and checks that Record parses it into signals with
 * titles, time bases and values. The record has a header, fixed and named parts for two signals,
 * and their samples. It also checks that a header checksum that no longer fits throws, and that a
 * malformed signal header is reported through the error callback and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleRex.Data;
using Xunit;
using Record = RalleRex.Data.Record;

namespace Tests
{
    public class RecordTests
    {
        static void Put(byte[] aData, int nPosition, byte[] aValue) { Array.Copy(aValue, 0, aData, nPosition, aValue.Length); }

        /// <summary>
        /// Names are 16-byte fields padded with NUL.
        /// </summary>
        static byte[] Name(string szName) { return szName.PadRight(16, '\0').Select(c => (byte)c).ToArray(); }

        /// <summary>
        /// The fixed signal part is marker 0x10, id, type, size, a zero, nine ushorts (1, 1, 0, the
        /// sampling three times, the base count, 0, the then count) and the data offset: 27 bytes
        /// in all.
        /// </summary>
        static byte[] SignalFix(byte bySignalID, byte byType, byte bySize, ushort wSampling, ushort wBase, ushort wThen, uint nDataOffset)
        {
            var oHeader = new List<byte> { 0x10, bySignalID, byType, bySize, 0 };
            foreach (ushort w in new ushort[] { 1, 1, 0, wSampling, wSampling, wSampling, wBase, 0, wThen })
                oHeader.AddRange(BitConverter.GetBytes(w));
            oHeader.AddRange(BitConverter.GetBytes(nDataOffset));
            return oHeader.ToArray();
        }

        /// <summary>A record with two signals: speed (2 bytes) and ignition (1 byte).</summary>
        internal static byte[] MakeRawRecord()
        {
            // The size adds up as 128 header bytes, two 27-byte fixed parts, two 49-byte name
            // parts (a 0x20 tag and three 16-byte names), then 10 bytes of speed samples and 3 of
            // ignition.
            byte[] aData = new byte[128 + 2 * 27 + 2 * 49 + 10 + 3];
            aData[0] = 1;
            Put(aData, 2, "UDS0042".Select(c => (byte)c).ToArray());
            aData[32] = 2;
            // These header fields point at the fixed parts (128), the name parts (182) and the
            // data (280); the second parts at 155 and 231 follow as 128 + 27 and 182 + 49.
            Put(aData, 34, BitConverter.GetBytes(128u));
            Put(aData, 38, BitConverter.GetBytes(182u));
            Put(aData, 46, BitConverter.GetBytes(280u));
            Put(aData, 54, BitConverter.GetBytes((ushort)1000));   // base clock 1 ms
            Put(aData, 56, BitConverter.GetBytes((ushort)100));    // base record 100 ms before the event
            Put(aData, 120, BitConverter.GetBytes(86400u));        // event 2000-01-02
            // Both header checksums are plain byte sums, bytes 0 to 61 stored at 62 and bytes 64
            // to 125 stored at 126, so they are written after every field they cover.
            Put(aData, 62, BitConverter.GetBytes((ushort)aData.Take(62).Sum(b => b)));
            Put(aData, 126, BitConverter.GetBytes((ushort)aData.Skip(64).Take(62).Sum(b => b)));

            // Speed is sampled every 10 ms, with 3 values before the event and 2 after, and its
            // data starts at offset 0; ignition is sampled every 50 ms with 2 before and 1 after,
            // and its data starts 10 bytes on, right behind speed's 5 × 2 bytes.
            Put(aData, 128, SignalFix(0x10, 0x01, 2, 10, 3, 2, 0));
            Put(aData, 155, SignalFix(0x16, 0x00, 1, 50, 2, 1, 10));
            Put(aData, 182, new byte[] { 0x20 }.Concat(Name("Tacho")).Concat(Name("CAN")).Concat(Name("X")).ToArray());
            Put(aData, 231, new byte[] { 0x20 }.Concat(Name("Zuendung")).Concat(Name("DIn")).Concat(Name("")).ToArray());
            Put(aData, 280, new byte[] { 30, 0, 31, 0, 32, 0, 40, 0, 41, 0, 1, 0, 1 });
            return aData;
        }

        [Fact]
        public void ARawRecordParsesIntoItsSignalsAndValues()
        {
            var oRecord = new Record();
            oRecord.SetFromByteArray(MakeRawRecord());
            oRecord.InterpretRawData(null, null);

            Assert.True(oRecord.IsDataInterpreted);
            Assert.Equal("UDS0042", oRecord.Header.SerialNumber);
            Assert.Equal(2, oRecord.Signals.Count);
            Signal oSpeed = oRecord.Signals[0];
            Assert.Equal(0x10, oSpeed.SignalID);
            // The title joins the three names with spaces; ignition's empty third name adds
            // nothing to its title.
            Assert.Equal("Tacho CAN X", oSpeed.Title);
            DateTime oEvent = new DateTime(2000, 1, 2);
            // The base part starts 100 ms before the event, as the header field says.
            Assert.Equal(oEvent.AddMilliseconds(-100), oSpeed.BaseRecord.RunRecord);
            Assert.Equal(TimeSpan.FromMilliseconds(10), oSpeed.BaseRecord.Sampling);
            Assert.Equal(new[] { 30, 31, 32, 40, 41 }, oSpeed.Select(v => (int)BitConverter.ToUInt16(v.Value, 0)));
            Assert.Equal(oEvent.AddMilliseconds(10), oSpeed.ThenRecord.EndRecord);
            // The last value comes from the after-event part, so each value carries the part it
            // came from.
            Assert.Equal(SignalSources.ThenRecord, oSpeed.Last().Source);

            Signal oIgnition = oRecord.Signals[1];
            Assert.Equal("Zuendung DIn", oIgnition.Title);
            Assert.Equal(new byte[] { 1, 0, 1 }, oIgnition.Select(v => v.Value[0]));
            // Type byte 0x00 with size 1 reads as Bool.
            Assert.Equal(SignalTypes.Bool, oIgnition.First().Type);
        }

        [Fact]
        public void ARecordWithABrokenHeaderOrSignalIsRefused()
        {
            byte[] aData = MakeRawRecord();
            // Byte 40 lies in the summed range 0 to 61, so the stored sum no longer fits and
            // interpretation throws.
            aData[40] ^= 0x01;   // inside the first CRC range
            var oRecord = new Record();
            oRecord.SetFromByteArray(aData);
            Assert.Throws<InvalidDataException>(() => oRecord.InterpretRawData(null, null));

            aData = MakeRawRecord();
            // Fixed parts start with 0x10; with 0x30 instead the parser reports one error and
            // keeps only the first signal.
            aData[155] = 0x30;   // the second signal header has the wrong type
            oRecord.SetFromByteArray(aData);
            var oErrors = new List<string>();
            oRecord.InterpretRawData(null, szError => oErrors.Add(szError));
            Assert.Single(oRecord.Signals);
            Assert.Single(oErrors);
        }
    }
}
