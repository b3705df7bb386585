/*
 * Extension methods that copy into a caller's collection and that test or trim lists against other
 * sets.
 */
using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// Copies and list checks that fill the caller's own collection instead of making new ones.
    /// </summary>
    public static class MagicLinq
    {
        /// <summary>
        /// Makes destination hold the items of source, in order; it is created when null.
        /// </summary>
        public static void CopyToCustomEnumerable<T, TCollection>(this IEnumerable<T> source, ref TCollection destination)
            where TCollection : ICollection<T>, new()
        {
            // An existing destination is cleared first, so a null source leaves it empty rather
            // than unchanged.
            if (destination == null)
                destination = new TCollection();
            else
                destination.Clear();
            if (source == null)
                return;
            foreach (T item in source)
                destination.Add(item);
        }

        public static void CopyToCustom<T>(this List<T> source, ref List<T> destination)
        {
            source.CopyToCustomEnumerable(ref destination);
        }

        public static void RemoveFrom<T>(this List<T> list, IEnumerable<T> toRemove)
        {
            if (toRemove == null)
                return;
            // A set makes each lookup constant time, and every occurrence of a removed value goes:
            // removing {2} from [1,2,2] leaves [1].
            HashSet<T> removed = new HashSet<T>(toRemove);
            list.RemoveAll(removed.Contains);
        }

        public static bool ContainsAllOf<T>(this ICollection<T> collection, IEnumerable<T> candidates)
        {
            // Null on either side gives false. An empty candidates list gives true here but false
            // in ContainsOneOf.
            if (collection == null || candidates == null)
                return false;
            foreach (T candidate in candidates)
                if (!collection.Contains(candidate))
                    return false;
            return true;
        }

        public static bool ContainsOneOf<T>(this ICollection<T> collection, IEnumerable<T> candidates)
        {
            if (collection == null || candidates == null)
                return false;
            foreach (T candidate in candidates)
                if (collection.Contains(candidate))
                    return true;
            return false;
        }
    }
}
