using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.ObjectModel;
using ZALLELOR.Arrays;
using System.IO;

namespace ZALLELOR.Protocol
{
    /// <summary>
    /// Holds trace lines in one of two stores, fixed when the object is built because Type has a
    /// private setter and only the constructors set it: the parameterless constructor creates
    /// Collection and the sized one creates Fifo, leaving the other null. Every public member
    /// switches on Type to reach whichever store is live.
    /// </summary>
    public class TraceData : IEnumerable<TraceLine>
    {
        /// <summary>
        /// Created only by the parameterless constructor, so it stays null in Fifo mode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Collection<TraceLine> Collection;
        /// <summary>
        /// Created only by the sized constructor, so it stays null in Collection mode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Fifo<TraceLine> Fifo;

        /// <summary>
        /// Walks by index through GetAt rather than the store's own enumerator, so both modes share
        /// one path. Count is read again on every step, so lines added during enumeration are also
        /// yielded.
        /// </summary>
        public IEnumerator<TraceLine> GetEnumerator()
        {
            for (int nIndex = 0; nIndex < Count; nIndex++)
            {
                yield return GetAt(nIndex);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public enum Types
        {
            Fifo,
            Collection
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Types mType = Types.Collection;
        public Types Type
        {
            get
            {
                return mType;
            }
            private set
            {
                mType = value;
            }
        }

        public bool IsFifo { get { return Type == Types.Fifo; } }
        public bool IsCollection { get { return Type == Types.Collection; } }

        public int Count
        {
            get
            {
                switch (Type)
                {
                    case Types.Fifo:
                        return Fifo.Count;
                    case Types.Collection:
                        return Collection.Count;
                    default:
                        // Every default branch like this one is reached only if Type held a value
                        // outside the two enum members.
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// The Collection store has no size bound in this code, so it always reports false; Fifo
        /// mode returns the Fifo's own flag.
        /// </summary>
        public bool IsOverflow
        {
            get
            {
                switch (Type)
                {
                    case Types.Fifo:
                        return Fifo.IsOverflow;
                    case Types.Collection:
                        return false;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public TraceData()
        {
            Collection = new Collection<TraceLine>();
        }

        public TraceData(int nSize)
        {
            // Type must be switched before any Add runs, or calls would reach the null Collection.
            Type = Types.Fifo;
            Fifo = new Fifo<TraceLine>(nSize);
        }

        public void Add(TraceLine oTraceLine)
        {
            switch (Type)
            {
                case Types.Fifo:
                    Fifo.Add(oTraceLine);
                    break;
                case Types.Collection:
                    Collection.Add(oTraceLine);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Adds each line through Add(TraceLine) in enumeration order, so the active store decides
        /// what happens to each one; a null sequence throws at the foreach.
        /// </summary>
        public void Add(IEnumerable<TraceLine> oTraceLines)
        {
            foreach (TraceLine oTraceLine in oTraceLines)
            {
                Add(oTraceLine);
            }
        }

        public void Clear()
        {
            switch (Type)
            {
                case Types.Fifo:
                    Fifo.Clear();
                    break;
                case Types.Collection:
                    Collection.Clear();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// In Collection mode an index outside 0 to Count - 1 throws ArgumentOutOfRangeException
        /// from Collection&lt;T&gt;; in Fifo mode the Fifo's GetAt decides.
        /// </summary>
        private TraceLine GetAt(int nIndex)
        {
            switch (Type)
            {
                case Types.Fifo:
                    return Fifo.GetAt(nIndex);
                case Types.Collection:
                    return Collection[nIndex];
                default:
                    throw new NotImplementedException();
            }
        }

        private void SetAt(int nIndex, TraceLine oLine)
        {
            switch (Type)
            {
                case Types.Fifo:
                    Fifo.SetAt(nIndex, oLine);
                    break;
                case Types.Collection:
                    Collection[nIndex] = oLine;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public TraceLine this[int nIndex]
        {
            get
            {
                return GetAt(nIndex);
            }
            set
            {
                SetAt(nIndex, value);
            }
        }

        /// <summary>
        /// Each AddX helper builds a line with the matching TraceLine factory and routes it through
        /// Add, so it lands in whichever store is active.
        /// </summary>
        public void AddErrorCritical(string szError)
        {
            Add(TraceLine.ErrorCritical(szError));
        }

        public void AddErrorHandled(string szError)
        {
            Add(TraceLine.ErrorHandled(szError));
        }

        public void AddInformation(string szInformation)
        {
            Add(TraceLine.Information(szInformation));
        }

        public void AddReceivedData(byte[] abyReceivedData)
        {
            Add(TraceLine.ReceivedData(abyReceivedData));
        }

        public void AddTransmitData(byte[] abyTransmitData)
        {
            Add(TraceLine.TransmitData(abyTransmitData));
        }

        public void AddCustomer(object oObject)
        {
            Add(TraceLine.Customer(oObject));
        }

        /// <summary>
        /// Writes a timestamp line, a legend of the three-letter codes and a separator, then every
        /// line whose Type shares a bit with eTypes. If eTypes is zero, only the three header lines
        /// are written.
        /// </summary>
        public void SaveToStream(Stream oStream, TraceTypes eTypes)
        {
            TextWriter oTextWriter = new StreamWriter(oStream);
            oTextWriter.WriteLine("Erstellt am: " + System.DateTime.Now.ToString());
            oTextWriter.WriteLine("NUL = empty item; INF = information; EHI = error critical; ELO = error handled; OBJ = customer data; RXD = received data; TXD = transmitted data");
            oTextWriter.WriteLine("------------------------------------------------------------------------------------------------------------------------------------------------");

            foreach (TraceLine oTraceLine in this)
            {
                // Tests whether the masks overlap, so one line can match several requested kinds;
                // the two masks do not have to be equal.
                if ((oTraceLine.Type & eTypes) != 0)
                {
                    oTextWriter.WriteLine(oTraceLine.ToFileString());
                }
            }
            // Closing the StreamWriter flushes the buffered text and also closes oStream, so the
            // caller cannot use the stream afterwards.
            oTextWriter.Close();
        }
    }
}
