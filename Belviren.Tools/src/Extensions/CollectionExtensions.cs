/*
 * List, dictionary and sequence helpers for adding items without duplicates and for comparing
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.Tools.Extensions
{
	public static class CollectionExtensions
	{
		/// <summary>True when the sequence is not null and holds an element.</summary>
		public static bool AnyOrDefault<T>(this IEnumerable<T> source)
		{
			return source != null && source.Any();
		}

		public static bool AnyItems<T>(this IEnumerable<T> source)
		{
			return source.AnyOrDefault();
		}

		/// <summary>
		/// When maxCount is positive, the oldest item at index 0 is dropped on overflow: adding "d"
		/// to ["a","b","c"] with maxCount 3 gives ["b","c","d"]. An item that is already present is
		/// neither added nor moved.
		/// </summary>
		public static void AddIfNotExists<T>(this List<T> list, T value, int maxCount = 0)
		{
			if (!list.Contains(value))
			{
				list.Add(value);
				if (maxCount > 0)
					if (list.Count() > maxCount)
						list.RemoveAt(0);
			}
		}

		/// <summary>
		/// Returns true when every item of list occurs in val. The missing items are collected in
		/// order, with duplicates kept.
		/// </summary>
		public static bool ContainsList<T>(this List<T> val, List<T> list, out List<T> notContainingElements)
		{
			notContainingElements = new List<T>();
			foreach (var l in list)
				if (!val.Contains(l))
					notContainingElements.Add(l);

			return notContainingElements.Count == 0;
		}

		/// <summary>
		/// With overwrite, an existing key's value is replaced. Without it, the first value stays.
		/// </summary>
		public static void AddIfNotExists<K, V>(this Dictionary<K, V> dict, K key, V value, bool overwrite = false)
		{
			if (!dict.ContainsKey(key))
				dict.Add(key, value);

			if (overwrite)
				dict[key] = value;
		}

		/// <summary>
		/// Compares as sets, ignoring order and repeat counts, so [1,1,2] equals [2,1]. A null
		/// second sequence gives false.
		/// </summary>
		public static bool IsEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
		{
			if (second == null)
				return false;
			return first.All(e => second.Contains(e)) && second.All(e => first.Contains(e));
		}
	}
}
