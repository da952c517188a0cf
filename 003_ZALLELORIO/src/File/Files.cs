/*
 * Parses single Intel HEX text lines into records, reads string values from INI files through the
 * Windows profile API, and wraps a StreamReader to count characters read. IntelRecord takes one
 * line plus the segment and linear base addresses the caller keeps from earlier records, and fills
 * its properties in the constructor through SetData. IniFile holds a path and queries it on each
 * call. TrackingStreamReader passes reads to a StreamReader it owns and disposes that reader along
 * with itself.
 */
using ZALLELOR.Extensions;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace ZALLELOR.IO.File
{
	public class IntelRecord
	{
		/// <summary>
		/// Members 0 to 5 match the record-type field of a hex line; Invalid is what a record holds
		/// before parsing or after a reset.
		/// </summary>
		public enum Types : int
		{
			[ZALLELOR.Extensions.EnumDescription("Nutzdaten")]
			[ZALLELOR.Extensions.EnumExtendedValue(0)]
			DataRecord = 0,
			[ZALLELOR.Extensions.EnumDescription("Dateiende (sowie Startadresse bei 8-Bit-Daten)")]
			[ZALLELOR.Extensions.EnumExtendedValue(1)]
			EndOfFileRecord = 1,
			[ZALLELOR.Extensions.EnumDescription("Segmentadresse für folgende Nutzdaten")]
			[ZALLELOR.Extensions.EnumExtendedValue(2)]
			ExtendedSegmentAddress = 2,
			[ZALLELOR.Extensions.EnumDescription("Segmentierte Startadresse (CS:IP Register)")]
			[ZALLELOR.Extensions.EnumExtendedValue(3)]
			StartSegmentAddress = 3,
			[ZALLELOR.Extensions.EnumDescription("Höherwertige 16 bit der Adresse für folgende Nutzdaten")]
			[ZALLELOR.Extensions.EnumExtendedValue(4)]
			ExtendedLinearAddress = 4,
			[ZALLELOR.Extensions.EnumDescription("Lineare Startadresse (EIP-Register)")]
			[ZALLELOR.Extensions.EnumExtendedValue(5)]
			StartLinearAddress = 5,
			Invalid = 6
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mbIsValid = false;

		public bool IsValid
		{
			get { return mbIsValid; }
			internal set { mbIsValid = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Types meType = Types.Invalid;

		public Types Type
		{
			get { return meType; }
			internal set { meType = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32 mwAddress = 0xFFFFFFFF;

		public UInt32 Address
		{
			get { return mwAddress; }
			internal set { mwAddress = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte mbyCount = 0;

		public byte Count
		{
			get { return mbyCount; }
			internal set { mbyCount = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] mabyData = null;

		public byte[] Data
		{
			get { return mabyData; }
			internal set { mabyData = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte mbyChecksum = 0;

		public byte Checksum
		{
			get { return mbyChecksum; }
			internal set { mbyChecksum = value; }
		}

		public IntelRecord(string szData, UInt32 nExtendedSegmentAddress, UInt32 nExtendedLinearAddress)
		{
			this.SetData(szData, nExtendedSegmentAddress, nExtendedLinearAddress);
		}

		/// <summary>
		/// Returns every property to its unparsed state so that a record that fails to parse cannot
		/// keep values from an earlier line.
		/// </summary>
		public void Invalidate()
		{
			this.IsValid = false;
			this.Type = Types.Invalid;
			this.Address = 0xFFFF;
			this.Count = 0;
			this.Data = null;
			this.Checksum = 0x00;
		}

		public void SetData(string szData, UInt32 nExtendedSegmentAddress, UInt32 nExtendedLinearAddress)
		{
			// Reset comes first, so if the format check throws, the record is left invalid.
			this.Invalidate();
			if (szData.Length == 0 || ':' != szData[0])
			{
				throw new System.Exception("Die übergebenen Daten entsprechen nicht dem geforderten Format.");
			}
			// Offsets for the compact form ":CCAAAATT", with count at 1, address at 3, type at 7
			// and data at 9.
			int nStartByte = 1;
			int nStartWAddr = 1 + 2;
			int nStartType = 1 + 2 + 4;
			int nStartData = 1 + 2 + 4 + 2;
			// A space after the colon and after each of count, address and type separates the
			// fields: ": 04 0010 00 01020304E2".
			if (' ' == szData[1])
			{
				nStartByte = 2;
				nStartWAddr = 2 + 3;
				nStartType = 2 + 3 + 5;
				nStartData = 2 + 3 + 5 + 3;
			}
			byte by;
			ushort by16;
			byte byChecksum = 0;
			Byte.TryParse(szData.Substring(nStartType, 2), NumberStyles.HexNumber, null, out by);
			Type = (IntelRecord.Types)by;
			byChecksum += by;
			Byte.TryParse(szData.Substring(nStartByte, 2), NumberStyles.HexNumber, null, out by);
			Count = by;
			byChecksum += by;
			UInt16.TryParse(szData.Substring(nStartWAddr, 4), NumberStyles.HexNumber, null, out by16);
			// Address is the 16-bit field added to the segment and linear bases from the caller.
			// For example, linear base 0x00010000 and field 0x0100 give 0x00010100.
			Address = nExtendedSegmentAddress + nExtendedLinearAddress + by16;
			// Both address bytes enter the checksum, but the caller's base addresses do not, since
			// they are not part of this line.
			byChecksum += (byte)(by16 & 0xFF);
			byChecksum += (byte)(by16 >> 8 & 0xFF);
			// With a count of zero the array is empty, the loop is skipped, and the checksum is
			// read directly after the type field.
			Data = new byte[Count];
			for (int i = 0; i < this.Count; i++)
			{
				Byte.TryParse(szData.Substring(nStartData + i * 2, 2), NumberStyles.HexNumber, null, out by);
				this.Data[i] = by;
				byChecksum += by;
			}
			// The checksum follows the data bytes directly, because the data bytes carry no
			// separators even in the spaced form.
			Byte.TryParse(szData.Substring(nStartData + Count * 2, 2), NumberStyles.HexNumber, null, out by);
			Checksum = by;
			// The record is valid when all bytes plus the checksum sum to zero modulo 256; for
			// example, count 02, address 0000, type 00 and data 01 02 sum to 0x05, and checksum FB
			// gives 0x100, which truncates to 0.
			this.IsValid = (byte)(byChecksum + Checksum) == 0;
		}
	}

	/// <summary>
	/// Reads values from an INI file by passing the stored path to the Windows
	/// GetPrivateProfileString call on each lookup.
	/// </summary>
	public class IniFile
	{
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern Int32 GetPrivateProfileString(String szSection, String szKey, String szDef, System.Text.StringBuilder retVal, Int32 nSize, String szFilePath);

		private String mszFilePath = null;

		public IniFile(String szFilePath)
		{
			mszFilePath = szFilePath;
		}

		public String GetValue(String szSection, String szKey)
		{
			// The buffer holds 255 characters, so longer values come back truncated; a missing key
			// yields the empty default.
			Int32 nMaxSize = 255;
			String szResult = "";
			System.Text.StringBuilder oRetVal = new System.Text.StringBuilder(nMaxSize);
			GetPrivateProfileString(szSection, szKey, szResult, oRetVal, nMaxSize, mszFilePath);
			return oRetVal.ToString();
		}
	}

	/// <summary>
	/// Tracks how many characters have been consumed, so callers can find the offset at which they
	/// stopped reading.
	/// </summary>
	public class TrackingStreamReader : TextReader
	{
		public Int32 Position { get { return mPosition; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private System.IO.StreamReader mBasereader = null;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Int32 mPosition = 0;

		public TrackingStreamReader(Stream oStream)
		{
			mBasereader = new System.IO.StreamReader(oStream);
		}

		public TrackingStreamReader(String szFileName)
		{
			mBasereader = new System.IO.StreamReader(szFileName);
		}

		/// <summary>
		/// Opens the file for reading only, with the caller's sharing mode, so a file that another
		/// process holds open can still be read.
		/// </summary>
		public TrackingStreamReader(String szFileName, FileShare eFileShare)
		{
			Stream oStream =  new FileStream(szFileName, FileMode.Open, FileAccess.Read, eFileShare);
			mBasereader = new System.IO.StreamReader(oStream);
		}

		public override int Read()
		{
			// The count rises before the read, so a call at end of stream still adds one.
			mPosition++;
			return mBasereader.Read();
		}

		/// <summary>
		/// Peek looks ahead without consuming anything, so Position does not change.
		/// </summary>
		public override int Peek()
		{
			return mBasereader.Peek();
		}

		/// <summary>
		/// The wrapped reader is disposed only on explicit disposal, which also closes its
		/// underlying stream.
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
				mBasereader.Dispose();
			base.Dispose(bDisposing);
		}
	}
}
