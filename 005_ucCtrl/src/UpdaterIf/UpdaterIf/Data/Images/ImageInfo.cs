using System;
using SEE;
using ucCtrl.control;

namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
    /// <summary>
    /// Describes where the payload lies within an image's Data and which version and firmware info
    /// belong to it.
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// Gets Version of Image.
        /// </summary>
        public VersionExt Version { get; }
        /// <summary>
        /// Gets Image length in data.
        /// </summary>
        public UInt32 ImageDataLength { get; }
        /// <summary>
        /// Gets Image Offset in data.
        /// </summary>
        public UInt32 ImageDataOffset { get; }
        /// <summary>
        /// Gets FirmwareInfo Block of image.
        /// </summary>
        public FirmwareInfo FirmwareInfo { get; }

        /// <summary>
        /// Gets Brand.
        /// </summary>
        public IBrand GetBrand() => FirmwareInfo.GetBrand();

        public IBrand GetDeviceBrand() => FirmwareInfo.GetDeviceBrand();
        #region Constructor

        /// <summary>
        /// Nothing is checked here. ImageHashHelper casts offset and length to int and hashes that
        /// range, so both must fit inside the image data.
        /// </summary>
        public ImageInfo(VersionExt version, UInt32 imageDataOffset, UInt32 imageDataLength, FirmwareInfo firmwareInfo)
        {
            this.Version = version;
            this.ImageDataOffset = imageDataOffset;
            this.ImageDataLength = imageDataLength;
            this.FirmwareInfo = firmwareInfo;
        }
        #endregion
    }


}
