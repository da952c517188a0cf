/*
 * Reads an Intel HEX text file into a flat byte image that is split into fixed-size pages.
 * IntelFile.Load turns each line into an IntelRecord and hands it the extended segment and linear
 * bases in effect so far. It keeps the data records and tracks their lowest start and highest end
 * address. It then sizes Data to whole pages covering that range, fills it with InitialByte and
 * copies each record's bytes to its offset. GetPage later copies single pages out of Data, so
 * PageSize from the constructor and a successful Load must come first.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ZALLELOR.IO.File
{
	public class HexFile : IFlashData
	{
		public string FileName
		{
			get
			{
				return mFileName;
			}
			set
			{
				mFileName	= value;
			}
		}
		public byte InitialByte
		{
			get
			{
				return mInitialByte;
			}
			set
			{
				mInitialByte	= value;
			}
		}
		public byte[] Data
		{
			get
			{
				return mData;
			}
			set
			{
				mData	= value;
			}
		}
		public uint PageSize
		{
			get
			{
				return mPageSize;
			}
			internal set
			{
				mPageSize	= value;
			}
		}
		public uint FirstPage
		{
			get
			{
				return mFirstPage;
			}
			internal set
			{
				mFirstPage	= value;
			}
		}
		public uint LastPage
		{
			get
			{
				return mLastPage;
			}
			internal set
			{
				mLastPage	= value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string			mFileName		= "";
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte			mInitialByte	= 0xFF;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[]			mData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint			mPageSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint			mFirstPage;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint			mLastPage;

		/// <summary>
		/// Protected, so only a derived loader can create an instance; Data stays null until that
		/// loader fills it.
		/// </summary>
		protected HexFile(string szHexFile, uint nPageSize)
		{
			PageSize		= nPageSize;
			FileName		= szHexFile;
		}

		/// <summary>
		/// Returns a new copy of one page, or null outside FirstPage..LastPage; with FirstPage 0x10
		/// and 256-byte pages, page 0x12 starts at offset (0x12 - 0x10) * 256 = 0x200 in Data.
		/// </summary>
		public byte[] GetPage(uint nPage)
		{
			if (nPage < FirstPage || nPage > LastPage)
				return null;

			byte[]			aPage	= new byte[PageSize];
			Array.Copy(Data, ((nPage - FirstPage) * PageSize), aPage, 0, PageSize);

			return aPage;
		}
	}

	public class IntelFile : HexFile
	{
		public Collection<IntelRecord> HFLines
		{
			get
			{
				return mHFLines;
			}
			private set
			{
				mHFLines	= value;
			}
		}
		public uint StartSegmentAddress
		{
			get
			{
				return mStartSegmentAddress;
			}
			private set
			{
				mStartSegmentAddress	= value;
			}
		}
		public uint StartLinearAddress
		{
			get
			{
				return mStartLinearAddress;
			}
			private set
			{
				mStartLinearAddress		= value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Collection<IntelRecord>		mHFLines		= new Collection<IntelRecord>();
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint						mStartSegmentAddress;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint						mStartLinearAddress;

		public IntelFile(string szHexFile, uint nPageSize) : base(szHexFile, nPageSize)
		{
		}

		public bool Load(byte byInitialData)
		{
			InitialByte		= byInitialData;
			return Load();
		}

		public bool Load()
		{
			// Resets the page range and the record list so that a parse leaves no range from an
			// earlier load.
			LastPage	= FirstPage = 0;
			HFLines.Clear();

			// A zero page size would divide by zero when pages are computed below.
			if(0 == PageSize)
				return false;

			try
			{
				using (FileStream oFileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader oReader = new StreamReader(oFileStream))
					{
						// The first address starts at the maximum so that the first data record
						// lowers it; the last address is an exclusive end.
						uint	nFirstAddr	= UInt32.MaxValue;
						uint	nLastAddr	= 0;
						uint	nExtSegAddr	= 0;
						uint	nExtAddr	= 0;

						while (!oReader.EndOfStream)
						{
							IntelRecord		oIntelRecord	= new IntelRecord(oReader.ReadLine(), nExtSegAddr, nExtAddr);
							if (!oIntelRecord.IsValid)
							{
								// An invalid line fails the load.
								return false;
							}

							// EOF
							if(IntelRecord.Types.EndOfFileRecord == oIntelRecord.Type)
								break;

							switch (oIntelRecord.Type)
							{
								case IntelRecord.Types.DataRecord:
								{
									// A record of 16 bytes at 0x1000 ends at 0x1010.
									uint		nNewLastAddr	= oIntelRecord.Address + oIntelRecord.Count;
									if (nLastAddr < nNewLastAddr)
										nLastAddr		= nNewLastAddr;
									if (nFirstAddr > oIntelRecord.Address)
										nFirstAddr		= (uint)oIntelRecord.Address;

									HFLines.Add(oIntelRecord);
									break;
								}
								case IntelRecord.Types.ExtendedSegmentAddress:
								{
									// Two data bytes form the segment, whose address is 16 times
									// its value: 0x12 0x34 gives 0x00012340.
									nExtSegAddr			= (((uint)(oIntelRecord.Data[0])) << 8) + oIntelRecord.Data[1];
									nExtSegAddr		*= 16;
									break;
								}
								case IntelRecord.Types.StartSegmentAddress:
								{
									// Four data bytes, most significant first, are stored as is;
									// they are not used to build the image.
									StartSegmentAddress		= (((uint)(oIntelRecord.Data[0])) << 24) + (((uint)(oIntelRecord.Data[1])) << 16) + (((uint)(oIntelRecord.Data[2])) << 8) + oIntelRecord.Data[3];
									break;
								}
								case IntelRecord.Types.ExtendedLinearAddress:
								{
									// Two data bytes become the upper 16 bits of later addresses:
									// 0x00 0x01 gives 0x00010000.
									nExtAddr			= (((uint)(oIntelRecord.Data[0])) << 8) + oIntelRecord.Data[1];
									nExtAddr		<<= 16;
									break;
								}
								case IntelRecord.Types.StartLinearAddress:
								{
									StartLinearAddress		= (((uint)(oIntelRecord.Data[0])) << 24) + (((uint)(oIntelRecord.Data[1])) << 16) + (((uint)(oIntelRecord.Data[2])) << 8) + oIntelRecord.Data[3];
									break;
								}
							}	// switch(oRecord.Type)
						}

						// With no data record, the last address stays 0 and is not above
						// UInt32.MaxValue, so no image is built.
						if (nLastAddr > nFirstAddr)
						{
							// Example: addresses 0x1010 to 0x1210 with 256-byte pages give
							// FirstPage 0x10 and LastPage 0x12; an end of 0x1200 gives LastPage
							// 0x11, as the end is exclusive.
							FirstPage	= nFirstAddr / PageSize;
							LastPage	= nLastAddr / PageSize;
							if (nLastAddr % PageSize == 0)
								--LastPage;
							// The image starts at the first page boundary and spans whole pages.
							uint		nBaseAddr	= FirstPage * PageSize;
							uint		nImgSize	= (LastPage - FirstPage + 1) * PageSize;
							Data	= new byte[nImgSize];
							// Initial data
							for (int i = 0; i < nImgSize; ++i)
								Data[i]	= InitialByte;

							// Records are copied in file order, so where two records share
							// addresses the later one's bytes remain.
							foreach (IntelRecord oRec in HFLines)
								oRec.Data.CopyTo(Data, oRec.Address - nBaseAddr);
						}	// Addr check
					}	// Reader
				}	// FileStream
			}
			catch (Exception)
			{
				// Any exception during reading or copying leaves an empty page range and reports
				// failure.
				LastPage	= FirstPage = 0;
				return false;
			}

			// Exceptions are swallowed and give false; otherwise the result tells whether Data
			// holds bytes.
			return (null != Data && 0 != Data.Count());
		}
	}
}
