/*
 * Supplies shared handle instances for the none and invalid IDs, and helpers that create a
 * UInt32Handle from a binary stream or a hex string.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ucCtrl.ConfigIf.Data {
    public class UInt32HandleNone : UInt32Handle {
        public static readonly UInt32HandleNone Handle = new UInt32HandleNone();
        public UInt32HandleNone() : base(UInt32Handle.IDNone) { }
    }
    public class UInt32HandleInvalid : UInt32Handle {
        public static readonly UInt32Handle Handle = new UInt32HandleInvalid();
        public UInt32HandleInvalid() : base(UInt32Handle.IDInvalid) { }
    }
    public static class UInt32HandleExtension {
        /// <summary>
        /// Four bytes are consumed and used unchanged as the ID.
        /// </summary>
        public static UInt32Handle ReadUInt32Handle(this BinaryReader reader) {
            return new UInt32Handle(reader.ReadUInt32());
        }
        public static bool IsUInt32Handle(this string @string) {
            // The pattern accepts hex digits with an optional 0x or 0X prefix and does not limit
            // the length.
            return Regex.IsMatch(@string, "^(0[xX])?[A-Fa-f0-9]+$");
        }
        public static bool TryToUInt32Handle(this string @string, out UInt32Handle handle) {
            if (IsUInt32Handle(@string)) {
                try {
                    // Convert.ToUInt32 with base 16 accepts the prefix. A value above 0xFFFFFFFF
                    // overflows, and the method then returns false with a null handle.
                    handle = new UInt32Handle(Convert.ToUInt32(@string,16));
                    return true;
                } catch (OverflowException) { }
            }
            handle = null;
            return false;
        }
    }
}
