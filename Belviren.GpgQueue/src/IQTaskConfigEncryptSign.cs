/*
 * Options for an encrypt-or-sign task: recipients, originator, passphrase, trust and key lookup
 * flags, MDC use and a real file name.
 */
using System.Collections.Generic;

namespace Belviren.GpgQueue
{
    public interface IQTaskConfigEncryptSign
    {
        bool EncryptWithMdc { get; set; }

        bool NoAutoKeyLocate { get; set; }

        List<string> Recipients { get; set; }

        bool AlwaysTrust { get; set; }

        string RealFilename { get; set; }

        bool NoAutoKeyRetrieve { get; set; }

        string Originator { get; set; }

        string Passphrase { get; set; }
    }
}
