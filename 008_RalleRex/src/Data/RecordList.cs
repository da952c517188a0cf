/*
 * Keeps records in an observable collection so bound views see each change. Merge brings the list
 * in line with another set: it drops records that have no IsSameRecord match and appends unmatched
 * new ones.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

#endregion

namespace RalleRex.Data
{
	#region Class "RecordList"

	[Serializable]
	[DebuggerDisplay("Aufzeichnungsliste (Count = {Count})", Type = "{GetType().Name,nq}")]
	public sealed class RecordList : ObservableCollection<Record>
	{
		#region Methods

		/// <summary>
		/// Raises a Remove and then an Add notification, not a single Replace. An nIndex at or
		/// beyond Count makes RemoveAt throw before anything changes.
		/// </summary>
		public void Set(int nIndex, Record oRecord)
		{
			this.RemoveAt(nIndex);
			this.Insert(nIndex, oRecord);
		}

		public void AddRange(RecordList oRecords)
		{
			foreach (Record oRecord in oRecords)
			{
				this.Add(oRecord);
			}
		}

		/// <summary>
		/// Zusammenführen der aktualisierten Records.
		/// </summary>
		/// <param name="oRecords">Records</param>
		public void Merge(RecordList oRecords)
		{
			// Merging a list with itself returns early, since the loops below would otherwise
			// modify the collection they enumerate.
			if (this.Equals(oRecords))
			{
				return;
			}

			// Walks backward so each removal doesn't shift items still to be visited.
			for (int nI = this.Count - 1; nI >= 0; nI--)
			{
				Record oNewRecord = this[nI];

				bool bMerge = false;
				foreach (Record oRecord in oRecords)
				{
					if (oRecord.IsSameRecord(oNewRecord))
					{
						bMerge = true;
						break;
					}
				}

				if (!bMerge)
				{
					this.Remove(oNewRecord);
				}
			}

			// Matched records keep their existing instance; only unmatched ones are appended, at
			// the end.
			foreach (Record oCheckRecord in oRecords)
			{
				bool bMerge = false;
				foreach (Record oRecord in this)
				{
					if (oCheckRecord.IsSameRecord(oRecord))
					{
						bMerge = true;
						break;
					}
				}

				if (!bMerge)
				{
					this.Add(oCheckRecord);
				}
			}
		}

		#endregion
	}

	#endregion
}
