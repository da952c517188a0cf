namespace ZALLELOR.IO.DataManipulation
{
    /// <summary>
    /// Check sums appended to frames and sectors. The value of each type is read little endian
    /// from GetCrcSize bytes.
    /// </summary>
    public enum CrcTypes
    {
        /// <summary>No check sum (0 bytes).</summary>
        None = 0,
        /// <summary>Sum of all bytes, one byte wide.</summary>
        AddByte = 1,
        /// <summary>Parallel cross sum: all bytes XORed, one byte wide.</summary>
        ParallelSumOfDigits = 2,
        SumOfDigits = ParallelSumOfDigits,
        /// <summary>CRC-16/CCITT (polynomial 0x1021, start 0xFFFF), two bytes.</summary>
        CCITT = 3,
        /// <summary>CRC-32 (polynomial 0x04C11DB7 reflected, as in ZIP), four bytes.</summary>
        Crc = 4,
        /// <summary>CRC-16 (polynomial 0x8005 reflected, start 0), two bytes.</summary>
        Crc16 = 5,
        /// <summary>Two's complement of the byte sum, so that data plus check sum add up to 0.</summary>
        Checksum8 = 6,
    }

    /// <summary>
    /// Encryptions; the value must fit a nibble (DleStxOpt info byte).
    /// </summary>
    public enum CryptTypes
    {
        None = 0,
        Off = None,
        /// <summary>Each byte XORed with the previous encrypted byte, its nibbles swapped.</summary>
        NibbleXOR = 1,
        /// <summary>Each byte inverted and rotated left by one bit.</summary>
        InvertRotate = 2,
    }

    public enum ZipTypes
    {
        None = 0,
        GZip = 1,
        Huffman = 2,
    }

    /// <summary>
    /// Run length encodings; the value must fit a nibble (DleStxOpt info byte).
    /// </summary>
    public enum RleTypes
    {
        None = 0,
        Off = None,
        /// <summary>A count byte n, then n + 1 literal bytes (n &lt; 128), or one byte repeated 257 - n times (n &gt; 128).</summary>
        PackBits = 1,
    }

    public enum Endianness
    {
        LittleEndian,
        BigEndian,
    }
}
