/*
 * Parses an Intel HEX text stream into one contiguous byte image made of whole pages, then hands
 * that image out page by page. The constructor stores the stream, flash offset and page size and
 * calls Load. Load reads each line as an IntelRecord, carries segment and linear base offsets
 * forward to later records, and collects the data records with their lowest and highest addresses.
 * It then fills a buffer with InitialByte and copies the records into it. GetAt, the indexer and
 * the enumerator slice that buffer into UdsFWPage objects numbered from FirstPage, and Dispose or
 * Close closes the stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ZALLELOR.Extensions;
using ZALLELOR.IO.File;


namespace RalleRex.Bolo
{
    public sealed class UdsFirmware : IDisposable, IEnumerable<UdsFWPage>, IEnumerable
    {
        public void Dispose()
        {
            Close();
        }

        #region enumerator

        public IEnumerator<UdsFWPage> GetEnumerator()
        {
            // The counter is advanced inside the yield expression, and PageCount is read again on
            // every pass.
            for (int nIndex = 0; nIndex < PageCount; )
                yield return GetAt(nIndex++);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        #endregion

        #region Properties

        /// <summary>
        /// Used only while Load fills the buffer, which happens in the constructor, so setting
        /// InitialByte afterwards leaves Data as it was filled.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte mInitialByte = 0xFF;
        public byte InitialByte { get { return mInitialByte; } set { mInitialByte = value; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mData;
        public byte[] Data
        {
            get { return mData; }
            private set { mData = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mPageSize;
        public uint PageSize
        {
            get { return mPageSize; }
            private set { mPageSize = value; }
        }

        /// <summary>
        /// Subtracted from extended linear addresses and from the start linear address, so those
        /// become offsets from the flash base.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mFlashOffset;
        public uint FlashOffset
        {
            get { return mFlashOffset; }
            private set { mFlashOffset = value; }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mFirstPage;
        public uint FirstPage
        {
            get { return mFirstPage; }
            private set { mFirstPage = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mLastPage;
        public uint LastPage
        {
            get { return mLastPage; }
            private set { mLastPage = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mStartSegmentAddress;
        public uint StartSegmentAddress
        {
            get { return mStartSegmentAddress; }
            private set { mStartSegmentAddress = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mStartLinearAddress;
        public uint StartLinearAddress
        {
            get { return mStartLinearAddress; }
            private set { mStartLinearAddress = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stream mBaseStream;
        public Stream BaseStream
        {
            get { return mBaseStream; }
            private set { mBaseStream = value; }
        }

        /// <summary>
        /// Pages are counted inclusively: FirstPage 2 and LastPage 4 give 3.
        /// </summary>
        public int PageCount { get { return (int)(LastPage - FirstPage) + 1; } }

        public UdsFWPage this[int nIndex] { get { return GetAt(nIndex); } }

        #endregion

        #region mtehods

        public UdsFirmware(Stream oStream, uint nFlashOffset, uint nPageSize)
        {
            BaseStream = oStream;
            FlashOffset = nFlashOffset;
            PageSize = nPageSize;
            Load();
        }

        public void Close()
        {
            // Any exception from closing is swallowed, so Dispose does not throw from here.
            try { if (BaseStream != null) BaseStream.Close(); }
            catch { }
        }

        private void Load()
        {
            LastPage = FirstPage = 0;
            // Returns early without allocating Data; a zero page size would also divide by zero
            // further down.
            if (BaseStream == null || PageSize == 0)
                return;
            // Rewinds before reading, so the stream must support seeking.
            BaseStream.Position = 0;
            var aRecords = new List<IntelRecord>();
            var sr = new StreamReader(BaseStream);
            uint nMinAdr = uint.MaxValue, nMaxAdr = 0;
            uint nSegmentOffset = 0;
            uint nLinearOffset = 0;
            while (!sr.EndOfStream)
            {
                string sRecord = sr.ReadLine();
                // The offsets in effect at this point are passed in, so a type 02 or 04 record
                // only affects lines after it.
                var oRecord = new IntelRecord(sRecord, nSegmentOffset, nLinearOffset);
                if (!oRecord.IsValid)
                    throw new IOException(string.Format(Strings.HexFileError.InvalidDataLine, sRecord));
                if (oRecord.Type == IntelRecord.Types.EndOfFileRecord)
                    break;
                switch (oRecord.Type)
                {
                    case IntelRecord.Types.DataRecord:
                        // Exclusive end of the record: address 0x100 with 16 bytes gives 0x110.
                        uint nOberAdr = oRecord.Address + oRecord.Count;
                        if (nMaxAdr < nOberAdr)
                            nMaxAdr = nOberAdr;
                        if (nMinAdr > oRecord.Address)
                            nMinAdr = oRecord.Address;
                        aRecords.Add(oRecord);
                        break;
                    case IntelRecord.Types.ExtendedSegmentAddress:
                        // A type 02 segment's address is 16 times its value.
                        nSegmentOffset = (uint)((oRecord.Data[0] << 8) + oRecord.Data[1]) * 16;
                        break;
                    case IntelRecord.Types.StartSegmentAddress:
                        // Kept as read, without the flash offset adjustment that the linear start
                        // address gets.
                        StartSegmentAddress = (uint)((oRecord.Data[0] << 24) + (oRecord.Data[1] << 16) + (oRecord.Data[2] << 8) + oRecord.Data[3]);
                        break;
                    case IntelRecord.Types.ExtendedLinearAddress:
                        // The two bytes form the upper 16 address bits: 0x0800 gives 0x08000000,
                        // and with FlashOffset 0x08000000 the offset becomes 0. The unsigned
                        // subtraction wraps if FlashOffset is larger.
                        nLinearOffset = (uint)((oRecord.Data[0] << 8) + oRecord.Data[1]) << 16;
                        nLinearOffset -= FlashOffset;
                        break;
                    case IntelRecord.Types.StartLinearAddress:
                        StartLinearAddress = (uint)((oRecord.Data[0] << 24) + (oRecord.Data[1] << 16) + (oRecord.Data[2] << 8) + oRecord.Data[3]);
                        StartLinearAddress -= FlashOffset;
                        break;
                    default:
                        break;
                }
            }
            // With no data records nMaxAdr stays 0 and nMinAdr stays at the maximum, so no buffer
            // is built.
            if (nMaxAdr > nMinAdr)
            {
                FirstPage = nMinAdr / PageSize;
                LastPage = nMaxAdr / PageSize;
                // When the exclusive end falls exactly on a page boundary, that page holds no data.
                // With page size 256, an end of 0x200 gives LastPage 1.
                if ((nMaxAdr % PageSize) == 0)
                    LastPage--;
                // Data index 0 corresponds to the page-aligned address below the lowest record: a
                // minimum of 0x130 with page size 256 gives FirstPage 1 and a base of 0x100.
                uint nAdr0 = FirstPage * PageSize;
                uint nLength = (LastPage - FirstPage + 1) * PageSize;
                Data = new byte[nLength];
                for (int nI = 0; nI < nLength; nI++)
                    Data[nI] = InitialByte;
                foreach (var oRecord in aRecords)
                    oRecord.Data.CopyTo(Data, oRecord.Address - nAdr0);
            }
        }

        public UdsFWPage GetAt(int nIndex)
        {
            // The index counts from FirstPage, not from absolute page zero.
            if (nIndex >= PageCount)
                throw new IndexOutOfRangeException();
            // A new page object is built on each call, so two calls with the same index return
            // different objects.
            return new UdsFWPage() 
            {                 
                PageIndex = (uint)(FirstPage + nIndex), 
                Adress = (uint)((FirstPage + nIndex) * PageSize),                 
                PageData = Data.SubArray((int)(nIndex * PageSize), (int)PageSize)                 
            };  
        }

        #endregion
    }

    /// <summary>
    /// One page of a UdsFirmware image, carrying its absolute page number, its start address after
    /// the flash offset, and its bytes.
    /// </summary>
    public sealed class UdsFWPage
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mAdress;
        public uint Adress
        {
            get { return mAdress; }
            internal set { mAdress = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mPageIndex;
        public uint PageIndex
        {
            get { return mPageIndex; }
            internal set { mPageIndex = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mPageData;
        public byte[] PageData
        {
            get { return mPageData; }
            internal set { mPageData = value; }
        }

        /// <summary>
        /// The constructor is internal, so pages are created only inside the assembly, for example
        /// by GetAt.
        /// </summary>
        internal UdsFWPage()
        {
        }
    }
}
