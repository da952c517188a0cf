/*
 * Computes the SHA-1 of an updater image and produces a stamped copy. CalculateHash covers all
 * data of a bootable image. For other images it covers only the span named in its ImageInfo.
 * ValidateImage writes the version and hash into a clone's header and leaves the input untouched.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SEE;
using SEE.Extensions;

namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
    public static class ImageHashHelper
    {
        public static byte[] CalculateHash(UpdaterIfImage image)
        {
            int offset = 0;
            int length = 0;
            if (image.Bootable)
            {
                offset = 0;
                length = image.Data.Length;
            }
            else
            {
                // Both values come from ImageInfo as uint and are cast to int; SHA1 then requires
                // offset plus length to stay within Data.
                offset = (int)image.Info.ImageDataOffset;
                length = (int)image.Info.ImageDataLength;
            }
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                return sha1.ComputeHash(image.Data, offset, length);
            }
        }


        public static UpdaterIfImage ValidateImage(UpdaterIfImage image)
        {
            if (!image.Bootable)
            {
                var clone = image.Clone();
                // The hash is taken before the header writes below, so it reflects the data as
                // loaded.
                var hash = CalculateHash(clone);
                var version = clone.Info.Version;
                using (MemoryStream sw = new MemoryStream(clone.Data))
                {
                    // The MemoryStream writes straight into the clone's array and cannot grow.
                    // Version goes to bytes 16–31 and the 20-byte SHA-1 to bytes 32–51, so Data
                    // must hold at least 52 bytes.
                    sw.Position = 16;
                    sw.Write(version.GetBytes(), 0, 16);
                    sw.Write(hash, 0, hash.Length);
                }
                return clone;
            }
            else
            {
                return image.Clone();
            }
        }

    }
}
