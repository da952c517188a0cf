/*
 * Defines an extension as a holder for a byte array, and SetupEXList as an ordered list of
 * extensions kept in a private Collection. The list offers enumeration, count, read-only indexing,
 * add, remove and clear, so callers change its contents only through these methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO.Compression;

namespace RalleRex.Data.Setup
{
    public class SetupExtension
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mBinary;

        /// <summary>
        /// The getter returns the stored array and the setter keeps the array it is given, so later
        /// edits to that array's bytes show here; null is accepted.
        /// </summary>
        public byte[] Binary
        {
            get
            {
                return mBinary;
            }

            set
            {
                mBinary = value;
            }
        }
    }

    public class SetupEXList : System.Collections.Generic.IEnumerable<SetupExtension>
    {
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Collection<SetupExtension> Collection = new System.Collections.ObjectModel.Collection<SetupExtension>();

        public System.Collections.Generic.IEnumerator<SetupExtension> GetEnumerator()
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

        /// <summary>
        /// There is no indexed set, and an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public SetupExtension this[int nIndex]
        {
            get
            {
                return Collection[nIndex];
            }
        }

        public void Add(SetupExtension oExtension)
        {
            Collection.Add(oExtension);
        }

        /// <summary>
        /// SetupExtension does not override Equals, so this removes the first entry that is the
        /// same object; if nothing matches, the list is left unchanged.
        /// </summary>
        public void Remove(SetupExtension oExtension)
        {
            Collection.Remove(oExtension);
        }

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
