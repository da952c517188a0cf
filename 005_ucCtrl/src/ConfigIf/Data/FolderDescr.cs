/*
 * Keeps a folder's descriptor as received: the state number is cast to ElementState, lvl is kept
 * as Lvl, and Attributes is always the default.
 */
using ucCtrl.ConfigIf.Internal.Data;

namespace ucCtrl.ConfigIf.Data
{
    /// <summary>A folder's descriptor as the device sends it.</summary>
    public class FolderDescr : ElementDescr
    {
        public FolderAttributes Attributes { get; } = FolderAttributes.Default;

        public byte Lvl { get; }

        public FolderDescr(UInt32Handle handle, ushort accessFlags, eElementFlags flags, ulong state, IDString name, byte lvl)
            : base(handle, accessFlags, flags, name)
        {
            State = (ElementState)state;
            Lvl = lvl;
        }
    }
}
