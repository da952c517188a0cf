/*
 * Reads a raw binary image unchanged, from a file path or from the current stream position onward.
 */
using System;
using System.IO;
using System.Text;
using SEE.Extensions;

namespace ucCtrl.UpdaterIf.Data.Images
{
    public static class BinFileParser
    {
        public static byte[] Parse(String path)
        {
            // The file stream is closed when the read finishes, even if it throws.
            using (var stream = File.OpenRead(path))
            {
                return Parse(stream);
            }
        }

        public static byte[] Parse(Stream stream, Encoding encoding = null, bool keepOpen = false)
        {
            // The encoding only affects character reads, so it has no effect on raw bytes; with
            // keepOpen false the caller's stream is disposed along with the reader.
            using (var br = new BinaryReader(stream, encoding ?? System.Text.Encoding.Default, keepOpen))
            {
                return br.ReadBytes();
            }
        }

    }
}
