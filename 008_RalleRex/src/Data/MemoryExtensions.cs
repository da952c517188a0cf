using System;
using System.Diagnostics;
using System.Text;

namespace RalleRex.Data {
    /// <summary>
    /// Anzeigeerweiterungen für eine <see cref="MemoryValueProperty"/>
    /// </summary>
    public sealed class MemoryExtensions : PropertyExtensions {
        /// <summary>
        /// Daten einer Bit-Wert Eigenschaft
        /// </summary>
        public BitValueInfo BitValue { get { return mBitValue; } internal set { mBitValue = value; } }
        /// <summary>
        /// Daten einer Wert Eigenschaft
        /// </summary>
        public ValueInfos ValueInfo { get { return mValueInfo; } internal set { mValueInfo = value; } }
        /// <summary>
        /// Daten einer Array-Wert Eigenschaft
        /// </summary>
        public ArrayInfos ArrayInfo { get { return mArrayInfo; } internal set { mArrayInfo = value; } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BitValueInfo mBitValue = new BitValueInfo();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ValueInfos mValueInfo = new ValueInfos();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ArrayInfos mArrayInfo = new ArrayInfos();
        /// <summary>
        /// Legt eine Instanz an
        /// </summary>
        public MemoryExtensions() {
            // The sub-objects have no data of their own. Each one views this instance's 8 bytes,
            // so every view must point back here before use.
            BitValue.Extension = this;
            ValueInfo.Extension = this;
            ArrayInfo.Extension = this;
        }
        public MemoryExtensions(MemoryExtensions oExtensions) {
            BitValue.Extension = this;
            ValueInfo.Extension = this;
            ArrayInfo.Extension = this;
            // Copies the 8-byte value, not the array, so the new instance does not share storage
            // with the source.
            ValueBase = oExtensions.ValueBase;
        }
        /// <summary>
        /// Uses byte 0 as the first bit position and byte 1 as the bit count.
        /// </summary>
        public class BitValueInfo : NotifyUnionBase {
            /// <summary>
            /// Position im Byte auf dem die Daten folgen
            /// </summary>
            public byte FirstBitPos { get { return Extension.DataBase[0]; } internal set { Extension.DataBase[0] = value; } }
            /// <summary>
            /// Länge im Byte auf dem die Daten folgen
            /// </summary>
            public byte BitCount { get { return Extension.DataBase[1]; } internal set { Extension.DataBase[1] = value; } }
        }
        /// <summary>
        /// Reads bytes 0 and 1 as one UInt16, so this overlaps FirstBitPos and BitCount. For
        /// example, FirstBitPos 2 with BitCount 5 reads as Size 0x0502 in BitConverter byte order.
        /// Only one view is meaningful for a given property.
        /// </summary>
        public class ValueInfos : NotifyUnionBase {
            /// <summary>
            /// Größe in Bytes des Wertes
            /// </summary>
            public ushort Size { get { return BitConverter.ToUInt16(Extension.DataBase, 0); } internal set { Array.Copy(BitConverter.GetBytes((UInt16)(value)), 0, Extension.DataBase, 0, 2); } }
        }
        /// <summary>
        /// Size shares bytes 0 and 1 with the other views. Type always reports UInt8, and assigning
        /// it has no effect.
        /// </summary>
        public class ArrayInfos : NotifyUnionBase {
            /// <summary>
            /// Anzahl der Elemente im Array
            /// </summary>
            public ushort Size { get { return BitConverter.ToUInt16(Extension.DataBase, 0); } internal set { Array.Copy(BitConverter.GetBytes((UInt16)(value)), 0, Extension.DataBase, 0, 2); } }
            /// <summary>
            /// Typ der Array-Elemente
            /// </summary>
            public Property.DataTypes Type { get { return Property.DataTypes.UInt8; } internal set { } }
        }
    }
}
