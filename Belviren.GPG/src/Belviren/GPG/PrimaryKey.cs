using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.GPG
{
    /// <summary>
    /// Represents a primary Key in general. Includes PGP primary public and primary private keys.
    /// </summary>
    public abstract class PrimaryKey : Key
    {
        /// <summary>
        /// The sub keys
        /// </summary>
        private List<SubKey> subKeys;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryKey" /> class.
        /// </summary>
        protected PrimaryKey() { }

        /// <summary>
        /// Gets the type of the key.
        /// </summary>
        /// <value>
        /// The type of the key.
        /// </value>
        protected override string KeyTyp => "pub";

        /// <summary>
        /// Gets or sets the sub keys.
        /// </summary>
        /// <value>
        /// The sub keys.
        /// </value>
        public virtual List<SubKey> SubKeys
        {
            get
            {
                return subKeys;
            }
            protected set
            {
                subKeys = value;
            }
        }

        /// <summary>
        /// Adds a subkey to the subkey list.
        /// </summary>
        /// <param name="key">The key to add.</param>
        public virtual void AddSubKey(SubKey key)
        {
            SubKeys.Add(key);
        }

        /// <summary>
        /// Determines whether this instance is matching a search.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <param name="isRegExp">if set to <c>true</c> [is reg exp].</param>
        /// <param name="allowIncompleteKeyID">if set to <c>true</c> [allow incomplete key identifier].</param>
        /// <returns>
        ///   <c>true</c> if [is matching search] [the specified search]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsMatchingSearch(string search, bool isRegExp = false, bool allowIncompleteKeyID = false)
        {
            if (base.IsMatchingSearch(search, isRegExp, allowIncompleteKeyID))
                return true;
            foreach (var item in SubKeys)
            {
                if (item.IsMatchingSearch(search, isRegExp, allowIncompleteKeyID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check both its keys at the same time for expire dates.
        /// </summary>
        public long KeyOrSubKeyExpiresInDays
        {
            get
            {
                long minDays = ExpiresIn.Days;
                foreach (var sub in SubKeys)
                {
                    minDays = Math.Min(minDays, sub.ExpiresIn.Days);
                }
                return minDays;
            }
        }

        /// <summary>
        /// Check both its keys at the same time for expire date.
        /// </summary>
        public DateTime KeyOrSubKeyFirstExpireDate
        {
            get
            {
                DateTime firstExpireDate = ExpireDate;
                foreach (var sub in SubKeys)
                {
                    if (sub.ExpireDate < firstExpireDate)
                        firstExpireDate = sub.ExpireDate;
                }
                return firstExpireDate;
            }
        }

        /// <summary>
        /// Format's the complete PGP Key Info value as typical return data string.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="delMarkString">The delete mark string.</param>
        /// <returns>
        /// A formatted data string.
        /// </returns>
        public override string FormatKeyInfo(KeyCondition condition = null, KeyMarkString delMarkString = null)
        {
            if (condition == null)
                condition = new KeyCondition(a => true);

            string r = base.FormatKeyInfo(condition, delMarkString);

            foreach (var sub in SubKeys)
            {
                string toAdd = sub.FormatKeyInfo(condition, delMarkString);
                if (!string.IsNullOrEmpty(toAdd))
                    r += "\r\n" + toAdd;
            }
            return r;
        }
    }
}
