/*
 * Reads a whole binary file into Data and pads it with InitialByte up to a whole number of
 * PageSize pages. GetPage then hands out copies of single pages from that image. Load resets
 * FirstPage to 0, so page n starts at byte n * PageSize.
 */
using System;
using System.IO;

namespace ZALLELOR.IO.File
{
	public class BinFile : IFlashData
	{
		public string FileName
		{
			get
			{
				return mszFileName;
			}
			set
			{
				mszFileName	= value;
			}
		}
		public byte InitialByte
		{
			get
			{
				return mbyInitialData;
			}
			set
			{
				mbyInitialData	= value;
			}
		}
		public byte[] Data
		{ 
			get
			{
				return mabyData;
			}
			set
			{
				mabyData		= value;
			}
		}
		public uint PageSize
		{
			get
			{
				return mnPageSize;
			}
		}
		public uint FirstPage
		{
			get
			{
				return mnFirstPage;
			}
		}
		public uint LastPage
		{
			get
			{
				return mnLastPage;
			}
		}

		private string			mszFileName		= "";
		private byte			mbyInitialData	= 0xFF;
		private byte[]			mabyData;
		private uint			mnPageSize;
		protected uint			mnFirstPage;
		protected uint			mnLastPage;

		public BinFile(string szBinFile, uint nPageSize)
		{
			mnPageSize	= nPageSize;
			FileName	= szBinFile;
		}

		public bool Load(byte byInitialData)
		{
			InitialByte	= byInitialData;
			return Load();
		}

		public bool Load()
		{
			mnLastPage	= mnFirstPage	= 0;
			// A zero page size returns before the file is opened, which also keeps the page count
			// below from dividing by zero.
			if (0 == PageSize)
				return false;

			try
			{
				FileStream		oFileStream	= new FileStream(FileName, FileMode.Open, FileAccess.Read);
				BinaryReader	oBinReader	= new BinaryReader(oFileStream);
				int				nFileSize	= (int)oFileStream.Length;
				if (0 >= nFileSize)
					return false;

				// Rounds up to whole pages: 1000 bytes with 256-byte pages gives 3 + 1 = 4 pages,
				// a 1024-byte image and LastPage 3.
				uint			nPageCnt	= (uint)(nFileSize/ PageSize + ((nFileSize % PageSize) == 0 ? 0 : 1));
				if (0 >= nPageCnt)
					return false;

				uint			nImgSize	= nPageCnt * PageSize;
				mnLastPage	= (mnFirstPage + nPageCnt - 1);
				// Only the tail past the file's end is prefilled with InitialByte, 24 bytes in the
				// example above; the file's bytes are then copied in from offset 0.
				Data	= new byte[nImgSize];
				// Initial data
				for (int i = nFileSize; i < nImgSize; ++i)
					Data[i]	= InitialByte;
				oBinReader.ReadBytes(nFileSize).CopyTo(Data, 0);

				oBinReader.Close();
				oFileStream.Close();
			}
			catch (Exception)
			{
				mnLastPage	= mnFirstPage	= 0;
				return false;
			}

			// Exceptions are swallowed and give false; otherwise the result tells whether Data
			// holds bytes.
			return (null != Data && 0 != Data.Length);
		}

		public byte[] GetPage(uint nPage)
		{
			// Pages outside FirstPage..LastPage give null. A hit returns a new PageSize array, so
			// changing it leaves Data untouched.
			if (nPage < FirstPage || nPage > LastPage)
				return null;

			byte[]			aPage	= new byte[PageSize];
			Array.Copy(Data, ((nPage - FirstPage) * PageSize), aPage, 0, PageSize);

			return aPage;
		}
	}
}
