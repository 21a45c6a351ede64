/*
 * Holds the fingerprint of one key in a serializable object, so it can be put on the clipboard and
 * read back later.
 */
namespace Belviren.KeyManagement
{
    using System;

    /// <summary>
    /// Serializable class that stores the references of keys that should be pasted
    /// </summary>
    [Serializable]
    internal sealed class ClipboardKey
    {
        #region Constructors
        public ClipboardKey(string fingerprint)
        {
            SetFingerprint(fingerprint);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the Fingerprint 
        /// </summary>
        public string GetFingerprint()
        {
            return _fingerprint;
        }

        /// <summary>
        /// This setter is private, so the fingerprint is fixed once the constructor has run; it
        /// makes no check, so null or empty values are stored as given.
        /// </summary>
        private void SetFingerprint(string fingerprint)
        {
            _fingerprint = fingerprint;
        }
        #endregion

        #region Attributes
        /// <summary>
        /// The fingerprint of the key. It is used instead of the KeyId because it does a better
        /// job identify the key without having access to any key storages.
        /// </summary>
        private string _fingerprint;
        #endregion
    }
}
