/*
 * Passes the result of a text box validity check to subscribers as one boolean; CurrentValue reads
 * and writes the private field directly, so any handler may also change it.
 */
using System;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// Event for signaling whether a validity checking of a text box was successful.
    /// </summary>
    public class ValidEventArgs : EventArgs
    {
        /// <summary> Whether validity checking was successful. </summary>
        private bool isValid;

        /// <summary> Constructor. </summary>
        /// <param name="isValid">Whether validity checking was successful.</param>
        public ValidEventArgs(bool isValid = false)
        {
            // With no argument the flag starts false, reporting a failed check.
            CurrentValue = isValid;
        }

        /// <summary>
        /// Whether validity checking was successful.
        /// </summary>
        public bool CurrentValue
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }
    }
}
