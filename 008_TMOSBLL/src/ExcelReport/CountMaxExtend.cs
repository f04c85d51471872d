using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// GetCountMax, which the report handlers call and the tree does not hold: the value that
    /// occurs most often in a sequence (written from BaseReportHandler.GetInhCyc).
    /// </summary>
    public static class CountMaxExtend
    {
        /// <summary>
        /// The key that the most items share; on a tie the one met first; default when the
        /// sequence is empty.
        /// </summary>
        public static TKey GetCountMax<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var best = source.GroupBy(keySelector)
                .Select((g, i) => new { g.Key, Count = g.Count(), Index = i })
                .OrderByDescending(t => t.Count).ThenBy(t => t.Index)
                .FirstOrDefault();
            return best == null ? default(TKey) : best.Key;
        }
    }
}
