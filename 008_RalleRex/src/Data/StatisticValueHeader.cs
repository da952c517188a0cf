namespace RalleRex.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using ZALLELOR.Extensions;
    using RalleRex.Protocol;
    using RalleRex.Strings;

    /// <summary>
    /// Beschreibung eines zugehörigen Wertes.
    /// </summary>
    [Serializable()]
    [DebuggerDisplay("Wertbeschreibung: {Title}", Type = "{GetType().Name,nq}")]
    public sealed class StatisticValueHeader : INotifyPropertyChanged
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
            // Copy the handler first so that a concurrent unsubscribe cannot leave a null delegate
            // between the check and the call.
            PropertyChangedEventHandler onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        /// <summary>Faktor/Länge des Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mFactor = 1;

        /// <summary>Statistiktyp des Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StatisticTypes mStatisticType;

        /// <summary>Titel des Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTitle = "";

        /// <summary>Einheitenstring des Wertes.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mUnit;

        /// <summary>
        /// Erstellt eine leere Wertbeschreibung.
        /// </summary>
        internal StatisticValueHeader()
        {
        }

        /// <summary>
        /// Statistiktyp des Wertes.
        /// </summary>
        [DebuggerDisplay("{StatisticType}", Type = "{StatisticType.GetType().Name,nq}")]
        public StatisticTypes StatisticType
        {
            get { return mStatisticType; }
            internal set { mStatisticType = value; NotifyPropertyChanged("StatisticType"); }
        }

        /// <summary>
        /// Faktor/Länge des Wertes.
        /// </summary>
        public int Factor
        {
            // A raw 0 is reported as 1, so a Utf8Fix value never gets a zero length.
            get { return mFactor != 0 ? mFactor : 1; }
            internal set { mFactor = value; NotifyPropertyChanged("Factor"); }
        }

        /// <summary>
        /// Titel des Wertes.
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            internal set { mTitle = value; NotifyPropertyChanged("Title"); }
        }

        /// <summary>
        /// Einheitenstring des Wertes.
        /// </summary>
        public string Unit
        {
            get { return mUnit; }
            internal set { mUnit = value; NotifyPropertyChanged("Unit"); }
        }

        /// <summary>
        /// Liest Faktor, Statistiktyp, Titel und Einheit aus einem Byte-Array.
        /// </summary>
        /// <param name="aData">Datenarray.</param>
        /// <param name="nStartIndex">Startindex für Interpretation.</param>
        /// <returns>Anzahl der gelesenen Bytes.</returns>
        /// <exception cref="Exception">Wenn der Wert nicht definiert im enum ist.</exception>
        internal int SetFromByteArray(byte[] aData, ref int nStartIndex)
        {
            // Layout is a 2-byte factor, a 1-byte type code, then title and unit as UdsString.
            // nStartIndex is passed by ref and ends after the unit.
            int nStartIndexValue = nStartIndex;
            // Stored unchanged, including 0. Only the getter maps 0 to 1.
            Factor = BitConverter.ToUInt16(aData, nStartIndex);
            nStartIndex += 2;
            StatisticType = StatisticTypeConverter(aData[nStartIndex]);
            nStartIndex += 1;
            Title = new UdsString(aData, ref nStartIndex).Original;
            Unit = new UdsString(aData, ref nStartIndex).Original;

            // The count is how far nStartIndex moved, so it covers 3 fixed bytes plus whatever the
            // two string reads advanced it by.
            return nStartIndex - nStartIndexValue;
        }

        /// <summary>
        /// Konvertiert einen 1-Byte Wert in enum StatisticTypes.
        /// </summary>
        /// <param name="byStatisticType">Konvertierter Wert.</param>
        /// <returns>Wert des enum.</returns>
        /// <exception cref="Exception">Wenn der Wert nicht definiert im enum ist.</exception>
        private static StatisticTypes StatisticTypeConverter(byte byStatisticType)
        {
            var extEnum = new EnumExtension(typeof(StatisticTypes));
            StatisticTypes eStatisticType = (StatisticTypes)extEnum.FromExtendedValue(byStatisticType);

            // Rejects type codes that map to no StatisticTypes member, and names the byte and the
            // enum in the message.
            if (!Enum.IsDefined(typeof(StatisticTypes), eStatisticType))
            {
                throw new Exception(string.Format(DataError.StatRawDataFormatType, byStatisticType, typeof(StatisticTypes).FullName));
            }

            return eStatisticType;
        }
    }
}
