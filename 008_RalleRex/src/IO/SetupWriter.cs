/*
 * Writes a setup as one logical sector, putting a version header in front only when the stream is
 * still at position 0.
 */
using System;
using System.IO;

using ZALLELOR;
using Version = ZALLELOR.Version;

using RalleRex.Data.Setup;

namespace RalleRex.IO {
	public sealed class SetupWriter : SectorWriter {

		public SetupWriter(System.IO.Stream oStream) : base(oStream) { }

		public void Write(Setup oSetup) {
			this.Write(oSetup, SectorOption.DefaultInternal);
        }

		public void Write(Setup oSetup, SectorZips eZipType, SectorCrcs eCrcType, SectorCrypts eCryptType) {
			this.Write(oSetup, new SectorOption() { ZipType = eZipType, CrcType = eCrcType, CryptType = eCryptType });
		}

		public void Write(Setup oSetup, SectorOption oOptions) {
			// Further Write calls on the same stream append more sectors after that single header.
			if(this.BaseStream.Position == 0) {
				Version Ver = new Version("PSTUDSAT 1.0.0 SUP");
				this.BaseStream.Write(Ver.Binary, 0, Ver.Binary.Length);
			}

			this.WriteSector(Sector.CreateLogicalSector(oSetup, oOptions));
		}
	}
}
