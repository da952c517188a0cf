/*
 * An updater firmware image, holding the parsed ImageInfo, the raw bytes and a bootable flag.
 * Type, Device and Name are read through Info.FirmwareInfo on each access. Brand and DeviceBrand
 * are built once when the image is constructed.
 */
using System;
using System.Linq;
using ucCtrl.control;
using ucCtrl.UpdaterIf.Data;
using SEE;


namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
    public class UpdaterIfImage : global::ucCtrl.UpdaterIf.Data.IImage, ICloneable<UpdaterIfImage>
    {

        #region Properties
        public VersionExt Version => Info.Version;

        public ImageInfo Info { get; }

        public byte[] Data { get; }

        public IBrand Brand { get; }

        public IBrand DeviceBrand { get; }

        public String Device => Info.FirmwareInfo.Device;

        public String Name => Info.FirmwareInfo.Name;

        public UInt32 Size => (UInt32)Data.Length;


        public bool Bootable { get; }

        #endregion

        #region Constructors
        /// <summary>
        /// info must not be null, because both brands are taken from it immediately.
        /// </summary>
        public UpdaterIfImage(ImageInfo info, byte[] data, bool bootable = false)
        {
            this.Info = info;
            this.Data = data;
            this.Brand = info.GetBrand();
            this.DeviceBrand = info.GetDeviceBrand();
            this.Bootable = bootable;
        }
        #endregion

        /// <summary>
        /// Copies the byte array so the clone can be stamped by ImageHashHelper; Info is shared by
        /// reference.
        /// </summary>
        public UpdaterIfImage Clone()
        {
            return new UpdaterIfImage(this.Info, this.Data.ToArray(), this.Bootable);
        }

        public FirmwareType Type => this.Info.FirmwareInfo.Type;
    }
}
