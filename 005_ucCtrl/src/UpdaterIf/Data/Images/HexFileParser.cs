/*
 * Converts Intel HEX text into one contiguous binary image. VerifyHexStream peeks at the first
 * line to recognize the format. It then puts the stream back where it was, so a parser can read
 * from the same point. HexToBin walks the records in order and keeps the current upper address
 * bits from extended-address records. It writes each data record at its offset from the first data
 * address, and fills any gap with fillByte. The raw and byte-array overloads all lead to HexToBin;
 * the path overload opens and closes the file itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ucCtrl.UpdateIf.Bolo.Data;
using RecordType = ucCtrl.UpdateIf.Bolo.Data.HexImage.IntelRecord.Types;

namespace ucCtrl.UpdaterIf.Data.Images
{
    public static class HexFileParser
    {
        public static bool VerifyHexStream(Stream stream) => VerifyHexStream(stream, System.Text.Encoding.Default);
        public static bool VerifyHexStream(Stream stream, Encoding encoding = null)
        {
            var success = false;
            // The stream must be seekable, because the reader's 64-byte buffer consumes more than
            // one line and the position is restored below.
            var pos = stream.Position;
            using (var reader = new StreamReader(stream,
                                                 encoding ?? System.Text.Encoding.Default,
                                                 detectEncodingFromByteOrderMarks: false,
                                                 bufferSize: 64,
                                                 leaveOpen: true))
            {
                var line = reader.ReadLine();
                if (!string.IsNullOrEmpty(line) && line[0] == ':')
                {
                    // The first line must be an extended linear address record; a file that starts
                    // directly with a data record is not recognized as HEX here.
                    if (new HexImage.IntelRecord(line, 0, 0).Type == RecordType.ExtendedLinearAddress)
                    {
                        success = true;
                    }
                }
            }
            // Rewinds even when detection fails, so the next format check or parser sees the
            // untouched data.
            stream.Position = pos;
            return success;
        }

        public static byte[] HexToRawBin(String path, Encoding encoding = null)
        {
            using (var stream = File.OpenRead(path))
            {
                return HexToRawBin(stream, encoding);
            }
        }


        /// <summary>
        /// Uses default decoding and the 0xFF fill, and returns only the bytes; the base address is
        /// dropped.
        /// </summary>
        public static byte[] HexToRawBin(byte[] data) => HexToBin(data, null).Data;

        public static byte[] HexToRawBin(Stream stream, Encoding encoding = null, bool leaveOpen = false, byte fillByte = 0xFF)
            => HexToBin(stream, encoding, leaveOpen, fillByte).Data;

        public static BinImage HexToBin(byte[] data, Encoding encoding = null, byte fillByte = 0xFF)
        {
            using (var stream = new MemoryStream(data))
            {
                return HexToBin(stream, encoding, fillByte: fillByte);
            }
        }

        public static BinImage HexToBin(Stream stream, Encoding encoding = null, bool leaveOpen = false, byte fillByte = 0xFF)
        {
            // The base address is set by the first data record, and every later record is placed
            // relative to it.
            UInt32? baseAddress = null;
            UInt32 highBits = 0;
            UInt32 lowBits = 0;

            using (var data = new MemoryStream())
            {
                using (var reader = new StreamReader(stream, encoding ?? System.Text.Encoding.Default, false, 64, leaveOpen))
                {
                    bool endOfFile = false;
                    while (!endOfFile)
                    {
                        var line = reader.ReadLine();
                        if (line == null)
                            break;
                        // Each line is parsed into an IntelRecord; a line that fails its validity
                        // check stops the whole conversion with an IOException.
                        var parsedLine = new HexImage.IntelRecord(line, 0, 0);
                        if (!parsedLine.IsValid)
                        {
                            throw new IOException("IHex32 record checksum mismatch");
                        }
                        switch (parsedLine.Type)
                        {
                            case RecordType.DataRecord:
                                // Example: after an extended linear record holding 0x0800,
                                // highBits is 0x08000000, so a data record at 0x0010 lands at
                                // 0x08000010.
                                var currentAddress = highBits + lowBits + (UInt32)parsedLine.Address;
                                if (!baseAddress.HasValue)
                                {
                                    baseAddress = currentAddress;
                                }

                                // Records below the first data address cannot be placed, because
                                // the image only grows upward from its base.
                                if (currentAddress < baseAddress.Value)
                                {
                                    throw new IOException("IHex32 record address below image base address");
                                }

                                var startPos = currentAddress - baseAddress.Value;
                                // The check uses 64-bit arithmetic, so the sum cannot wrap; the
                                // limit exists because MemoryStream positions and the fill count
                                // are handled as Int32.
                                if ((ulong)startPos + (ulong)parsedLine.Data.Length > (ulong)Int32.MaxValue)
                                {
                                    throw new IOException("IHex32 image exceeds maximum size");
                                }

                                // Records that continue exactly where the previous one ended skip
                                // this step and are appended directly.
                                if (data.Position != startPos)
                                {
                                    // A gap past the data written so far is filled; records may
                                    // come in any order.
                                    if ((ulong)startPos > (UInt32)data.Length)
                                    {
                                        // Example: base 0x08000000, 8 bytes written so far, next
                                        // record at 0x08000010; startPos is 16, so 8 fill bytes go
                                        // in before the record.
                                        data.Position = data.Length;
                                        var count = (startPos - (UInt32)data.Length);
                                        var buf = Enumerable.Repeat(fillByte, (Int32)count).ToArray();
                                        data.Write(buf, 0, (Int32)count);
                                    }
                                    else
                                    {
                                        // A record that falls inside data already written
                                        // overwrites those bytes in place instead of extending the
                                        // image.
                                        data.Position = (long)startPos;
                                    }
                                }
                                data.Write(parsedLine.Data, 0, parsedLine.Data.Length);
                                break;
                            case RecordType.ExtendedSegmentAddress:
                                // The two data bytes are big-endian; reversing them lets
                                // BitConverter read them on a little-endian host. Example: {0x12,
                                // 0x34} gives 0x1234 * 16 = 0x12340.
                                lowBits = (UInt32)System.BitConverter.ToUInt16(parsedLine.Data.Reverse().ToArray(), 0) * 16;
                                break;
                            case RecordType.ExtendedLinearAddress:
                                // Example: {0x08, 0x00} gives 0x0800 << 16 = 0x08000000; this
                                // value is added to lowBits for every later data record.
                                highBits = (UInt32)System.BitConverter.ToUInt16(parsedLine.Data.Reverse().ToArray(), 0) << 16;
                                break;
                            // The start address does not affect the binary layout, so it is read
                            // and ignored.
                            case RecordType.StartLinearAddress:
                                break;
                            case RecordType.EndOfFileRecord:
                                // Stops the loop at the end-of-file record; text after it is never
                                // read. Input with no such record ends when the reader runs out of
                                // lines.
                                endOfFile = true;
                                break;
                            default:
                                throw new IOException("Unknown IHex32 Record");
                        }
                    }
                }
                // If no data record was seen, baseAddress has no value and reading .Value throws
                // InvalidOperationException.
                return new BinImage(baseAddress.Value, data.ToArray());
            }
        }
    }
}
