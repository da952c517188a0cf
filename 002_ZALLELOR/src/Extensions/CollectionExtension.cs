/*
 * Copies a range of items into a new collection or appends them to an existing Collection<T>. Each
 * range is clamped to the source's count, so a range running past the end copies what exists and a
 * start at or past the end copies nothing. Items are added as they are, so reference items are
 * shared by both collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZALLELOR.Extensions {
    public static class CollectionExtension
    {

        /// <summary>
        /// nIndex doubles as the loop counter; a negative nIndex fails on the first indexer access.
        /// </summary>
        public static ObservableCollection<T> SubCollection<T>(this ObservableCollection<T> oThis, int nIndex, int nLength)
        {
            ObservableCollection<T> oSubColl = new ObservableCollection<T>();

            for (int end = Math.Min(oThis.Count, nIndex + nLength); nIndex < end; nIndex++)
            {
                oSubColl.Add(oThis[nIndex]);
            }

            return oSubColl;
        }


        public static System.Collections.ObjectModel.Collection<T> SubCollection<T>(this Collection<T> oThis, int nIndex, int nCount)
        {
            Collection<T> oSubColl = new Collection<T>();

            for (int end = Math.Min(oThis.Count, nIndex + nCount); nIndex < end; nIndex++)
            {
                oSubColl.Add(oThis[nIndex]);
            }

            return oSubColl;
        }


        /// <summary>
        /// Each item goes through Add, so the target's InsertItem runs once per item.
        /// </summary>
        public static void AddRange<T>(this Collection<T> oThis, IEnumerable<T> oItems) {
            foreach (T item in oItems) {
                oThis.Add(item);
            }
        }

        public static void AddRange<T>(this Collection<T> oThis, Collection<T> oItems, int nIndex, int nCount) {
            for (int end = Math.Min(oItems.Count, nIndex + nCount); nIndex < end; nIndex++) {
                oThis.Add(oItems[nIndex]);
            }
        }


        public static void AddRange<T>(this Collection<T> oThis, List<T> oItems, int nIndex, int nCount) {
            for (int end = Math.Min(oItems.Count, nIndex + nCount); nIndex < end; nIndex++) {
                oThis.Add(oItems[nIndex]);
            }
        }

        public static void AddRange<T>(this Collection<T> oThis, T[] aItems, int nIndex, int nCount) {
            for (int end = Math.Min(aItems.Length, nIndex + nCount); nIndex < end; nIndex++) {
                oThis.Add(aItems[nIndex]);
            }
        }
    }
}
