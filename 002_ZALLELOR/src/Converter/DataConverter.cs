using ZALLELOR.Extensions;
using System;
using System.Text;

namespace ZALLELOR.Converter
{
    /// <summary>
    /// Eine Klasse um zwischen verschiedenen Datenformaten zu konvertieren
    /// </summary>
    public class DataConverter
    {
        /// <summary>
        /// Wandelt ein Byte-Array in einen String um
        /// </summary>
        /// <param name="abyData">Die umzuwandelnden Daten</param>
        /// <param name="nBase">Das Format (2=Binär, 8=Oktal, 10=Dezimal, 16=Hex).</param>
        /// <returns>Der gewandelte String</returns>
        public static string ByteArrayToString(byte[] abyData, int nBase)
        {
            string szRet = "";
            foreach (byte byData in abyData)
            {
                string szBuffer = Convert.ToString(byData, nBase);
                // Binary, octal and hex are zero-padded to a fixed width per byte (8, 3 and 2
                // digits); decimal is not padded. Convert.ToString throws for any base other than
                // 2, 8, 10 or 16.
                switch (nBase)
                {
                    case 2:
                        szBuffer = szBuffer.PadLeft(8, '0');
                        break;
                    case 8:
                        szBuffer = szBuffer.PadLeft(3, '0');
                        break;
                    case 16:
                        szBuffer = szBuffer.PadLeft(2, '0');
                        break;
                }
                // Each piece gets a leading space that Trim removes at the end, so {0x0A, 0xFF} in
                // base 16 gives "0A FF" and an empty array gives "".
                szRet += " " + szBuffer;
            }
            return szRet.Trim().ToUpper();
        }

        /// <summary>
        /// Wandelt ein Byte-Array in einen ASCII-String um
        /// </summary>
        /// <param name="abyData">Die umzuwandelnden Daten</param>
        /// <param name="bZeroIgnore">Bestimmt ob Nullen ignoriert werden, sollen(True) oder für das Trennen verwendet werden (False).</param>
        /// <returns>Der gewandelte String</returns>
        public static string ByteArrayToAsciiString(byte[] abyData, bool bZeroIgnore= false)
        {
            // Unless zeros are ignored, the text ends at the first zero byte: {0x41, 0x00, 0x42}
            // gives "A".
            if(!bZeroIgnore)
            {
                int nIndex = abyData.IndexOf((byte)0);
                if (nIndex >= 0)
                {
                    abyData = abyData.SubArray(0, nIndex);
                }
            }
            System.Text.ASCIIEncoding objASCII = new System.Text.ASCIIEncoding();
            // Bytes above 0x7F decode as '?'.
            string szRet = System.Text.Encoding.ASCII.GetString(abyData);
            szRet = objASCII.GetString(abyData);
            if (!bZeroIgnore)
            {
                int nIndex = szRet.IndexOf('\0');
                if (nIndex >= 0)
                {
                    szRet = szRet.Substring(0, nIndex);
                }
            }
            return szRet;
        }
    }
}
