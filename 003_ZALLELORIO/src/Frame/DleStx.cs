/*
 * Wraps messages in DLE STX ... DLE ETX frames with byte stuffing and an optional trailing CRC,
 * and pulls frames or messages back out of a receive buffer. ExtractFrame scans for the first DLE
 * STX, drops bytes before it, and returns the raw frame with its CRC once DLE ETX and all CRC
 * bytes have arrived. ExtractMsg runs the same scan, compares the CRC and undoes the stuffing. The
 * byte[] overloads copy the first nCount bytes into a list and let the list version trim its
 * front. Instance methods forward to the static ones with the CrcType and CrcEndianness
 * properties.
 */
using System.Collections.Generic;
using System.Linq;
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;

namespace ZALLELOR.IO.Frame
{
	public class DleStx : IFrame
	{
		public const byte DLE = 0x10;
		public const byte STX = 0x02;
		public const byte ETX = 0x03;	// CTRL+C
		public CrcTypes CrcType
		{
			get;
			set;
		}
		public Endianness CrcEndianness
		{
			get;
			set;
		}

		public DleStx() : this(CrcTypes.None)
		{
		}

		public DleStx(CrcTypes eCrcType)
		{
			CrcType			= eCrcType;
			CrcEndianness	= Endianness.LittleEndian;
		}

		public byte[] MakeFrame(byte[] aMessage)
		{
			return MakeFrame(aMessage, CrcType, CrcEndianness);
		}

		/// <summary>
		/// No endianness is passed because the frame's CRC bytes are only copied here, not checked.
		/// </summary>
		public byte[] ExtractFrame(byte[] aData, ref int nCount, bool bRemove)
		{
			return ExtractFrame(aData, ref nCount, CrcType, bRemove);
		}

		public byte[] ExtractMsg(byte[] aFrame)
		{
			return ExtractMsg(aFrame, CrcType, CrcEndianness);
		}

		public byte[] ExtractMsg(byte[] aData, ref int nCount, bool bRemove)
		{
			return ExtractMsg(aData, ref nCount, CrcType, bRemove, CrcEndianness);
		}

		public static byte[] MakeFrame(IEnumerable<byte> oMessage, CrcTypes eCrcType, Endianness eEndianness = Endianness.LittleEndian)
		{
			List<byte> oList = new List<byte>();

			oList.Add(DLE);
			oList.Add(STX);
			// Each DLE in the message is doubled so it can't be read as a control pair: 41 10 42
			// becomes 10 02 41 10 10 42 10 03 before the CRC.
			foreach (byte byData in oMessage)
			{
				if (DLE == byData)
					oList.Add(DLE);
				oList.Add(byData);
			}
			oList.Add(DLE);
			oList.Add(ETX);
			// The CRC covers every byte added so far, header and trailer included. Its bytes are
			// appended in the order Crc.ByArrayCrc gives them, or reversed for BigEndian.
			if (Endianness.BigEndian == eEndianness)
				oList.AddRange(Crc.ByArrayCrc(oList, eCrcType).Reverse());
			else
				oList.AddRange(Crc.ByArrayCrc(oList, eCrcType));

			return oList.ToArray();
		}

		/// <summary>
		/// Only the first nCount bytes are scanned. On return nCount holds the bytes left
		/// unconsumed; when any bytes were dropped, these are moved to the front of abyData so the caller can
		/// keep appending after them.
		/// </summary>
		public static byte[] ExtractFrame(byte[] abyData, ref int nCount, CrcTypes eCrcType, bool bRemoveFromData)
		{
			List<byte>	oData	= new List<byte>(abyData.SubArray(0, nCount));
			List<byte>	oFrame	= ExtractFrame(oData, eCrcType, bRemoveFromData);

			if (nCount != oData.Count)
			{
				// Every removal starts at index 0, so the leftover bytes are the tail of the
				// scanned span: with nCount 20 and a 12-byte frame taken, 8 bytes move from offset
				// 12 to 0.
				System.Buffer.BlockCopy(abyData, nCount - oData.Count, abyData, 0, oData.Count);
			}
			nCount	= oData.Count;

			return oFrame.ToArray();
		}

		public static List<byte> ExtractFrame(List<byte> oData, CrcTypes eCrcType, bool bRemoveFromData)
		{
			List<byte>	oFrame;
			int			nLength		= oData.Count();

			if (0 == nLength)
				return new List<byte>();

			int			nCrcSize	= Crc.GetCrcSize(eCrcType);

			int			nIdx		= 0;
			// Finds the first DLE STX pair; if there is none, nIdx ends on the last byte.
			for (nIdx = 0; nIdx + 1 < nLength; ++nIdx)
				if (DLE == oData[nIdx] && STX == oData[nIdx + 1])
					break;

			if (nIdx + 1 >= nLength)
			{
				// A trailing DLE is kept because its STX may come with the next read; every other
				// byte is dropped. For example, 41 42 10 loses 41 42 and keeps 10.
				if (DLE != oData[nIdx])
					++nIdx;
				if (0 != nIdx)
					oData.RemoveRange(0, nIdx);
				return new List<byte>();
			}

			// Remove delete others because can't be frame
			if (0 != nIdx)
			{
				oData.RemoveRange(0, nIdx);
				nLength	= oData.Count();
			}

			// Three bytes or fewer can't hold DLE STX plus DLE ETX, so the method waits for more
			// data.
			if(3 >= nLength)
				return new List<byte>();

			// Extract frame
			oFrame	= new List<byte>(new byte[] { DLE, STX });
			int nEnd	= 0;
			// The loop stops once nEnd is set or only one byte remains, so the byte after a DLE is
			// always in range. The frame keeps the stuffed bytes as received.
			for (nIdx = oFrame.Count; 0 == nEnd && nIdx + 1 < nLength; ++nIdx)
			{
				if(DLE == oData[nIdx])
				{
					switch (oData[nIdx + 1])
					{
						case ETX:			// Check End and Crc
						{
							// The CRC is not complete yet, so nothing is returned and the data
							// stays for a later call. With a 2-byte CRC and DLE at index 8, a
							// length of 12 or more is needed.
							if(nIdx + 1 + nCrcSize >= nLength)
								return new List<byte>();

							nEnd	= nIdx + 2;
							oFrame.Add(oData[nIdx++]);
							break;
						}
						case STX:			// Reset
						{
							// A new DLE STX abandons the current frame; the bytes before it are
							// dropped so the next call starts at the new frame.
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
						case DLE:			// DLE Convert to DATA
						{
							oFrame.Add(oData[nIdx++]);
							break;
						}
						default:			// Reset
						{
							// DLE followed by any other byte is invalid. Everything before that
							// DLE is dropped, and the next call scans on from there.
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
					}	// switch (val)
				}	// if(DLE == data[idx])

				oFrame.Add(oData[nIdx]);
			}

			// Check and Return Result
			if (0 == nEnd)
				return new List<byte>();

			// The returned frame ends with the CRC bytes. Unless bRemoveFromData is set, the data
			// is not trimmed, so the same frame is found again on the next call.
			oFrame.AddRange(oData.GetRange(nEnd, nCrcSize));
			if (bRemoveFromData)
				oData.RemoveRange(0, nEnd + nCrcSize);

			return oFrame;
		}

		// Extract message with check crc
		public static byte[] ExtractMsg(byte[] abyData, CrcTypes eCrcType, Endianness eEndianness = Endianness.LittleEndian)
		{
			// Works on a copy of the whole array, so the caller's bytes are never shifted.
			return ExtractMsg(new List<byte>(abyData), eCrcType, false, eEndianness).ToArray();
		}

		public static byte[] ExtractMsg(byte[] abyData, ref int nCount, CrcTypes eCrcType, bool bRemoveFromData, Endianness eEndianness = Endianness.LittleEndian)
		{
			List<byte>	oData	= new List<byte>(abyData.SubArray(0, nCount));
			List<byte>	oFrame	= ExtractMsg(oData, eCrcType, bRemoveFromData, eEndianness);

			if (nCount != oData.Count)
			{
				System.Buffer.BlockCopy(abyData, nCount - oData.Count, abyData, 0, oData.Count);
			}
			nCount	= oData.Count;

			return oFrame.ToArray();
		}

		public static List<byte> ExtractMsg(List<byte> oData, CrcTypes eCrcType, bool bRemoveFromData, Endianness eEndianness = Endianness.LittleEndian)
		{
			List<byte>	oFrame;
			int			nIdx		= 0;
			int			nLength		= oData.Count();

			if (0 == nLength)
				return new List<byte>();

			int			nCrcSize	= Crc.GetCrcSize(eCrcType);

			// Uses the same scan and resync rules as ExtractFrame, but here oFrame stops at DLE
			// ETX and gets no CRC bytes.
			for (nIdx = 0; nIdx + 1 < nLength; ++nIdx)
				if (DLE == oData[nIdx] && STX == oData[nIdx + 1])
					break;

			// Not found DLE STX
			if (nIdx + 1 >= nLength)
			{
				if (DLE != oData[nIdx])
					++nIdx;
				if (0 != nIdx)
					oData.RemoveRange(0, nIdx);
				return new List<byte>();
			}

			// Remove delete others because can't be frame
			if (0 != nIdx)
			{
				oData.RemoveRange(0, nIdx);
				nLength	= oData.Count();
			}

			if (3 >= nLength)
				return new List<byte>();

			// Extract frame
			oFrame	= new List<byte>(new byte[] { DLE, STX });
			int nEnd	= 0;
			for (nIdx = oFrame.Count; 0 == nEnd && nIdx + 1 < nLength; ++nIdx)
			{
				if(DLE == oData[nIdx])
				{
					switch (oData[nIdx + 1])
					{
						case ETX:			// Check End and Crc
						{
							if(nIdx + 1 + nCrcSize >= nLength)
								return new List<byte>();

							nEnd	= nIdx + 2;
							oFrame.Add(oData[nIdx++]);
							break;
						}
						case STX:			// Reset
						{
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
						case DLE:			// DLE Convert to DATA
						{
							oFrame.Add(oData[nIdx++]);
							break;
						}
						default:			// Reset
						{
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
					}	// switch (val)
				}	// if(DLE == data[idx])

				oFrame.Add(oData[nIdx]);
			}

			// Check and Remove and Extract
			if (0 == nEnd)
				return new List<byte>();

			byte[] abyCrc	= oData.GetRange(nEnd, nCrcSize).ToArray();
			if (Endianness.BigEndian == eEndianness)
				abyCrc.Reverse();
			// The received value is compared with a CRC over DLE STX through DLE ETX, the same
			// span MakeFrame covers.
			ulong nCrcValue	= Crc.Convert(abyCrc, eCrcType);

			ulong nCrcCalc	= Crc.CalcCrc(oFrame, eCrcType);

			// Removal comes before the comparison, so a frame that fails its CRC is still consumed
			// and an empty list is returned.
			if (bRemoveFromData)
				oData.RemoveRange(0, nEnd + nCrcSize);

			if(nCrcValue != nCrcCalc)
				return new List<byte>();

			nLength			= oFrame.Count();
			List<byte> oMsg	= new List<byte>();
			// Skips DLE STX, stops before DLE ETX and keeps one byte of each doubled DLE: 10 02 41
			// 10 10 42 10 03 gives 41 10 42.
			for (nIdx = 2; nIdx + 2 < nLength; ++nIdx)
			{
				if (DLE == oFrame[nIdx])
					++nIdx;
				oMsg.Add(oFrame[nIdx]);
			}

			return oMsg;
		}
	}
}
