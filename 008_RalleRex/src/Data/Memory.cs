/*
 * Numeric codes for memory content kinds, zero standing for all.
 */
using System;

namespace RalleRex.Data
{
	public sealed class Memory
	{
		public enum ContentTypes : int
		{
			All = 0,
			Record = 1,
			Statistic = 2,
			LongTermLog = 3,
			Files = 4,
		}
	}
}
