/*
 * Loads a sector file from a stream into memory and reads it back as a sequence of sectors. The
 * constructor reads a version from the start of the base stream. If that version lies between
 * MinVersion and CurVersion, the input is extracted as one wrapping sector: its content becomes
 * DataStream and its CRC, crypt and zip settings go into CompressInfo. Otherwise the bytes are
 * copied into DataStream unchanged. FileVersion is then read from the start of DataStream, and
 * ReadSector or ReadSectors walk on from there.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using ZALLELOR;
using ZALLELOR.IO;
using ZALLELOR.Extensions;
using Version = ZALLELOR.Version;

namespace RalleRex.IO
{
    public class SectorReader : IDisposable {
	#region "IDisposable"
		private bool disposedValue;

		protected virtual void Dispose(bool disposing) {
			if (!this.disposedValue) {
				if (disposing) {
					this.DataStream?.Dispose();
					this.Close();
				}
			}
			this.disposedValue = true;
		}

		public void Dispose() {
			this.Dispose(true);
		}
		#endregion

		#region "Properties"
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MemoryStream mDataStream = new MemoryStream();
		public MemoryStream DataStream {
			get { return this.mDataStream; }
			private set { this.mDataStream = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SectorOption mCompressInfo;
		public SectorOption CompressInfo {
			get { return this.mCompressInfo; }
			private set { this.mCompressInfo = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Version mCompressVersion;
		public Version CompressVersion {
			get { return this.mCompressVersion; }
			set { this.mCompressVersion = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Version mFileVersion;
		public Version FileVersion {
			get { return this.mFileVersion; }
			private set { this.mFileVersion = value; }
		}
		#endregion

		private Stream BaseStream;

		private Version MinVersion = new Version("ZALLELOR-COMP 1.0.0");
		private Version CurVersion = new Version("ZALLELOR-COMP 1.0.0");
		#region "Construction"
		public SectorReader(Stream oStream) {
			this.BaseStream = oStream;

			// Inputs longer than 20971520 + 1048576 = 22020096 bytes are rejected before any data
			// is read.
			if(this.BaseStream.Length > 20971520 + (1024*1024)) {
				throw new Exception("Die Datei ist zu groß. Es werden Dateien bis 20MB unterstützt.");
			}

			// Rewinds so the version is read from the first byte, whatever position the caller
			// left the stream at.
			this.BaseStream.Position = 0;
			Version compVersion = new Version(this.BaseStream);
			if(compVersion.IsInRange(this.MinVersion, this.CurVersion)) {
				this.CompressVersion = compVersion;

				#region "Uncompress"
				byte[] Buffer = new byte[this.BaseStream.Length];
				this.BaseStream.Read(Buffer, 0, Buffer.Length);
				if(Buffer == null || Buffer.Length == 0)
					throw new Exception("Die Datei oder deren Inhalt kann nicht gelesen werden.");

				Sector Comp = Sector.Extract(Buffer, 0);

				this.CompressInfo = new SectorOption() {
					CrcType = Comp.Header.CrcType,
					CryptType = Comp.Header.CryptType,
					ZipType = Comp.Header.ZipType
				};
				// Only the extracted content is kept; the outer sector's header settings survive
				// only in CompressInfo.
				this.DataStream.Write(Comp.Content, 0, Comp.Content.Length);
				#endregion
			}
			else {
				this.BaseStream.Position = 0;
				this.BaseStream.CopyTo(this.DataStream);
			}
			// Rewinding here makes FileVersion come from the first bytes of the unpacked data, and
			// DataStream is left wherever that read stops.
			this.DataStream.Position = 0;
			this.FileVersion = new Version(this.DataStream);
		}
		#endregion

		public void Close() { this.DataStream.Close(); this.BaseStream.Close(); }

		public Sector ReadSector() {
			// Positions below 16 are moved to 16, so the first 16 bytes of DataStream are never
			// parsed as a sector.
			if(this.DataStream.Position < 16)
				this.DataStream.Position = 16;

			Int32 iLength = SectorHeader.Length;
			byte[] Buffer = new byte[iLength], Buffer2 = new byte[0];

			// Returns null once fewer bytes than a full header remain, which is the end signal
			// ReadSectors loops on.
			if(this.DataStream.Position > this.DataStream.Length - Buffer.Length)
				return null;

			if(this.DataStream.Read(Buffer, 0, Buffer.Length) != Buffer.Length)
				throw new IOException(string.Format(Strings.IOError.SectorStreamReadDataLength, Buffer.Length));

			SectorHeader Header2 = new SectorHeader();
			Header2.FromByteArray(Buffer, 0);
			// SectorSize counts the header too: with a header length of, say, 20 and a SectorSize
			// of 120, 100 more content bytes are read, while a size at or below the header length
			// means no content.
			if(Header2.SectorSize > iLength) { //WithContent
				Buffer2 = new byte[Header2.SectorSize - iLength];
				if(this.DataStream.Read(Buffer2, 0, Buffer2.Length) != Buffer2.Length)
					throw new IOException(string.Format(Strings.IOError.SectorStreamReadDataLength, Buffer2.Length));
			}

			Sector res = new Sector();
			res.FromByteArray(Buffer.AddArray(Buffer2), 0);
			return res;
		}

		/// <summary>
		/// Reads all found sectors in the stream.
		/// </summary>
		/// <returns></returns>
		public SectorList ReadSectors() {
			SectorList Out = new SectorList();

			Sector Current;
			while((Current = this.ReadSector()) != null)
				Out.Add(Current);

			return Out;
		}
	}
}
