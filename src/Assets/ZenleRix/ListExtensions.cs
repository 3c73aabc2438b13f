using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ZenleRix
{
    public static class ListExtensions
    {
        /// <summary>
        /// Sorts the list in place with a bubble sort. Suited to smaller lists with little sorting.
        /// </summary>
        /// <typeparam name="T">any C# class type</typeparam>
        /// <param name="o">objectToSort</param>
        public static void BubbleSort<T>(this IList<T> o)
        {
            // A null list is left alone.
            if (o == null)
                return;

            for (int i = o.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    T o1 = o[j - 1];
                    T o2 = o[j];
                    // Elements must implement the non-generic IComparable, or the cast throws
                    // InvalidCastException; a null element throws NullReferenceException.
                    if (((IComparable)o1).CompareTo(o2) > 0)
                    {
                        // Removing o1 and reinserting it at j moves it one place right, past o2.
                        o.Remove(o1);
                        o.Insert(j, o1);
                    }
                }
            }
        }

        /// <summary>
        /// Splits IEnumerable<T> into equal sized parts
        /// </summary>
        /// <typeparam name="T">Generic typed list</typeparam>
        /// <param name="source">The unchunked collection</param>
        /// <returns>The Chunked Collection</returns>
        public static IEnumerable<List<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            // Lazy, split by index; 5 items with chunkSize 2 give [a,b], [c,d], [e]. A chunkSize
            // of 0 throws DivideByZeroException when enumerated.
            return source
            .Select((x, i) => new { Index = i, Value = x })
            .GroupBy(x => x.Index / chunkSize)
            .Select(x => x.Select(v => v.Value).ToList());
        }
    }
}
