/*
 * Adds List helpers: pick random unique items, pick one random item, intersect two lists, and
 * shuffle. Each call that needs randomness builds its own System.Random.
 */
namespace DrabeVan
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ListExtension
    {
        /// <summary>
        /// count &lt;= 0 returns null, not an empty list, and a count larger than the list is cut
        /// down to the list's size. Items are compared with Contains, so equal values count as one.
        /// If too few items pass the predicate, the result is shorter than count.
        /// </summary>
        public static List<T> GetUniqueObjs<T>(this List<T> target, int count, Predicate<T> predicate = null)
        {
            if (count <= 0)
            {
                return null;
            }

            if (target.Count < count)
            {
                count = target.Count;
            }

            // Seeding from a new Guid's hash gives each call its own seed. The default constructor
            // would give Random instances made close together the same time-based seed.
            var random = new Random(Guid.NewGuid().GetHashCode());

            List<T> uniqueResult = new List<T>();
            for (int index = 0; index < count; index++) // 要回參數量個，結果
            {
                // Each slot starts its scan at a random index and wraps around the list once.
                // Example with [a,b,c]: a start at 2 checks c, then a, then b, and takes the first
                // unused item that passes the predicate.
                int randomStart = random.Next(0, target.Count); // 隨機從陣列隨機數開始
                for (int i = 0; i < target.Count; i++) // 依序檢查陣列中每個值
                {
                    var findTargetIndex = randomStart + i;
                    if (findTargetIndex >= target.Count)
                    {
                        findTargetIndex -= target.Count;
                    }
                    // 若不在獨特結果中
                    var t = target[findTargetIndex];
                    if (!uniqueResult.Contains(t))
                    {
                        // 符合條件
                        if (predicate == null || predicate(t))
                        {
                            // break ends the scan for this slot as soon as one item is taken.
                            uniqueResult.Add(t);
                            break;
                        }
                    }
                }
            }
            return uniqueResult;
        }

        /// <summary>
        /// An empty list gives null; that is why T is limited to reference types.
        /// </summary>
        public static T GetRandomOne<T>(this List<T> target) where T : class
        {
            if (target.Count <= 0)
            {
                return null;
            }
            var random = new Random(Guid.NewGuid().GetHashCode());
            var result = random.Next(0, target.Count);
            return target[result];
        }

        /// <summary>
        /// Keeps target's order and its repeats. Null items in target are skipped, so they never
        /// appear in the result.
        /// </summary>
        public static List<T> GetIntersects<T>(this List<T> target, List<T> otherList) where T : class
        {
            List<T> result = new List<T>();

            foreach (var item in target)
            {
                if (item == null)
                {
                    continue;
                }

                if (otherList.Contains(item))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the shuffled result by repeatedly taking a random item out of target, so target
        /// is left with zero items when the call returns.
        /// </summary>
        public static List<T> ResortByRandom<T>(this List<T> target) where T : class
        {
            List<T> result = new List<T>();

            var random = new Random(Guid.NewGuid().GetHashCode());
            var count = target.Count;
            {
                for (int index = 0; index < count; ++index)
                {
                    // The range shrinks as items are removed. The index is always valid because
                    // target.Count is read again on every pass.
                    var randomIndex = random.Next(0, target.Count);

                    var item = target[randomIndex];
                    target.RemoveAt(randomIndex);

                    result.Add(item);
                }
            }

            return result;
        }
    }
}
