/*
 * Wraps a 32-bit ID treated as a hierarchy: GetModuleHandle keeps the top byte and GetGroupHandle
 * keeps the top 16 bits. Equality and hashing depend only on ID, so separate instances with the
 * same ID are equal and hash the same. The IHandle overloads match only other UInt32Handle
 * instances.
 */
using System;
using System.Collections.Generic;

namespace ucCtrl.ConfigIf.Data
{
    public class UInt32Handle : IHandle, IEqualityComparer<IHandle>, IEquatable<IHandle>, SEE.ICloneable<IHandle>, SEE.ICloneable<UInt32Handle>, IEqualityComparer<UInt32Handle>, IEquatable<UInt32Handle>
    {
        public UInt32 ID { set; get; }

        public byte[] ToArray()
        {
            return BitConverter.GetBytes(ID);
        }

        public override string ToString()
        {
            // The ID always prints as eight uppercase hex digits, so 0x1234 becomes 0x00001234.
            return String.Format("0x{0:X8}", ID);
        }
        public string Title { get { return this.ToString(); } }
        public Boolean IsValid { get { return (IDInvalid != ID); } }
        public Boolean IsNone { get { return IDNone == ID; } }
        public UInt32Handle(UInt32 id)
        {
            ID = id;
        }

        public Boolean Equals(UInt32Handle x, UInt32Handle y)
        {
            if (x == null)
                return y == null;

            return x.Equals(y);
        }

        public Boolean Equals(UInt32Handle other)
        {
            // The type defines no == operator, so this is a reference check before the ID
            // comparison.
            if (this == other)
                return true;

            if (other == null)
                return false;

            return ID == other.ID;
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as UInt32Handle);
        }

        public Boolean Equals(IHandle other)
        {
            return Equals(other as UInt32Handle);
        }

        public Boolean Equals(IHandle x, IHandle y)
        {
            // Any argument that is not a UInt32Handle becomes null, so two such objects compare
            // equal, and one such object compared with a handle does not.
            return Equals(x as UInt32Handle, y as UInt32Handle);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public int GetHashCode(IHandle obj)
        {
            return GetHashCode(obj as UInt32Handle);
        }
        public int GetHashCode(UInt32Handle obj)
        {
            // A null obj throws, and so does any IHandle that is not a UInt32Handle, since the
            // cast above gives null.
            return obj.GetHashCode();
        }
        public UInt32Handle Clone()
        {
            return new UInt32Handle(ID);
        }

        IHandle SEE.ICloneable<IHandle>.Clone()
        {
            return Clone();
        }
        IHandle IHandle.GetGroupHandle()
        {
            return GetGroupHandle();
        }
        public UInt32Handle GetGroupHandle()
        {
            return
                new UInt32Handle(ID & 0xFFFF0000);
        }
        IHandle IHandle.GetModuleHandle()
        {
            return GetModuleHandle();
        }
        public UInt32Handle GetModuleHandle()
        {
            return
                new UInt32Handle(ID & 0xFF000000);
        }
        public Boolean IsModule()
        {
            // A module ID has its lower 24 bits clear, as in 0x03000000. IsNode only needs the low
            // 16 bits clear, so every module also counts as a node, and IsProperty is the exact
            // negation of IsNode.
            return 0 == (ID & 0x00FFFFFF);
        }
        public Boolean IsNode()
        {
            return 0 == (ID & 0x0000FFFF);
        }
        public Boolean IsDir()
        {
            return IsModule() || IsNode();
        }
        public Boolean IsProperty()
        {
            return 0 != (ID & 0x0000FFFF);
        }
        public static UInt32 IDNone = 0x00000000;
        public static UInt32 IDInvalid = 0xFFFFFFFF;
    }

}
