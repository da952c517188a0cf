/*
 * Immutable header of one SeeHex section, holding its type, flags and size as given to the
 * constructor.
 */
using System;

namespace ucCtrl.UpdaterIf.Data.Images.SeeHex
{
    public class SeeHexSectionHeader
    {
        public SeeHexSectionType Type { get; }
        public SeeHexSectionFlag Flags { get; }
        public UInt32 Size { get; }

        public SeeHexSectionHeader(SeeHexSectionType type, SeeHexSectionFlag flags, UInt32 size)
        {
            Type = type;
            Flags = flags;
            Size = size;
        }
    }
}
