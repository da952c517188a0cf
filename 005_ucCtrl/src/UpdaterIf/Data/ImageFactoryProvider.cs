using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ucCtrl.UpdaterIf.Data.Images;
using SEE;
using SEE.Extensions;

namespace ucCtrl.UpdaterIf.Data
{
    /// <summary>
    /// Process-wide registry of image factories. Each binary is offered to the factories in
    /// registration order, and the first non-null result is kept.
    /// </summary>
    public class ImageFactoryProvider
    {
        #region Setup
        private static readonly Lazy<ImageFactoryProvider> _instance = new Lazy<ImageFactoryProvider>(() => new ImageFactoryProvider());
        private static ImageFactoryProvider Instance => _instance.Value;

        IImageFactory[] _factories;


        #endregion

        #region Mehtods

        /// <summary>
        /// Add image factory.
        /// </summary>
        /// <param name="factories"></param>
        public static void Add(IEnumerable<IImageFactory> factories)
        {
            // Appending keeps earlier factories in front, so they win when several accept the same
            // data.
            if (Instance._factories != null)
            {
                Instance._factories = Instance._factories.Concat(factories).ToArray();
            }
            else
            {
                Instance._factories = factories.ToArray();
            }
        }
        /// <summary>
        /// Add image factory.
        /// </summary>
        /// <param name="factory"></param>
        public static void Add(IImageFactory factory)
        {
            Add(factory.Yield());
        }
        /// <summary>
        /// Parse image binary data.
        /// </summary>
        /// <param name="data">binary data as array.</param>
        /// <returns>A structure Image with header and data.</returns>
        public static IImage[] ParseImage(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return ParseImage(stream);
            }
        }
        /// <summary>
        /// Parse image binary data.
        /// </summary>
        /// <param name="stream">Stream to read.</param>
        /// <returns>A structure Image with header and data.</returns>
        public static IImage[] ParseImage(Stream stream)
        {
            byte[][] data;

            // VerifyHexStream rewinds to where it started, so the next check or parser reads from
            // the same position. Data that is neither SeeHex nor Intel hex is taken as raw binary.
            if (Images.SeeHex.SeeHexFactory.VerifySeeHexStream(stream))
            {
                // A SeeHex stream can yield several binaries, and each one is parsed into its own
                // image.
                data = Images.SeeHex.SeeHexFactory.ParseSeeHexToBin(stream, null, true).ToArray();
            }
            else if (Images.HexFileParser.VerifyHexStream(stream))
            {
                // The true arguments leave the caller's stream open, because the caller's using
                // block disposes it.
                data = new byte[][] { Images.HexFileParser.HexToRawBin(stream, null, true) };
            }
            else
            {
                data = new byte[][] { Images.BinFileParser.Parse(stream, null, true).ToArray() };
            }
            return ParseRaw(data);
        }
        /// <summary>
        /// Parse image from file on disk.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <returns>A structure Image with header and data.</returns>
        public static IImage[] ParseImage(String path)
        {
            // The format comes from the extension alone, compared case-sensitively, so ".BIN" ends
            // in the ArgumentException.
            var extension = System.IO.Path.GetExtension(path);
            byte[][] data;
            if (extension == ".bin")
            {
                data = new byte[][] { Images.BinFileParser.Parse(path) };
            }
            else if (extension == ".hex")
            {
                data = new byte[][] { Images.HexFileParser.HexToRawBin(path) };
            }
            else if (extension == ".seex")
            {
                data = Images.SeeHex.SeeHexFactory.ParseSeeHexToBin(path).ToArray();
            }
            else
            {
                throw new ArgumentException("Path is not bin file has to end in .bin");
            }
            var mem = ImageFactoryProvider.ParseRaw(data);
            return mem;
        }
        /// <summary>
        /// Parse Application Image from stream.
        /// </summary>
        /// <param name="stream">Stream to read.</param>
        /// <returns>Image as Application.</returns>
        public static IImage ParseApplicationImage(Stream stream) => ParseImage(stream, FirmwareType.Application);


        /// <summary>
        /// Returns null when parsing produced no binaries, or when no parsed image has the
        /// requested type.
        /// </summary>
        public static IImage ParseImage(Stream stream, FirmwareType type)
        {
            var images = ParseImage(stream);
            return images != null ? FindImage(images, type) : null;
        }
        /// <summary>
        /// Parse Application Image from file on given path.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <returns>Image as Application.</returns>
        public static IImage ParseApplicationImage(string path) => ParseImage(path, FirmwareType.Application);

        /// <summary>
        /// Parse Image from file on given path.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <param name="type">Type of image.</param>
        /// <returns>Image as Application.</returns>
        public static IImage ParseImage(string path, FirmwareType type)
        {
            var images = ParseImage(path);
            return images != null ? FindImage(images, type) : null;
        }



        private static IImage FindImage(IImage[] images, FirmwareType type)
        {
            // Null entries are binaries that no factory accepted, and they are skipped. When
            // several images share a type, the first one wins.
            return images.FirstOrDefault(img => img != null && img.Type == type);
        }

        /// <summary>
        /// Factories dispose the stream they receive, because their BinaryReader closes it. So
        /// every attempt needs its own stream starting at offset 0.
        /// </summary>
        private static IImage ParseRaw(byte[] data, IImageFactory factory)
        {
            using (var mem = new MemoryStream(data))
            {
                return factory.ParseBinary(mem);
            }
        }

        private static IImage[] ParseRaw(byte[][] data)
        {
            // Null or empty input gives null rather than an empty array, and the callers check for
            // null.
            if (data != null && data.Length > 0)
            {
                IImage[] images = new IImage[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    byte[] b = data[i];
                    IImage mem = null;
                    // At least one factory must have been added first, because _factories stays
                    // null until Add runs.
                    foreach (var factory in Instance._factories)
                    {
                        mem = ParseRaw(b, factory);
                        if (mem != null)
                        {
                            break;
                        }
                    }
                    // The slot stays null when no factory accepts the binary, so the result keeps
                    // one entry per input binary.
                    images[i] = mem;
                }
                return images;
            }
            return null;
        }
        #endregion
    }
}
