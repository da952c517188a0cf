/*
 * Two image factories, each registered once with ImageFactoryProvider through its Setup. The boot
 * factory reads an 8-byte trailer at the end of the data for the offset and length of a version
 * and firmware-info block. The other factory reads an ImageHeader struct at the start and finds
 * the firmware-info block through it. Both return null when no firmware info is found; otherwise
 * they rewind and return all bytes as an UpdaterIfImage. The provider tries factories in Setup
 * order and keeps the first non-null result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SEE;
using SEE.Extensions;
using ucCtrl.control;
using ucCtrl.UpdaterIf.Data;
using ucCtrl.UpdaterIf.UpdaterIf.Data;


namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
    public class UpdaterIfBootImageFactory : IUpdaterIfImageFactory, global::ucCtrl.UpdaterIf.Data.IImageFactory
    {

        #region Setup
        private static Lazy<UpdaterIfBootImageFactory> _instance = new Lazy<UpdaterIfBootImageFactory>(() => new UpdaterIfBootImageFactory());
        private static UpdaterIfBootImageFactory Instance => _instance.Value;

        /// <summary>
        /// Only the first call adds the instance, because reading Instance creates the lazy value
        /// that IsValueCreated checks.
        /// </summary>
        public static void Setup()
        {
            if (!_instance.IsValueCreated)
            {
                ImageFactoryProvider.Add(Instance);
            }
        }

        private UpdaterIfBootImageFactory()
        {
        }
        #endregion


        private ImageInfo GetImageInfo(BinaryReader reader)
        {
            // For input shorter than 8 bytes this position is negative, and setting it throws
            // instead of returning null.
            reader.BaseStream.Position = reader.BaseStream.Length - 8;

            // Both trailer fields are little-endian UInt32, as BinaryReader reads them.
            uint offset = reader.ReadUInt32();
            uint length = reader.ReadUInt32();

            reader.BaseStream.Position = offset;

            var version = reader.ReadVersionExt();
            FirmwareInfo info = reader.ReadFirmwareDataZeroTermStrings();
            // Example: trailer offset 0x100 and length 0x400 give an ImageInfo with offset 0x110
            // and length 0x410. ImageHashHelper ignores these values for bootable images.
            return info != null ? new ImageInfo(version, offset + 16, length + 16, info) : null;
        }

        IImage IImageFactory.ParseBinary(Stream stream) => this.ParseBinary(stream);

        public UpdaterIfImage ParseBinary(Stream stream)
        {
            // The reader is created without leaveOpen, so disposing it closes the caller's stream;
            // ImageFactoryProvider gives each factory its own MemoryStream.
            using (var reader = new BinaryReader(stream))
            {
                var pos = stream.Position;
                var imageInfo = this.GetImageInfo(reader);
                if (imageInfo != null)
                {
                    // The trailer read moved the stream, so it is rewound to where parsing began
                    // before all bytes are taken.
                    stream.Position = pos;
                    return new UpdaterIfImage(imageInfo, reader.ReadBytes(), bootable: true);
                }
            }
            return default(UpdaterIfImage);
        }

    }

    public class UpdaterIfImageFactory : IUpdaterIfImageFactory, global::ucCtrl.UpdaterIf.Data.IImageFactory
    {
        #region Setup
        private static Lazy<UpdaterIfImageFactory> _instance = new Lazy<UpdaterIfImageFactory>(() => new UpdaterIfImageFactory());
        private static UpdaterIfImageFactory Instance => _instance.Value;

        public static void Setup()
        {
            if (!_instance.IsValueCreated)
            {
                ImageFactoryProvider.Add(Instance);
            }
        }

        private UpdaterIfImageFactory()
        {
        }
        #endregion


        private static ImageInfo FWImageInfoParse(ref ImageHeader header, BinaryReader reader)
        {
            // The image data follows the header struct and its padding. For a header of H bytes
            // with 16 padding bytes, data starts at H+16.
            var imageDataOffset = (uint)(Marshal.SizeOf(header) + header.PaddingLength);

            // A zero length or zero offset means the image carries no firmware info, and the image
            // is rejected.
            if (header.ImageInfoLen == 0 || header.ImageInfoOffset == 0)
                return default(ImageInfo);

            // The offset is counted from the end of the padding. With padding 16 and info offset
            // 0x20, the reader moves 0x30 bytes past the header.
            reader.BaseStream.Position += header.PaddingLength + header.ImageInfoOffset;
            FirmwareInfo fwInfo = FirmwareInfoFactory.FirmwareDataParse(reader.ReadBytes((int)header.ImageInfoLen));
            if (fwInfo == default(FirmwareInfo))
            {
                return default(ImageInfo);
            }
            // The version comes from the header rather than from the firmware info, and ImageSize
            // becomes the hashed length.
            return new ImageInfo(new VersionExt(header.Version), imageDataOffset, header.ImageSize, fwInfo);
        }


        IImage IImageFactory.ParseBinary(Stream stream) => this.ParseBinary(stream);

        public UpdaterIfImage ParseBinary(Stream stream)
        {
            using (var reader = new BinaryReader(stream))
            {
                var pos = stream.Position;
                // The header struct is read from the current position; the position is saved first
                // so the whole image can be reread.
                var header = reader.ReadStruct<ImageHeader>().Value;
                var version = new VersionExt(header.Version);
                var imageInfo = FWImageInfoParse(ref header, reader);

                if (imageInfo == default(ImageInfo))
                {
                    return default(UpdaterIfImage);
                }
                stream.Position = pos;
                // Non-bootable, so ImageHashHelper hashes only the span from the header and stamps
                // version and hash into the copy.
                return new UpdaterIfImage(imageInfo, reader.ReadBytes(), false);
            }
        }
    }
}
