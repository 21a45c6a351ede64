/*
 * Records as one boolean whether an entry was edited, for passing to event handlers. The
 * constructor stores the flag through IsEdited, which reads and writes the private field with no
 * other logic.
 */
using System;

namespace Belviren.KeyManagement
{

    /// <summary>
    /// Event for signaling whether an entry was edited.
    /// </summary>
    public class WasEditedEventArgs : EventArgs
    {
        /// <summary> Whether the current entry was edited. </summary>
        private bool wasEdited;

        /// <summary> Constructor. </summary>
        /// <param name="wasEdited"> Whether the current entry was edited. </param>
        public WasEditedEventArgs(bool wasEdited = false)
        {
            // An omitted argument leaves the flag false, meaning not edited.
            IsEdited = wasEdited;
        }

        /// <summary>
        /// Gets or sets whether the entry was edited.
        /// </summary>
        public bool IsEdited
        {
            get
            {
                return wasEdited;
            }
            set
            {
                wasEdited = value;
            }
        }
    }
}
