/*
 * Wraps an application firmware payload with its extended version and brand, and builds such
 * images from streams. The factory reads the version from the stream and lets a subclass accept or
 * reject it. If accepted, the rest of the stream becomes the image data; a rejected version yields
 * null.
 */
using System.IO;
using System;
using SEE;
using SEE.Extensions;
using ucCtrl.UpdaterIf.Data;
using ucCtrl.control;
using ucCtrl.UpdateIf.Bolo.Data;
using ucCtrl.UpdateIf.Bolo.Protocol;

namespace ucCtrl.UpdaterIf.BoloIf.Data
{
	public class BoloIfImage : IImage
	{
		public VersionExt Version { get; }
		public IBrand Brand { get; }

		public byte[] Data { get; }

		public uint Size {get => (uint)Data.Length;}

		public FlashInfo FlashInfo { get; set; }

		public FirmwareType Type => FirmwareType.Application;
		public string Device => Brand.Name;
		public string Name => Brand.Name;

		public BoloIfImage(VersionExt version, IBrand brand, byte[] data)
		{
			Version = version;
			Brand = brand;
			Data = data;
		}
	}

	public abstract class BoloIfImageFactory : IImageFactory
	{
		protected BoloIfImageFactory() { }

		IImage IImageFactory.ParseBinary(Stream stream) => ParseBinary(stream);
		BoloIfImage ParseBinary(Stream stream)
		{
			var version = FirmwareFactory.GetVersionExt(stream);
			if(CheckVersion(version))
			{
				// Disposing this reader also closes the caller's stream.
				using(BinaryReader reader = new BinaryReader(stream))
				{
					return new BoloIfImage(version, Brand, reader.ReadBytes());
				}
			}
			return null;
		}

		protected abstract bool CheckVersion(VersionExt version); 
		public abstract IBrand Brand { get; }
	}
}
