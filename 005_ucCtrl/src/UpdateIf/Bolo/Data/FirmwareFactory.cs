/*
 * Turns a firmware file into a readable stream, chosen by its extension, and reads a version block
 * from an image without moving the image's position.
 */
using System;
using System.IO;
using SEE;
using ucCtrl.UpdaterIf.Data;

namespace ucCtrl.UpdateIf.Bolo.Data
{
    public static class FirmwareFactory
    {
        public static Stream GetFirmware(string imagePath)
        {
            if (!File.Exists(imagePath))
                throw new FileNotFoundException("Invalid Firmware path");

            var ext = Path.GetExtension(imagePath);

            // The extension match is case-sensitive, so a file named "FW.HEX" falls into the
            // default branch and throws.
            switch (ext)
            {
                case ".bin":
                    return File.Open(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                case ".hex":
                    // The hex text is parsed fully into memory, so the file can close before the
                    // HexImage is returned.
                    using (var file = File.Open(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        return new HexImage(file);
                default:
                    throw new Exception("Uknown File Format " + ext);
            }
        }

        public static Stream GetHexFirmware(Stream stream)
        {
            return new HexImage(stream);
        }

        public static SEE.VersionExt GetVersionExt(Stream image)
        {
            var reader = new BinaryReader(image);
            var position = reader.BaseStream.Position;
            // Offset 0x110 counts from the current position, and that position is restored after
            // the read.
            reader.BaseStream.Position += 0x110;
            var appInfo = reader.ReadVersionExt(); 
            reader.BaseStream.Position = position;
            return appInfo;
        }
    }
}
