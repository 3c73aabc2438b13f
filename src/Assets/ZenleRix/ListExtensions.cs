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
        /// <param name="list">objectToSort</param>
        public static void BubbleSort<T>(this IList<T> list)
        {
            // A null list is left alone.
            if (list == null)
                return;

            for (int i = list.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    T previous = list[j - 1];
                    T current = list[j];
                    // Elements must implement the non-generic IComparable, or the cast throws
                    // InvalidCastException; a null element throws NullReferenceException.
                    if (((IComparable)previous).CompareTo(current) > 0)
                    {
                        // Removing previous and reinserting it at j moves it one place right, past current.
                        list.Remove(previous);
                        list.Insert(j, previous);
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
