using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace RalleRex.Data {
    /// <summary>
    /// Anzeigeerweiterungen für eine <see cref="ValueExtensions"/>
    /// </summary>
    public sealed class ValueExtensions : PropertyExtensions {
        /// <summary>
        /// Daten für MinMax-Werte
        /// </summary>
        public MinMaxInfo MinMax { get { return mMinMax; } internal set { mMinMax = value; } }
        /// <summary>
        /// Daten für Poll-Zyklus
        /// </summary>
        public PollCycleInfo PollCycle { get { return mPollCycle; } internal set { mPollCycle = value; } }
        /// <summary>
        /// Daten für LED-Farbe
        /// </summary>
        public LEDColorInfo LEDColor { get { return mLEDColor; } internal set { mLEDColor = value; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MinMaxInfo mMinMax = new MinMaxInfo();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PollCycleInfo mPollCycle = new PollCycleInfo();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LEDColorInfo mLEDColor = new LEDColorInfo();
        /// <summary>
        /// Legt eine Instanz an
        /// </summary>
        public ValueExtensions() {
            // All three views share the same 8 bytes, so each one must point back here before use.
            MinMax.Extension = this;
            PollCycle.Extension = this;
            LEDColor.Extension = this;
        }
        public ValueExtensions(ValueExtensions oExtensions) {
            MinMax.Extension = this;
            PollCycle.Extension = this;
            LEDColor.Extension = this;
            // Copies the 8-byte value, so the copy keeps its own array.
            ValueBase = oExtensions.ValueBase;
        }
        /// <summary>
        /// Verwaltung von unkonvertierten Min-Max-Werten
        /// </summary>
        public class MinMaxInfo : NotifyUnionBase {
            /// <summary>
            /// Erster Wert als sortierten vorzeichenlosen Integerwert
            /// </summary>
            public uint UMinValue { get { return BitConverter.ToUInt32(Extension.DataBase, 0); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 0, 4); } }
            /// <summary>
            /// Zweiter Wert als sortierten vorzeichenlosen Integerwert
            /// </summary>
            public uint UMaxValue { get { return BitConverter.ToUInt32(Extension.DataBase, 4); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 4, 4); } }
            /// <summary>
            /// Erster Wert als sortierten vorzeichenbehafteten Integerwert
            /// </summary>
            public int SMinValue { get { return BitConverter.ToInt32(Extension.DataBase, 0); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 0, 4); } }
            /// <summary>
            /// Zweiter Wert als sortierten vorzeichenbehafteten Integerwert
            /// </summary>
            public int SMaxValue { get { return BitConverter.ToInt32(Extension.DataBase, 4); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 4, 4); } }
        }
        /// <summary>
        /// The milliseconds sit in bytes 4 to 7, the same bytes as the MinMax maximum and the LED
        /// flash time. Setting Cycle drops fractional milliseconds, so 1.9 ms is stored as 1.
        /// </summary>
        public class PollCycleInfo : NotifyUnionBase {
            /// <summary>
            /// Millisekunden für den Polling-Zyklus
            /// </summary>
            public uint Millisecound { get { return BitConverter.ToUInt32(Extension.DataBase, 4); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 4, 4); } }
            /// <summary>
            /// Polling-Zyklus im <see cref="TimeSpan"/>
            /// </summary>
            public TimeSpan Cycle { get { return TimeSpan.FromMilliseconds(Millisecound); } internal set { Millisecound = (UInt32)value.TotalMilliseconds; } }
        }
        /// <summary>
        /// Layout of the 8 bytes: bits 0 to 11 hold ColorOff, bits 12 to 23 hold ColorOn, byte 3
        /// holds the blur radius and bytes 4 to 7 hold the flash time in milliseconds.
        /// </summary>
        public class LEDColorInfo : NotifyUnionBase {
            /// <summary>
            /// Millisekunden für die LED-Flash zeit
            /// </summary>
            public UInt32 Millisecound { get { return BitConverter.ToUInt32(Extension.DataBase, 4); } internal set { Array.Copy(BitConverter.GetBytes(value), 0, Extension.DataBase, 4, 4); } }
            /// <summary>
            /// LED-Flash zeit im <see cref="TimeSpan"/>
            /// </summary>
            public TimeSpan Cycle { get { return TimeSpan.FromMilliseconds(Millisecound); } internal set { Millisecound = (UInt32)value.TotalMilliseconds; } }
            /// <summary>
            /// Unschärfe für das Licht am Wert
            /// </summary>
            public double BlurRadius { get { return Math.Min(Math.Max((int)Extension.DataBase[3], 3), 50); } internal set { Extension.DataBase[3] = (byte)(((int)value) & 0xFF); } }

            /// <summary>
            /// Transformiert eine verkürzte Farbmischung in nützliche Farben
            /// </summary>
            static Color FromNibbleRgb(UInt16 wRgb) {
                // Takes the 12-bit value as three 4-bit channels. For example, 0xC41 gives R=0xC,
                // G=0x4 and B=0x1.
                Byte byRValue = (Byte)(((wRgb >> 8) & 0xF));
                Byte byGValue = (Byte)(((wRgb >> 4) & 0xF));
                Byte byBValue = (Byte)(((wRgb >> 0) & 0xF));
                return FromNibbleRgb(byRValue, byGValue, byBValue);
            }
            /// <summary>
            /// Transformiert verkürzte Farbwerte in nützliche Farben
            /// </summary>
            static Color FromNibbleRgb(Byte byRValue, Byte byGValue, Byte byBValue) {
                // Repeats the nibble in both halves so that 0x0 maps to 0x00 and 0xF maps to 0xFF.
                // For example, 0xC becomes 0xCC.
                byRValue = (Byte)(byRValue + (byRValue << 4));
                byGValue = (Byte)(byGValue + (byGValue << 4));
                byBValue = (Byte)(byBValue + (byBValue << 4));
                return Color.FromRgb(byRValue, byGValue, byBValue);
            }

            /// <summary>
            /// Farbe darzustellen wenn der LED-Pin HI ist ind er Spezifikation V1.xx
            /// </summary>
            public Color ColorOn {
                get {
                    // Bits 12 to 23 of the raw value.
                    return FromNibbleRgb((UInt16)((Extension.ValueBase >> 12) & 0xFFF));
                }
                internal set {
                    // Keeps only the high nibble of each channel, so color detail is lost. For
                    // example, R=0xC8, G=0x40 and B=0x1F pack to 0xC41, which reads back as 0xCC,
                    // 0x44, 0x11.
                    Int32 nValue = ((value.R & 0xF0) << 4) + ((value.G & 0xF0)) + ((value.B & 0xF0) >> 4);
                    // Clears only bits 12 to 23 before inserting, so ColorOff, the blur byte and
                    // the time stay unchanged.
                    Extension.ValueBase = (Extension.ValueBase & ~0x0_000000_FFF000UL) | (((UInt64)nValue) << 12);
                }
            }
            /// <summary>
            /// Farbe darzustellen wenn der LED-Pin LO ist ind er Spezifikation V1.xx
            /// </summary>
            public Color ColorOff {
                get {
                    // Bits 0 to 11 of the raw value.
                    return FromNibbleRgb((UInt16)((Extension.ValueBase >> 0) & 0xFFF));
                }
                internal set {
                    Int32 nValue = ((value.R & 0xF0) << 4) + ((value.G & 0xF0)) + ((value.B & 0xF0) >> 4);
                    // Clears only bits 0 to 11, so ColorOn and the upper bytes stay unchanged.
                    Extension.ValueBase = (Extension.ValueBase & ~0x0_000000_000FFFUL) | (((UInt64)nValue) << 0);
                }
            }
        }
    }
}
