/*
 * Checks that UdsFirmware splits Intel HEX data into pages of the given size counted from the
 * given flash start. It also checks that a record failing its checksum is refused with a message
 * quoting the line.
 */
using System.IO;
using System.Linq;
using System.Text;
using RalleRex.Bolo;
using Xunit;

namespace Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// Records are joined with CR LF and the last one gets its own CR LF, so every line is
        /// terminated as in a hex file.
        /// </summary>
        static MemoryStream Hex(params string[] aLines)
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", aLines) + "\r\n"));
        }

        [Fact]
        public void AnIntelHexFileIsPagedFromTheFlashStart()
        {
            // Data at 0x00080010 and 0x00080104; the flash starts at 0x80000.
            var oFirmware = new UdsFirmware(Hex(":020000040008F2", ":040010001122334442", ":02010400AABB94", ":00000001FF"), 0x80000, 0x100);
            // 0x80010 − 0x80000 = 0x10 lies in page 0, and 0x80104 − 0x80000 = 0x104 lies in page
            // 1 at offset 4.
            Assert.Equal(2, oFirmware.PageCount);
            UdsFWPage oFirst = oFirmware[0];
            Assert.Equal(0u, oFirst.PageIndex);
            Assert.Equal(0u, oFirst.Adress);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, oFirst.PageData.Skip(0x10).Take(4));
            Assert.Equal(0x100u, oFirmware[1].Adress);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, oFirmware[1].PageData.Skip(4).Take(2));
            Assert.Equal(2, oFirmware.Count());

            // Data that ends on a page boundary fills its pages and no further one.
            Assert.Equal(1, new UdsFirmware(Hex(":1000F0000102030405060708090A0B0C0D0E0F1078", ":00000001FF"), 0, 0x100).PageCount);
        }

        [Fact]
        public void ABadHexLineIsRefused()
        {
            // This record matches the second one above except for its final checksum byte.
            var oException = Assert.Throws<RalleRex.IOException>(() => new UdsFirmware(Hex(":0400100011223344FF"), 0, 0x100));
            Assert.Equal("The line \":0400100011223344FF\" is not a valid Intel HEX record.", oException.Message);
        }
    }
}
