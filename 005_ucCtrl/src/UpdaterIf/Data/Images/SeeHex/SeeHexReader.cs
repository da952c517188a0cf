/*
 * Reads the SeeHex container format, a sequence of sections. Each section is a 4-byte header word,
 * with the type in the low bits and the flags in the top three, then a 4-byte size and that many
 * payload bytes. Start must succeed, which needs a leading Version section equal to 1.0.0, before
 * Parse is called. Parse returns one image (an optional Description section, then a Hex section),
 * or several images when the next section is Image. SeeHexFactory wraps these steps and converts
 * images to raw binary.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using SEE;
using SEE.Cryptography;
using SEE.Compression;

namespace ucCtrl.UpdaterIf.Data.Images.SeeHex
{
	public class SeeHexReader : IDisposable
	{
		/// <summary>
		/// Start rejects any file whose Version section holds a different version.
		/// </summary>
		public static readonly SEE.Version SeeHexVersion = new SEE.Version(1,0,0);

		private const uint VersionSectionLength = sizeof(uint);
#region UINT32 Def for Header
		/// <summary>
		/// The top three bits are flags, and all remaining bits give the section type. For example,
		/// header 0xA0000003 means Compressed and Hashed with type value 3.
		/// </summary>
		private const uint SeeHexFlagsMask = 0xE0000000U;
		private const uint SeeHexFlagCompressedMask = 0x80000000U;
		private const uint SeeHexFlagEncodedMask = 0x40000000U;
		private const uint SeeHexFlagHash = 0x20000000U;
#endregion UINT32 Def for Header
		private SeeHexSectionHeader _section;
		public BinaryReader Reader { get; }
		public SEE.Version Version { get; private set; }
		public SeeHexSectionHeader Section
		{
			get
			{
				if(_section == null)
					throw new Exception("Start reading first");
				return _section;
			}
		}

		private SeeHexSectionHeader ReadSeeHexSection()
		{
			byte[] headerarr = Reader.ReadBytes(4);
			// An empty read means end of stream, so there are no more sections; 1 to 3 bytes means
			// a truncated header and throws below.
			if(headerarr.Length == 0)
				return null;
			if(headerarr.Length == 4)
			{
				uint header = BitConverter.ToUInt32(headerarr,0);
				var type = (SeeHexSectionType)(header & ~SeeHexFlagsMask);
				SeeHexSectionFlag flags = SeeHexSectionFlag.None;
				if((header & SeeHexFlagCompressedMask) >0)
					flags |= SeeHexSectionFlag.Compressed;
				if((header & SeeHexFlagEncodedMask) > 0)
					flags |= SeeHexSectionFlag.Encoded;
				if((header & SeeHexFlagHash) > 0)
					flags |= SeeHexSectionFlag.Hashed;

				uint size = Reader.ReadUInt32();
				return new SeeHexSectionHeader(type, flags, size);
			}
			throw new IOException("Invalid File can't read next section(not eof)");
		}

		private bool NextSection()
		{
			// A section type that is not defined ends iteration the same way as end of stream, and
			// _section keeps the previous section.
			if(ReadSeeHexSection() is SeeHexSectionHeader section && Enum.IsDefined(typeof(SeeHexSectionType), section.Type))
			{
				_section = section;
				return true;
			}
			return false;
		}

		public SeeHexReader(Stream stream, Encoding encoding = null, bool leaveOpen = false)
		{
			Reader = new BinaryReader(stream, encoding ?? Encoding.Default, leaveOpen);
		}

		public bool Start()
		{
			if(NextSection())
			{
				// The Version payload must be exactly 4 bytes; reading it here leaves the reader
				// positioned at the next section.
				if(_section.Type != SeeHexSectionType.Version || _section.Size != VersionSectionLength)
					return false;
				var ver = Reader.ReadVersion();
				if(!SeeHexVersion.Equals(ver))
					return false;
				Version = ver;
				return true;
			}
			return false;
		}

		public SeeHexImage[] Parse()
		{
			if(Version == null)
				throw new IOException("Start reading first");
			if(NextSection())
			{
				if(Section.Type == SeeHexSectionType.Image)
					return SeeHexParseImages();
				else
					return new SeeHexImage[] { ParseImage() };
			}
			throw new IOException("Invalid SeeHex File image no image data");
		}
#region SeeHex File Image parsing
		private Tuple<string, string>[] ParseDescription()
		{
			var descriptions = new System.Collections.Generic.List<Tuple<string, string>>();
			using(MemoryStream strem = new MemoryStream(ReadData()))
				using(StreamReader reader = new StreamReader(strem))
				{
					// Every line must contain exactly one colon, so an empty line or a value
					// containing ':' throws.
					while(true)
					{
						string line = reader.ReadLine();
						if(line == null)
							break;
						string[] keyvalues = line.Split(':');
						if(2 != keyvalues.Length)
							throw new IOException("Description in invalid format <Key>:<Value>\n");
						descriptions.Add(new Tuple<string, string>(keyvalues[0].Trim(), keyvalues[1].Trim()));
					}
				}
			// A description payload with no lines gives an empty array, not null.
			if(descriptions.Count > 0)
				return descriptions.ToArray();
			return Array.Empty<Tuple<string,string>>();
		}

		private void HexImageParse(out byte[] imageData, out SeeHexImage.ImageTypes type)
		{
			imageData = ReadData();
			// The reader only produces Hex images; Bin images are never created here.
			type = SeeHexImage.ImageTypes.Hex;
		}

		private SeeHexImage ParseImage()
		{
			Tuple<string, string>[] descriptions = null;
			byte[] image = null;
			var type = SeeHexImage.ImageTypes.Undef;

			// A Description section must come directly before the Hex section. If no section
			// follows it, Section is still Description and the Hex check below throws.
			if(Section.Type == SeeHexSectionType.Description)
			{
				descriptions = ParseDescription();
				NextSection();
			}
			if(Section.Type == SeeHexSectionType.Hex)
				HexImageParse(out image, out type);
			else
				throw new IOException("Invalid SeeHex File Section can't find image data");
			return new SeeHexImage(image, type, descriptions);
		}

		private SeeHexImage SeeHexParseImageSection()
		{
			if(NextSection())
				return ParseImage();
			return null;
		}

		/// <summary>
		/// Each Image section is followed by its own optional Description and a Hex section. Any
		/// other section type between images throws. The array grows by one element per image
		/// found.
		/// </summary>
		private SeeHexImage[] SeeHexParseImages()
		{
			var mainImage = SeeHexParseImageSection();
			if(mainImage == null)
				throw new IOException("Invalid See Hex file no image in image section");
			var images = new SeeHexImage[1];
			images[0] = mainImage;
			while(NextSection())
			{
				if(Section.Type != SeeHexSectionType.Image)
					throw new IOException("Invalid SeeHex file only image sections allowed in multi image file");
				mainImage = SeeHexParseImageSection();
				if(mainImage == null)
					throw new IOException("Invalid See Hex file no image in image section");
				Array.Resize(ref images, images.Length+1);
				images[images.Length-1] = mainImage;
			}
			return images;
		}
#endregion SeeHex File Image parsing
		/// <summary>
		/// Order matters: the MD5 check covers the stored bytes, then the nibble XOR decoding runs,
		/// then GZip decompression. For a hashed section of size 100, the first 16 bytes are the
		/// hash and the next 84 are the data.
		/// </summary>
		public byte[] ReadData()
		{
			if(_section == null)
				throw new IOException("Start reading first");
			byte[] data = null;
			if(_section.Flags.HasFlag(SeeHexSectionFlag.Hashed))
			{
				MD5 md5 = MD5.Create();
				byte[] hash = Reader.ReadBytes(md5.HashSize/8);
				data = Reader.ReadBytes((int)Section.Size - md5.HashSize/8);
				if(!md5.ComputeHash(data).SequenceEqual(hash))
				{
					throw new IOException("Invalid hash");
				}
			}
			else
				data = Reader.ReadBytes((int)Section.Size);
			if(_section.Flags.HasFlag(SeeHexSectionFlag.Encoded))
				data = Crypt.DecryptNibbleXOR(data);
			if(_section.Flags.HasFlag(SeeHexSectionFlag.Compressed))
				data = CompressionHandler.DecompressGZip(data);
			return data;
		}
		/// <summary>
		/// Closes the underlying stream unless leaveOpen was set.
		/// </summary>
		public void Dispose()
		{
			Reader.Dispose();
		}
	}
	public static class SeeHexFactory
	{
		/// <summary>
		/// Conversion runs lazily, one image at a time, as the sequence is enumerated.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<byte[]> ParseSeeHexToBin(Stream stream, Encoding encoding = null, bool leaveOpen = false) =>
			SeeHexParse(stream, encoding, leaveOpen).Select(seeImage =>
				SeeHexToBin(seeImage)
			);
		public static System.Collections.Generic.IEnumerable<byte[]> ParseSeeHexToBin(string path) =>
			SeeHexParse(path).Select(seeImage =>
				SeeHexToBin(seeImage)
			);

		/// <summary>
		/// Hex payloads go through HexFileParser; Bin payloads are returned unchanged; Undef
		/// throws.
		/// </summary>
		public static byte[] SeeHexToBin(SeeHexImage image)
		{
			switch(image.ImageType)
			{
				case SeeHexImage.ImageTypes.Hex :
					return HexFileParser.HexToRawBin(image.ImageData);
				case SeeHexImage.ImageTypes.Bin :
					return image.ImageData;
			}
			throw new Exception("See Hex Image format not supported");
		}

		/// <summary>
		/// Only checks the Version section. The stream is left open and its position restored, so
		/// the caller can parse it afterwards.
		/// </summary>
		public static bool VerifySeeHexStream(Stream stream)
		{
			long position = stream.Position;
			bool ret = false;
			using(SeeHexReader reader = new SeeHexReader(stream, Encoding.Default, true))
			{
				ret = reader.Start();
			}
			stream.Position = position;
			return ret;
		}

		public static SeeHexImage[] SeeHexParse(string path)
		{
			using(FileStream stream = File.OpenRead(path))
				return SeeHexParse(stream);
		}

		public static SeeHexImage[] SeeHexParse(Stream stream, Encoding encoding = null, bool leaveOpen = false)
		{
			using(SeeHexReader reader = new SeeHexReader(stream, encoding, leaveOpen))
			{
				// The result of Start is ignored; if it failed, Parse throws because Version was
				// never set.
				reader.Start();
				return reader.Parse();
			}
		}
	}
}
