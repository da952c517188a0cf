/*
 * Models a comparison outcome as one of four shared instances, each registered under its integer
 * code in Values as it is constructed. Implicit conversions map the codes -1, 0 and 1, and
 * booleans, to those instances and back; Unequal, code 2, is reached only from false.
 */
using System;
using System.Collections.Generic;

namespace ZALLELOR {
    /// <summary>比較結果クラス</summary>
    [System.Diagnostics.DebuggerDisplay("")]
    public sealed class CompareResult {
        /// <summary>比較値管理リスト</summary>
        public static readonly SortedList<int, CompareResult> Values = new SortedList<int, CompareResult>();
        /// <summary>向上比較結果・Smaller</summary>
        public static readonly CompareResult Lower = new CompareResult(-1);
        /// <summary>向上比較結果・Equal</summary>
        public static readonly CompareResult Equally = new CompareResult(0);
        /// <summary>向上比較結果・Bigger</summary>
        public static readonly CompareResult Bigger = new CompareResult(1);
        /// <summary>向上比較結果・Unequal</summary>
        public static readonly CompareResult Unequal = new CompareResult(2);
        /// <summary>内部比較値</summary>
        private readonly int Value;
        /// <summary>内部比較値コンストラクタ</summary>
        /// <param name="nValue">比較値</param>
        private CompareResult(int nValue) {
            this.Value = nValue;
            // Values is declared before the four instances, so it already exists when their
            // initializers run this constructor; a second instance with the same code would make
            // SortedList.Add throw.
            CompareResult.Values.Add(nValue, this);
        }
        /// <summary>実数値から型への変換</summary>
        /// <param name="nValue">実数値</param>
        /// <returns>CompareResult 型</returns>
        public static implicit operator CompareResult(int nValue) {
            // Only -1, 0 and 1 pass, so 2 throws here even though Unequal is stored in Values
            // under that key.
            if (nValue < -1 || 1 < nValue) {
                throw new System.InvalidCastException();
            }
            return CompareResult.Values[nValue];
        }
        /// <summary>型から実数値への変換</summary>
        /// <param name="eValue">型値</param>
        /// <returns>実数値</returns>
        public static implicit operator int(CompareResult eValue) {
            // Unequal, code 2, fails this check, so converting it to int throws
            // InvalidCastException.
            if (eValue.Value < -1 || 1 < eValue.Value) {
                throw new System.InvalidCastException();
            }
            return eValue.Value;
        }
        /// <summary>真偽値から型への変換</summary>
        /// <param name="bValue">真偽値</param>
        /// <returns>CompareResult 型</returns>
        public static implicit operator CompareResult(bool bValue) {
            return (false == bValue) ? CompareResult.Unequal : CompareResult.Equally;
        }
        /// <summary>型から真偽値への変換</summary>
        /// <param name="eValue">型値</param>
        /// <returns>真偽値</returns>
        public static implicit operator bool(CompareResult eValue) {
            // Only Equally gives true, so Lower converted to bool and back comes out as Unequal.
            return (0 == eValue.Value);
        }
    }
}
