using System;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Implements a basic GnuPGWrapper exception class
    /// </summary>
    public class GnuPGException : Exception
    {
        /// <summary>
        /// The exception base class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a command exception with name of the command 
    /// </summary>
    public class GnuPGCommandException : GnuPGException
    {
        /// <summary>
        /// The command exception specialized exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGCommandException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a GnuPG default key exception
    /// </summary>
    public class GnuPGDefaultKeyException : GnuPGException
    {
        /// <summary>
        /// The default key exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGDefaultKeyException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a GnuPG passphrase exception
    /// </summary>
    public class GnuPGPassphraseException : GnuPGException
    {
        /// <summary>
        /// The passphrase exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGPassphraseException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a GnuPG wrong passphrase exception 
    /// </summary>
    public class GnuPGWrongPassphraseException : GnuPGPassphraseException
    {
        /// <summary>
        /// The "wrong passphrase exception" exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGWrongPassphraseException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a GnuPG missing passphrase exception exception 
    /// </summary>
    public class GnuPGMissingPassphraseException : GnuPGPassphraseException
    {
        /// <summary>
        /// The "missing passphrase exception" exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGMissingPassphraseException(string message)
            : base(message) { }
    }
    /// <summary>
    /// Implements a GnuPG no secret key passphrase exception 
    /// </summary>
    public class GnuPGNoSecKeyPassphraseException : GnuPGPassphraseException
    {
        /// <summary>
        /// The "no sec key passphrase exception" exception class of the <see cref="Belviren.GPGWrapper"/> library
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGNoSecKeyPassphraseException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Implements a GnuPG agent exception
    /// </summary>
    public class GnuPGAgentException : GnuPGException
    {
        /// <summary>
        /// The agent exception class instance
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGAgentException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Raised on encrypt and or decrypt, time exceeded
    /// </summary>
    public class GnuPGBlockingException : GnuPGException
    {
        /// <summary>
        /// The blocking exception class instance
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public GnuPGBlockingException(string message)
            : base(message) { }
    }

}
