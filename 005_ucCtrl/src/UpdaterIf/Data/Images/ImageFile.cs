/*
 * Maps image file kinds to their file extensions. GetExtension returns null for Undef or any kind
 * without an entry, because TryGetValue leaves the out value at default. Example: hex gives
 * ".hex".
 */
using System;
using System.Collections.Generic;

namespace ucCtrl.UpdaterIf.Data.Images
{
    public static class ImageFile
    {
        public enum FileTypes
        {
            Undef,
            bin,
            hex,
            seehex,
        }

        public static readonly Dictionary<FileTypes, String> ImageTypeExtensionsMap =
            new Dictionary<FileTypes, String>()
            {
                {FileTypes.bin, ".bin" },
                {FileTypes.hex, ".hex" },
                {FileTypes.seehex, ".seex" },
            };

        public static String GetExtension(FileTypes type)
        {
            String ext;
            ImageTypeExtensionsMap.TryGetValue(type, out ext);
            return ext;
        }
    }
}
