/*
 * Section kind codes, stored as a uint: version, description, hex or image.
 */
using System;

namespace ucCtrl.UpdaterIf.Data.Images.SeeHex
{
    public enum SeeHexSectionType : uint
    {
        Version = 0,
        Description = 1,
        Hex = 2,
        Image = 3
    }
}
