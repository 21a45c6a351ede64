/*
 * A read-only sequence made of added chunks (arrays), indexed as one continuous list without
 * copying the chunks together.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belviren.Tools
{
    /// <summary>
    /// Keeps references to the added arrays in order, with a running total of their lengths. The
    /// indexer walks the chunks, subtracting lengths until the index falls inside one of them.
    /// Enumeration yields each chunk's items in the same order.
    /// </summary>
    public class ChunkedList<T> : IEnumerable<T>
    {
        /// <summary>
        /// The arrays themselves are stored, so later writes to an added array show through.
        /// </summary>
        private readonly List<T[]> _chunks = new List<T[]>();
        private int _count;

        public int Count
        {
            get { return _count; }
        }

        public void AddChunk(T[] chunk)
        {
            if (chunk == null)
            {
                throw new ArgumentNullException(nameof(chunk));
            }
            _chunks.Add(chunk);
            _count += chunk.Length;
        }

        public T this[int index]
        {
            get
            {
                if (index >= 0)
                {
                    foreach (T[] chunk in _chunks)
                    {
                        // Example: with chunks of lengths 3 and 2, index 4 is not below 3, so it
                        // becomes 1 and returns item 1 of the second chunk; lookup cost grows with
                        // the number of chunks.
                        if (index < chunk.Length)
                        {
                            return chunk[index];
                        }
                        index -= chunk.Length;
                    }
                }
                // Negative indexes and indexes at or past Count end here.
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T[] chunk in _chunks)
            {
                foreach (T item in chunk)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
