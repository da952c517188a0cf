using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALLELOR.IO.DataManipulation
{
    public static class Crc
    {
        public static int GetCrcSize(CrcTypes eCrcType)
        {
            switch (eCrcType)
            {
                case CrcTypes.None: return 0;
                case CrcTypes.CCITT:
                case CrcTypes.Crc16: return 2;
                case CrcTypes.Crc: return 4;
                default: return 1;
            }
        }

        public static ulong CalcCrc(IEnumerable<byte> oData, CrcTypes eCrcType)
        {
            switch (eCrcType)
            {
                case CrcTypes.None:
                    return 0;
                case CrcTypes.AddByte:
                    return (byte)oData.Aggregate(0, (nSum, by) => nSum + by);
                case CrcTypes.ParallelSumOfDigits:
                    return (byte)oData.Aggregate(0, (nSum, by) => nSum ^ by);
                case CrcTypes.Checksum8:
                    return (byte)-oData.Aggregate(0, (nSum, by) => nSum + by);
                case CrcTypes.CCITT:
                {
                    ushort wCrc = 0xFFFF;
                    foreach (byte by in oData)
                    {
                        wCrc ^= (ushort)(by << 8);
                        for (int nBit = 0; nBit < 8; nBit++)
                            wCrc = (ushort)((wCrc & 0x8000) != 0 ? (wCrc << 1) ^ 0x1021 : wCrc << 1);
                    }
                    return wCrc;
                }
                case CrcTypes.Crc16:
                {
                    ushort wCrc = 0;
                    foreach (byte by in oData)
                    {
                        wCrc ^= by;
                        for (int nBit = 0; nBit < 8; nBit++)
                            wCrc = (ushort)((wCrc & 1) != 0 ? (wCrc >> 1) ^ 0xA001 : wCrc >> 1);
                    }
                    return wCrc;
                }
                case CrcTypes.Crc:
                {
                    uint uCrc = 0xFFFFFFFF;
                    foreach (byte by in oData)
                    {
                        uCrc ^= by;
                        for (int nBit = 0; nBit < 8; nBit++)
                            uCrc = (uCrc & 1) != 0 ? (uCrc >> 1) ^ 0xEDB88320 : uCrc >> 1;
                    }
                    return ~uCrc;
                }
                default:
                    throw new NotSupportedException(eCrcType.ToString());
            }
        }

        /// <summary>The check sum as GetCrcSize bytes, low byte first.</summary>
        public static byte[] ByArrayCrc(IEnumerable<byte> oData, CrcTypes eCrcType)
        {
            ulong nCrc = CalcCrc(oData, eCrcType);
            byte[] aCrc = new byte[GetCrcSize(eCrcType)];
            for (int i = 0; i < aCrc.Length; i++)
                aCrc[i] = (byte)(nCrc >> (8 * i));
            return aCrc;
        }

        /// <summary>The check sum value of bytes written by ByArrayCrc.</summary>
        public static ulong Convert(byte[] aCrc, CrcTypes eCrcType)
        {
            ulong nCrc = 0;
            for (int i = Math.Min(aCrc.Length, GetCrcSize(eCrcType)) - 1; i >= 0; i--)
                nCrc = (nCrc << 8) | aCrc[i];
            return nCrc;
        }

        /// <summary>Sum of all bytes, two bytes wide.</summary>
        public static ushort CalcCrcAddUShort(byte[] aData)
        {
            return (ushort)aData.Aggregate(0, (nSum, by) => nSum + by);
        }
    }
}
