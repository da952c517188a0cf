using System;

namespace ucCtrl.UpdaterIf.Data.Images
{
    /// <summary>
    /// Data[0] belongs at BaseAddress in flash, and the following bytes are contiguous from there.
    /// </summary>
    public class BinImage
    {

        /// <summary>
        /// Gets BaseAddress where the image will be written to in FLASH.
        /// </summary>
        public UInt32 BaseAddress
        {
            get;
        }

        /// <summary>
        /// Gets Raw Data.
        /// </summary>
        public byte[] Data
        {
            get;
        }

        public BinImage(UInt32 baseAddress, byte[] data)
        {
            this.BaseAddress = baseAddress;
            this.Data = data;
        }
    }
}
