/*
 * Compresses and restores byte arrays by the method ZipTypes names: unchanged, GZip, or a static
 * Huffman code. The Huffman path counts byte frequencies into code lengths, turns those into
 * canonical codes, and stores only the lengths, so the decoder rebuilds identical codes with the
 * same CanonicalCodes call. Compress can turn failures into null; Decompress lets them through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ZALLELOR.IO.DataManipulation
{
    public static class Zip
    {
        /// <summary>
        /// Compresses the data. On failure it throws, or with bThrow false returns null.
        /// </summary>
        public static byte[] Compress(byte[] aData, ZipTypes eZipType, bool bThrow = true)
        {
            // The catch also covers the NotSupportedException of an unknown type, so with bThrow
            // false that case returns null too.
            try
            {
                switch (eZipType)
                {
                    case ZipTypes.None:
                        // Returns the very array passed in, not a copy.
                        return aData;
                    case ZipTypes.GZip:
                        using (var oStream = new MemoryStream())
                        {
                            using (var oZip = new GZipStream(oStream, CompressionMode.Compress))
                                oZip.Write(aData, 0, aData.Length);
                            // Disposing the GZipStream first writes its last block and trailer;
                            // ToArray still works on the MemoryStream that the GZipStream closed.
                            return oStream.ToArray();
                        }
                    case ZipTypes.Huffman:
                        return HuffmanEncode(aData);
                    default:
                        throw new NotSupportedException(eZipType.ToString());
                }
            }
            catch
            {
                if (bThrow)
                    throw;
                return null;
            }
        }

        public static byte[] Decompress(byte[] aData, ZipTypes eZipType)
        {
            switch (eZipType)
            {
                case ZipTypes.None:
                    return aData;
                case ZipTypes.GZip:
                    return SEE.Compression.CompressionHandler.DecompressGZip(aData);
                case ZipTypes.Huffman:
                    return HuffmanDecode(aData);
                default:
                    throw new NotSupportedException(eZipType.ToString());
            }
        }

        // Huffman layout: original length (4 bytes, little endian), the code length of each of
        // the 256 byte values (0 = unused), then the canonical codes, most significant bit first.
        private const int HuffmanHeader = 4 + 256;

        private static byte[] HuffmanEncode(byte[] aData)
        {
            byte[] aLengths = HuffmanLengths(aData);
            ulong[] aCodes = CanonicalCodes(aLengths);
            // Header: 4 length bytes from BitConverter, then the 256 code lengths; empty input
            // yields just these 260 bytes.
            var oResult = new List<byte>(BitConverter.GetBytes(aData.Length));
            oResult.AddRange(aLengths);
            int nBits = 0, nCurrent = 0;
            foreach (byte by in aData)
            {
                for (int nBit = aLengths[by] - 1; nBit >= 0; nBit--)
                {
                    // Code bits go in most significant first, filling each output byte from the
                    // top.
                    nCurrent = (nCurrent << 1) | (int)((aCodes[by] >> nBit) & 1);
                    if (++nBits == 8)
                    {
                        oResult.Add((byte)nCurrent);
                        nBits = nCurrent = 0;
                    }
                }
            }
            // A partial last byte is zero-padded on the right: bits 101 become 10100000; decoding
            // stops at the stored length and never reads the padding.
            if (nBits != 0)
                oResult.Add((byte)(nCurrent << (8 - nBits)));
            return oResult.ToArray();
        }

        private static byte[] HuffmanDecode(byte[] aData)
        {
            if (aData.Length < HuffmanHeader)
                throw new InvalidDataException("Huffman data too short");
            int nLength = BitConverter.ToInt32(aData, 0);
            byte[] aLengths = aData.Skip(4).Take(256).ToArray();
            ulong[] aCodes = CanonicalCodes(aLengths);
            // Keyed by length as well as value: with codes 00, 01 and 1, both 01 and 1 have the
            // value 1.
            var oSymbols = new Dictionary<Tuple<int, ulong>, byte>();
            for (int n = 0; n < 256; n++)
                if (aLengths[n] != 0)
                    oSymbols.Add(Tuple.Create((int)aLengths[n], aCodes[n]), (byte)n);

            byte[] aResult = new byte[nLength];
            int nOut = 0, nCodeLength = 0;
            ulong nCode = 0;
            // Reading starts at bit 2080, just past the header; running out of bits throws instead
            // of reading out of range.
            for (int nBit = HuffmanHeader * 8; nOut < nLength; nBit++)
            {
                if (nBit >= aData.Length * 8 || nCodeLength > 64)
                    throw new InvalidDataException("Huffman data cut short");
                nCode = (nCode << 1) | (ulong)((aData[nBit / 8] >> (7 - nBit % 8)) & 1);
                byte bySymbol;
                // The codes are prefix-free, so the first match is the symbol; the code then
                // restarts for the next one.
                if (oSymbols.TryGetValue(Tuple.Create(++nCodeLength, nCode), out bySymbol))
                {
                    aResult[nOut++] = bySymbol;
                    nCode = 0;
                    nCodeLength = 0;
                }
            }
            return aResult;
        }

        /// <summary>Code length of each byte value from a Huffman tree over its frequencies.</summary>
        private static byte[] HuffmanLengths(byte[] aData)
        {
            var aLengths = new byte[256];
            var oNodes = aData.GroupBy(by => by)
                .Select(g => Tuple.Create((long)g.Count(), new List<byte> { g.Key }))
                .ToList();
            // A single distinct byte value gets no merge and would keep length 0, so it is set to
            // length 1, code 0.
            if (oNodes.Count == 1)
                aLengths[oNodes[0].Item2[0]] = 1;
            while (oNodes.Count > 1)
            {
                oNodes.Sort((a, b) => a.Item1.CompareTo(b.Item1));
                // Each merge of the two smallest counts deepens every byte under it by one: counts
                // a 1, b 1, c 2 give lengths a 2, b 2, c 1.
                var oMerged = Tuple.Create(oNodes[0].Item1 + oNodes[1].Item1, oNodes[0].Item2.Concat(oNodes[1].Item2).ToList());
                foreach (byte by in oMerged.Item2)
                    aLengths[by]++;
                oNodes.RemoveRange(0, 2);
                oNodes.Add(oMerged);
            }
            return aLengths;
        }

        /// <summary>Canonical codes: shorter codes first, equal lengths in byte order.</summary>
        private static ulong[] CanonicalCodes(byte[] aLengths)
        {
            var aCodes = new ulong[256];
            ulong nCode = 0;
            int nPrevious = 0;
            foreach (int n in Enumerable.Range(0, 256).Where(i => aLengths[i] != 0).OrderBy(i => aLengths[i]).ThenBy(i => i))
            {
                // Shifting by the increase in length keeps the codes prefix-free: lengths c 1, a
                // 2, b 2 give c 0, a 10, b 11.
                nCode <<= aLengths[n] - nPrevious;
                nPrevious = aLengths[n];
                aCodes[n] = nCode++;
            }
            return aCodes;
        }
    }
}
