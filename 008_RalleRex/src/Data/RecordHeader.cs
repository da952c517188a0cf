namespace RalleRex.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.InteropServices;
    using ZALLELOR;
    using ZALLELOR.Extensions;
    using ZALLELOR.IO.DataManipulation;
    using RalleRex.Strings;

    /// <summary>
    /// Beschreibt den globalen Header des Datenrekords.
    /// </summary>
    [Serializable()]
    [DebuggerDisplay("{GetType().Name,nq}")]
    public sealed class RecordHeader : INotifyPropertyChanged
    {
        /// <summary>Event für Änderung von Daten.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>H-Struktur/Sektor.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HStruct mHStruct = new HStruct();

        /// <summary>
        /// Benachrichtigung dass die H-Struktur komplett geändert wurde.
        /// </summary>
        public void NotifyHStructChanged()
        {
            // Raises one event for each property read from mHStruct. A new public property over
            // the struct needs a line here.
            NotifyPropertyChanged("SerialNumber");
            NotifyPropertyChanged("FwVersion");
            NotifyPropertyChanged("BaseClock");
            NotifyPropertyChanged("BaseTime");
            NotifyPropertyChanged("HighTime");
            NotifyPropertyChanged("ThenTime");
            NotifyPropertyChanged("DriverID");
            NotifyPropertyChanged("DriverName");
            NotifyPropertyChanged("EventTime");
            NotifyPropertyChanged("CrashDistance");
            NotifyPropertyChanged("CrashPriority");
        }

        /// <summary>
        /// Löst das PropertyChangedEvent aus.
        /// </summary>
        /// <param name="szPropertyName">Feld das geändert wurde.</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            // Copy the handler first so that a concurrent unsubscribe cannot leave a null delegate
            // between the check and the call.
            PropertyChangedEventHandler onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        /// <summary>
        /// Rekordtyp (Obere Nibble des H-Struct->Type).
        /// </summary>
        private HeaderTypes HeaderType
        {
            get
            {
                // Only the upper nibble identifies the header type. The lower nibble is masked
                // off, so a Type of 0x23 compares as 0x20.
                return (HeaderTypes)(byte)(mHStruct.Type & 0xf0);
            }
        }

        /// <summary>
        /// CRC im Header (CRC für den 1. Sektor).
        /// </summary>
        private ushort CrcSector1
        {
            get
            {
                return mHStruct.CRC;
            }
        }

        /// <summary>
        /// CRC im Header (CRC für den 2. Sektor).
        /// </summary>
        private ushort CrcSector2
        {
            get
            {
                return mHStruct.LogCRC;
            }
        }

        /// <summary>
        /// Anzahl der Signale (>0).
        /// </summary>
        internal int SignalCount
        {
            get
            {
                return mHStruct.SignalCnt;
            }
        }

        /// <summary>
        /// Anzahl der Option
        /// </summary>
        internal int OptionCount
        {
            get
            {
                return mHStruct.OptHeaderCnt;
            }
        }

        /// <summary>
        /// Offset zu den Fixed-Signal-Headern (exkl. des DataStartOffset).
        /// </summary>
        internal int SignalFixHeaderOffset
        {
            get
            {
                return (int)mHStruct.SignalHdrFixOffset;
            }
        }

        /// <summary>
        /// Offset zu den Variable-Signal-Headern (exkl. des DataStartOffset).
        /// </summary>
        internal int SignalVarHeaderOffset
        {
            get
            {
                return (int)mHStruct.SignalHdrVarOffset;
            }
        }

        /// <summary>
        /// Offset zu den Optionen (exkl. des DataStartOffset).
        /// </summary>
        internal int OptionHeaderOffset
        {
            get
            {
                return (int)mHStruct.OptHdrOffset;
            }
        }

        /// <summary>
        /// Startposition der Nutzdaten nach dem Header.
        /// 0=Zeitpunktbezogen
        /// >0=Sektoren
        /// </summary>
        internal int DataOffset
        {
            get
            {
                return (int)mHStruct.DataOffset;
            }
        }

        /// <summary>
        /// Offset zu den 100m-Signal-Headern (exkl. des DataStartOffset).
        /// </summary>
        internal int Meter100HeaderOffset
        {
            get
            {
                return (int)mHStruct.M100HdrOffset;
            }
        }

        /// <summary>
        /// Seriennummer.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return mHStruct.SerialNo;
            }
        }

        /// <summary>
        /// Version.
        /// </summary>
        [DebuggerDisplay("{FwVersion.ToString(),nq}")]
        public ZALLELOR.Version FwVersion
        {
            get
            {
                // A new Version is built from the 16 raw bytes on every read, so two reads never
                // return the same instance.
                return new ZALLELOR.Version(mHStruct.FwVersion);
            }
        }

        /// <summary>
        /// Takt-Zeit.
        /// </summary>
        [DebuggerDisplay("{BaseClock.ToString(\"G\"),nq}", Type = "{BaseClock.GetType().Name,nq}")]
        public TimeSpan BaseClock
        {
            get
            {
                // BaseTick counts in steps of 10 TimeSpan ticks (1 µs, since a tick is 100 ns), so
                // a BaseTick of 1000 gives 1 ms. The largest value, 65535 * 10, still fits in int.
                return new TimeSpan(mHStruct.BaseTick * 10);
            }
        }

        /// <summary>
        /// Zeitverschiebung des Signalkopfes.
        /// </summary>
        [DebuggerDisplay("{BaseTime.ToString(\"G\"),nq}", Type = "{BaseTime.GetType().Name,nq}")]
        public TimeSpan BaseTime
        {
            get
            {
                // TvTime counts BaseClock steps, so a TvTime of 500 with a BaseTick of 1000 gives
                // 500 ms. HighTime and ThenTime scale the same way.
                return TimeSpan.FromTicks(mHStruct.TvTime * BaseClock.Ticks);
            }
        }

        /// <summary>
        /// "Vor-Trigger-Zeitverschiebung" der vorangegangenen Signale.
        /// </summary>
        [DebuggerDisplay("{HighTime.ToString(\"G\"),nq}", Type = "{HighTime.GetType().Name,nq}")]
        public TimeSpan HighTime
        {
            get
            {
                return TimeSpan.FromTicks(mHStruct.Tc_preTime * BaseClock.Ticks);
            }
        }

        /// <summary>
        /// "Nach-Trigger-Zeitverschiebung" der auf ein Signalhdr. folgenden Signale.
        /// </summary>
        [DebuggerDisplay("{ThenTime.ToString(\"G\"),nq}", Type = "{ThenTime.GetType().Name,nq}")]
        public TimeSpan ThenTime
        {
            get
            {
                return TimeSpan.FromTicks(mHStruct.TnTime * BaseClock.Ticks);
            }
        }

        /// <summary>
        /// Fahrernummer.
        /// </summary>
        public string DriverID
        {
            get
            {
                return mHStruct.DriverID;
            }
        }

        /// <summary>
        /// Zeit des Messereignises.
        /// </summary>
        [DebuggerDisplay("{EventTime.ToString(\"dd.MM.yyyy hh:mm:ss,ffff\"),nq}", Type = "{EventTime.GetType().Name,nq}")]
        public DateTime EventTime
        {
            get
            {
                // Seconds since 2000-01-01, so a stored value of 90 gives 2000-01-01 00:01:30.
                return new DateTime(2000, 1, 1) + TimeSpan.FromSeconds(mHStruct.EventTime);
            }

            internal set
            {
                // The cast drops fractions of a second, so 00:01:30.7 stores 90 and reads back as
                // 00:01:30.
                mHStruct.EventTime = (uint)(value - new DateTime(2000, 01, 01)).TotalSeconds;

                NotifyPropertyChanged("EventTime");
            }
        }

        /// <summary>
        /// Fahrername.
        /// </summary>
        public string DriverName
        {
            get
            {
                return mHStruct.DriverName;
            }
        }

        /// <summary>
        /// Kilometerstand bei Auslösung des Crashs.
        /// </summary>
        public ulong CrashDistance
        {
            get
            {
                return mHStruct.TriggerKmStand;
            }

            internal set
            {
                mHStruct.TriggerKmStand = value;

                NotifyPropertyChanged("CrashDistance");
            }
        }

        /// <summary>
        /// Prioritätswert des Ereignisses (Big-Endian).
        /// </summary>
        public byte CrashPriority
        {
            get
            {
                return mHStruct.Prio;
            }

            internal set
            {
                mHStruct.Prio = value;

                NotifyPropertyChanged("CrashPriority");
            }
        }

        /// <summary>
        /// ID des Ereignistyp.
        /// </summary>
        public byte RecordType
        {
            get
            {
                return mHStruct.RecordType;
            }

            internal set
            {
                mHStruct.RecordType = value;

                NotifyPropertyChanged("RecordType");
            }
        }

        /// <summary>
        /// Konvertiert Byte-Array zu RecordHeader.
        /// CRC-Prüfung und Typumwandlung.
        /// </summary>
        /// <param name="aData">Datenarray.</param>
        /// <param name="OnFailedToInterpretData">Callback-Funktion</param>
        /// <exception cref="InvalidDataException">Wenn der Header ungültig ist.</exception>
        internal void SetFromByteArray(byte[] aData, FailedToInterpretDataDelegate OnFailedToInterpretData)
        {
            // The 128-byte header is two 64-byte halves, each ending in a 2-byte CRC over its
            // first 62 bytes. CRC at bytes 62-63 covers bytes 0-61, and LogCRC at bytes 126-127
            // covers bytes 64-125. HStruct's field order and sizes must keep these offsets.
            mHStruct = aData.ByteArrayToStruct<HStruct>(0);

            // mHStruct is replaced and listeners are notified before any check, so after a throw
            // the properties still show the rejected header's values.
            this.NotifyHStructChanged();

            // The type is checked before the CRCs, so a wrong type is reported even when the
            // checksums would also fail.
            if (this.HeaderType != HeaderTypes.Original)
            {
                throw new InvalidDataException(DataError.RecRawDataGlobHeadType);
            }

            // Both ranges stop before their CRC field so the stored checksum is not part of its
            // own sum. aData must hold at least 126 bytes.
            ushort nCrcSector1 = Crc.CalcCrcAddUShort(aData.SubArray(0, 62));
            ushort nCrcSector2 = Crc.CalcCrcAddUShort(aData.SubArray(64, 62));

            if (this.CrcSector1 != nCrcSector1)
            {
                throw new InvalidDataException(string.Format(DataError.RecRawDataGlobCrc1, this.CrcSector1, nCrcSector1));
            }

            // The first half is checked before the second, so only the first mismatch is reported.
            if (this.CrcSector2 != nCrcSector2)
            {
                throw new InvalidDataException(string.Format(DataError.RecRawDataGlobCrc2, this.CrcSector2, nCrcSector2));
            }
        }

        /// <summary>
        /// Konvertiert einen 1-Byte Wert in enum RecordFormats.
        /// </summary>
        /// <param name="byRecordFormat">Konvertierter Wert.</param>
        /// <returns>Wert des enum.</returns>
        /// <exception cref="Exception">Wenn der Wert nicht definiert im enum ist.</exception>
        private static RecordFormats RecordFormatConverter(byte byRecordFormat)
        {
            var extEnum = new EnumExtension(typeof(RecordFormats));
            RecordFormats eRecordFormat = (RecordFormats)extEnum.FromExtendedValue(byRecordFormat);

            if (!Enum.IsDefined(typeof(RecordFormats), eRecordFormat))
            {
                throw new Exception(string.Format(DataError.RecRawDataFormatType, byRecordFormat, typeof(RecordFormats).FullName));
            }

            return eRecordFormat;
        }

        /// <summary>
        /// Dekodiert die Rohdaten in der H-Struktur.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 128)]
        private struct HStruct
        {
            /// <summary>Version des globalen Headers.</summary>
            public byte Version;

            /// <summary>Typ des globalen Headers.</summary>
            public byte Type;

            /// <summary>Seriennummer 0;0x00 terminiert, voll auffüllend.</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string SerialNo;

            /// <summary>Firmwareversion 0;0x20 terminiert, voll auffüllend.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] FwVersion;

            /// <summary>
            /// Bytes 26-31 are not exposed. They hold the place so that SignalCnt stays at offset
            /// 32.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
            private byte[] TBD1;

            /// <summary>Anzahl der Signale (>0).</summary>
            public byte SignalCnt;

            /// <summary>Anzahl der Opt. Headers.</summary>
            public byte OptHeaderCnt;

            /// <summary>Offset zu den Fixed-Signal-Headern (exkl. des DataStartOffset).</summary>
            public uint SignalHdrFixOffset;

            /// <summary>Offset zu den Variable-Signal-Headern (exkl. des DataStartOffset).</summary>
            public uint SignalHdrVarOffset;

            /// <summary>Offset zu den Optionen (exkl. des DataStartOffset).</summary>
            public uint OptHdrOffset;

            /// <summary>Startposition der Nutzdaten nach dem Header.</summary>

            // 0=Zeitpunktbezogen
            // >0=Sektoren
            public uint DataOffset;

            /// <summary>Offset zu den 100m-Signal-Headern (exkl. des DataStartOffset).</summary>
            public uint M100HdrOffset;

            /// <summary>Basis-Zeitraster.</summary>
            public ushort BaseTick;

            /// <summary>Zeitverschiebung des Signalkopfes.</summary>
            public ushort TvTime;

            /// <summary>"Vor-Trigger-Zeit" der vorangegangenen Signale.</summary>
            public ushort Tc_preTime;

            /// <summary>"Nach-Trigger-Zeit" der auf ein Signalhdr. folgenden Signale.</summary>
            public ushort TnTime;

            /// <summary>CRC über die Bytes 0 bis 61.</summary>
            public ushort CRC;

            /// <summary>Fahrernummer 0;0x00 terminiert, voll auffüllend.</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string DriverID;

            /// <summary>Fahrername 0;0x00 terminiert, voll auffüllend.</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string DriverName;

            /// <summary>
            /// Bytes 96-107, which keep RecordType at offset 108.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12, ArraySubType = UnmanagedType.U1)]
            private byte[] TBD2;

            /// <summary>ID des Ereignistyp.</summary>
            public byte RecordType;

            /// <summary>Datenformatversion (0=RAW, ... 100=XMCT, 200=ZIP).</summary>
            public byte DataFormat;

            /// <summary>
            /// Bytes 110-111, which keep the 8-byte TriggerKmStand at offset 112.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.U1)]
            private byte[] TBD3;

            /// <summary>Kilometerstand bei Auslösung des Crashs.</summary>
            public ulong TriggerKmStand;

            /// <summary>Crash-Ereigniszeit relativ zu 01.01.2000.</summary>
            public uint EventTime;

            /// <summary>Prioritätswert des Ereignisses (Big-Endian).</summary>
            public byte Prio;

            /// <summary>
            /// Byte 125, which places LogCRC at offset 126 so the struct ends at exactly 128 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.U1)]
            private byte[] TBD4;

            /// <summary>CRC über die Bytes 64 bis 125.</summary>
            public ushort LogCRC;
        }
    }
}
