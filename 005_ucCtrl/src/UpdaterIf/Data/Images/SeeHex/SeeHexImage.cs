/*
 * Holds one SeeHex image: its payload bytes, whether the payload is hex text or binary, and its
 * key/value description pairs.
 */
using System;

namespace ucCtrl.UpdaterIf.Data.Images.SeeHex
{
	public class SeeHexImage
	{
		public enum ImageTypes : int
		{
			Undef,
			Hex,
			Bin
		}
		public byte[] ImageData { get; }
		public ImageTypes ImageType { get; }
		public Tuple<string, string>[] Descriptions { get; }

		public SeeHexImage(byte[] imageData, ImageTypes imageType, Tuple<string, string>[] descriptions)
		{
			ImageData = imageData;
			ImageType = imageType;
			Descriptions = descriptions;
		}
	}
}
