
/*
 * Declares a factory whose ParseBinary returns UpdaterIfImage, and ImageHeader, a packed
 * sequential layout for a binary image header.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SEE;

using ucCtrl.control;
using ucCtrl.UpdaterIf.Data;

namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
    public interface IUpdaterIfImageFactory : IImageFactory
    {
        /// <summary>
        /// Because this is declared with new, a caller holding IUpdaterIfImageFactory gets an
        /// UpdaterIfImage.
        /// </summary>
        new UpdaterIfImage ParseBinary(Stream stream);
    }

    //! strcture for binary image header
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageHeader
    {
        /// <summary>
        /// With Pack = 1, the arrays of 16, 16 and 32 bytes put ImageSize at offset 64, and the
        /// four UInt32 fields make the header 80 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U8)]
        public Byte[] Version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U8)]
        public Byte[] Signature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.U8)]
        public Byte[] Reserved;

        public UInt32 ImageSize;
        public UInt32 ImageInfoOffset;
        public UInt32 ImageInfoLen;
        public UInt32 PaddingLength;
    }
}
