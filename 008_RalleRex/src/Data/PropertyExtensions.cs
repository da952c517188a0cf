using System;
using System.Text;

namespace RalleRex.Data {
    /// <summary>
    /// Anzeigeerweiterungen für eine <see cref="ValueProperty"/>
    /// </summary>
    public abstract class PropertyExtensions {
        /// <summary>
        /// Werte dieser Eigenschaft
        /// </summary>
        internal ulong ValueBase { get { return BitConverter.ToUInt64(mDataBase, 0); } set { mDataBase = BitConverter.GetBytes(value); } }
        /// <summary>
        /// Rohdaten dieser Eigenschaft
        /// </summary>
        internal byte[] DataBase { get { return mDataBase; } set { if (value == null || value.Length != 8) throw new ArgumentException(); mDataBase = value; } }
        /// <summary>
        /// The raw value is always exactly 8 bytes and starts zeroed. DataBase rejects any other
        /// length, and ValueBase swaps in a fresh array rather than writing into the old one.
        /// </summary>
        private byte[] mDataBase = new byte[8];

        protected PropertyExtensions() {
        }
        /// <summary>
        /// Views read and write through Extension on every access, so Extension must be set before
        /// any member is used.
        /// </summary>
        public class NotifyUnionBase {
            /// <summary>
            /// Rücksprung auf Eigenschaft
            /// </summary>
            internal PropertyExtensions Extension { get; set; }
        }
    }
}
