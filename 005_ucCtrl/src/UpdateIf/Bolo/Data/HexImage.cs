/*
 * Parses Intel Hex text into a flat binary image held in memory. Each line becomes an IntelRecord
 * built with the extended segment and linear bases in force at that point. Data records are
 * collected, and type 2 and type 4 records update the bases, until the end-of-file record or the
 * end of the text. The data records are then written in file order, with address gaps padded with
 * 0xFF, and the stream is rewound so it reads like a .bin image whose offset 0 is the first data
 * record's address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ucCtrl.UpdateIf.Bolo.Data
{
    /// <summary>
    /// Implements a memory stream with initial content from a Intel Hex File.
    /// </summary>
    public class HexImage : MemoryStream
    {
        /// <summary>
        /// This is the same padding value that BoloIfProtocol.PageWriteAsync uses for short pages.
        /// </summary>
        const byte INITIAL_BYTE = 0xFF;

        public HexImage(Stream stream)
        {
            var reader = new StreamReader(stream);
            var records = new List<IntelRecord>();
            uint extSegAddr = 0;
            uint extLinAddr = 0;

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                // A base record only affects the lines after it, because each record receives the
                // bases current at its own line.
                var record = new IntelRecord(line, extSegAddr, extLinAddr);

                // A line whose bytes do not sum to zero mod 256 aborts the whole parse. Empty
                // lines and lines not starting with ':' throw from IntelRecord instead.
                if (!record.IsValid)
                    throw new BoloImageException();

                if (IntelRecord.Types.EndOfFileRecord == record.Type)
                    break;

                switch (record.Type)
                {
                    case IntelRecord.Types.DataRecord:
                        records.Add(record);
                        break;
                    // Example: data bytes 10 00 give 0x1000 * 16 = 0x10000 as the segment base.
                    case IntelRecord.Types.ExtendedSegmentAddress:
                        // A segment's address is 16 times its value.
                        extSegAddr = (uint)((((uint)record.Data[0]) << 8) + record.Data[1]) * 16;
                        break;
                    case IntelRecord.Types.StartSegmentAddress:
                        var CS = record.Data[0];
                        var IP = record.Data[1];
                        var eip = record.Data[2];
                        var esp = record.Data[3];
                        break;
                    case IntelRecord.Types.ExtendedLinearAddress:
                        // Because of operator precedence this is ((hi << 8) + lo) << 16; for
                        // example, bytes 08 00 give 0x0800 << 16 = 0x08000000.
                        extLinAddr = (uint)((((uint)record.Data[0]) << 8) + record.Data[1] << 16);
                        break;
                    case IntelRecord.Types.StartLinearAddress:
                        var EIP = record.Data[0];
                        var ESP = record.Data[1];
                        var ELL = record.Data[2];
                        var ELH = record.Data[3];
                        break;
                    default:
                        break;
                }
            }
            var writer = new BinaryWriter(this);
            var buff = new byte[1024];
            for (uint x = 0; x < buff.Length; x++)
                buff[x] = INITIAL_BYTE;

            // At least one data record is needed, since with none records[0] throws. The image
            // starts at the first record's address, not at zero.
            var expectedAddr = records[0].Address;
            foreach (var rec in records)
            {
                // This is the gap between the end of the previous record and the start of this
                // one. For example, 16 bytes at 0x100 followed by a record at 0x120 give 0x120 -
                // 0x110 = 16 bytes of 0xFF.
                var fill = rec.Address - expectedAddr;

                while (fill > 0)
                {
                    // Large gaps are written in full 1024-byte blocks, and the remainder goes out
                    // in one partial write.
                    if (fill >= buff.Length)
                    {
                        writer.Write(buff);
                        fill -= (uint)buff.Length;
                    }
                    else
                    {
                        writer.Write(buff, 0, (int)fill);
                        fill -= fill;
                    }
                }

                writer.Write(rec.Data);

                // Count is the record's data length, so this is the address just past its last
                // byte.
                expectedAddr = rec.Address + rec.Count;
            }

            Position = 0;
        }

        /// <summary>
        /// One parsed line of Intel Hex text. Address is already absolute, with both extended bases
        /// added.
        /// </summary>
        public class IntelRecord
        {
            public enum Types
            {
                DataRecord = 0,
                EndOfFileRecord = 1,
                ExtendedSegmentAddress = 2,
                StartSegmentAddress = 3,
                ExtendedLinearAddress = 4,
                StartLinearAddress = 5,
                Invalid = 6
            }

            public bool IsValid { get; internal set; }
            public Types Type { get; internal set; }
            public uint Address { get; internal set; }
            public byte Count { get; internal set; }
            public byte[] Data { get; internal set; }
            public byte Checksum { get; internal set; }

            /// <summary>
            /// Initialise a Intel Hex record
            /// </summary>
            /// <param name="data">Textual Intel Hex line</param>
            /// <param name="extendedSegmentAddress">The current Extended Segment Address</param>
            /// <param name="extendedLinearAddress">The current Extended Linear Address</param>
            public IntelRecord(string data, uint extendedSegmentAddress, uint extendedLinearAddress)
            {
                SetData(data, extendedSegmentAddress, extendedLinearAddress);
            }

            /// <summary>
            /// Invalidate record
            /// </summary>
            public void Invalidate()
            {
                IsValid = false;
                Type = Types.Invalid;
                Address = 0xFFFF;
                Count = 0;
                Data = null;
                Checksum = 0;
            }

            /// <summary>
            /// Sets Intel Hex record
            /// </summary>
            /// <param name="data">Textual Intel Hex line</param>
            /// <param name="extendedSegmentAddress">The current Extended Segment Address</param>
            /// <param name="extendedLinearAddress">The current Extended Linear Address</param>
            public void SetData(string data, uint extendedSegmentAddress, uint extendedLinearAddress)
            {
                // Resetting first means IsValid ends up true only when this call's checksum
                // passes.
                Invalidate();

                //Ensure the first char is a ":"
                if (data.Length == 0 || ':' != data[0])
                    throw new Exception("Die übergebenen Daten entsprechen nicht dem geforderten Format.");

                int idxDataCount = 1;
                int idxAddress = 3;
                int idxRecordType = 7;
                int idxData = 9;

                // A space after the colon selects a spaced layout, ": 10 0100 00 data", which
                // shifts every field index; the data bytes stay contiguous.
                if (' ' == data[1])
                {
                    idxDataCount = 2;
                    idxAddress = 5;
                    idxRecordType = 10;
                    idxData = 13;
                }

                byte iByteTemp;
                ushort usShortTemp;

                byte iChecksum = 0;
                byte test;

                //Gets the type
                Byte.TryParse(data.Substring(idxRecordType, 2), NumberStyles.HexNumber, null, out iByteTemp);

                // A failed hex parse leaves the out value at 0, so bad digits read as 0 and are
                // caught only by the checksum.
                this.Type = (Types)iByteTemp;

                // The running byte sum wraps at 256. Count, both address bytes, type and every
                // data byte all go into it.
                iChecksum += iByteTemp;

                //Gets the count
                Byte.TryParse(data.Substring(idxDataCount, 2), NumberStyles.HexNumber, null, out iByteTemp);

                this.Count = iByteTemp;

                iChecksum += iByteTemp;

                //Gets the address
                UInt16.TryParse(data.Substring(idxAddress, 4), NumberStyles.HexNumber, null, out usShortTemp);

                // The absolute address is both bases plus the 16-bit offset; for example, linear
                // base 0x08000000 and offset 0x0100 give 0x08000100.
                this.Address = extendedSegmentAddress + extendedLinearAddress + usShortTemp;

                iChecksum += (byte)(usShortTemp & 0x00FF);
                iChecksum += (byte)((usShortTemp & 0xFF00) >> 8);

                //Gets the data
                this.Data = new byte[Count];

                for (int i = 0; i < Count; i++)
                {
                    Byte.TryParse(data.Substring(idxData + (i * 2), 2), NumberStyles.HexNumber, null, out iByteTemp);

                    this.Data[i] = iByteTemp;
                    iChecksum += iByteTemp;
                }

                //Gets the checksum
                Byte.TryParse(data.Substring(idxData + (Count * 2), 2), NumberStyles.HexNumber, null, out iByteTemp);

                this.Checksum = iByteTemp;
                // A record is valid when all bytes, including the checksum, sum to 0 mod 256. For
                // ":0100000001FE" the sum is 0x01 + 0x01 = 2, and 2 + 0xFE = 0x100, whose low byte
                // is 0.
                test = (byte)(iChecksum + this.Checksum);

                if (test == 0)
                    IsValid = true;
            }
        }
    }
}
