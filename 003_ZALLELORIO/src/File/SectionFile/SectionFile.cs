/*
 * Implements a nested binary container in which each section is a packed header, a payload that
 * may be compressed and then encrypted, and a trailing checksum over the stored payload.
 * ValueSection carries raw bytes, while a CoverSection's payload is the serialized form of its
 * child sections laid end to end, so Extract and ToByteArray recurse through cover sections.
 * SectionTypes maps a section ID and version to the class created while reading. SectionFile
 * starts a file with a 16-byte version block followed by one root cover section flagged as the
 * file section; that root is parsed on open for reading and written on Dispose.
 */
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace ZALLELOR.IO.File.SectionFile
{
	/// <summary>
	/// Data and cover sections are kept in separate maps, so the same ID and version may name one
	/// class of each kind.
	/// </summary>
	public class SectionTypes
	{
		Dictionary<UInt32, Type> DataSections = new Dictionary<UInt32, Type>();
		Dictionary<UInt32, Type> CoverSections = new Dictionary<UInt32, Type>();

		public void Add(Type oSectionType)
		{
			// A registered type needs a public parameterless constructor that sets its own ID,
			// version and cover flag, because those are read from a throwaway instance.
			Section oBase = (Section)Activator.CreateInstance(oSectionType);
			this.Add(oBase.SectionID, oBase.Version, oBase.IsCoverSection, oSectionType);
		}

		public void Add(UInt16 wSectionID, UInt16 wVersion, Boolean bIsCoverSection, Type oSectionType)
		{
			// The key holds the ID in the high 16 bits and the version in the low 16; ID 0x0012
			// with version 3 gives 0x00120003. Dictionary.Add throws when the same key is
			// registered twice within one kind.
			UInt32 nKey = (UInt32)((UInt32)wSectionID << 16) + wVersion;
			if (bIsCoverSection)
			{
				this.CoverSections.Add(nKey, oSectionType);
			}
			else
			{
				this.DataSections.Add(nKey, oSectionType);
			}
		}

		public Type GetTypeFromID(UInt16 wSectionID, UInt16 wVersion, Boolean bIsCoverSection)
		{
			Type oResult = null;
			// An unregistered key makes the indexer throw; the exception is swallowed, leaving
			// oResult null for the fallback below.
			try
			{
				UInt32 nKey = (UInt32)((UInt32)wSectionID << 16) + wVersion;
				if (bIsCoverSection)
				{
					oResult = this.CoverSections[nKey];
				}
				else
				{
					oResult = this.DataSections[nKey];
				}
			}
			catch
			{
			}
			// Unknown sections still load, as a generic CoverSection or as a ValueSection holding
			// the decoded bytes.
			if (null == oResult) { oResult = bIsCoverSection ? typeof(CoverSection) : typeof(ValueSection); }
			return oResult;
		}
	}

	[DebuggerDisplay("{DebugDisplay,nq}")]
	public abstract class Section
	{
		/// <summary>
		/// Each member maps through its EnumExtendedValue to the algorithm enum used by the Crc,
		/// Crypt and Zip helpers, while the member's own byte is what is stored in the header.
		/// </summary>
		public enum Crcs : byte
		{
			[ZALLELOR.Extensions.EnumDisplayName("Keine Prüfsumme")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CrcTypes.None)]
			None = 0,

			[ZALLELOR.Extensions.EnumDisplayName("1 Byte breite Summe des Speichers")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CrcTypes.AddByte)]
			AddByte = 1,
			
			[ZALLELOR.Extensions.EnumDisplayName("Parallele Quersumme")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CrcTypes.ParallelSumOfDigits)]
			SumOfDigits = 2
		}

		public enum Crypts : byte
		{
			[ZALLELOR.Extensions.EnumDisplayName("Unverschlüsselt")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CryptTypes.None)]
			None = 0,

			[ZALLELOR.Extensions.EnumDisplayName("Sequentielles XOR")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CryptTypes.NibbleXOR)]
			NibbleXOR = 1,

			[ZALLELOR.Extensions.EnumDisplayName("Invertiert")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.CryptTypes.InvertRotate)]
			InvertRotate = 2,
		}

		public enum Zips : byte
		{
			[ZALLELOR.Extensions.EnumDisplayName("Keine Optimierung")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.ZipTypes.None)]
			None = 0,

			[ZALLELOR.Extensions.EnumDisplayName("GZip-Kodierung")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.ZipTypes.GZip)]
			GZip = 2,
			
			[ZALLELOR.Extensions.EnumDisplayName("Huffman-Kodierung")]
			[ZALLELOR.Extensions.EnumExtendedValue(ZALLELOR.IO.DataManipulation.ZipTypes.Huffman)]
			Huffman = 4,
		}

		/// <summary>
		/// Bits of the header's Flags byte: CoverSection marks a payload of nested sections,
		/// FileSection marks the root section of a SectionFile.
		/// </summary>
		[System.Flags]
		public enum Flags : byte
		{
			CoverSection = 0x80, 
			FileSection = 0x40
		}

		/// <summary>
		/// The payload before compression and encryption; each subclass decides how it maps to
		/// bytes.
		/// </summary>
		public abstract Byte[] Content { get; set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SectionHeader mHeader = new SectionHeader();
		internal SectionHeader Header
		{
			get { return this.mHeader; }
			set { this.mHeader = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Boolean IsCoverSection
		{
			get { return this.Header.IsCoverSection; }
			private set { this.Header.IsCoverSection = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Boolean IsFileSection
		{
			get { return this.Header.IsFileSection; }
			internal set { this.Header.IsFileSection = value; }
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Int32 Size { get { return this.Header.Size; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UInt16 SectionID { get { return this.Header.SectionID; } private set { this.Header.SectionID = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UInt16 Version { get { return this.Header.Version; } set { this.Header.Version = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Crypts Crypt { get { return this.Header.CryptType; } set { this.Header.CryptType = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Zips Zip { get { return this.Header.ZipType; } set { this.Header.ZipType = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Crcs Crc { get { return this.Header.CrcType; } set { this.Header.CrcType = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String DebugDisplay { get { return String.Format("SectionID: 0x{0:X4}  Version: {1}", this.SectionID, this.Version); } }

		private Section() { }

		/// <summary>
		/// The only constructor subclasses can reach, so every section begins with its kind, ID and
		/// version set in its header.
		/// </summary>
		internal Section(Boolean bIsCoverSection, UInt16 wSectionID, UInt16 wVersion)
		{
			this.IsCoverSection = bIsCoverSection;
			this.SectionID = wSectionID;
			this.Version = wVersion;
		}

		/// <summary>
		/// Decodes one section at nStartIndex and returns it with a header whose Size covers every
		/// byte it occupied, which is how callers step to the next section.
		/// </summary>
		internal static Section Extract(SectionTypes oSectionTypes, Byte[] aData, Int32 nStartIndex = 0)
		{
			Section oResult = null;
			SectionHeader oHeader = SectionHeader.Extract(aData, nStartIndex);
			CryptTypes eCrypt = (CryptTypes)EnumHelpers.ExtendedValue(oHeader.CryptType);
			ZipTypes eZip = (ZipTypes)EnumHelpers.ExtendedValue(oHeader.ZipType);
			CrcTypes eCrc = (CrcTypes)EnumHelpers.ExtendedValue(oHeader.CrcType);
			Int32 nCrcLength = ZALLELOR.IO.DataManipulation.Crc.GetCrcSize(eCrc);
			// With the 12-byte header and, say, a 2-byte checksum, a Size of 40 leaves 26 payload
			// bytes at offsets 12 to 37 and the checksum at 38 and 39.
			Int32 nContentLength = oHeader.Size - SectionHeader.Length - nCrcLength;
			// These two checks keep both SubArray calls inside aData; a negative length means Size
			// was smaller than header plus checksum.
			if (nContentLength < 0) { throw new InvalidDataException("Die angegebenen Sektorlänge ist kleiner 0"); }
			if (oHeader.Size > aData.Length - nStartIndex) { throw new InvalidDataException("Die angegebene Sektorlänge überschreitet die vorhandenen Daten"); }
			Byte[] aByteCrc = aData.SubArray(nStartIndex + SectionHeader.Length + nContentLength, nCrcLength);
			Byte[] aChpContent = aData.SubArray(nStartIndex + SectionHeader.Length, nContentLength);
			// The checksum covers the payload as stored, before decryption, which is the same
			// order ToByteArray uses.
			UInt64 nCrc = ZALLELOR.IO.DataManipulation.Crc.CalcCrc(aChpContent, eCrc);
			UInt64 nCrcOrg = ZALLELOR.IO.DataManipulation.Crc.Convert(aByteCrc, eCrc);
			if (nCrc != nCrcOrg) { throw new InvalidDataException(String.Format("Bei der Überprüfung der Daten wurde eine abweichende CRC festgestellt", nCrcOrg, nCrc)); }
			// Reverses the write order: decrypt first, then decompress.
			Byte[] aData2 = ZALLELOR.IO.DataManipulation.Zip.Decompress(ZALLELOR.IO.DataManipulation.Crypt.Decrypt(aChpContent, eCrypt), eZip);
			Type oType = typeof(CoverSection);
			// A section flagged as the file section always becomes a CoverSection; otherwise the
			// registry chooses, and a null registry gives ValueSection.
			if (!oHeader.IsFileSection) { oType = oSectionTypes?.GetTypeFromID(oHeader.SectionID, oHeader.Version, oHeader.IsCoverSection) ?? typeof(ValueSection); }
			oResult = (Section)Activator.CreateInstance(oType);
			// SectionTypes must be set before Content, because the CoverSection setter uses it to
			// choose classes for the nested sections.
			if (oResult is CoverSection) { ((CoverSection)oResult).SectionTypes = oSectionTypes; }
			// Replacing the header keeps the flags, size and algorithms read from the data instead
			// of the constructor defaults.
			oResult.Header = oHeader;
			oResult.Content = aData2;
			return oResult;
		}

		/// <summary>
		/// Produces header, stored payload and checksum in that order; for a CoverSection, reading
		/// Content here serializes all children first.
		/// </summary>
		internal Byte[] ToByteArray()
		{
			Zips eZip0 = Zip;
			Byte[] aZip = ZALLELOR.IO.DataManipulation.Zip.Compress(this.Content, (ZipTypes)EnumHelpers.ExtendedValue(eZip0));
			// When compression returns null or enlarges the data, the raw content is stored and
			// the header records Zips.None, while the section's own Zip setting stays unchanged.
			if (null == aZip || aZip.Length > this.Content.Length) { eZip0 = Zips.None; aZip = this.Content; }
			Byte[] aCrypt = ZALLELOR.IO.DataManipulation.Crypt.Encrypt(aZip, (CryptTypes)EnumHelpers.ExtendedValue(this.Crypt));
			// The checksum is taken over the encrypted bytes, which is what Extract later
			// verifies.
			Byte[] aCrc = ZALLELOR.IO.DataManipulation.Crc.ByArrayCrc(aCrypt, (CrcTypes)EnumHelpers.ExtendedValue(this.Crc));
			// The size passed on is the encrypted length, to which the header adds its own length
			// and the checksum length.
			Byte[] aResult = SectionHeader.ToByteArray(this.SectionID, this.Version, this.Header.Flags, this.Crypt, eZip0, this.Crc, aCrypt.Length);
			aResult = aResult.AddArray(aCrypt);
			aResult = aResult.AddArray(aCrc);
			return aResult;
		}

		[DebuggerDisplay("{DebugDisplay,nq}")]
		internal sealed class SectionHeader
		{
			#region class / struct
			/// <summary>
			/// Pack = 1 removes padding, giving 12 bytes: size 4, ID 2, version 2, then one byte
			/// each for flags, crypt, zip and crc, in on-disk order.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack = 1)]
			internal struct tagHeader
			{
				public Int32 SectorSize;
				public UInt16 SectorID;
				public UInt16 Version;
				public Flags Flags;
				public Crypts CryptType;
				public Zips ZipType;
                public Crcs CrcType;
            }
			#endregion class / struct

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal tagHeader tHeader;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private String DebugDisplay { get { return String.Format("SectionID: 0x{0:X4}  Version: {1}", this.SectionID, this.Version); } }

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public static Int32 Length
			{
				// Computed from the marshaled struct, so changing a field type shifts every offset
				// derived from it.
				get { return Marshal.SizeOf(typeof(tagHeader)); }
			}

			public Boolean IsCoverSection
			{
				get { return this.Flags.IsFlag(Flags.CoverSection); }
				set { this.Flags = this.Flags.SetFlag(Flags.CoverSection, value); }
			}
			
			public Boolean IsFileSection
			{
				get { return this.Flags.IsFlag(Flags.FileSection); }
				set { this.Flags = this.Flags.SetFlag(Flags.FileSection, value); }
			}

			public Int32 Size
			{
				get { return this.tHeader.SectorSize; }
				set { this.tHeader.SectorSize = value; }
			}

			public UInt16 SectionID
			{
				get { return this.tHeader.SectorID; }
				set { this.tHeader.SectorID = value; }
			}

			public UInt16 Version
			{
				get { return this.tHeader.Version; }
				set { this.tHeader.Version = value; }
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Flags Flags
			{
				get { return this.tHeader.Flags; }
				set { this.tHeader.Flags = value; }
			}

			public Crypts CryptType
			{
				get { return this.tHeader.CryptType; }
				set { this.tHeader.CryptType = value; }
			}

			public Zips ZipType
			{
				get { return this.tHeader.ZipType; }
				set { this.tHeader.ZipType = value; }
			}

            public Crcs CrcType
            {
                get { return this.tHeader.CrcType; }
                set { this.tHeader.CrcType = value; }
            }

			public Byte[] ToByteArray(Int32 nContentSize)
			{
				return SectionHeader.ToByteArray(this.SectionID, this.Version, this.Flags, this.CryptType, this.ZipType, this.CrcType, nContentSize);
			}

			public static Byte[] ToByteArray(UInt16 wSectionID, UInt16 wVersion, Flags byFlags, Crypts eCrypt, Zips eZip, Crcs eCrc, Int32 nContentSize)
			{
				// SectorSize is the full on-disk length; 20 payload bytes with a 2-byte checksum
				// give 12 + 20 + 2 = 34.
				tagHeader sHeader = new tagHeader()
				{
					SectorSize = SectionHeader.Length + nContentSize + ZALLELOR.IO.DataManipulation.Crc.GetCrcSize((CrcTypes)EnumHelpers.ExtendedValue(eCrc)),
					SectorID = wSectionID,
					Version = wVersion,
					Flags = byFlags,
					CryptType = eCrypt,
					ZipType = eZip,
					CrcType = eCrc
				};
				return ((Object)sHeader).StructToByteArray();
			}

			public void FromByteArray(Byte[] aData, Int32 nStartIndex = 0)
			{
				// Rejects a negative start or one that leaves fewer than 12 bytes before anything
				// is copied into the struct.
				if (nStartIndex < 0 || aData.Length - nStartIndex < SectionHeader.Length) { throw new InvalidDataException("Beim Lesen vom SectionHeader würde eine ungültige Datenlänge festgestellt"); }
				this.tHeader = aData.ByteArrayToStruct<tagHeader>(nStartIndex);
			}

			public static SectionHeader Extract(Byte[] aData, Int32 nStartIndex = 0)
			{
				SectionHeader oResult = new SectionHeader();
				oResult.FromByteArray(aData, nStartIndex);
				return oResult;
			}
		}
	}

	public class CoverSection : Section
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SectionTypes mSectionTypes = null;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public override Byte[] Content
		{
			// Rebuilt on each read by serializing the children in list order, so changes to
			// children show up the next time the cover section is written.
			get
			{
				Byte[] aResult = new Byte[0];
				foreach (Section oSection in this.Sections)
				{
					aResult = aResult.AddArray(oSection.ToByteArray());
				}
				return aResult;
			}
			// Parses children back to back, advancing by each child's Size; Extract throws when
			// Size is below header plus checksum, so every step moves forward by at least the
			// header length and the loop ends. Any exception aborts the whole parse.
			set
			{
				Int32 nPos = 0;
				Section oSection = null;
				List<Section> aSections = new List<Section>();
				while (nPos < value.Length && null != (oSection = Section.Extract(this.SectionTypes, value, nPos)))
				{
					nPos += oSection.Size;
					aSections.Add(oSection);
				}
				// The list is replaced only after every child has been parsed, so a failure leaves
				// the earlier children in place.
				this.Sections = aSections;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SectionTypes SectionTypes { get { return mSectionTypes; } set { this.mSectionTypes = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Section> mSections = new List<Section>();
        public List<Section> Sections { get { return this.mSections; } set { this.mSections = value; } }

		/// <summary>
		/// The parameterless form, also used by Activator while parsing, starts at ID 0 and version
		/// 0; Extract then overwrites the header.
		/// </summary>
		public CoverSection() : this(0x0000, 0x0000) { }
		public CoverSection(UInt16 wSectionID, UInt16 wVersion) : base(true, wSectionID, wVersion) { }

		public void Add(IEnumerable<Section> aSections)
		{
			foreach (Section oSection in aSections) { this.Add(oSection); }
		}

		public void Add(Section oSection)
		{
			this.Sections.Add(oSection);
		}

		public void Remove(Section oSection)
		{
			this.Sections.Remove(oSection);
		}

		public void RemoveAt(Int32 nIndex)
		{
			this.Sections.RemoveAt(nIndex);
		}

        public void Clear()
        {
			this.Sections.Clear();
        }
    }

	public class ValueSection : Section
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Byte[] mContent = new Byte[0];

		public override Byte[] Content { get { return this.mContent; } set { this.mContent = value; } }

		public ValueSection() : this(0x0000, 0x0000) { }

		public ValueSection(UInt16 wSectionID, UInt16 wVersion) : base(false, wSectionID, wVersion) { }
	}

	/// <summary>
	/// Subclasses supply the accepted version range, the version written for new files and the
	/// registry used to type sections.
	/// </summary>
	public abstract class SectionFile : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean disposedValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Version mVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stream BaseStream = null;

        public abstract Version MinVersion { get; }
        public abstract Version MaxVersion { get; }
        public abstract Version OutVersion { get; }
        public abstract SectionTypes TypeList { get; set; }

        public enum FileModes
        {
            ToRead = 0,
            Override = 1
        }

        /// <summary>
        /// Holds the version read from the file; before a read, or in Override mode, it falls back
        /// to OutVersion.
        /// </summary>
        public Version Version { get { return this.mVersion ?? this.OutVersion; } private set { this.mVersion = value; } }

        public List<Section> Sections { get { return this.FileData.Sections; } }
        private Section.SectionHeader Header { get { return this.FileData.Header; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Section.Crypts Crypt { get { return this.Header.CryptType; } set { this.Header.CryptType = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Section.Zips Zip { get { return this.Header.ZipType; } set { this.Header.ZipType = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Section.Crcs Crc { get { return this.Header.CrcType; } set { this.Header.CrcType = value; } }

        /// <summary>
        /// Root of the section tree; replaced by the parsed root when reading.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CoverSection FileData = new CoverSection() { IsFileSection = true };

        /// <summary>
        /// Runs before the derived constructor body, so MinVersion, MaxVersion, OutVersion and
        /// TypeList must not depend on fields that body sets.
        /// </summary>
        protected SectionFile(String szPath, FileModes eFileMode)
        {
            switch (eFileMode)
            {
                case FileModes.ToRead:
                    this.BaseStream = new FileStream(szPath, FileMode.Open, FileAccess.Read);
                    Byte[] aByte1 = new Byte[16];
                    // The first 16 bytes hold the version block, and the sections begin right
                    // after it.
                    this.BaseStream.Read(aByte1, 0, aByte1.Length);
                    Version oVersion = new Version(aByte1);
                    if (!oVersion.IsInRange(this.MinVersion, this.MaxVersion)) { throw new IOException("Die Dateiversion wird nicht unterstützt."); }
                    this.Version = oVersion;
                    this.ReadSections();
                    break;
                case FileModes.Override:
                    // FileMode.Create truncates an existing file; only the version block is
                    // written here, and the sections follow on Dispose.
                    this.BaseStream = new FileStream(szPath, FileMode.Create);
                    Byte[] aByte2 = this.Version.Binary;
                    this.BaseStream.Write(aByte2, 0, aByte2.Length);
                    break;
                default:
                    throw new ArgumentException("Der übergebene FileModes ist nicht bekannt");
            }
        }

        protected void ReadSections()
        {
            if (null == this.BaseStream) { throw new IOException("Es konnte nicht von der Datei gelesen werden"); }
            // Everything after the version block is a single root section.
            Byte[] aByte = new Byte[this.BaseStream.Length - 16];
            this.BaseStream.Seek(16, SeekOrigin.Begin);
            this.BaseStream.Read(aByte, 0, aByte.Length);
            // If the stored root decodes as a non-cover type, for example when its FileSection
            // flag is clear and the registry maps it to a data class, an empty root is used
            // instead.
            this.FileData = (CoverSection.Extract(this.TypeList, aByte, 0) as CoverSection) ?? new CoverSection() { IsFileSection = true };
        }

        private void WriteSections()
        {
            if (null == this.BaseStream) { throw new IOException("Es konnte nicht in die Datei geschrieben werden"); }
            // Writes at the current stream position, which in Override mode is directly after the
            // version block.
            Byte[] aBytes = this.FileData.ToByteArray();
            this.BaseStream.Write(aBytes, 0, aBytes.Length);
        }

        public void Add(IEnumerable<Section> aSections)
        {
            foreach (Section oSection in aSections) { this.Add(oSection); }
        }

        public void Add(Section oSection)
        {
            this.FileData.Add(oSection);
        }

        public void Remove(Section oSection)
        {
            this.FileData.Remove(oSection);
        }

        public void RemoveAt(Int32 nIndex)
        {
            this.FileData.RemoveAt(nIndex);
        }

        public void Clear()
        {
            this.FileData.Clear();
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (null != this.BaseStream)
                    {
                        // Only a writable stream is written back; a file opened with ToRead is
                        // read-only, so edits made after reading are not saved.
                        if (this.BaseStream.CanWrite) { this.WriteSections(); }
                        this.BaseStream.Dispose();
                    }
                }
                // Later Dispose calls do nothing, so the sections are written at most once.
                this.disposedValue = true;
            }
        }
        public void Dispose() { this.Dispose(true); }
    }
}
