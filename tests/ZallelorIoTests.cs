/*
 * Runs xUnit tests over the ZALLELOR.IO library: DLE-STX framing with and without RLE and
 * encryption, the CRC variants, the encryption, compression, RLE and LZJB codecs, Intel hex
 * loading into pages, a stream reader that closes its stream, request and answer exchange over a
 * loopback TCP device, and multicast membership events. Each test builds its own inputs and shares
 * only the Message array. The file test works on a temporary file, and the network tests bind only
 * to loopback or a group routed to loopback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZALLELOR.IO;
using ZALLELOR.IO.Carrier;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Ethernet;
using ZALLELOR.IO.File;
using ZALLELOR.IO.Frame;
using Xunit;

namespace Tests
{
    public class ZallelorIoTests
    {
        /// <summary>
        /// Holds 0x10 0x02 and 0x10 0x03, the same byte pairs DLE-STX framing uses as markers. Each
        /// framing round trip therefore checks that payload bytes that look like markers come back
        /// unchanged.
        /// </summary>
        static readonly byte[] Message = { 0x01, 0x10, 0x02, 0x55, 0x55, 0x55, 0x55, 0x55, 0x10, 0x03, 0xFF };

        [Fact]
        public void DleStxFramesAndRefusesBadOrShortFrames()
        {
            byte[] aFrame = DleStx.MakeFrame(Message, CrcTypes.CCITT);
            Assert.Equal(Message, DleStx.ExtractMsg(aFrame, CrcTypes.CCITT));

            // A frame among other bytes is found, and what was extracted is consumed.
            byte[] aBuffer = new byte[] { 0x33 }.Concat(aFrame).Concat(new byte[] { 0x10 }).ToArray();
            int nCount = aBuffer.Length;
            // The count is passed by ref and the final flag is true, so the extracted frame is
            // removed from the buffer. The assertion below expects one of the two stray bytes to
            // remain.
            Assert.Equal(Message, DleStx.ExtractMsg(aBuffer, ref nCount, CrcTypes.CCITT, true));
            Assert.Equal(1, nCount);

            byte[] aBroken = (byte[])aFrame.Clone();
            // Inverting every bit of the last byte must make extraction return an empty array
            // instead of throwing.
            aBroken[aBroken.Length - 1] ^= 0xFF;
            Assert.Empty(DleStx.ExtractMsg(aBroken, CrcTypes.CCITT));
            // A frame cut short by three bytes also gives an empty array, not a partial message.
            Assert.Empty(DleStx.ExtractMsg(aFrame.Take(aFrame.Length - 3).ToArray(), CrcTypes.CCITT));
        }

        [Fact]
        public void DleStxOptFramesWithRleAndCrypt()
        {
            var oFrame = new DleStxOpt(RleTypes.PackBits, CryptTypes.NibbleXOR, CrcTypes.Crc16);
            byte[] aFrame = oFrame.MakeFrame(Message);
            // Both the RLE flag and the encryption type can be read back from the raw frame
            // without decoding it.
            Assert.True(DleStxOpt.IsRle(aFrame));
            Assert.Equal(CryptTypes.NibbleXOR, DleStxOpt.GetCryptType(aFrame));
            Assert.Equal(Message, oFrame.ExtractMsg(aFrame));

            // This object is built with no RLE, but IsAutoRle is set, so it must still round-trip
            // whatever encoding MakeFrame chooses.
            var oAuto = new DleStxOpt(RleTypes.None, CryptTypes.InvertRotate, CrcTypes.Crc) { IsAutoRle = true };
            Assert.Equal(Message, oAuto.ExtractMsg(oAuto.MakeFrame(Message)));

            Assert.Empty(oFrame.ExtractMsg(aFrame.Take(aFrame.Length - 3).ToArray()));

            // A changed payload byte no longer matches the frame's CRC.
            byte[] aChanged = DleStxOpt.MakeFrame(Message, RleTypes.None, CryptTypes.None, CrcTypes.CCITT);
            aChanged[3] ^= 0x02;
            Assert.Empty(DleStxOpt.ExtractMsg(aChanged, CrcTypes.CCITT));
        }

        [Fact]
        public void CrcsMatchTheStandardCheckValues()
        {
            byte[] aCheck = Encoding.ASCII.GetBytes("123456789");
            // These are the well-known check values for the ASCII input "123456789": 0x29B1 for
            // CRC-16/CCITT-FALSE, 0xBB3D for CRC-16/ARC and 0xCBF43926 for CRC-32.
            Assert.Equal(0x29B1UL, Crc.CalcCrc(aCheck, CrcTypes.CCITT));
            Assert.Equal(0xBB3DUL, Crc.CalcCrc(aCheck, CrcTypes.Crc16));
            Assert.Equal(0xCBF43926UL, Crc.CalcCrc(aCheck, CrcTypes.Crc));
            // The bytes 0x31 through 0x39 sum to 477, which is 0x1DD. Kept to one byte, that gives
            // 0xDD.
            Assert.Equal(0xDDUL, Crc.CalcCrc(aCheck, CrcTypes.AddByte));
            // 0x31 equals the XOR of the nine bytes: 0x31 ^ 0x32 ^ … ^ 0x39 gives 0x31.
            Assert.Equal(0x31UL, Crc.CalcCrc(aCheck, CrcTypes.ParallelSumOfDigits));
            // The 8-bit checksum is the byte that brings the byte sum to zero, 0x100 - 0xDD =
            // 0x23, so adding it to 0xDD wraps to 0.
            Assert.Equal(0, (byte)(0xDD + Crc.CalcCrc(aCheck, CrcTypes.Checksum8)));
            // Turning the byte-array form of the CRC-32 back into a number must give the plain
            // numeric result.
            Assert.Equal(Crc.CalcCrc(aCheck, CrcTypes.Crc), Crc.Convert(Crc.ByArrayCrc(aCheck, CrcTypes.Crc), CrcTypes.Crc));
        }

        [Fact]
        public void CryptZipAndRleRoundTrip()
        {
            // Builds 3000 mixed bytes, where every seventh is 0xAA and the rest are i % 50, then
            // adds a 200-byte run of 9. The run gives RLE and compression something to shrink.
            byte[] aData = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7 == 0 ? 0xAA : i % 50)).Concat(Enumerable.Repeat((byte)9, 200)).ToArray();
            foreach (CryptTypes eCrypt in new[] { CryptTypes.NibbleXOR, CryptTypes.InvertRotate })
            {
                byte[] aCrypt = Crypt.Encrypt(aData, eCrypt);
                Assert.NotEqual(aData, aCrypt);
                Assert.Equal(aData, Crypt.Decrypt(aCrypt, eCrypt));
            }
            foreach (ZipTypes eZip in new[] { ZipTypes.GZip, ZipTypes.Huffman })
            {
                byte[] aZip = Zip.Compress(aData, eZip);
                Assert.True(aZip.Length < aData.Length);
                Assert.Equal(aData, Zip.Decompress(aZip, eZip));
            }
            // A Huffman stream cut to its first 270 bytes must raise InvalidDataException instead
            // of returning wrong data.
            Assert.Throws<InvalidDataException>(() => Zip.Decompress(Zip.Compress(aData, ZipTypes.Huffman).Take(270).ToArray(), ZipTypes.Huffman));

            byte[] aRle = aData;
            // AutoEncoding replaces the array through ref when it chooses PackBits, so aRle then
            // holds the encoded bytes that are decoded below.
            Assert.Equal(RleTypes.PackBits, Rle.AutoEncoding(ref aRle));
            Assert.Equal(aData, Rle.Decoding(aRle, RleTypes.PackBits));
            byte[] aPlain = { 1, 2, 3 };
            // Three distinct bytes cannot be shortened, so the chosen encoding is None.
            Assert.Equal(RleTypes.None, Rle.AutoEncoding(ref aPlain));
        }

        [Fact]
        public void LzjbRoundTrips()
        {
            byte[] aBlock = Enumerable.Range(0, 400).Select(i => (byte)(i * i % 251)).ToArray();
            // The first 100 bytes are repeated at the end, so the encoder has a match to refer
            // back to and the output can be smaller.
            byte[] aData = aBlock.Concat(aBlock.Take(100)).ToArray();
            byte[] aPacked = Lzjb.Encoding(aData);
            Assert.True(aPacked.Length < aData.Length);
            Assert.Equal(aData, Lzjb.Decoding(aPacked));

            // A long run packs to far less than half, and a few bytes still get their control byte.
            foreach (byte[] aOther in new[] { new byte[1000], new byte[] { 1, 2, 3 } })
                Assert.Equal(aOther, Lzjb.Decoding(Lzjb.Encoding(aOther)));
        }

        [Fact]
        public void IntelFileIsPagedAndABadLineRefused()
        {
            string szFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hex");
            File.WriteAllLines(szFile, new[]
            {
                ":020000040001F9",                      // extended linear address 0x0001xxxx
                ":040010001122334442",                  // 4 bytes at 0x00010010
                ":02010000AABB98",                      // 2 bytes at 0x00010100
                ":00000001FF",
            });
            // Uses pages of 0x100 bytes. The data at 0x00010010 and 0x00010100 falls in pages
            // 0x100 and 0x101.
            var oFile = new IntelFile(szFile, 0x100);
            // Load's argument fills the gaps, so unwritten bytes such as aPage[0] read back as
            // 0xFF.
            Assert.True(oFile.Load(0xFF));
            Assert.Equal(0x100u, oFile.FirstPage);
            Assert.Equal(0x101u, oFile.LastPage);
            byte[] aPage = oFile.GetPage(0x100);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, aPage.Skip(0x10).Take(4));
            Assert.Equal(0xFF, aPage[0]);
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xFF }, oFile.GetPage(0x101).Take(3));
            // A page beyond the loaded range gives null, not a page of fill bytes.
            Assert.Null(oFile.GetPage(0x102));

            // An extended segment address of 0x1000 places data at 0x1000 * 16 + 0x20.
            File.WriteAllLines(szFile, new[] { ":020000021000EC", ":040020001122334432", ":00000001FF" });
            oFile = new IntelFile(szFile, 0x100);
            Assert.True(oFile.Load(0xFF));
            // 0x1000 * 16 + 0x20 = 0x10020, and 0x10020 / 0x100 = page 0x100, at offset 0x20.
            Assert.Equal(0x100u, oFile.FirstPage);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, oFile.GetPage(0x100).Skip(0x20).Take(4));

            // Data that ends on a page boundary: its last page is the one below that boundary.
            File.WriteAllLines(szFile, new[] { ":1001F0000102030405060708090A0B0C0D0E0F1077", ":00000001FF" });
            oFile = new IntelFile(szFile, 0x100);
            Assert.True(oFile.Load(0xFF));
            // The 16 bytes at 0x1F0 end exactly at 0x200, so the last page is 1 and Data holds
            // that single 0x100-byte page.
            Assert.Equal(1u, oFile.LastPage);
            Assert.Equal(0x100, oFile.Data.Length);

            // A failed reload of a loaded file gives false, from a bad checksum or a missing file.
            File.WriteAllLines(szFile, new[] { ":0400100011223344FF", ":00000001FF" });
            Assert.False(oFile.Load(0xFF));
            File.Delete(szFile);
            Assert.False(oFile.Load(0xFF));

            // A space after the colon and after each field.
            var oRecord = new IntelRecord(": 04 0010 00 01020304E2", 0, 0);
            // The record parser accepts fields separated by spaces and still checks the checksum.
            Assert.True(oRecord.IsValid);
            Assert.Equal(0x10u, oRecord.Address);
            Assert.Equal(IntelRecord.Types.DataRecord, oRecord.Type);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, oRecord.Data);
        }
    
        [Fact]
        public void ATrackingReaderClosesItsStream()
        {
            var oStream = new MemoryStream(Encoding.ASCII.GetBytes("ab"));
            using (var oReader = new TrackingStreamReader(oStream))
                Assert.Equal("ab", oReader.ReadToEnd());
            // CanRead turns false only once a MemoryStream is closed, so this shows that disposing
            // the reader disposed the stream.
            Assert.False(oStream.CanRead);
        }

        [Fact]
        public void CourierGetsTheAnswerOfALanDeviceAndTimesOutWithoutOne()
        {
            // Port 0 lets the system choose a free port, which the carrier reads back from
            // LocalEndpoint.
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            var oFrame = new DleStx(CrcTypes.Crc16);
            // The test plays the device: it answers request 0x01 with 0x81 0x2A and ignores the rest.
            var oDevice = new Thread(() =>
            {
                using (var oClient = oListener.AcceptTcpClient())
                {
                    var oStream = oClient.GetStream();
                    var aBuffer = new byte[256];
                    int nCount = 0;
                    // Reads add onto bytes left over from earlier reads. ExtractMsg then lowers
                    // nCount by what it consumed, so a frame split across reads is still found.
                    while ((nCount += oStream.Read(aBuffer, nCount, aBuffer.Length - nCount)) > 0)
                    {
                        byte[] aRequest = oFrame.ExtractMsg(aBuffer, ref nCount, true);
                        if (aRequest.Length == 1 && aRequest[0] == 0x01)
                        {
                            byte[] aAnswer = oFrame.MakeFrame(new byte[] { 0x81, 0x2A });
                            oStream.Write(aAnswer, 0, aAnswer.Length);
                        }
                    }
                }
            }) { IsBackground = true };
            oDevice.Start();

            var oCarrier = new LanCarrier((IPEndPoint)oListener.LocalEndpoint);
            Assert.True(oCarrier.Open());
            var oCourier = new Courier(oCarrier, oFrame, (aRequest, aMessage) =>
                aRequest != null && aMessage[0] == (aRequest[0] | 0x80) ? MessageTypes.Answer : MessageTypes.Undefined);
            byte[] aReply;
            Assert.Equal(ShakeResults.Success, oCourier.TryHandShake(new byte[] { 0x01 }, out aReply));
            Assert.Equal(new byte[] { 0x81, 0x2A }, aReply);
            // The device ignores request 0x02, so the exchange ends in a receive timeout.
            Assert.Equal(ShakeResults.ReceiveTimeOut, oCourier.TryHandShake(new byte[] { 0x02 }, out aReply));
            // Data that its verifier rejects is a receive error; the data carrier stays closed.
            oCourier.EnableDataCable(new LanCarrier((IPEndPoint)oListener.LocalEndpoint), (aRequest, aAnswer, aData) => false);
            // The data verifier always returns false, so even the answered request 0x01 ends as a
            // receive error.
            Assert.Equal(ShakeResults.ReceiveError, oCourier.TryHandShakeData(new byte[] { 0x01 }, out aReply));
            oCourier.Dispose();
            oCarrier.Close();
            oListener.Stop();
        }
    
        [Fact]
        public void MulticastMemberSeesAnotherJoinAndExit()
        {
            // The group address is set here; .ci/run routes it to this machine's loopback interface,
            // so that nothing leaves the machine.
            Assert.True(File.ReadAllLines("/proc/net/route").Any(szLine => szLine.StartsWith("lo\t002AFFEF")),
                "239.255.42.0/24 must be routed to lo (see .ci/run)");
            var oGroup = IPAddress.Parse("239.255.42.99");
            var oSeen = new List<string>();
            var oWatcher = new MulticastGroup(oGroup, 41011);
            var oMember = new MulticastGroup(oGroup, 41011);
            var oTypeID = Guid.NewGuid();
            // Handlers filter on the member's type ID, so joins and exits by other group members
            // do not count.
            oWatcher.JoinEndPoint += (oEndPoint, oType, aPayload) => { if (oType == oTypeID) lock (oSeen) oSeen.Add("join"); };
            oWatcher.ExitEndPoint += (oEndPoint, oType, aPayload) => { if (oType == oTypeID) lock (oSeen) oSeen.Add("exit"); };
            // The watcher joins with a different random type ID, so its own events are filtered
            // out.
            oWatcher.Join(Guid.NewGuid());
            oMember.Join(oTypeID, 1234, new byte[] { 1 }, 0);
            // Waits up to 100 × 20 ms, two seconds, for each event before going on.
            for (int i = 0; i < 100 && !oSeen.Contains("join"); i++) Thread.Sleep(20);
            oMember.Exit();
            for (int i = 0; i < 100 && !oSeen.Contains("exit"); i++) Thread.Sleep(20);
            oWatcher.Exit();
            // Checks both that each event arrived and that the join was seen before the exit.
            Assert.Equal(new[] { "join", "exit" }, oSeen);
        }
    }
}
