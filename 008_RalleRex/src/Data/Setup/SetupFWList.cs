/*
 * Keeps a setup's firmware entries in insertion order behind a private Collection. It offers
 * enumeration, count, read-only indexing, add, remove by item or by index, and clear.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO.Compression;

namespace RalleRex.Data.Setup
{
    public class SetupFWList : System.Collections.Generic.IEnumerable<SetupFirmware>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Collection<SetupFirmware> Collection = new System.Collections.ObjectModel.Collection<SetupFirmware>();

        public System.Collections.Generic.IEnumerator<SetupFirmware> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                return Collection.Count;
            }
        }

        public SetupFirmware this[int nIndex]
        {
            get
            {
                return Collection[nIndex];
            }
        }

        /// <summary>
        /// There is no check, so duplicates are kept and enumerate in the order they were added.
        /// </summary>
        public void Add(SetupFirmware oFirmware)
        {
            Collection.Add(oFirmware);
        }

        /// <summary>
        /// Removes only the first matching entry and does nothing when none matches.
        /// </summary>
        public void Remove(SetupFirmware oFirmware)
        {
            Collection.Remove(oFirmware);
        }

        /// <summary>
        /// Later entries shift down by one, and an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveAt(int nIndex)
        {
            Collection.RemoveAt(nIndex);
        }

        public void Clear()
        {
            Collection.Clear();
        }
        
    }
}
