using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZALLELOR.Arrays
{
    /// <summary>
    /// Fixed-capacity ring buffer. When full, Add overwrites the oldest element instead of growing
    /// or failing, and IsOverflow records that this happened. Logical index i lives at
    /// Data[(FirstItemPos + i) mod MaxSize].
    /// </summary>
    [DebuggerDisplay("Fifo<{typeof(T).Name,nq}> {Count,nq}/{MaxSize,nq}", Type = "{GetType().Name,nq}")]
    public class Fifo<T> : IEnumerable<T>
    {
        /// <summary>
        /// Die Erste Position im Array
        /// </summary>
        public int FirstItemPos
        {
            get { return mFirstItemPos; }
            private set { mFirstItemPos = value; }
        }


        /// <summary>
        /// Die Letzte Position im Array
        /// </summary>
        public int LastItemPos
        {
            get { return mLastItemPos; }
            private set { mLastItemPos = value; }
        }

        /// <summary>
        /// Die Maxiale Größe des Puffers
        /// (unabhänig von Auslastung)
        /// </summary>
        public int MaxSize
        {
            get { return mMaxSize; }
            private set { mMaxSize= value; }
        }

        /// <summary>
        /// Die Anzahl der Elemente im Puffer
        /// </summary>
        public int Count
        {
            get { return mCount; }
            private set { mCount = value; }
        }

        /// <summary>
        /// Ob es bei einem Schreibkommando zu einem Überlauf
        /// gekommen ist.
        /// </summary>
        public bool IsOverflow
        {
            get { return mIsOverflow; }
            private set { mIsOverflow = value; }
        }

        /// <summary>
        /// Das Array mit den Daten
        /// </summary>
        public T[] Data
        {
            get { return mData; }
            private set { mData = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mFirstItemPos = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mLastItemPos = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mMaxSize = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mCount = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsOverflow = false;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T[] mData;


        /// <summary>
        /// Die FIFO-Datenstruktur für den Aufnehmenden Typ.
        /// </summary>
        /// <param name="nSize">Die Maximale Anzahl an Elementen im Puffer</param>
        public Fifo(int nSize)
        {
            // A negative size throws here. With size 0 every Add throws, because there is no slot
            // to write or overwrite.
            MaxSize = nSize;
            Data = new T[MaxSize];
        }

        /// <summary>
        /// Converts a Index to a linear Byte-Index
        /// </summary>
        /// <param name="nIndex">Index of Value</param>
        /// <returns>linear position in Data[]</returns>
        private int IdxToPos(int nIndex)
        {
            // Checked against MaxSize, not Count, so Add can map the free slot right after the
            // last element. One subtraction is enough because index and FirstItemPos are both
            // below MaxSize: MaxSize 5, FirstItemPos 3, index 4 gives 7, then 2.
            if (nIndex >= MaxSize || nIndex < 0) { throw new System.IndexOutOfRangeException(); }

            int nPos= nIndex+FirstItemPos;
            if(nPos >= MaxSize)
            {
                nPos -= MaxSize;
            }

            return nPos;
        }

        /// <summary>
        /// Konvertiert eine Position im Array in einen Index
        /// </summary>
        /// <param name="nPosition">Position im Array</param>
        /// <returns>Der Index für die Position im Array</returns>
        private int PosToIdx(int nPosition)
        {
            // Inverse of IdxToPos: MaxSize 5, FirstItemPos 3, position 1 gives -2, then index 3.
            if (nPosition >= MaxSize || nPosition < 0) { throw new System.IndexOutOfRangeException(); }

            int nIndex= nPosition-FirstItemPos;
            if(nIndex < 0)
            {
                nIndex += MaxSize;
            }

            return nIndex;
        }

        /// <summary>
        /// Einen Wert hinzufügen
        /// </summary>
        /// <param name="oValue">Der Wert</param>
        public void Add(T oValue)
        {
            // Count++ passes the old count, which is the slot just after the newest element.
            if (Count < MaxSize)
            {
                // Der Puffer ist noch nicht voll

                LastItemPos = IdxToPos(Count++);
                Data[LastItemPos] = oValue;
            } else
            {
                // Der Puffer ist voll

                LastItemPos = FirstItemPos;     // Wieder das Erste Element Überschreiben
                Data[LastItemPos] = oValue;

                // After the oldest slot is overwritten, the start moves on by one and wraps, so
                // the new value becomes logical index Count-1. Count stays at MaxSize, and
                // IsOverflow stays set until Clear.
                if (++FirstItemPos >= MaxSize)
                {
                    FirstItemPos -= MaxSize;
                }

                IsOverflow = true;
            }
        }

        /// <summary>
        /// Eine Folge von Werten hinzufügen
        /// </summary>
        /// <param name="aValues">Die Werte</param>
        public void Add(IEnumerable<T> aValues)
        {
            foreach (T oValue in aValues)
            {
                Add(oValue);
            }
        }

        /// <summary>
        /// Einen Wert am Index auslesen.
        /// </summary>
        /// <param name="nIndex">Der Index der Position die gelesen werden soll</param>
        /// <returns>Das Element an der Position</returns>
        public T GetAt(int nIndex)
        {
            // Checked against Count, so only filled slots are readable even though Data is larger.
            if(nIndex >= Count || nIndex < 0) { throw new System.IndexOutOfRangeException(); }
            int nPos= IdxToPos(nIndex);
            return Data[nPos];
        }

        public void SetAt(int nIndex, T oValue)
        {
            if (nIndex >= Count || nIndex < 0) { throw new System.IndexOutOfRangeException(); }
            int nPos = IdxToPos(nIndex);
            Data[nPos]= oValue;
        }

        /// <summary>
        /// Hier über kann auf ein Element mit Index zugegrifen werden
        /// </summary>
        /// <param name="nIndex">Index</param>
        /// <returns>Das Element am angegebenem Index</returns>
        public T this[int nIndex]
        {
            get { return GetAt(nIndex); }
            set { SetAt(nIndex, value); }
        }

        /// <summary>
        /// Buffer löschen, alle Werten verschwinden
        /// </summary>
        public void Clear()
        {
            // Only positions and count are reset; old elements remain in Data until they are
            // overwritten.
            FirstItemPos = 0;
            LastItemPos = 0;
            Count = 0;
            IsOverflow = false;
        }

        /// <summary>
        /// Das Erste Element aus der Liste löschen
        /// </summary>
        public void RemoveFirst()
        {
            // On an empty buffer this is a no-op. The vacated slot is not cleared.
            if (Count>0)
            {
                if(++FirstItemPos >= MaxSize)
                {
                    FirstItemPos -= MaxSize;
                }

                --Count;
            }
        }

        /// <summary>
        /// Das Letzte Element aus der Liste löschen
        /// </summary>
        public void RemoveLast()
        {
            if (Count > 0)
            {
                // Index access and enumeration rely on FirstItemPos and Count alone, so dropping
                // the newest element only needs Count reduced.
                if(--LastItemPos <0)
                {
                    LastItemPos += MaxSize;
                }

                --Count;
            }
        }

        /// <summary>
        /// Yields oldest to newest. Count is read on every step, so changes made during enumeration
        /// are visible.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            int nIndex = 0;
            while (nIndex< Count)
            {
                yield return GetAt(nIndex++);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
