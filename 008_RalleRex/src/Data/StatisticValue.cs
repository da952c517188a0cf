/*
 * Decodes one typed statistic value from a raw byte buffer. The StatisticValueHeader passed to the
 * constructor decides how ValueFromByteArray reads the buffer. That method keeps both the
 * interpreted Value and the raw bytes it consumed (RowData), and it returns the byte count so the
 * caller can advance its read position past this value. Every property setter raises
 * PropertyChanged with the property's name, so each decode reports the updated Value and RowData
 * to bound listeners.
 */
namespace RalleRex.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using ZALLELOR;
    using ZALLELOR.Extensions;
    using ZALLELOR.Map;
    using RalleRex.Strings;

    /// <summary>
    /// Standardisierter Datenwert.
    /// </summary>
    [Serializable()]
    [DebuggerDisplay("{Header.Title}: {(Value != null) ? Value.ToString() : \"null\",nq}", Type = "{GetType().Name,nq}")]
    public sealed class StatisticValue : INotifyPropertyChanged
    {
        /// <summary>Event für Änderung von Daten.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Löst das PropertyChangedEvent aus.
        /// </summary>
        /// <param name="szPropertyName">Feld das geändert wurde.</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            // The local copy keeps a concurrent unsubscribe from turning the null check and the
            // invocation into a race.
            PropertyChangedEventHandler onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        /// <summary>Beschreibung des Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StatisticValueHeader mHeader;

        /// <summary>Wert an sich.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mValue;

        /// <summary>Datenzeile dieses Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mRowData = new byte[0];

        /// <summary>
        /// Beschreibung des Wertes.
        /// </summary>
        public StatisticValueHeader Header
        {
            get { return mHeader; }
            internal set { mHeader = value; NotifyPropertyChanged("Header"); }
        }

        /// <summary>
        /// Wert an sich.
        /// </summary>
        public object Value
        {
            get { return mValue; }
            internal set { mValue = value; NotifyPropertyChanged("Value"); }
        }

        /// <summary>Datenzeile dieses Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte[] RowData
        {
            get { return mRowData; }
            internal set { mRowData = value; NotifyPropertyChanged("RowData"); }
        }

        /// <summary>
        /// Setze oder Erstelle einen StatisticValue.
        /// </summary>
        /// <param name="oHeader">Beschreibung</param>
        internal StatisticValue(StatisticValueHeader oHeader)
        {
            // Going through the property raises a Header notification, but no handler can be
            // attached yet while the constructor runs, so it only stores the reference.
            Header = oHeader;
        }

        /// <summary>
        /// Konvertiert ByteArray in entsprechenden Typ, Referenz im Header.
        /// </summary>
        /// <param name="aData">Kompletter RAW-Wert.</param>
        /// <param name="nStartIndex">Index auf die aktuelle Leseposition.</param>
        /// <returns>Anzahl der gelesenen Bytes.</returns>
        internal int ValueFromByteArray(byte[] aData, int nStartIndex)
        {
            // The header's type selects both the byte width and the interpretation; BitConverter
            // reads multi-byte integers in the machine's own byte order.
            switch (Header.StatisticType)
            {
                // Nothing is consumed, so the caller's read position stays where it was.
                case StatisticTypes.None:
                    Value = null;
                    RowData = new byte[0];
                    return 0;

                // The cast reinterprets the byte as signed, e.g. 0xFF becomes -1 and 0x7F stays
                // 127.
                case StatisticTypes.Int8:
                    Value = (sbyte)aData[nStartIndex];
                    RowData = new[] { aData[nStartIndex] };
                    return 1;

                case StatisticTypes.Int16:
                    Value = BitConverter.ToInt16(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 2);
                    return 2;

                case StatisticTypes.Int32:
                    Value = BitConverter.ToInt32(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 4);
                    return 4;

                case StatisticTypes.Int64:
                    Value = BitConverter.ToInt64(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 8);
                    return 8;

                case StatisticTypes.UInt8:
                    Value = aData[nStartIndex];
                    RowData = new[] { aData[nStartIndex] };
                    return 1;

                case StatisticTypes.UInt16:
                    Value = BitConverter.ToUInt16(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 2);
                    return 2;

                case StatisticTypes.UInt32:
                    Value = BitConverter.ToUInt32(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 4);
                    return 4;

                case StatisticTypes.UInt64:
                    Value = BitConverter.ToUInt64(aData, nStartIndex);
                    RowData = aData.SubArray(nStartIndex, 8);
                    return 8;

                // A zero-terminated string, e.g. bytes 41 42 00 starting at index 5: the
                // terminator is found at 7, nLen is 2, RowData holds the two text bytes, and 3 is
                // returned so the terminator is skipped as well.
                case StatisticTypes.Utf8:
                    {
                        int nTerminatorIndex = aData.IndexOf((byte)0, nStartIndex);
                        // Without a terminator, everything from nStartIndex to the end of the
                        // buffer is counted as consumed, and Value and RowData are not assigned.
                        if (nTerminatorIndex < 0)
                        {
                            return aData.Length - nStartIndex;
                        }

                        int nLen = nTerminatorIndex - nStartIndex;
                        RowData = aData.SubArray(nStartIndex, nLen);
                        Value = RowData.ToUtf8String();
                        return nLen + 1;
                    }

                // A fixed-length string whose length is Header.Factor; because Factor reports a
                // stored 0 as 1, a zero factor still reads one byte.
                case StatisticTypes.Utf8Fix:
                    RowData = aData.SubArray(nStartIndex, Header.Factor);
                    Value = RowData.ToUtf8String();
                    return Header.Factor;

                // A version occupies 16 bytes, the same width as the firmware version in the
                // record header.
                case StatisticTypes.Version:
                    RowData = aData.SubArray(nStartIndex, 16);
                    Value = new ZALLELOR.Version(RowData);
                    return 16;

                // An unsigned 32-bit count of seconds since 2000-01-01, e.g. 86400 yields
                // 2000-01-02 00:00:00.
                case StatisticTypes.TimeStamp:
                    Value = new DateTime(2000, 01, 01) + TimeSpan.FromSeconds(BitConverter.ToUInt32(aData, nStartIndex));
                    RowData = aData.SubArray(nStartIndex, 4);
                    return 4;

                // Eight raw bytes are passed to GeoPoint, which does the actual coordinate
                // decoding.
                case StatisticTypes.GpsPosition:
                    RowData = aData.SubArray(nStartIndex, 8);
                    Value = new GeoPoint(RowData);
                    return 8;

                // Value and RowData are cleared before throwing, so an unknown type leaves no data
                // from an earlier decode on this instance.
                default:
                    Value = null;
                    RowData = new byte[0];
                    throw new NotImplementedException(string.Format(DataError.StatRawDataType, Header.StatisticType.ToString()));
            }
        }
    }
}
