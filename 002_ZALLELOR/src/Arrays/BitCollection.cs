using ZALLELOR.Extensions;
using System;
using System.Linq;
using System.Diagnostics;

namespace ZALLELOR.Arrays
{
    /// <summary>
    /// BitCollection, eine Klasse zum Behandeln von Bits.
    /// </summary>
    [DebuggerDisplay("Count = {Count,nq}")]
    public class BitCollection
    {
        /// <summary>
        /// Die Anzahl der Bits in der Sammlung
        /// </summary>
        public int Count
        {
            get { return mCount; }
            private set { mCount = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mCount;

        /// <summary>
        /// Die Bits
        /// </summary>
        public byte[] Data
        {
            get { return mData; }
            private set { mData = value; }
        }


        /// <summary>
        /// Legt fest, ob ein Bit gesetzt ist.
        /// Also 0 oder 1 ist.
        /// </summary>
        public bool this[int nIndex]
        {
            get
            {
                // Bits are stored most significant first within each byte: index 0 is bit 7 of
                // Data[0], and index 9 is bit 6 of Data[1]. Only the array length limits the
                // index, not Count.
                return Data[nIndex / 8].IsBit( 7-(nIndex % 8));
            }

            set
            {
                Data[nIndex / 8] = Data[nIndex / 8].SetBit(7-(nIndex % 8), value);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mData = new byte[0];

        /// <summary>
        /// Erzeugt eine leere Bit-Sammlung
        /// </summary>
        public BitCollection()
        {
        }

        /// <summary>
        /// Erzeugt eine BitCollection aus einem Byte-Array
        /// </summary>
        /// <param name="aData">Das Byte-Array</param>
        public BitCollection(byte[] aData) : this()
        {
            // Replaces the empty array with the decoded one. An empty input throws inside
            // FromByteArray.
            FromByteArray(aData);
        }

        /// <summary>
        /// Einen Wert anhängen.
        /// </summary>
        /// <param name="nValue">Der wert</param>
        /// <param name="nCount">Die Anzahl an Bits</param>
        /// <param name="bIsAlignmentLeft">Wird der nValue hinten ausgerichtet?!</param>
        public void Add(uint nValue, int nCount, bool bIsAlignmentLeft = false)
        {
            // Rechts ausgerichtet normalisieren.

            if (!bIsAlignmentLeft)
            {
                // Verschiebe links

                nValue <<= (32 - nCount);
            }

            // The value is now left-aligned in 32 bits. Shifting it by 32 minus the bit offset
            // puts its first bit right after the used bits of the current top byte. Example: Count
            // 13 gives byte 1 and offset 5, and the value's top bit lands at bit 58.
            int nShiftOpCount = (Count % 8);
            int nBytePos = (Count / 8);

            ulong ulData = ((ulong)nValue) << (32 - nShiftOpCount);       // Verschiebe die Bits an die Position, Überlauf ignorieren!

            Count += nCount;
            // Count is advanced before the loop. nCount now counts bits from the start of the
            // current byte, so offset 5 plus 6 new bits writes two bytes.
            nCount += nShiftOpCount;

            do
            {
                if(nBytePos >=mData.Length)
                {
                    // Grows by the current length plus one (0 to 1, then 3, then 7), with at most
                    // 10 MiB added per step.
                    int nNext = Math.Min(mData.Length + 1, 10 * 1024 * 1024);
                    mData = mData.AddArray(Enumerable.Repeat((byte)0, nNext));
                }
                // Combined with OR, so the bits after Count in the last byte are expected to be
                // zero.
                mData[nBytePos++] |= (byte)(ulData >> 56 & 0xFFUL);
                nCount -= 8;
                ulData <<= 8;
            } while (nCount > 0);
        }

        /// <summary>
        /// Einen Wert auslesen
        /// </summary>
        /// <param name="nPos">Position im Array (Bitindex). Startet mit 0.</param>
        /// <param name="nCount">Anzahl an Bits</param>
        /// <param name="bIsAlignmentLeft">Wird der nValue hinten ausgerichtet?!</param>
        public uint Get(int nPos, int nCount, bool bIsAlignmentLeft = false)
        {
            // Bytes are gathered most significant first. With up to 32 bits plus an offset of up
            // to 7, at most five bytes are needed, and they fit in 64 bits. Reading past Data
            // throws; Count is not checked.
            ulong ulData = 0;
            int nShiftOpCount = (nPos % 8);
            int nBytePos = (nPos / 8);

            //
            //  Die Bytes einlesen
            //

            int nLength = (nCount+ nShiftOpCount);
            do
            {
                ulData <<= 8;           // Platz für das nächste Byte schaffen
                ulData |= mData[nBytePos++];
                nLength -= 8;
            } while (nLength>0);

            // Die Bits ausrichten.

            // Nach rechts ausrichten
            if(nLength <0)
            {
                ulData >>= -nLength;
            }

            // Maskieren
            ulData &= ~(ulong.MaxValue << nCount);

            // Links ausrichten 
            if (bIsAlignmentLeft)
            {
                // Left-aligned, the first bit read becomes bit 31: 4 bits 1011 give 0xB0000000.
                return (uint)(ulData << (32-nCount));
            }

            return (uint)ulData;
        }

        /// <summary>
        /// Der Inhalt der Liste als ByteArray mit einem Kontrollbyte am Anfang.
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            //
            //  Die LE und Dlen einfügen
            //

            int nShiftOpCount = (Count % 8);   
            // Bytes needed for Count bits, rounded up: Count 13 gives 2.
            int nByteCount = (Count / 8) + ((nShiftOpCount == 0) ? 0 : 1);

            // The control byte holds Count % 8. After the 5-bit shift its low three bits head the
            // output and the data bits follow without a gap: Count 13 gives 101 in bits 7 to 5.
            byte[] abyText = ZALLELOR.Extensions.ArrayExtension.ShiftLeft(
                                new byte[] { (byte)(nShiftOpCount) }.
                                        AddArray(mData.SubArray(0, nByteCount)), 
                             5);      // Die Anzahl an Unused Bits kommen als oberste drei Bits (5-7) im ersten Byte der Bezeichnungstable.

            //
            //  Terminator anfügen
            //

            int nBitCount = Count + 3;
            nShiftOpCount = (int)(nBitCount % 8);   
            nByteCount = (int)((nBitCount / 8) + ((nShiftOpCount == 0) ? 0 : 1));

            // The result is only shortened. For Count 13, the 3 header bits plus 13 data bits fill
            // exactly 2 bytes, so the third byte is dropped.
            if (nByteCount < abyText.Length)
            {
                abyText = abyText.SubArray(0, nByteCount);
            }

            return abyText;
        }

        /// <summary>
        /// Erzeugt eine BitCollection aus einem Array mit Daten. Das erste Byte kann ein Kontrollbyte sein als Kontrollbyte ist es für die Interpretation mittels Base64 erforderlich
        /// </summary>
        /// <param name="aData">Das Byte-Array</param>
        public void FromByteArray(byte[] aData)
        {
            //  Soll header sein....

            int nUnusedBitCount = aData[0] >> 5;

            int nBytes = aData.Length - 1;
            if (nUnusedBitCount > 5)
            {
                nBytes--;     // Muss kein Terminatorbyte haben
            }

            this.mData = ArrayExtension.ShiftLeft(aData, 3);      // Die Unused Bytes am Datenanfang löchen (3 bits werden aber nicht gelöscht)
            this.mCount = nBytes * 8 + nUnusedBitCount;
        }
    }
}
