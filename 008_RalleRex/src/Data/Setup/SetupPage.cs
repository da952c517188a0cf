/*
 * Describes one setup page: a collection of setup lines with a category, a display order index and
 * a title. Each page takes a clock-based handle when constructed, which callers may overwrite.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace RalleRex.Data.Setup
{
	[Serializable]
	[DebuggerDisplay("{Category.ToString(),nq}: {Title,nq} [{Count}]", Type = "{GetType().Name,nq}")]
	public class SetupPage : Collection<ISetupLine>
	{
		public enum Categorys : byte
		{
			Install = 0,
			Config = 1,
			Test = 2,
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32 mHandle = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UInt32 Handle
		{
			get { return mHandle; }
			set { mHandle = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Categorys mCategory = Categorys.Install;
		public Categorys Category
		{
			get { return mCategory; }
			set { mCategory = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Byte mShowIndex = 0;
		public Byte ShowIndex
		{
			get { return mShowIndex; }
			set { mShowIndex = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mTitle = "";
		public String Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public SetupPage()
		{
			// Counts seconds elapsed since a fixed reference point in local time, and the cast
			// drops the fraction, so pages built within the same second get equal handles.
			Handle = (UInt32)DateTime.Now.Subtract(new DateTime(2000, 1, 1)).TotalSeconds;
		}
	}
}
