/*
 * Tests for the ZALLELOR core helpers and one LanmeNix mapping. They check version parsing,
 * comparison and range checks, the binary form of CAN values, XML translation tables read, merged
 * and written back, trace output per entry type, array and number extensions, and that stored enum
 * codes map back to their values. Each test builds its own objects and needs no call order.
 */
using System;
using System.IO;
using System.Text;
using LanmeNix;
using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.Globalization;
using ZALLELOR.Protocol;
using Xunit;
using Version = ZALLELOR.Version;

namespace Tests
{
    public class ZallelorTests
    {
        [Fact]
        public void VersionParsesComparesAndChecksRanges()
        {
            var oVersion = new Version("BOLO 1.2.3 XY");
            Assert.Equal("BOLO 1.2.3 XY", oVersion.ToString());

            // The byte form from ToArray must build a version that compares equal to the source.
            var oFromRecord = new Version(oVersion.ToArray());
            Assert.Equal(CompareResult.Equally, oFromRecord.Compare(oVersion));
            // Parts compare as numbers, so 10 is greater than 9 even though "1.10" sorts lower as
            // text.
            Assert.True(new Version("BOLO 1.10.0") > new Version("BOLO 1.9.7"));

            var oSpan = new VersionSpan("BOLO 1.0.0", "BOLO 1.5.0");
            // 1.2.3 lies between 1.0.0 and 1.5.0, while 2.0.0 lies above the upper bound.
            Assert.True(oVersion.IsInRange(oSpan.MinVersion, oSpan.MaxVersion));
            Assert.False(new Version("BOLO 2.0.0").IsInRange(oSpan.MinVersion, oSpan.MaxVersion));

            // A record shorter than 16 bytes is refused and leaves the version as it was.
            Assert.False(oFromRecord.FromArray(new byte[10]));
            Assert.Equal("BOLO 1.2.3 XY", oFromRecord.ToString());
        }

        [Fact]
        public void CanValueRoundTripsThroughItsBinaryForm()
        {
            var oValue = new CanValue { CheckValid = true, CanMsgID = 0x123, Dlc = 8 };
            // Only the bytes are copied into Validation, through Binary, so the check below tests
            // the byte layout and not the object.
            oValue.Validation.Binary = new CanValid(5, 2, 3, 1).Binary;
            byte[] aBinary = oValue.Binary;
            // The serialized length must equal the fixed BinaryLength whatever the field values.
            Assert.Equal(CanValue.BinaryLength, aBinary.Length);

            // Reading the bytes back must restore each field set above, including the flag and the
            // validation bytes.
            var oRead = new CanValue(aBinary);
            Assert.True(oRead.CheckValid);
            Assert.Equal(0x123u, oRead.CanMsgID);
            Assert.Equal(8, oRead.Dlc);
            Assert.Equal(new byte[] { 0x45, 0x13 }, oRead.Validation.Binary);
        }

        [Fact]
        public void XmlTranslationReadsMergesAndWrites()
        {
            string szBase = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            string szMore = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(szBase, "<Strings><String ID='1' DefaultText='Error'><Translation Culture='de'>Fehler</Translation></String></Strings>");
            // The second file gives its ID in the form "x1F", which must be read as hex 0x1F = 31.
            File.WriteAllText(szMore, "<Strings><String ID='x1F' DefaultText='Ready'><Translation Culture='de-DE'>Bereit</Translation></String></Strings>");

            var oTranslation = new XmlTranslation(szBase, new System.Globalization.CultureInfo("de-DE"));
            // The base entry is only translated for the neutral "de", yet a de-DE lookup still
            // finds it.
            Assert.Equal("Fehler", oTranslation[1].Translation);
            oTranslation.AddFromFile(szMore);
            Assert.Equal("Bereit", oTranslation[31].Translation);
            // An ID present in neither file gives null.
            Assert.Null(oTranslation[2]);
            // Write saves the merged table to szBase, which is why the new instances below find ID
            // 31 there.
            oTranslation.Write();

            var oEnglish = new XmlTranslation(szBase, new System.Globalization.CultureInfo("en-US"));
            // With no en translation, both entries fall back to their DefaultText.
            Assert.Equal("Error", oEnglish[1].Translation);
            Assert.Equal("Ready", oEnglish[31].Translation);
            Assert.Equal("Bereit", new XmlTranslation(szBase, new System.Globalization.CultureInfo("de-DE"))[31].Translation);
        }

        [Fact]
        public void TraceDataSavesOneCodedLinePerEntry()
        {
            var oTrace = new TraceData();
            oTrace.AddErrorCritical("broken");
            oTrace.AddErrorHandled("mended");
            oTrace.AddInformation("info");
            oTrace.AddReceivedData(new byte[] { 0x10, 0x02 });
            oTrace.AddTransmitData(new byte[] { 0xAB });
            oTrace.AddCustomer("object");
            oTrace.Add(new TraceLine(TraceTypes.Null, null));

            var oStream = new MemoryStream();
            oTrace.SaveToStream(oStream, TraceTypes.All);
            string[] aLines = Encoding.UTF8.GetString(oStream.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The seven entries come after three leading lines, so entry n is at index 3 + n.
            Assert.Equal(3 + 7, aLines.Length);
            Assert.EndsWith("EHI broken", aLines[3]);
            Assert.EndsWith("ELO mended", aLines[4]);
            Assert.EndsWith("INF info", aLines[5]);
            // Byte data is written as spaced hex after its three-letter code.
            Assert.EndsWith("RXD 10 02", aLines[6]);
            Assert.EndsWith("TXD AB", aLines[7]);
            Assert.EndsWith("OBJ object", aLines[8]);
            // A null text still produces a line carrying the NUL code.
            Assert.Contains(" NUL ", aLines[9]);

            var oFiltered = new MemoryStream();
            oTrace.SaveToStream(oFiltered, TraceTypes.ReceivedData);
            // With the ReceivedData filter, only the three leading lines and the one RXD entry are
            // written.
            Assert.Equal(4, Encoding.UTF8.GetString(oFiltered.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void ArrayAndNumberExtensions()
        {
            byte[] aData = { 0x34, 0x12, 0x78, 0x56, 0x34, 0x12 };
            // Little-endian: 0x34, 0x12 reads as 0x1234.
            Assert.Equal(0x1234, aData.ToUI16());
            int nIndex = 2;
            // From index 2 the bytes 78 56 34 12 give 0x12345678, and the index moves past the
            // four bytes read.
            Assert.Equal(0x12345678u, aData.ToUI32(ref nIndex));
            Assert.Equal(6, nIndex);

            Assert.Equal("34 12 78", aData.SubArray(0, 3).ToString(16));
            Assert.Equal(new byte[] { 0x12, 0xAB }, "12AB".ParseByteArray(16));
            // The leftmost group counts even when it is shorter than a full one.
            Assert.Equal(new byte[] { 10, 255, 7 }, "10 255 7".ParseByteArray(10));
            // Hex is grouped from the right, so "ABC" becomes 0x0A, 0xBC; "0x1F3" below, once the
            // prefix is taken off, becomes 0x01, 0xF3.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, "ABC".ParseByteArray(16));
            Assert.Equal(new byte[] { 0x01, 0xF3 }, "0x1F3".ParseByteArray(16));

            Assert.Equal(0, aData.IndexOfSequence(new byte[] { 0x34, 0x12 }));
            // The search starts at index 1, so the match at 0 is skipped and the one at 4 is
            // found.
            Assert.Equal(4, aData.IndexOfSequence(new byte[] { 0x34, 0x12 }, 1));
            Assert.Equal(-1, aData.IndexOfSequence(new byte[] { 0x12, 0x34 }, 0));
            Assert.Equal(4, aData.LastIndexOfSequence(new byte[] { 0x34, 0x12 }));
            // A backward search starting at index 3 cannot reach the match at 4, so it finds the
            // one at 0.
            Assert.Equal(0, aData.LastIndexOfSequence(new byte[] { 0x34, 0x12 }, 3));
            Assert.True(aData.CompareArray((byte[])aData.Clone()));
            // Arrays of different lengths are unequal.
            Assert.False(aData.CompareArray(new byte[] { 0x34, 0x12 }));

            var oTime = new DateTime(2020, 1, 1, 12, 0, 0);
            // Converting to the reference time and back must give the same DateTime.
            Assert.Equal(oTime, oTime.RefTime().AsTime());

            var oBits = new ZALLELOR.Arrays.BitCollection();
            oBits.Add(0, 8);
            oBits[3] = true;
            Assert.True(oBits[3]);
            // This pins how the bit index maps to the stored byte: bit 3 set alone must read 0x10
            // in Data[0].
            Assert.Equal(0x10, oBits.Data[0]);
        }

        [Fact]
        public void LanmeNixStoredCodesMapBackToTheirValueTypes()
        {
            // Round-tripping every member shows that each value has its own stored code and that
            // decoding gives it back.
            foreach (ValueTypes eType in Enum.GetValues(typeof(ValueTypes)))
                Assert.Equal(eType, eType.ToSerValue().AsSerValue<ValueTypes>());
            foreach (DataSources eSource in Enum.GetValues(typeof(DataSources)))
                Assert.Equal(eSource, eSource.ToSerValue().AsSerValue<DataSources>());
        }
    }
}
