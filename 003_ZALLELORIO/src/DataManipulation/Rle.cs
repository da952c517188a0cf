using System;
using System.Collections.Generic;
using System.IO;

namespace ZALLELOR.IO.DataManipulation
{
    public static class Rle
    {
        /// <summary>
        /// Encodes the data with the run length encoding that makes it shortest. When none makes
        /// it shorter the data stays as it is and None is returned.
        /// </summary>
        public static RleTypes AutoEncoding(ref byte[] aData)
        {
            byte[] aEncoded = Encoding(aData, RleTypes.PackBits, false);
            if (aEncoded == null || aEncoded.Length >= aData.Length)
                return RleTypes.None;
            aData = aEncoded;
            return RleTypes.PackBits;
        }

        /// <summary>
        /// Encodes the data. On failure it throws, or with bThrow false returns null.
        /// </summary>
        public static byte[] Encoding(byte[] aData, RleTypes eRleType, bool bThrow = true)
        {
            switch (eRleType)
            {
                case RleTypes.None:
                    return aData;
                case RleTypes.PackBits:
                    var oResult = new List<byte>();
                    for (int i = 0; i < aData.Length;)
                    {
                        int nRun = 1;
                        while (i + nRun < aData.Length && nRun < 128 && aData[i + nRun] == aData[i])
                            nRun++;
                        if (nRun > 1)
                        {
                            oResult.Add((byte)(257 - nRun));
                            oResult.Add(aData[i]);
                            i += nRun;
                            continue;
                        }
                        int nStart = i;
                        while (i < aData.Length && i - nStart < 128 && (i + 1 >= aData.Length || aData[i + 1] != aData[i]))
                            i++;
                        oResult.Add((byte)(i - nStart - 1));
                        for (int n = nStart; n < i; n++)
                            oResult.Add(aData[n]);
                    }
                    return oResult.ToArray();
                default:
                    if (bThrow)
                        throw new NotSupportedException(eRleType.ToString());
                    return null;
            }
        }

        public static byte[] Decoding(byte[] aData, RleTypes eRleType)
        {
            switch (eRleType)
            {
                case RleTypes.None:
                    return aData;
                case RleTypes.PackBits:
                    var oResult = new List<byte>();
                    for (int i = 0; i < aData.Length;)
                    {
                        int nCount = aData[i++];
                        if (nCount < 128)
                        {
                            if (i + nCount + 1 > aData.Length)
                                throw new InvalidDataException("RLE data cut short");
                            for (int n = 0; n <= nCount; n++)
                                oResult.Add(aData[i++]);
                        }
                        else if (nCount > 128)
                        {
                            if (i >= aData.Length)
                                throw new InvalidDataException("RLE data cut short");
                            for (int n = 0; n < 257 - nCount; n++)
                                oResult.Add(aData[i]);
                            i++;
                        }
                    }
                    return oResult.ToArray();
                default:
                    throw new NotSupportedException(eRleType.ToString());
            }
        }
    }
}
