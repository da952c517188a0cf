/*
 * Plain data holders: a DirectPage pairs a numeric handle with a title, and a DirectGroup carries
 * a title, a 16-bit right value and its own DirectPageList, while DirectGroupList gathers groups.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace RalleRex.Data
{
	public class DirectPage
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint mHandle = 0;

        public uint Handle { get => mHandle; set => mHandle = value; }
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mTitle = "";
		public string Title { get => mTitle; set => mTitle = value; }
	}

	public sealed class DirectPageList : Collection<DirectPage>
	{

	}

	public class DirectGroup
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mTitle = "";
		public string Title { get => mTitle; set => mTitle = value; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt16 mRight = 0;
		public UInt16 Right
		{
			get => mRight;
			// Only code in this assembly can set it. The high byte is ORed into the low byte
			// before storing, so 0x0102 is stored as 0x0103, while 0x00FF stays 0x00FF.
			internal set
			{
				byte Msb = (byte)((value >> 8) & 0xFF);
				byte Lsb = (byte)((value & 0xFF) | Msb);

				mRight = (UInt16)((Msb << 8) + Lsb);
			} 
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DirectPageList mPages = new DirectPageList();	
		public DirectPageList Pages { get => mPages; set => mPages = value; }
	}

	public sealed class DirectGroupList : Collection<DirectGroup>
	{
		
	}
}
