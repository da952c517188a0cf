using ZALLELOR.Extensions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;


namespace RalleRex.Data
{
    /// <summary>
    /// Diese Klasse beschreibt eine Statistik 
    /// </summary>
    [Serializable, DebuggerDisplay("Statistik: {Name,nq} (Count = {Entrys.Count})", Type = "{GetType().Name,nq}")]
    public sealed class Statistic : INotifyPropertyChanged
    {
        #region Private Attribute

        /// <summary>
        /// Index des Requests aus dem Request-Katalog
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex;

        /// <summary>
        /// Anzahl der Einträge (Header wird schneller und einfacher geschrieben als dass hier der Request abgefragt werden kann)
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mItemCount;

        /// <summary>
        /// Header für diese Statistik (Name + StatisticHeader)
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StatisticHeader mHeader = new StatisticHeader();

        /// <summary>
        /// Rohdaten (zum späteren einlesen)
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mRawData = new byte[0];

        /// <summary>
        /// Wurden die Daten bereits eingelesen
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsDataInterpreted;

        /// <summary>
        /// Einträge dieser Statistik
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<StatisticEntry> mEntrys = new ObservableCollection<StatisticEntry>();

        #endregion

        #region Konstruktoren
        /// <summary>
        /// Konstruktoren
        /// </summary>
        internal Statistic()
        {

        }

        /// <summary>
        /// Lese Statistik aus Datei
        /// </summary>
        /// <param name="szFileName">Dateiname</param>
        public Statistic(string szFileName)
        {
            mHeader = new StatisticHeader();
            mRawData = new byte[0];
            mEntrys = new ObservableCollection<StatisticEntry>();

            byte[] aMemData = null;
            // FileMode.Open throws if the file does not exist.
            using (System.IO.FileStream fs = new System.IO.FileStream(szFileName, System.IO.FileMode.Open))
            {
                aMemData = new byte[fs.Length];
                fs.Read(aMemData, 0, aMemData.Length);
            }

           
            // The buffer must hold the 16-byte version string plus LtlFileHeader.HeaderSize before
            // the version is read or decompression is attempted.
            if (aMemData.Length < 16 + LtlFileHeader.HeaderSize)
            {
                throw new Exception("Die Daten in der Datei sind nicht korrekt.");
            }

           
            ZALLELOR.Version version = new ZALLELOR.Version(aMemData);
            // For a compressed container, the payload after the 16-byte version string is
            // extracted. The result is then parsed like uncompressed data and must begin with its
            // own version string.
            if (version.Product == "ZALLELOR-COMP")
            {
                // compressed
                aMemData = IO.Sector.Extract(aMemData, 16).Content;
            }
        
            InterpretByteArray(aMemData);
        }

        /// <summary>
        /// Lese Statistik aus Datei
        /// </summary>
        /// <param name="oStream">Stream</param>
        public Statistic(System.IO.Stream oStream)
        {
            mHeader = new StatisticHeader();
            mRawData= new byte[0];
            mEntrys = new ObservableCollection<StatisticEntry>();

            // Disposing the BinaryReader also closes the stream that was passed in, so the
            // caller's stream is closed when this constructor returns.
            using (System.IO.BinaryReader oReader = new System.IO.BinaryReader(oStream))
            {
                // The stream must support Length, so only seekable streams can be read this way.
                int nSize = (int)oStream.Length;
                byte[] aMemData = oReader.ReadBytes(nSize);

                // This is the same minimum size check as in the file constructor, applied before
                // decompression.
                if (aMemData.Length < 16 + LtlFileHeader.HeaderSize)
                {
                    throw new Exception("Die Daten in der Datei sind nicht korrekt.");
                }

                ZALLELOR.Version version = new ZALLELOR.Version(aMemData);
                if (version.Product == "ZALLELOR-COMP")
                {
                    // compressed
                    aMemData = IO.Sector.Extract(aMemData, 16).Content;
                }
           
                InterpretByteArray(aMemData);
            }
        }

        /// <summary>
        /// Lese Statistik aus Rohdaten
        /// </summary>
        /// <param name="aData">Rohdaten</param>
        public Statistic(byte[] aData)
        {
            // This constructor does no decompression. The buffer must already be uncompressed and
            // start with the version string.
            InterpretByteArray(aData);
        }

        /// <summary>
        /// Property Changed
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            internal set
            {
                // The name is stored in Header. The header raises its own notification, and this
                // one informs observers of the statistic.
                Header.Name = value;
                NotifyPropertyChanged("Name");
            }
            get { return Header.Name; }
        }
        /// <summary>
        /// Index des Requests im Katalog
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ushort RequestIndex
        {
            get { return mRequestIndex; }
            set { mRequestIndex = value; NotifyPropertyChanged("RequestIndex"); }
        }

        /// <summary>
        /// Anzahl der Einträge
        /// </summary>
        public int ItemCount
        {
            set 
            { 
                mItemCount = value; 
                NotifyPropertyChanged("ItemCount");
            }
            get
            {
                // Once entries have been parsed, their count takes precedence. The value set
                // through the setter is only reported while Entrys is empty.
                if (Entrys.Count != 0)
                {
                    return Entrys.Count;
                }
                else
                {
                    return mItemCount;
                }
            }
        }

        /// <summary>
        /// Header der Statistik
        /// </summary>
        public StatisticHeader Header
        {
            internal set
            {
                mHeader = value;
                // Name is read through Header, so replacing the header also raises a change for
                // Name.
                NotifyHeaderChanged();
            }
            get { return mHeader; }
        }

        /// <summary>
        /// Sind die Daten bereits gelesen worden
        /// </summary>
        public bool IsDataRead
        {
            // Data counts as read as soon as RawData is non-empty.
            get { return (RawData.Length == 0) ? false : true; }
        }

        /// <summary>
        /// Sind die gelesenen Daten interpretiert worden
        /// </summary>
        public bool IsDataInterpreted
        {
            internal set
            {
                mIsDataInterpreted = value;
                NotifyPropertyChanged("IsDataInterpreted");
            }
            // Data counts as interpreted only while raw data are present, whatever the stored flag
            // says.
            get { return IsDataRead && mIsDataInterpreted; }
        }

        /// <summary>
        /// Rohdaten zum Interpretieren
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte[] RawData
        {
            internal set
            {
                mRawData = value;
                NotifyPropertyChanged("RawData");
            }
            get
            {
                return mRawData;
            }
        }

        /// <summary>
        /// Einträge dieser Statistik
        /// </summary>
        [DebuggerDisplay("Statistikreihen (Count = {Entrys.Count})", Type = "ObservableCollection<StatisticEntry>")]
        public ObservableCollection<StatisticEntry> Entrys
        {
            internal set
            {
                mEntrys = value;
                NotifyPropertyChanged("Entrys");
            }
            get { return mEntrys; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Sichtbarmachung der Änderung
        /// </summary>
        /// <param name="szPropertyName">Namen der Property, welche sich geändert hat</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }

        }

        /// <summary>
        /// Informiert über Änderung der Header-Variable
        /// </summary>
        public void NotifyHeaderChanged()
        {
            NotifyPropertyChanged("Header");
            NotifyPropertyChanged("Name");
        }

        /// <summary>
        /// Textdarstellung der Statistik
        /// </summary>
        /// <returns>Name und Anzahl der Einträge</returns>
        public override string ToString()
        {
            // The count shown here is the number of parsed entries, not ItemCount.
            return string.Format("{0} (Count = {1})", Name, Entrys.Count);
        }

        /// <summary>
        /// Überprüft ob statistiken von oben gleich sind
        /// </summary>
        /// <param name="oStatistic">statistik welche verglichen werden soll</param>
        /// <returns>True wenn gleich ist</returns>
        public bool IsSameStatistic(Statistic oStatistic)
        {
            if(oStatistic == null)
            {
                return false;
            }
            // Two statistics count as the same when their RequestIndex matches. Name, header and
            // entries are not compared.
            if(RequestIndex != oStatistic.RequestIndex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Setzt Variablen mithilfe einer übergebenen Rohdatenliste
        /// </summary>
        /// <param name="abyData">Rohdaten</param>
        internal void SetFromByteArray(byte[] abyData)
        {
            // The flag is reset before the new data are stored, because these bytes are only
            // parsed later by InterpretRawData.
            IsDataInterpreted = false;
            RawData = abyData;
        }

        /// <summary>
        /// Interpretiert die rohen Daten
        /// </summary>
        public void InterpretRawData()
        {
            InterpretByteArray(RawData);
        }

        /// <summary>
        /// Interpretiert die Daten einer Bytelist
        /// </summary>
        /// <param name="abyData">Liste mit Daten</param>
        internal void InterpretByteArray(byte[] abyData)
        {
            if (abyData == null)
            {
                throw new ArgumentException(Strings.DataError.StatRawDataNull);
            }

            // Header
            int nStatHeaderSizeWithoutMagicString = 21;
            // Buffers shorter than 21 bytes are rejected before the version string and header are
            // read from them.
            if (abyData.Length < nStatHeaderSizeWithoutMagicString)
            {
                throw new ArgumentException(string.Format(
                    Strings.DataError.StatRawDataSize, 
                    abyData.Length,
                    nStatHeaderSizeWithoutMagicString));
            }

            int actualIndex = 0;
            int nMagicStringSize = 16;

            // MagicString überprüfen:
            ZALLELOR.Version oVersion = new ZALLELOR.Version(abyData.SubArray(0, nMagicStringSize));

            // MinVersion and MaxVersion hold the same string, so the accepted range is that one
            // version.
            if (!oVersion.IsInRange(Statistic.MinVersion, Statistic.MaxVersion))
            {
                throw new System.IO.InvalidDataException(string.Format(
                    Strings.DataError.StatRawDataVersion,
                    oVersion,
                    Statistic.MinVersion,
                    Statistic.MaxVersion));
            }
            actualIndex += nMagicStringSize;

            // Raw data and entries are replaced only after the version check has passed. A buffer
            // with the wrong version therefore leaves the previous contents untouched.
            RawData = abyData;
            Entrys.Clear();

            // Rest des Headers einlesen:
            Header.SetFromByteArray(abyData, actualIndex);

            int nDataOffset = Header.DataOffset;

            // Rest der Daten auslesen:
            int nEntryCount = Header.EntryCount;
            int nEntrySize = Header.EntrySize;
            // The sum is computed in long because an EntryCount near int.MaxValue times an
            // EntrySize up to 65535 would overflow int. For example, a data offset of 40 with 100
            // entries of 12 bytes requires 40 + 1200 = 1240 bytes.
            long nRequiredSize = (long)nDataOffset + (long)nEntryCount * nEntrySize;
            // EntryCount is a signed int read from the buffer, so a negative value must be
            // rejected here. A zero EntrySize with entries present is rejected too, so all entries
            // can never be read from the same offset.
            if (nEntryCount < 0 || (nEntryCount > 0 && nEntrySize == 0) || nRequiredSize > abyData.Length)
            {
                throw new ArgumentException(string.Format(
                    Strings.DataError.StatRawDataSize,
                    abyData.Length,
                    nRequiredSize));
            }

            for (int i = 0; i < nEntryCount; ++i)
            {
                // This offset is relative to the start of the current entry and resets for each
                // row.
                int nOffset = 0;

                StatisticEntry oEntry = new StatisticEntry();
                foreach (StatisticValueHeader oValHeader in Header.ValueHeaders)
                {
                    StatisticValue oVal = new StatisticValue(oValHeader);
                    // ValueFromByteArray returns the number of bytes it consumed. Values are read
                    // one after another in ValueHeaders order, starting from the beginning of the
                    // current entry.
                    nOffset += oVal.ValueFromByteArray(abyData, nDataOffset + nOffset);
                    oEntry.Values.Add(oVal);
                }

                Entrys.Add(oEntry);
                // The step to the next entry is the declared EntrySize, not the bytes the values
                // consumed, so any bytes left at the end of an entry are skipped. With a data
                // offset of 40 and an EntrySize of 12, entries start at 40, 52 and 64.
                nDataOffset += Header.EntrySize;
            }
            // This flag is set last, so only a run that read every entry sets it to true.
            IsDataInterpreted = true;
        }

        #endregion

        #region Konstanten

        /// <summary>
        /// minimale Version, welche von der STATFile class verwendet werden kann
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly ZALLELOR.Version MinVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 STAT");

        /// <summary>
        /// maximale Version, welche von der STATFile class verwendet werden kann
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly ZALLELOR.Version MaxVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 STAT");

        #endregion
    }



    /// <summary>
    /// Eine Zeile beziehungsweise eine Reihenfolge der Statistik
    /// </summary>
    [Serializable, DebuggerDisplay("Statistikreihe (ValueCount = {Values.Count})", Type = "{GetType().Name,nq}")]
    public sealed class StatisticEntry : INotifyPropertyChanged
    {
        #region Attribute

        /// <summary>
        /// Werte dieses Eintrags
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<StatisticValue> mValues = new ObservableCollection<StatisticValue>();
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Konstruktoren
        /// </summary>
        internal StatisticEntry()
        {
        }

        /// <summary>
        /// Property Changed Event
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Einträge des Statistik Satzes
        /// </summary>
        [DebuggerDisplay("Count = {Values.Count}", Type = "ObservableCollection<StatisticValue>")]
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public ObservableCollection<StatisticValue> Values
        {
            internal set
            {
                mValues = value;
                NotifyPropertyChanged("Values");
            }

            get { return mValues; }
        }


        #endregion

        #region Methoden


        /// <summary>
        /// Informiert Observer über Änderung
        /// </summary>
        /// <param name="szPropertyName">Name der Property, welche geändert wurde</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }

        }

        #endregion
    }




    /// <summary>
    /// Klasse für den Statistik Header
    /// </summary>
    [Serializable, DebuggerDisplay("StatistikHeader", Type = "{GetType().Name,nq}")]
    public sealed class StatisticHeader : INotifyPropertyChanged
    {
        #region HStruct

        /// <summary>
        /// Fester Teil des Statistik Headers
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct HStruct
        {
            /// <summary>
            /// Anzahl an Einträgen des Requests
            /// </summary>
            public int EntryCount;

            /// <summary>
            /// Größe eines Eintrags des Requests
            /// </summary>
            public ushort EntrySize;

            /// <summary>
            /// Anzahl der Werte im Request
            /// </summary>
            public byte ValueCount;

            /// <summary>
            /// für spätere unbenutzte Zwecke
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            private byte[] aTBD;
        }
        #endregion

        #region Attribute


        /// <summary>
        /// Fester Teil des Statistik-Headers
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StatisticHeader.HStruct mHStruct;

        /// <summary>
        /// Name des Requests, für welchen der Header residiert
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mName = "";

        /// <summary>
        /// Stream-Offset der Daten einer Statistik
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mDataOffset;

        /// <summary>
        /// Werte Header einer Statistik
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<StatisticValueHeader> mValueHeaders = new ObservableCollection<StatisticValueHeader>();
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Konstruktor für Statistik Header
        /// </summary>
        public StatisticHeader()
        {
        }
        #endregion

        #region Events

        /// <summary>
        /// Property Changed
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties


        /// <summary>
        /// Genereller Header
        /// </summary>
        private StatisticHeader.HStruct HeaderStruct
        {
            set
            {
                mHStruct = value;
                NotifyPropertyChanged("NotifyHeaderChanged");
            }

            get { return mHStruct; }
        }
        /// <summary>
        /// Anzahl der Einträge in der Daten-Sektion
        /// die im Header angegeben werden
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int EntryCount
        {
            get
            {
                // EntryCount is the raw signed value from the file. Callers must check it for
                // negative values.
                return HeaderStruct.EntryCount;
            }
        }

        /// <summary>
        /// Anzahl Bytes pro Eintrag in der Daten-Sektion
        /// die im Header angegeben werden
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int EntrySize
        {
            get
            {
                // EntrySize comes from a ushort, so it lies between 0 and 65535.
                return HeaderStruct.EntrySize;
            }
        }

        /// <summary>
        /// Anzahl der Messwerte pro Eintrag in der Daten-Sektion
        /// die im Header angegeben werden
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int ValueCount
        {
            get
            {
                return HeaderStruct.ValueCount;
            }
        }

        /// <summary>
        /// Offset der Daten Section
        /// die nicht im Header angegeben werden, sondern im Code ermittlet wird
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int DataOffset
        {
            private set
            {
                mDataOffset = value;
                NotifyPropertyChanged("DataOffset");
            }

            get
            {
                return mDataOffset;
            }
        }

        /// <summary>
        /// Name des Statistik Requests
        /// </summary>
        public string Name
        {
            internal set
            {
                mName = value;
                NotifyPropertyChanged("Name");
            }
            get { return mName; }
        }

        /// <summary>
        /// Liste der Werte eines Statistik-Requests
        /// </summary>
        public ObservableCollection<StatisticValueHeader> ValueHeaders
        {
            internal set
            {
                mValueHeaders = value;
                NotifyPropertyChanged("ValueHeaders");
            }
            get { return mValueHeaders; }
        }


        #endregion

        #region Methoden

        /// <summary>
        /// Benachrichtigt die Observer über eine Änderung
        /// </summary>
        /// <param name="szPropertyName">Name der Property, die geändert wird</param>
        public void NotifyPropertyChanged(string szPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }

        }

        /// <summary>
        /// Informiert über Änderung der Header-Variable
        /// </summary>
        public void NotifyHeaderChanged()
        {
            NotifyPropertyChanged("EntryCount");
            NotifyPropertyChanged("EntrySize");
            NotifyPropertyChanged("ValueCount");
            NotifyPropertyChanged("ValueCount");
        }

        /// <summary>
        /// Setzt die Variablen des Headers anhand Rohdaten
        /// </summary>
        /// <param name="aData">Rohdaten</param>
        /// <param name="nStartIndex">Startindex</param> 
        internal void SetFromByteArray(byte[] aData, int nStartIndex)
        {

            // The list is cleared first so that reading the header again does not add to the
            // previous descriptions.
            mValueHeaders.Clear();
            HeaderStruct = aData.ByteArrayToStruct<StatisticHeader.HStruct>(nStartIndex);
            // With Pack = 1, HStruct marshals to 8 bytes (4 + 2 + 1 + 1). The value descriptions
            // therefore start 8 bytes after nStartIndex; with the usual start of 16 they begin at
            // 24.
            int nOffset = nStartIndex + System.Runtime.InteropServices.Marshal.SizeOf(typeof(StatisticHeader.HStruct));

            // ValueCount comes from a byte, so there are at most 255 value descriptions.
            for (int i = 0; i < ValueCount; ++i)
            {
                StatisticValueHeader oHeader = new StatisticValueHeader();
                // nOffset is passed by ref and advanced past each description, so descriptions
                // must be read in file order.
                oHeader.SetFromByteArray(aData, ref nOffset);
                mValueHeaders.Add(oHeader);
            }

            // The data section begins directly after the last value description. This offset is
            // computed here and is not stored in the header.
            DataOffset = nOffset;
        }

        #endregion
    }
}
