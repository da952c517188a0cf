using System;
using ZALLELOR.Extensions;

namespace ZALLELOR.IO.DataManipulation
{
    public static class Crypt
    {
        public static byte[] Encrypt(byte[] aData, CryptTypes eCryptType)
        {
            byte[] aResult = new byte[aData.Length];
            byte byPrevious = 0;
            for (int i = 0; i < aData.Length; i++)
            {
                switch (eCryptType)
                {
                    case CryptTypes.None:
                        aResult[i] = aData[i];
                        break;
                    case CryptTypes.NibbleXOR:
                        byPrevious = aResult[i] = (byte)(aData[i] ^ SwapNibbles(byPrevious));
                        break;
                    case CryptTypes.InvertRotate:
                        aResult[i] = ((byte)~aData[i]).RotateLeft(1);
                        break;
                    default:
                        throw new NotSupportedException(eCryptType.ToString());
                }
            }
            return aResult;
        }

        public static byte[] Decrypt(byte[] aData, CryptTypes eCryptType)
        {
            if (eCryptType == CryptTypes.NibbleXOR)
                return SEE.Cryptography.Crypt.DecryptNibbleXOR(aData);
            byte[] aResult = new byte[aData.Length];
            for (int i = 0; i < aData.Length; i++)
            {
                switch (eCryptType)
                {
                    case CryptTypes.None:
                        aResult[i] = aData[i];
                        break;
                    case CryptTypes.InvertRotate:
                        aResult[i] = (byte)~aData[i].RotateRight(1);
                        break;
                    default:
                        throw new NotSupportedException(eCryptType.ToString());
                }
            }
            return aResult;
        }

        private static byte SwapNibbles(byte byValue)
        {
            return (byte)((byValue << 4) | (byValue >> 4));
        }
    }
}
