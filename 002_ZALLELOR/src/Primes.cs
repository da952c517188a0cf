/*
 * Picks one constant from a fixed 32-entry table, indexed by the count the TrueBitCount extension
 * returns for the input.
 */
using ZALLELOR.Extensions;

namespace ZALLELOR {
    public static class Primes {
        /// <summary>素数配列・ビット数毎</summary>
        private static uint[] aPrimes
            = { 805306357, 800979923, 1874705389, 1807596433, 731753177, 
                2883431069, 1809821347, 1866903251, 
                256290497, 2605100753, 3678842543, 3679907573, 1532291743, 1381296863, 307554967, 2186603143, 
                2991876757, 3058969343, 1448356523, 1465199387, 928328287, 2505419437, 2941364999, 2840693483, 
                3698842597, 731793197, 840979999, 2181603197, 1388296837, 3674407543, 1948356569, 3605100781 };
        /// <summary>与えられた整数値から素数の候補を取得</summary>
        /// <param name="uValue">整数値</param>
        /// <returns>素数</returns>
        public static uint ValueToPrime(uint uValue) {
            // The modulo keeps any count inside the table: a count of 32 wraps to index 0, and a
            // count of 5 selects the sixth entry.
            return aPrimes[uValue.TrueBitCount() % aPrimes.Length];
        }
    }
}
