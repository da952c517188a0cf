/*
 * Builds and parses DLE STX frames whose third byte is an info byte, with the RLE type in the high
 * nibble and the encryption type in the low nibble. MakeFrame compresses, then encrypts, then
 * writes DLE STX, the info byte, the payload with each DLE doubled, and DLE ETX, followed by a CRC
 * over all of those bytes. ExtractFrame scans a receive buffer for DLE STX and collects bytes up
 * to an unescaped DLE ETX plus its CRC bytes, optionally removing them from the buffer. ExtractMsg
 * checks that CRC, strips the header, trailer and escapes, and then decrypts and RLE-decodes.
 * Instance methods use the properties, and static overloads take the types as arguments.
 */
using System.Collections.Generic;
using System.Linq;
using ZALLELOR.Extensions;
using ZALLELOR.IO.DataManipulation;

namespace ZALLELOR.IO.Frame
{
	public class DleStxOpt : IFrame
	{
		public const byte DLE = 0x10;
		public const byte STX = 0x02;
		public const byte ETX = 0x03;	// CTRL+C

		public bool IsAutoRle
		{
			get;
			set;
		}
		public RleTypes RleType
		{
			get;
			set;
		}
		public CryptTypes CryptType
		{
			get;
			set;
		}
		public CrcTypes CrcType
		{
			get;
			set;
		}

		public DleStxOpt() : this(RleTypes.None, CryptTypes.None, CrcTypes.None)
		{
		}

		public DleStxOpt(RleTypes eRleType, CryptTypes eCryptType, CrcTypes eCrcType)
		{
			RleType		= eRleType;
			CrcType		= eCrcType;
			CryptType	= eCryptType;
		}

		// Make
		public byte[] MakeFrame(byte[] aMessage)
		{
			byte	byInfo		= 0;
			byte[]	aData		= aMessage;

			if (IsAutoRle)
			{
				RleTypes eRleType	= Rle.AutoEncoding(ref aData);
				// Auto mode picks the RLE type itself and records it; a type value of 2 gives
				// 0x20.
				byInfo		|= (byte)((eRleType.Value()<< 4) & 0xF0);
			}
			else if (RleTypes.None != RleType)
			{
				aData		= Rle.Encoding(aData, RleType, false);
				byInfo		|= (byte)((RleType.Value() << 4) & 0xF0);
			}

			if (CryptTypes.None != CryptType)
			{
				aData		= Crypt.Encrypt(aData, CryptType);
				byInfo		|= (byte)(CryptType.Value() & 0x0F);
			}

			List<byte>			oList	= new List<byte>();
			oList.Add(DLE);
			oList.Add(STX);
			oList.Add(byInfo);
			foreach (byte byData in aData)
			{
				// A payload DLE is sent twice, so payload 10 03 goes out as 10 10 03 and is not
				// read as DLE ETX.
				if (DLE == byData)
					oList.Add(DLE);
				oList.Add(byData);
			}
			oList.Add(DLE);
			oList.Add(ETX);
			// The CRC covers every byte from DLE STX through DLE ETX.
			oList.AddRange(Crc.ByArrayCrc(oList, CrcType));

			return oList.ToArray();
		}

		public byte[] ExtractFrame(byte[] aData, ref int nCount, bool bRemove)
		{
			return ExtractFrame(aData, ref nCount, CrcType, bRemove);
		}

		public byte[] ExtractMsg(byte[] aFrame)
		{
			return ExtractMsg(aFrame, CrcType);
		}

		public byte[] ExtractMsg(byte[] aData, ref int nCount, bool bRemove)
		{
			return ExtractMsg(aData, ref nCount, CrcType, bRemove);
		}

		// Is
		public static bool IsRle(byte[] aFrame)
		{
			return GetRleType(aFrame) != RleTypes.None;
		}

		/// <summary>
		/// Frames shorter than 3 bytes have no info byte and report None.
		/// </summary>
		public static RleTypes GetRleType(byte[] aFrame)
		{
			if (aFrame.Length < 3)
				return RleTypes.None;

			byte			byInfo	= aFrame[2];
			return (RleTypes)((byInfo >> 4) & 0x0F);
		}

		public static bool IsCrypt(byte[] aFrame)
		{
			return GetCryptType(aFrame) != CryptTypes.None;
		}

		public static CryptTypes GetCryptType(byte[] aFrame)
		{
			if (aFrame.Length < 3)
				return CryptTypes.None;

			byte			byInfo	= aFrame[2];
			return (CryptTypes)(byInfo & 0x0F);
		}

		// Make Frame
		public static byte[] MakeFrame(byte[] aMessage, RleTypes eRleType, CryptTypes eCryptType, CrcTypes eCrcType)
		{
			return (new DleStxOpt(eRleType, eCryptType, eCrcType)).MakeFrame(aMessage);
		}

		public static List<byte> MakeFrame(List<byte> oMessage, RleTypes eRleType, CryptTypes eCryptType, CrcTypes eCrcType)
		{
			return new List<byte>((new DleStxOpt(eRleType, eCryptType, eCrcType)).MakeFrame(oMessage.ToArray()));
		}

		// Extract Frame
		public static byte[] ExtractFrame(byte[] aData, CrcTypes eCrcType)
		{
			return ExtractFrame(new List<byte>(aData), eCrcType, false).ToArray();
		}

		/// <summary>
		/// Works on the first nCount bytes of aData; when bytes are consumed, the remainder is
		/// moved to the front of aData and nCount becomes its length: with nCount 20 and 12 bytes
		/// consumed, bytes 12..19 move to 0..7 and nCount is 8.
		/// </summary>
		public static byte[] ExtractFrame(byte[] aData, ref int nCount, CrcTypes eCrcType, bool bRemoveFromData)
		{
			List<byte>	oData	= new List<byte>(aData.SubArray(0, nCount));
			List<byte>	oFrame	= ExtractFrame(oData, eCrcType, bRemoveFromData);

			if (oData.Count != nCount)
			{
				System.Buffer.BlockCopy(aData, nCount - oData.Count, aData, 0, oData.Count);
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
			// Finds the first DLE STX pair; if none is found, the loop ends on the last byte.
			for (nIdx = 0; nIdx + 1 < nLength; ++nIdx)
				if (DLE == oData[nIdx] && STX == oData[nIdx + 1])
					break;

			// With no start pair, everything is dropped except a final DLE, which could begin DLE
			// STX with the next bytes: 05 06 10 leaves 10.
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

			// Only DLE STX and the info byte at most have arrived, so it waits for more.
			if (3 >= nLength)
				return new List<byte>();

			// Extract frame
			oFrame		= new List<byte>(new byte[] { DLE, STX, oData[2] });
			int nEnd	= 0;
			// The loop stops once the end is found or one byte before the end, since a DLE needs
			// the byte after it.
			for (nIdx = oFrame.Count; 0 == nEnd && nIdx + 1 < nLength; ++nIdx)
			{
				if(DLE == oData[nIdx])
				{
					switch (oData[nIdx + 1])
					{
						case ETX:			// Check End and Crc
						{
							// Waits until all CRC bytes after ETX have arrived; with a 2-byte CRC,
							// indexes nIdx+2 and nIdx+3 must exist.
							if(nIdx + 1 + nCrcSize >= nLength)
								return new List<byte>();

							// nEnd points just past ETX; DLE is added here and ETX by the add
							// after the switch.
							nEnd	= nIdx + 2;
							oFrame.Add(oData[nIdx++]);
							break;
						}
						case STX:			// Reset
						{
							// A new DLE STX inside a frame drops the bytes before it, so the next
							// call starts at the new frame.
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
						case DLE:			// DLE Convert to DATA
						{
							// Both bytes of a doubled DLE stay in the frame; ExtractMsg removes
							// the escape.
							oFrame.Add(oData[nIdx++]);
							break;
						}
						default:			// Reset
						{
							// DLE followed by any other byte drops the bytes before that DLE.
							oData.RemoveRange(0, nIdx);
							return new List<byte>();
						}
					}	// switch (val)
				}	// if(DLE == data[idx])

				oFrame.Add(oData[nIdx]);
			}

			// With no end yet, the buffer is kept so that more bytes can be appended.
			if (0 == nEnd)
				return new List<byte>();

			oFrame.AddRange(oData.GetRange(nEnd, nCrcSize));
			if(bRemoveFromData)
				oData.RemoveRange(0, nEnd + nCrcSize);

			return oFrame;
		}

		public static byte[] ExtractMsg(byte[] aData, CrcTypes eCrcType)
		{
			int			nCount	= aData.Length;

			return ExtractMsg(aData, ref nCount, eCrcType, false);
		}

		/// <summary>
		/// A frame whose CRC does not match its bytes up to DLE ETX gives an empty result, as in
		/// DleStx.
		/// </summary>
		public static byte[] ExtractMsg(byte[] aData, ref int nCount, CrcTypes eCrcType, bool bRemoveFromData)
		{
			int		nCrcLenth	= Crc.GetCrcSize(eCrcType);

			byte[]	aFrame		= ExtractFrame(aData, ref nCount, eCrcType, bRemoveFromData);
			// DLE, STX, info, DLE and ETX take 5 bytes, so a frame with no payload also gives an
			// empty result.
			if (null == aFrame || aFrame.Length <= 5 + nCrcLenth)
				return new byte[0];
			if (Crc.CalcCrc(aFrame.Take(aFrame.Length - nCrcLenth), eCrcType) != Crc.Convert(aFrame.SubArray(aFrame.Length - nCrcLenth, nCrcLenth), eCrcType))
				return new byte[0];

			RleTypes		eRleType	= (RleTypes)(aFrame[2] >> 4);
			CryptTypes		eCryptType	= (CryptTypes)(aFrame[2] & 0x0F);
			// Keeps only the bytes between the info byte and DLE ETX, which still hold the DLE
			// escapes.
			aFrame	= aFrame.SubArray(3, aFrame.Length - nCrcLenth - 5);

			
			List<byte>		aMsg		= new List<byte>();
			for (int i = 0, nMaxIdx = aFrame.Length; i < nMaxIdx; ++i)
			{
				if (DLE == aFrame[i])
				{
					// Skips the escaping DLE and keeps the byte after it.
					++i;
				}
				aMsg.Add(aFrame[i]);
			}

			// Undoes MakeFrame in reverse order: decryption first, then RLE decoding.
			return Rle.Decoding(Crypt.Decrypt(aMsg.ToArray(), eCryptType), eRleType);
		}
	}
}
