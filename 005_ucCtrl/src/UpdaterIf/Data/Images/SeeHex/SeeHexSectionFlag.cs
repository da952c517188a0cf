/*
 * Combinable section flags; for example, Compressed | Hashed equals 0x5.
 */
using System;

namespace ucCtrl.UpdaterIf.Data.Images.SeeHex
{
    [Flags]
    public enum SeeHexSectionFlag : int
    {
        None = 0,
        Compressed = 0x1,
        Encoded = 0x2,
        Hashed = 0x4
    }
}
