using System;
using System.IO;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Threading;
using System.ComponentModel;

using ZALLELOR;
using ZALLELOR.Extensions;

using RalleRex.IO;


namespace RalleRex.Data
{
    [DebuggerDisplay("Langzeitprotokoll: (Count = {Entrys.Count})", Type = "{GetType().Name,nq}")]
    public sealed class LongTermLog
        : INotifyPropertyChanged
    {
        #region Felder

        /// <summary>
        /// When set, change events are raised on this dispatcher's thread.
        /// </summary>
        [NonSerialized]
        public Dispatcher NotifyDispatcher;

        /// <summary>
        /// Diese Eigenschaft wird zur Anzeige benötigt. Über diese Eigenschaft kann das Herunterladen von Daten vom Device angestoßen werden. Die Verwendung dieser Eigenschaft
        /// ist also intern. Sie wird später vielleicht von der Serialisierung ausgeschlossen.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mIsDataInterpreted = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Byte[] mRawData = new Byte[0];
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LtlFileHeader mHeader = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LtlSignalList mSignals = new LtlSignalList();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LtlRecordList mRecords = new LtlRecordList();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly ZALLELOR.Version MinVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 LTL");
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly ZALLELOR.Version MaxVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 LTL");

        internal LongTermLog()
        { }

        public LongTermLog(String szFileName)
        {
            mRawData = new Byte[0];
            mSignals = new LtlSignalList();
            mRecords = new LtlRecordList();

            Byte[] aData = null;
            // FileMode.Open requires that the file already exists.
            using (FileStream oStream = new FileStream(szFileName, FileMode.Open))
            {
                aData = new Byte[oStream.Length];
                oStream.Read(aData, 0, aData.Length);
            }

            /// Test
            if (aData.Length < 16 + LtlFileHeader.HeaderSize)
                throw new Exception("Die Daten in der Datei sind nicht korrekt.");

            /// Gepackte Daten (ZALLELOR-COMP) extrahieren
            ZALLELOR.Version oVersion = new ZALLELOR.Version(aData);
            if (oVersion.Product == "ZALLELOR-COMP")
            {
                // Packed content begins after the 16-byte version block.
                aData = Sector.Extract(aData, 16).Content;
            }

            this.InterpretByteArray(aData);
        }

        public LongTermLog(Stream oStream)
        {
            mRawData = new Byte[0];
            mSignals = new LtlSignalList();
            mRecords = new LtlRecordList();

            // Disposing the reader also closes the stream that was passed in. Reading
            // stream.Length requires a seekable stream.
            using (BinaryReader oReader = new BinaryReader(oStream))
            {
                Byte[] aData = oReader.ReadBytes((int)oStream.Length);

                /// Test
                if (aData.Length < 16 + LtlFileHeader.HeaderSize)
                    throw new Exception("Die Daten in der Datei sind nicht korrekt.");

                /// Gepackte Daten (ZALLELOR-COMP) extrahieren
                ZALLELOR.Version oVersion = new ZALLELOR.Version(aData);
                if (oVersion.Product == "ZALLELOR-COMP")
                {
                    aData = Sector.Extract(aData, 16).Content;
                }

                this.InterpretByteArray(aData);
            }
        }

        /// <summary>
        /// This overload skips the length check and ZALLELOR-COMP unpacking, so it expects data that is
        /// already unpacked.
        /// </summary>
        public LongTermLog(Byte[] aData)
        {
            this.InterpretByteArray(aData);
        }

        #endregion

        #region Eigenschaften


        /// <summary>
        /// Diese Eigenschaft wird zur Anzeige benötigt. 
        /// 
        /// Über diese Eigenschaft kann das Herunterladen
        /// von Daten vom Device angestoßen werden. 
        /// 
        /// Die Verwendung dieser Eigenschaft ist also intern. 
        /// 
        /// Sie wird später vielleicht von der Serialisierung ausgeschlossen.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal UInt16 RequestIndex
        {
            get { return mRequestIndex; }
            set
            {
                mRequestIndex = value;
                NotifyPropertyChanged("RequestIndex");
            }
        }

        /// <summary>
        /// Wurden bereits Daten vom Device gelesen, so ist diese Eigenschaft true.
        /// </summary>
        public Boolean IsDataRead
        {
            get
            {
                return RawData.Length != 0;
            }
        }

        /// <summary>
        /// Wurden die Daten bereits interpretiert, so ist diese Eigenschaft true.
        /// </summary>
        public Boolean IsDataInterpreted
        {
            get
            {
                // This is false whenever RawData is empty, regardless of the stored flag.
                return (IsDataRead && mIsDataInterpreted);
            }
            internal set
            {
                mIsDataInterpreted = value;
                NotifyPropertyChanged("IsDataInterpreted");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Byte[] RawData
        {
            get { return mRawData; }
            internal set
            {
                mRawData = value;
                NotifyPropertyChanged("RawData");
            }
        }

        public LtlFileHeader Header
        {
            get { return mHeader; }
            set
            {
                mHeader = value;
                NotifyPropertyChanged(() => Header);
            }
        }

        public LtlSignalList Signals
        {
            get { return mSignals; }
            set
            {
                mSignals = value;

                NotifyPropertyChanged(() => Signals);
            }
        }

        public LtlRecordList Records
        {
            get { return mRecords; }
            set
            {
                mRecords = value;
                NotifyPropertyChanged(() => Records);
            }
        }


        #endregion

        #region Ereignisse

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Methoden

        public void NotifyPropertyChanged(String szPropertyName)
        {
            /// Wenn kein Event zugeordnet ist, sofort verlassen.
            if (PropertyChanged == null) return;
            // When a dispatcher is set and the caller runs on another thread, Invoke blocks until
            // the handlers have run on the dispatcher thread. Without a dispatcher, handlers run
            // on the calling thread.
            if ((NotifyDispatcher != null) && (NotifyDispatcher.CheckAccess() == false))
            {
                NotifyDispatcher.Invoke(new Action(() => 
                {
                    this.NotifyPropertyChanged(szPropertyName);
                }));
            }
            else
            {
                /// Jetzt das zugehörige Event auslösen.
                PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }

        public void NotifyPropertyChanged(String[] aPropertyNames)
        {
            /// Wenn kein Event zugeordnet ist, sofort verlassen.
            if (PropertyChanged == null) return;

            if ((NotifyDispatcher != null) && (NotifyDispatcher.CheckAccess() == false))
            {
                NotifyDispatcher.Invoke(new Action(() =>
                {
                    this.NotifyPropertyChanged(aPropertyNames);
                }));
            }
            else
            {
                /// Jetzt das zugehörige Event auslösen.
                foreach (String szPropertyName in aPropertyNames)
                    PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
            }
        }
        /// <summary>
        /// Diese Überladung der Methode NotifyPropertyChanged kann wie nachfolgt verwendet 
        /// werden:
        ///     NotifyPropertyChanged(()=>PropertyName);
        /// </summary>
        /// <param name="oExpression"></param>
        public void NotifyPropertyChanged(Expression<Func<object>> oExpression)
        {
            MemberExpression oMember = oExpression.Body as MemberExpression;
            UnaryExpression oUnary = oExpression.Body as UnaryExpression;

            // For value-type properties such as Boolean, Func<object> wraps the access in a
            // conversion node, which is unwrapped here. Expressions that are not property accesses
            // raise no event.
            oMember = oMember ?? (oUnary != null ? (oUnary.Operand as MemberExpression) : null);
            if (oMember != null)
            {
                PropertyInfo oProperty = oMember.Member as PropertyInfo;
                if (oProperty != null)
                {
                    NotifyPropertyChanged(oProperty.Name);
                }
            }
        }



        /// <summary>
        /// Ermöglicht einen Vergleich zweier LongTermLogs. Derzeit wird nur geprüft, ob ein
        /// LongTermLog übergeben wurde; in diesem Fall wird True zurückgegeben.
        /// </summary>
        /// <param name="oLongTermLog"></param>
        /// <returns></returns>
        public Boolean IsSameLongTermLog(LongTermLog oLongTermLog)
        {
            /// NOT compatible
            if (oLongTermLog == null)
                return false;

            return true;
        }



        internal void SetFromByteArray(Byte[] aData)
        {
            // The flag is cleared before the raw data is replaced, so IsDataInterpreted is never
            // true for bytes that have not yet been interpreted.
            this.IsDataInterpreted = false;
            this.RawData = aData;
        }

        
        public void InterpretRawData()
        {
            this.InterpretByteArray(this.RawData);
        }

        internal void InterpretByteArray(Byte[] aData)
        {
            /// Zum Auslesen wird ein Pointer (Index) auf der barr verwendet.
            Int32 nIndex = 0;

            /// Header auslesen.
            this.Header = LtlFileHeader.FromByteArray(aData, nIndex);
            // Signal definitions start directly after the fixed-size file header.
            nIndex += LtlFileHeader.HeaderSize;

            /// Version prüfen, die vom Programm unterstützt wird.
            if (this.Header.Version != new ZALLELOR.Version("PSTUDSAT 1.0.0 LTLG"))
                throw new Exception("Die Dateiversion wird von diesem Programm nicht unterstützt.");

            // RawData is replaced only after the version check passes. Header is assigned before
            // the check, so a rejected file still replaces it.
            this.RawData = aData;

            /// Signale auslesen.
            this.Signals = new LtlSignalList();
            for (int i = 0; i < this.Header.SignalCount; i++)
            {
                Signals.Add(LtlSignal.FromByteArray(aData, nIndex));
                nIndex += LtlSignal.HeaderSize;
            }

            /// Datensätze auslesen
            /// a) Wird der aktuelle DataSet-Buffer linear ausgelesen oder gab es schon eine "Überschreibung"?
            /// b) Wenn es eine Überschreibung gab, werden zunschst alle Daten an das Ende gestellt werden.
            /// 
            Byte[] aRecordsData = new Byte[0];
            if (this.Header.IsOverflow)
            {
                /// Sonderfall...
                Int32 nOffset = aData.IndexOfSequence(LtlRecord.SyncNumber.ToByteArray(), nIndex + this.Header.BufferAddr);
                if (nOffset > 0)
                {
                    /// Hinten und vorne zusammensetzen.
                    aRecordsData = aData.SubArray(nOffset).AddArray(aData.SubArray(nIndex, this.Header.BufferAddr));
                }
            }
            else
            {
                // Without a wrap, only the bytes up to the write position hold records. Buffer
                // space behind it is not read.
                aRecordsData = aData.SubArray(nIndex, this.Header.BufferAddr);
            }

            nIndex = 0;
            this.Records = SplitInRecords(aRecordsData, this.Signals.DataSetSize);


            this.IsDataInterpreted = true;
        }

        /// <summary>
        /// Die Methode teilt die einzelnen Records in dne einzelnen Blöcken auf. Die Diagnostik wird übernommen. In
        /// Dieser Methode wird keine Übernahme in TORRERO-Messaufträge vorgenommen. Die Übernahme ist eigenständig.
        /// </summary>
        /// <param name="aRecordsData">Die Blocks.</param>
        /// <param name="nDataSetSize">Die Blockgröße.</param>
        /// <returns>Die Liste der Records</returns>
        private LtlRecordList SplitInRecords(Byte[] aRecordsData, Int32 nDataSetSize)
        {
            Int32 nIndex = 0;
            LtlRecordList oRecords = new LtlRecordList();

            // Layout: record header, then data sets with header and payload until a header lacks
            // its sync number. The first record header without the sync number ends parsing, so
            // trailing filler produces no records.
            while (nIndex < aRecordsData.Length)
            {
                LtlRecord oRecord = LtlRecord.FromByteArray(aRecordsData, nIndex);
                nIndex += LtlRecord.HeaderSize;

                /// Test für den Datenstrom
                if (oRecord.MagicNumber != LtlRecord.SyncNumber) break;

                while (nIndex < aRecordsData.Length)
                {
                    LtlDataSet oDataSet = LtlDataSet.FromByteArray(aRecordsData, nIndex);
                    // The header is checked before nIndex moves on. A non-matching header
                    // therefore stays unconsumed and is read by the outer loop as the next record
                    // header.
                    if (oDataSet.MagicNumber != LtlDataSet.SyncNumber) break;
                    nIndex += LtlDataSet.HeaderSize;

                    // Every data set carries exactly DataSetSize payload bytes, taken from the
                    // signal list. With a size of 12, each data set uses LtlDataSet.HeaderSize +
                    // 12 bytes.
                    oDataSet.Data = aRecordsData.SubArray(nIndex, nDataSetSize);
                    nIndex += nDataSetSize;

                    oRecord.DataSets.Add(oDataSet);
                }

                // A record is kept even when it has no data sets.
                oRecords.Add(oRecord);
            }

            return oRecords;
        }

        #endregion
    }
}
