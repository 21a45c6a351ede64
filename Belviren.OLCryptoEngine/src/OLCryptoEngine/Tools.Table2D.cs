using System;
using System.Collections.Generic;

namespace Belviren.OLCryptoEngine
{
    public static partial class Tools
    {
        /// <summary>
        /// Column keys of a <see cref="Table2D{TRow, TCol, TVal}"/>.
        /// </summary>
        public class Column2D<TCol>
        {
            public Column2D(TCol[] keys)
            {
                Keys = keys;
            }

            public TCol[] Keys { get; }
        }

        /// <summary>
        /// One row of a <see cref="Table2D{TRow, TCol, TVal}"/>: its key and a value per column.
        /// </summary>
        public class Row2D<TRow, TVal>
        {
            public Row2D(TRow key, TVal[] values)
            {
                Key = key;
                Values = values;
            }

            public TRow Key { get; }

            public TVal[] Values { get; }
        }

        /// <summary>
        /// A value for each pair of a row key and a column key.
        /// </summary>
        public class Table2D<TRow, TCol, TVal>
        {
            private readonly Column2D<TCol> columns;
            private readonly Row2D<TRow, TVal>[] rows;

            public Table2D(Column2D<TCol> columns, params Row2D<TRow, TVal>[] rows)
            {
                foreach (var row in rows)
                {
                    if (row.Values.Length != columns.Keys.Length)
                        throw new ArgumentException("Row " + row.Key + " has " + row.Values.Length + " values for " + columns.Keys.Length + " columns");
                }
                this.columns = columns;
                this.rows = rows;
            }

            /// <summary>
            /// Sets result to the value at (row, column); false leaves it unchanged when a key is unknown.
            /// </summary>
            public bool Lookup(TRow row, TCol column, ref TVal result)
            {
                int c = Array.IndexOf(columns.Keys, column);
                if (c < 0)
                    return false;
                foreach (var r in rows)
                {
                    if (EqualityComparer<TRow>.Default.Equals(r.Key, row))
                    {
                        result = r.Values[c];
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
