/*
 * Keeps an observable list of Statistic entries matched by IsSameStatistic rather than by
 * reference. Merge makes it mirror another list: entries missing there are dropped, matching ones
 * are replaced in place, and new ones are appended.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace RalleRex.Data {
    /// <summary>
    /// Liste der bereit gestellten Statistiken
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Statistiken (Count = {Count})", Type="{GetType().Name,nq}")]
    public sealed class StatisticList : ObservableCollection<Statistic> {
        public void Set(int nIndex, Statistic oStatistic) {
            // Replacing by remove-then-insert raises two collection notifications.
            RemoveAt(nIndex);
            Insert(nIndex, oStatistic);
        }
        public int IndexOf(Statistic oStatistic) {
            for (int n = 0; n < Count; n++) {
                if (this[n].IsSameStatistic(oStatistic))
                    return n;
            }
            return -1;
        }
        public void Merge(StatisticList oStatistics) {
            // Merging a list into itself would change nothing, so it returns early.
            if (Equals(oStatistics))
                return;
            // Runs backwards so removals don't shift the indices still to be visited.
            for (int n = Count - 1; n >= 0; n--) {
                Statistic oRef = this[n];
                int nIndex = oStatistics.IndexOf(oRef);
                if (nIndex < 0)
                    Remove(oRef);
            }
            foreach (Statistic oRef in oStatistics) {
                int nIndex = IndexOf(oRef);
                if (nIndex >= 0)
                    Set(nIndex, oRef);
                else
                    Add(oRef);
            }
        }
    }

}
