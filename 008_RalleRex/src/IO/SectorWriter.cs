/*
 * Serializes sectors and writes the bytes straight to a caller-supplied stream at its current
 * position, adding no framing or version header of its own. The overloads differ only in how the
 * bytes are produced: from a sector's own settings, from a sector with explicit crypt, zip and CRC
 * choices, or from a sector type and raw content array.
 */
using System;
using System.IO;
using System.Diagnostics;

using ZALLELOR;

namespace RalleRex.IO {
    public class SectorWriter : IDisposable {
		#region "IDisposable"
		private bool disposedValue;

		protected virtual void Dispose(bool disposing) {
			if(!this.disposedValue) {
				if(disposing) {
					this.BaseStream?.Dispose();
					this.Close();
				}
			}
			this.disposedValue = true;
		}

		public void Dispose() {
			this.Dispose(true);
		}
		#endregion

		#region Properties
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.IO.Stream mBaseStream;
		public System.IO.Stream BaseStream {
			get { return this.mBaseStream; }
			private set { this.mBaseStream = value; }
		}
		#endregion

		#region "Construction"
		public SectorWriter(System.IO.Stream oStream) {
			this.BaseStream = oStream;
		}
		#endregion

		public void Close() { this.BaseStream.Close(); }

		public void WriteSector(Sector oSector) {
			byte[] RAW = oSector.ToByteArray();
			this.BaseStream.Write(RAW, 0, RAW.Length);
		}

		public void WriteSectors(SectorList oSectors) {
			// Sectors are written back to back in list order; if one fails, the earlier ones are
			// already in the stream.
			foreach(Sector Current in oSectors)
				this.WriteSector(Current);
		}

		public void WriteSector(Sector oSector, SectorCrypts eCryptType, SectorZips eZipType, SectorCrcs eCrcType) {
			byte[] RAW = oSector.ToByteArray(eCryptType, eZipType, eCrcType);
			this.BaseStream.Write(RAW, 0, RAW.Length);
		}

		public void WriteSector(Sector.Types eSectorType, SectorCrypts eCryptType, SectorZips eZipType, SectorCrcs eCrcType, byte[] aContent) {
			byte[] RAW = Sector.ToByteArray(eSectorType, eCryptType, eZipType, eCrcType, aContent);
			this.BaseStream.Write(RAW, 0, RAW.Length);
		}
	}
}
