using System;

namespace ZALLELOR.Extensions {
    public static partial class ArrayExtension {

        /// <summary>
        /// First position at or after nStartIndex where aCompare stands in aThis; -1 if none.
        /// </summary>
        public static int IndexOfSequence<T>(this T[] aThis, T[] aCompare, int nStartIndex) {
            for (int n = Math.Max(0, nStartIndex), end = aThis.Length - aCompare.Length; n <= end; n++) {
                if (IsSequenceAt(aThis, aCompare, n)) {
                    return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// Last position at or before nStartIndex where aCompare stands in aThis; -1 if none.
        /// A start index past the last possible position is clamped to it.
        /// </summary>
        public static int LastIndexOfSequence<T>(this T[] aThis, T[] aCompare, int nStartIndex) {
            for (int n = Math.Min(nStartIndex, aThis.Length - aCompare.Length); n >= 0; n--) {
                if (IsSequenceAt(aThis, aCompare, n)) {
                    return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when both arrays hold the same bytes in the same order (or both are null).
        /// </summary>
        public static bool CompareArray(this byte[] aThis, byte[] aCompare) {
            if (aThis == null || aCompare == null) {
                return aThis == aCompare;
            }
            return aThis.Length == aCompare.Length && IsSequenceAt(aThis, aCompare, 0);
        }

        private static bool IsSequenceAt<T>(T[] aThis, T[] aCompare, int nIndex) {
            for (int i = 0; i < aCompare.Length; i++) {
                if (!aThis[nIndex + i].Equals(aCompare[i])) {
                    return false;
                }
            }
            return true;
        }
    }
}
