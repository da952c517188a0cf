/*
 * Holds one latitude or longitude in the packed integer form below and converts it to decimal
 * degrees, to 4 bytes and to display strings. Value decodes and encodes the packing, FromBytes and
 * GetBytes move the raw integer unchanged, and ToString formats from both Value and the raw
 * minutes; the sign of the raw value alone picks the hemisphere letter.
 */
using System;
using System.Globalization;

namespace ZALLELOR.Map
{
    /// <summary>
    /// One coordinate (latitude or longitude), stored in 4 bytes as the device sends it: degrees
    /// and minutes packed as ggmm,mmmmm, i.e. degrees * 10^7 + minutes * 10^5, negative for south
    /// and west.
    /// </summary>
    public class GeoSquare
    {
        public enum Formats
        {
            /// <summary>Degrees and decimal minutes: 48° 07.40700' N</summary>
            DMM,
            /// <summary>Signed decimal degrees, 4 places: 48.1235</summary>
            Decimal,
            /// <summary>Signed decimal degrees, 6 places: 48.123450</summary>
            Decimal6,
            /// <summary>Degrees, minutes and seconds: 48° 07' 24.42" N</summary>
            DegreeMinutesSeconds,
            /// <summary>Decimal degrees with the hemisphere: 48.12345° N</summary>
            Degrees,
            /// <summary>The stored 4 bytes as hex: 0x1CB04F7C</summary>
            Hex,
        }

        /// <summary>
        /// Only picks the hemisphere letter in ToString: N or S for Latitude, E or W for Longitude.
        /// </summary>
        public enum Directions
        {
            Latitude,
            Longitude,
        }

        /// <summary>
        /// These factors put 48° 07.407' at 480740700; an int holds this packing up to 214 degrees.
        /// </summary>
        private const int DegreeFactor = 10000000;
        private const int MinuteFactor = 100000;

        /// <summary>The stored value, degrees * 10^7 + minutes * 10^5.</summary>
        private int Raw { get; set; }

        public GeoSquare()
        {
        }

        public GeoSquare(int nRaw)
        {
            Raw = nRaw;
        }

        /// <summary>The coordinate in decimal degrees.</summary>
        public double Value
        {
            get
            {
                int nAbs = Math.Abs(Raw);
                // Integer division gives the degrees, the remainder the minutes times 10^5:
                // 480740700 gives 48 + 7.407 / 60 = 48.12345.
                double dValue = nAbs / DegreeFactor + (nAbs % DegreeFactor) / (double)MinuteFactor / 60;
                return Raw < 0 ? -dValue : dValue;
            }
            set
            {
                double dAbs = Math.Abs(value);
                int nDegrees = (int)dAbs;
                // The inverse of the getter: 48.12345 gives 48 degrees and 0.12345 * 60 * 10^5 =
                // 740700, rounded to a whole 10^-5 minute.
                int nMinutes = (int)Math.Round((dAbs - nDegrees) * 60 * MinuteFactor);
                int nRaw = nDegrees * DegreeFactor + nMinutes;
                Raw = value < 0 ? -nRaw : nRaw;
            }
        }

        public void FromBytes(byte[] aData, int nStartIndex)
        {
            // Read in the machine's byte order, the same order GetBytes writes, so the two
            // round-trip.
            Raw = BitConverter.ToInt32(aData, nStartIndex);
        }

        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(Raw);
        }

        public string ToString(Formats eFormat, Directions eDirection)
        {
            double dAbs = Math.Abs(Value);
            int nDegrees = (int)dAbs;
            double dMinutes = (Math.Abs(Raw) % DegreeFactor) / (double)MinuteFactor;
            // A raw value of zero counts as N or E.
            string szHemisphere = eDirection == Directions.Latitude ? (Raw < 0 ? "S" : "N") : (Raw < 0 ? "W" : "E");
            var oCulture = CultureInfo.InvariantCulture;
            switch (eFormat)
            {
                case Formats.DMM:
                    return string.Format(oCulture, "{0}° {1:00.00000}' {2}", nDegrees, dMinutes, szHemisphere);
                case Formats.Decimal:
                    return Value.ToString("0.0000", oCulture);
                case Formats.Decimal6:
                    return Value.ToString("0.000000", oCulture);
                case Formats.DegreeMinutesSeconds:
                    int nMinutes = (int)dMinutes;
                    // Seconds come from the fraction of the minutes: 7.407' gives 7' and 0.407 *
                    // 60 = 24.42".
                    return string.Format(oCulture, "{0}° {1:00}' {2:00.00}\" {3}", nDegrees, nMinutes, (dMinutes - nMinutes) * 60, szHemisphere);
                case Formats.Degrees:
                    return string.Format(oCulture, "{0:0.00000}° {1}", dAbs, szHemisphere);
                case Formats.Hex:
                    // A negative value shows its two's complement bits.
                    return "0x" + Raw.ToString("X8");
                default:
                    throw new ArgumentOutOfRangeException(nameof(eFormat));
            }
        }

        /// <summary>
        /// Compares signed degrees, so south and west sort below north and east; neither operand
        /// may be null.
        /// </summary>
        public static bool operator <(GeoSquare oLeft, GeoSquare oRight)
        {
            return oLeft.Value < oRight.Value;
        }

        public static bool operator >(GeoSquare oLeft, GeoSquare oRight)
        {
            return oLeft.Value > oRight.Value;
        }
    }
}
