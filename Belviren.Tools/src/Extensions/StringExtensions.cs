/*
 * Ordinal substring helpers that cut text around the first occurrence of a marker and return an
 * empty string when a marker is missing.
 */
using System;

namespace Belviren.Tools.Extensions
{
	public static class StringExtensions
	{
		public static string Before(this string myself, string toFind, bool ignoreCase = false)
		{
			var sc = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			// Cuts at the first match, so "key=value".Before("=") gives "key".
			var position = myself.IndexOf(toFind, sc);
			if (position == -1)
				return String.Empty;
			return myself.Substring(0, position);
		}

		public static string Behind(this string myself, string toFind, bool ignoreCase = false)
		{
			var sc = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			// "key=value".Behind("=") gives "value". Everything after the first match is kept,
			// even if the marker appears again later.
			var position = myself.IndexOf(toFind, sc);
			if (position == -1)
				return string.Empty;

			if (position == myself.Length)
				return string.Empty;

			return myself.Substring(position + toFind.Length);
		}

		public static string Between(this string myself, string start, string end, bool ignoreCase = false)
		{
			var sc = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			var startIndex = myself.IndexOf(start, 0, sc);
			if (startIndex < 0)
				return String.Empty;

			// add the length of the search term to the index to take us to the end of the search term
			startIndex += start.Length;

			var endIndex = myself.IndexOf(end, startIndex, sc);
			// The end marker is searched only after the start marker, so "a[b]c".Between("[", "]")
			// gives "b". For "[]" the end marker sits right at startIndex, so the result is an
			// empty string.
			if (endIndex < 0 || endIndex <= startIndex)
				return string.Empty;

			return myself.Substring(startIndex, endIndex - startIndex);
		}

		public static string ReplaceBetween(this string myself, string replacement, string start, string end, bool ignoreCase = false)
		{
			var foundBetween = myself.Between(start, end, ignoreCase);
			// Nothing is replaced when a marker is missing or the markers enclose nothing.
			// Otherwise every occurrence of start + found + end is replaced, not just the first:
			// "<b>x</b>" with replacement "y" becomes "<b>y</b>".
			if (!string.IsNullOrEmpty(foundBetween))
			{
				return myself.Replace(start + foundBetween + end, start + replacement + end);
			}
			return myself;
		}

		/// <summary>Empties what stands between start and end.</summary>
		public static string ReplaceBetween(this string myself, string start, string end)
		{
			return myself.ReplaceBetween(string.Empty, start, end);
		}

		/// <summary>The text masked for logs (see GupString.CryptString).</summary>
		public static string CryptString(this string myself, int visibleChars = 3, char mask = '*')
		{
			return GupString.CryptString(myself, visibleChars, mask);
		}

		public static string HashedStr(this string myself)
		{
			// Formats the string's GetHashCode after a fixed prefix. A null string formats as 0,
			// so null and any string that hashes to 0 give the same result.
			return string.Format("‡2› {0}", myself == null ? 0 : myself.GetHashCode());
		}
	}
}
