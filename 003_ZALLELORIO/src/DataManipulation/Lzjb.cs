using System.Linq;
using System.Text;
using ZALLELOR.Extensions;

namespace ZALLELOR.IO.DataManipulation
{
    /// <summary>
    /// Sliding-window compressor: each control byte flags the next 8 items, a 1 bit marking a
    /// 2-byte phrase and a 0 bit a literal byte.
    /// </summary>
    class Lzjb
    {
        public static byte[] Encoding(byte[] aSrc, bool bAlways = false)
        {
            // Empty input gives null unless bAlways is set, in which case it gives an empty array.
            if (aSrc.Length == 0)
            {
                if (!bAlways)
                {
                    return null;
                }
                else
                {
                    return new byte[0];
                }
            }
            // Output may grow, so the buffer is twice the source length plus room for one full group.
            byte[] aDst = new byte[aSrc.Length * 2 + 17];
            ushort[] aHash = new ushort[1 << 11];

            //
            // Hash table of position of phrases, indexed by the hash function.
            //
            const byte nblkshift = 8;
            const byte nbits = 6;
            const byte mmin = 3;

            // Phrases hold 3 to 66 bytes (6 length bits plus the 3-byte minimum) and reach back up
            // to 1023 bytes (10 offset bits).
            const byte nmatch = (1 << nbits) + mmin - 1;
            const uint nwin = (1U << (16 - nbits)) - 1;

            uint cc;                      // Control character.
            int nSrc = 0, nDst = 0;
            int cpy, dMap = 0, mlen, offset;
            // Starts at 0x80 so the first shift hits 256 and opens a control byte before any data.
            uint mask = (1U << (nblkshift - 1));
            int hp;

            //
            // Empty the compression hash table.
            for (int i = 0; i < aHash.Length; i++)
                aHash[i] = 0;

            for (int i = 0; i < aDst.Length; i++)              // Empty the destination buffer.
                aDst[i] = 0;

            while (nSrc < aSrc.Length)
            {
                if ((mask <<= 1) == (1 << nblkshift))
                {
                    // A group can take up to 17 bytes (control byte plus 8 two-byte phrases). When
                    // that may not fit, the whole source is returned as-is, uncompressed.
                    if (nDst >= aDst.Length - (1 + nblkshift * 2))
                    {
                        cpy = aSrc.Length;
                        dMap = 0;
                        nDst = 0;
                        while (cpy > 0)     // Copy source to destination without compression.
                        {
                            aDst[nDst++] = aSrc[dMap++];
                            cpy-=1;
                        }
                        return aDst.SubArray(0, nDst);
                    }
                    mask = 1;
                    // Records where the current control byte sits so match bits can be set in it
                    // later.
                    dMap = nDst;                                       // Don't forget this important initialization statement.
                    aDst[nDst++] = 0;
                }
                // The 66 bytes needed for the longest match must exist, so the tail is written as
                // literals.
                if (nSrc + nmatch > aSrc.Length)                        // We must not go over the limit of input data.
                {
                    // --
                    // Just copy source data and continue.
                    aDst[nDst++] = aSrc[nSrc++];
                    continue;
                    // --
                }
                hp = ((((aSrc[nSrc] + 13) ^                 // Hash function used in:
                    (aSrc[nSrc + 1] - 13)) ^                //    http://src.opensolaris.org/source/xref/onnv/onnv-gate/usr/src/uts/common/os/compress.c
                    aSrc[nSrc + 2]) & (aHash.Length - 1));
                // Distance back to the last position with the same hash, masked to the 10-bit
                // window.
                cc = (uint)(nSrc - aHash[hp]) & (nwin);
                aHash[hp] = (ushort)nSrc;

                offset = nSrc - (int)cc;

                // A zero distance is excluded, so a phrase never points at itself.
                if (offset >= 0 && offset != nSrc)
                {
                    if (
                        aSrc[nSrc] == aSrc[offset] &&
                        aSrc[nSrc + 1] == aSrc[offset + 1] &&
                        aSrc[nSrc + 2] == aSrc[offset + 2]
                    )
                    {
                        //This must be a phrase, since it was matching on the first 3 characters.
                        aDst[dMap] |= (byte)mask;              // Turn the bit on in the control character.
                        for (mlen = mmin; mlen < nmatch; mlen++)
                        {
                            if (aSrc[nSrc + mlen] != aSrc[offset + mlen])
                                break;          // We found a different character, so phrase should end here.
                        }
                        // Example: length 5 and distance 300 (0x12C) give bytes 0x09 and 0x2C.
                        aDst[nDst++] = (byte)(((mlen - mmin) << (nblkshift - nbits)) | (cc >> 8));
                        aDst[nDst++] = (byte)cc;
                        nSrc += mlen;
                    }
                    else
                    {
                        aDst[nDst++] = aSrc[nSrc++];
                    }
                }
                else
                {
                    aDst[nDst++] = aSrc[nSrc++];
                }
            }
            return aDst.SubArray(0, nDst);          // finally return the result as byte[]
        }

        public static byte[] Decoding(byte[] aSrc)
        {
            if (aSrc.Length == 0)
            {
                return new byte[0];
            }
            // Output starts at twice the input length and grows as needed.
            byte[] aDst = new byte[aSrc.Length * 2];
            //
            // The settings for this sample implementation are taken from usr/src/uts/common/os/compress.c (Solaris OS).
            const byte nblkshift = 8;
            const byte nbits = 6;
            const byte mmin = 3;
            const uint off_mask = ((1U << (16 - nbits)) - 1);
            int nSrc = 0, nDst = 0;               // Work indeces (pointers) for source and destination.
            int cpy, mlen, offset;                // These are temporary working values.
            uint mask = (1U << (nblkshift - 1));  // These variables are part of decompress function.
            uint cc = 0;

            while (nSrc < aSrc.Length && nDst < aDst.Length)
            {
                while (nDst + (1 << nbits) + mmin > aDst.Length)
                    System.Array.Resize(ref aDst, aDst.Length * 2);
                if ((mask <<= 1) == (1 << nblkshift))
                {
                    mask = 1;
                    cc = aSrc[nSrc++];     // Read 8 bits as a control character.
                }
                if ((cc & mask) != 0)       // The corresponding bit in the control byte is 1: Phrase coding.
                {
                    mlen = (aSrc[nSrc] >> (nblkshift - nbits)) + mmin;
                    offset = (int)(((aSrc[nSrc] << nblkshift) | aSrc[nSrc + 1]) & off_mask);    // off_mask (0x03FF) is the maximum value of offset.
                    nSrc += 2;
                    // A distance reaching before the start of the output ends decoding, keeping
                    // only what was produced so far.
                    if ((cpy = nDst - offset) >= 0)
                    {
                        // Copied one byte at a time so that overlapping phrases repeat recently
                        // written bytes.
                        while (((mlen-=1) >= 0) && (nDst < aDst.Length))
                            aDst[nDst++] = aDst[cpy++];
                    }
                    else
                    {
                        return aDst.SubArray(0, nDst);
                    }
                }
                else                        // Source element is not a phrase. It will be copied directly to destination.
                {
                    aDst[nDst++] = aSrc[nSrc++];
                }
            }
            return aDst.SubArray(0, nDst); // finally return the result as byte[]

        }

        /// <summary>
        /// Reads a little-endian 32-bit value at offset.
        /// </summary>
        private int getle32(byte[] p, int offset)
        {
            return ((int)((p)[offset] +
                         ((p)[1 + offset] << 8) +
                         ((p)[2 + offset] << 16) +
                         ((p)[3 + offset] << 24)));
        }

        /// <summary>
        /// The last 4 bytes hold how much larger the output is than the input, e.g. 100 compressed
        /// bytes with 50 there give 150.
        /// </summary>
        public int GetDecompressedSize(byte[] compressed)
        {
            int cPos = compressed.Length - 8;
            int decompressedSize = getle32(compressed, cPos + 4) + compressed.Length;

            return decompressedSize;
        }

        /// <summary>
        /// Works backwards from both ends. decompressed must already have the final size. Returns
        /// false on any inconsistency.
        /// </summary>
        public bool Decompress(byte[] compressed, byte[] decompressed)
        {
            int cPos = compressed.Length - 8;
            int footer = getle32(compressed, cPos);
            int version = getle32(compressed, cPos + 4);

            int dndx, cndx, i, len, offset;
            byte control;

            dndx = decompressed.Length;
            // The start index is the low 24 bits of the footer minus its top byte.
            cndx = (int)(((footer & 0xffffff) - ((uint)((footer & 0xff000000) >> 24))));

            while (dndx != 0)
            {
                control = compressed[--cndx];
                for (i = 0; i < 8; i++)
                {

                    if (dndx <= 0)             //  Stop if the destination buffer is full.
                        break;

                    // Control bits are used from the high bit down.
                    if ((control & 0x80) != 0)   //Control MS bit is 1.
                    {
                        cndx -= 2;
                        offset = (compressed[cndx] | compressed[cndx + 1] << 8);
                        // The 16-bit token holds a length of 3 to 18 in its top 4 bits and an
                        // offset minus 2 in its low 12 bits. The copy comes from bytes already
                        // written after dndx.
                        len = ((offset >> 12) & 0xf) + 3;
                        offset = (offset & 0xfff) + 2;
                        if (dndx < len)
                            return false;

                        for (int j = 0; j < len; j++)
                        {
                            if (dndx + offset >= decompressed.Length)
                                return false;
                            byte b = decompressed[dndx + offset];
                            decompressed[--dndx] = b;
                        }
                    }
                    else                      //Control MS bit is 0.
                    {
                        if (dndx < 1)
                            return false;
                        decompressed[--dndx] = compressed[--cndx];
                    }
                    control <<= 1;
                }
            }

            // Succeeds only if every compressed byte was used.
            if (cndx != 0)
                return false;

            return true;
        }
    }
}
