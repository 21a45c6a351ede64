/*
 * List helper the event layers use next to their logging (reached through Belviren.Tools.Logging).
 */
using System.Collections.Generic;

namespace Belviren.Tools.Logging
{
    public static class ListExtensions
    {
        /// <summary>The first element, or default when the list is null or empty.</summary>
        public static T IfNotEmptyFirst<T>(this List<T> list)
        {
            return list != null && list.Count > 0 ? list[0] : default(T);
        }
    }
}
