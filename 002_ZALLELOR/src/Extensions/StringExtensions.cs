/*
 * Extension methods that test characters and strings for binary, octal, decimal or hexadecimal
 * digits, filter, replace, remove and split text, turn digit strings and text into byte arrays,
 * and compare strings in C style. The per-character tests feed the whole-string tests and
 * IsNumberStyle, which picks one of them by base. ParseByteArray uses the same tests to find digit
 * groups, and Reverse to put each group's digits back in order. Each comparison method ends in
 * strcmp, which maps CompareTo onto CompareResult through Math.Sign. No method keeps state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZALLELOR.Extensions
{
    /// <summary>
    /// This class defines various string extensions.
    /// </summary>
    public static class StringExtensions
    {
        #region Char-Mehtoden
        public static bool IsBin(this char c)
        {
            return ((c == '0') || (c == '1')) ? true: false;
        }

        public static bool IsOct(this char c)
        {
            switch (c)
            {
                default:    return false;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':   return true;
            }
        }

        public static bool IsDec(this char c)
        {
            switch (c)
            {
                default:    return false;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':   return true;
            }
        }

        public static bool IsHex(this char c)
        {
            switch (c)
            {
                default:    return false;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case 'A':
                case 'B':
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                case 'a':
                case 'b':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                // Besides the hex digits in both cases, 'x' is accepted, so "0x1F".IsHexString()
                // is true, while 'X' is not.
                case 'x':   return true;            }
        }

        public static byte CharToNibble(this char c)
        {
            switch (c)
            {
                // Any character that is not a hex digit, 'x' included, yields 0 and cannot be told
                // apart from '0', so callers should check IsHex first.
                default:    return 0;
                case '0':   return 0;
                case '1':   return 1;
                case '2':   return 2;
                case '3':   return 3;
                case '4':   return 4;
                case '5':   return 5;
                case '6':   return 6;
                case '7':   return 7;
                case '8':   return 8;
                case '9':   return 9;
                case 'A':
                case 'a':   return 0xa;
                case 'B':
                case 'b':   return 0xb;
                case 'C':
                case 'c':   return 0xc;
                case 'D':
                case 'd':   return 0xd;
                case 'E':
                case 'e':   return 0xe;
                case 'F':
                case 'f':   return 0xf;
            }
        }
        #endregion
        #region String-Methoden
        #region Test von Zeichenfolgen
        public static bool IsBinString(this string szValue)
        {
            // An empty string has no character to fail the test, so it counts as binary; the same
            // holds for the octal, decimal and hex tests.
            foreach (char c in szValue) { if (!c.IsBin()) { return false; } }

            return true;
        }

        public static bool IsOctString(this string szValue)
        {
            foreach (char c in szValue) { if (!c.IsOct()) { return false; } }

            return true;
        }

        public static bool IsDecString(this string szValue)
        {
            NumberFormatInfo    oNfi;

            oNfi = CultureInfo.CurrentUICulture.NumberFormat;

            // Zeichen "Minus" ausschließen
            foreach (char c in szValue)
            {
                // The negative sign of the current UI culture is let through at any position and
                // any number of times, so "1-2" passes. A sign longer than one character never
                // equals a single character and is rejected.
                if ((c.ToString() != oNfi.NegativeSign) && (!c.IsDec()))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsHexString(this string szValue)
        {
            foreach (char c in szValue) { if (!c.IsHex()) { return false; } }

            return true;
        }

        public static bool IsNumberStyle(this string szValue, Int32 nBase)
        {
            switch (nBase)
            {
                default:
                    // Only 2, 8, 10 and 16 are handled; unlike ParseByteArray, which returns an
                    // empty array for other bases, this throws.
                    throw new ArgumentException("Die angegebene Basiszahl wird nicht unterstützt.");
                case 2:
                    return szValue.IsBinString();
                case 8:
                    return szValue.IsOctString();
                case 10:
                    return szValue.IsDecString();
                case 16:
                    return szValue.IsHexString();
            }
        }
        #endregion
        #region String-Operationen
        /// <summary>
        /// Reverses the UTF-16 code units; ParseByteArray uses it to undo the right-to-left order
        /// in which it gathers each digit group.
        /// </summary>
        public static string Reverse(this string szSource)
        {
            Char[] aChars;

            // zerlegen
            aChars = szSource.ToCharArray();
            // drehen...
            Array.Reverse(aChars);
            // ... und neu aufbauen
            return new String(aChars);
        }

        public static string Replace(this string szSource, char[] aOld, char cNew)
        {
            // The replacements run one after another on the updated string.
            foreach (char c in aOld)
            {
                szSource = szSource.Replace(c, cNew);
            }

            return szSource;
        }

        public static string Replace(this string szSource, string[] aOld, string szNew)
        {
            // Order matters because later patterns see earlier results: with aOld {"a","bb"} and
            // szNew "b", "ab" becomes "bb" and then "b". An empty entry makes string.Replace throw
            // ArgumentException.
            foreach (string c in aOld)
            {
                szSource = szSource.Replace(c, szNew);
            }

            return szSource;
        }

        public static string Remove(this string szSource, char cRemove)
        {
            return szSource.Replace(cRemove.ToString(), "");
        }

        public static string Remove(this string szSource, char[] aRemove)
        {
            foreach (char c in aRemove)
            {
                szSource = szSource.Replace(c.ToString(), "");
            }

            return szSource;
        }

        public static string Remove(this string szSource, params string[] aRemove)
        {
            foreach (string c in aRemove)
            {
                szSource = szSource.Replace(c, "");
            }

            return szSource;
        }

        public static string Accepted(this string szSource, char cAccepted)
        {
            return szSource.Accepted(cAccepted.ToString());
        }

        public static string Accepted(this string szSource, char[] aAccepted)
        {
            String  szBack = "";

            // Keeps only characters found in aAccepted, in their original order; duplicates in the
            // set have no effect, and an empty set gives "".
            foreach (char c in szSource)
            {
                if (aAccepted.Contains(c))
                {
                    szBack += c.ToString();
                }
            }

            return szBack;
        }

        public static string Accepted(this string szSource, string szAccepted)
        {
            return szSource.Accepted(szAccepted.ToCharArray());
        }

        public static string ToLetter(this string szSource)
        {
            String  szBack = "";

            foreach (char c in szSource)
            {
                // Char.IsLetter is Unicode-aware, so letters such as 'ä' are kept.
                if (Char.IsLetter(c))
                {
                    szBack += c.ToString();
                }
            }

            return szBack;
        }

        public static string ToLetterAndDigit(this string szSource)
        {
            String  szBack = "";

            foreach (char c in szSource)
            {
                if (Char.IsLetterOrDigit(c))
                {
                    szBack += c.ToString();
                }
            }

            return szBack;
        }

        public static string[] Split(this string szSource, char cSeparator)
        {
            return szSource.Split(cSeparator, StringSplitOptions.None);
        }

        public static string[] Split(this string szSource, char cSeparator, StringSplitOptions eOptions)
        {
            return szSource.Split(new char[] { cSeparator }, eOptions);
        }

        public static string[] Split(this string szSource, string szSeparator)
        {
            return szSource.Split(szSeparator, StringSplitOptions.None);
        }

        public static string[] Split(this string szSource, string szSeparator, StringSplitOptions eOptions)
        {
            return szSource.Split(new string[] { szSeparator }, eOptions);
        }
        #endregion
        #region Konvertierung
        public static byte[] ParseByteArray(this string szString, int nBase)
        {
            switch (nBase)
            {
                // nur für definierte Basen...
                default:
                    // An unsupported base gives an empty array rather than an exception.
                    return new byte[0];
                case 2:
                case 8:
                case 10:
                case 16:
                    break;
            }

            // begin at the end of string
            List<String>    aBytes = new List<String>();
            Int32           n;
            Int32           i;
            Boolean         b;

            // Scans from the last character to the first. Each pass of the inner loop gathers one
            // group, and the outer decrement then steps past the character that closed it.
            for (n = szString.Length - 1; 0 <= n; n--)
            {
                b = false;
                String  s = "";

                for (; 0 <= n; n--)
                {
                    char c = szString[n];

                    switch (nBase)
                    {
                        default: break;
                        case 2:
                            if (!(b = !c.IsBin())) { s += c.ToString(); }
                            // Binary groups close after 8 digits, so "10111" becomes a single byte
                            // 0x17; a non-digit also closes a group and is itself skipped.
                            b = b || (s.Length == 8);
                            break;

                        case 8:
                            if (!(b = !c.IsOct())) { s += c.ToString(); }
                            // Octal groups close after 3 digits, reading from the right.
                            b = b || (s.Length == 3);
                            break;

                        case 10:
                            // Decimal groups have no length limit and end only at a non-digit or
                            // the string start, so "12 300" yields the group "300" and
                            // Convert.ToByte later throws OverflowException.
                            if (!(b = !c.IsDec())) { s += c.ToString(); }
                            break;
                        case 16:
                            if (!(b = !c.IsHex() || ('x' == c))) { s += c.ToString(); }
                            // IsHex also accepts 'x'. It closes the group, and the
                            // character before it is skipped as well.
                            if ('x' == c) { n--; }
                            // Trace for "0x1A2B": groups "AB" and then "12" close on length, and
                            // 'x' then closes an empty group and skips the '0'.
                            b = b || (s.Length == 2);
                            break;
                    }

                    if (b || (0 == n))
                    {
                        // An empty group, such as one made by a separator, adds nothing, so runs
                        // of separators produce no zero bytes.
                        if (0 == s.Length) { break; }

                        aBytes.Add(s.Reverse());
                        break;
                    }
                }
            }

            // build result
            byte[]  aBack = new byte[aBytes.Count];

            // Groups were gathered right to left, so they are read back from the end; for "0x1A2B"
            // the list ["AB","12"] becomes {0x12, 0xAB}.
            for (n = aBytes.Count - 1, i = 0; 0 <= n; n--, i++)
            {
                aBack[i] = Convert.ToByte(aBytes[n], nBase);
            }

            return aBack;
        }

        public static byte[] ToAsciiByteArray(this string szString, bool bIncLength)
        {
            ASCIIEncoding   oEncoding;
            byte[]          aString;

            oEncoding = new ASCIIEncoding();
            // Leading and trailing NUL characters are trimmed first; ASCIIEncoding turns
            // characters outside ASCII into '?'.
            aString = oEncoding.GetBytes(szString.Trim(new char[]{(char)0}));

            // With bIncLength, the two-byte length from BitConverter, in machine byte order, is
            // handed to AddArray together with the encoded bytes. The mask and cast keep only the
            // low 16 bits, so a length of 65536 is written as 0.
            return (bIncLength)
                ? BitConverter.GetBytes((UInt16)(aString.Length & 0xffff)).AddArray(aString)
                : aString;
        }

        public static byte[] ToUtf8ByteArray(this string szString, bool bIncLength = false)
        {
            UTF8Encoding    oEncoding;
            byte[]          aString;

            oEncoding = new UTF8Encoding();
            // The length prefix counts encoded bytes, not characters: "ä" gives 2.
            aString = oEncoding.GetBytes(szString.Trim(new char[]{(char)0}));

            return (bIncLength)
                ? BitConverter.GetBytes((UInt16)(aString.Length & 0xffff)).AddArray(aString)
                : aString;
        }
        #endregion
        #region Compare Stuff
        public static CompareResult strcmp(this string szThis, string szString)
        {
            // Equally when the strings compare equal, else Lower or Bigger as CompareTo orders
            // them. The comparison is culture-sensitive through CompareTo.
            return (CompareResult)Math.Sign(szThis.CompareTo(szString));
        }

        public static CompareResult strncmp(this string szThis, string szString)
        {
            // The limit is the second string's length, so "abcdef".strncmp("abc") compares "abc"
            // with "abc" and gives Equally.
            return szThis.strncmp(szString, szString.Length);
        }

        public static CompareResult strncmp(this string szThis, string szString, int nLength)
        {
            // Math.Min keeps Substring in range when nLength is longer than a string; a negative
            // nLength still makes Substring throw ArgumentOutOfRangeException.
            return szThis.Substring(0, Math.Min(szThis.Length, nLength)).
                strcmp(szString.Substring(0, Math.Min(szString.Length, nLength)));
        }

        public static CompareResult stricmp(this string szThis, string szString)
        {
            // ToLower follows the current culture, so case folding can differ between cultures.
            return szThis.ToLower().strcmp(szString.ToLower());
        }

        public static CompareResult strnicmp(this string szThis, string szString)
        {
            return szThis.strnicmp(szString, szString.Length);
        }

        public static CompareResult strnicmp(this string szThis, string szString, int nLength)
        {
            // Truncates both strings before lowering case, then compares them as stricmp does.
            return szThis.Substring(0, Math.Min(szThis.Length, nLength)).
                stricmp(szString.Substring(0, Math.Min(szString.Length, nLength)));
        }
        #endregion
        #endregion
    } // end of class StringExtensions
} // end of namespace ZALLELOR.Extensions
