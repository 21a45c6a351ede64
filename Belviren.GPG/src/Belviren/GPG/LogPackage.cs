/*
 * Collects log text fragments in order, builds them up through chained add and prepend calls, and
 * joins them without a separator when converted to a string.
 */
using System.Collections.Generic;
using Belviren.GPG;

namespace Belviren.GPG
{
    /// <summary>
    /// Wrapps strings and returns them as a log string.
    /// </summary>
    public class LogPackage
    {
        private List<string> m_LogStrings;

        /// <summary>
        /// Creates a new log package.
        /// </summary>
        public LogPackage()
        {
            // Every instance starts with an empty list. The string constructor runs this one
            // first, so it always has a list to add to.
            this.SetLogStrings(new List<string>());
        }

        /// <summary>
        /// Creates a new log package out of string seperated with pipes.
        /// </summary>
        /// <param name="chainedLogStrings">Chained log strings like string1|string2.</param>
        public LogPackage(string chainedLogStrings) : this()
        {
            // Every piece is kept, including empty ones. Example: "a||b" adds "a", "" and "b". A
            // null argument fails here.
            string[] chainedStrings = chainedLogStrings.Split(new[] { '|' });
            foreach (string nextString in chainedStrings)
            {
                this.AddLogString(nextString);
            }
        }

        /// <summary>
        /// Gets the list of log strings.
        /// </summary>
        public List<string> LogStrings
        {
            // Returns the live list, so changes made by callers show up in ToString.
            get { return m_LogStrings; }
        }

        private void SetLogStrings(List<string> value)
        {
            m_LogStrings = value;
        }

        /// <summary>
        /// Adds a new log string.
        /// </summary>
        /// <param name="logString">String to be added.</param>
        /// <returns>Returns the object itself.</returns>
        public LogPackage AddLogString(string logString)
        {
            LogStrings.Add(logString);
            return this;
        }

        /// <summary>
        /// Prepends a new log string.
        /// </summary>
        /// <param name="logString">String to be prepended.</param>
        /// <returns>Returns the object itself.</returns>
        public LogPackage PrependLogString(string logString)
        {
            // Inserts at index 0, ahead of every fragment already added.
            LogStrings.Insert(0, logString);
            return this;
        }

        /// <summary>
        /// Returns the stringified instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Fragments are joined with no separator. Example: a package built from "a|b" returns
            // "ab", not the original text.
            return string.Join(string.Empty, this.LogStrings.ToArray());
        }
    }
}
