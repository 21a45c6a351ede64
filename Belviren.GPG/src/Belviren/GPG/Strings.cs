/*
 * Supplies fixed texts for backup reports and key server errors as compile-time constants, which
 * the compiler copies into each place that uses them.
 */
namespace Belviren.GPG
{
    /// <summary>
    /// Texts of the backup and key server parts; a message is its own name (no text table exists),
    /// separators are the characters they name.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Literal punctuation, unlike the names below. Comma carries its trailing space, so
        /// joining "a" and "b" with it gives "a, b".
        /// </summary>
        internal const string Comma = ", ";
        internal const string BackupInfoSecretKeySeparator = " (";
        internal const string BackupInfoSecretKeysSuffix = ")";
        /// <summary>
        /// From here on, nameof makes each value equal the constant's own identifier, so renaming a
        /// constant also changes the text callers receive.
        /// </summary>
        internal const string StrGnuPG_Keys = nameof(StrGnuPG_Keys);
        internal const string BackupInfoGpgV = nameof(BackupInfoGpgV);
        internal const string StrUnknown = nameof(StrUnknown);
        internal const string BackupInfoPublicKeysHeader = nameof(BackupInfoPublicKeysHeader);
        internal const string BackupInfoPublicKeys = nameof(BackupInfoPublicKeys);
        internal const string BackupInfoSecretKeysHeader = nameof(BackupInfoSecretKeysHeader);
        internal const string BackupInfoSecretKeys = nameof(BackupInfoSecretKeys);
        internal const string LGnuPGAccessBlocked = nameof(LGnuPGAccessBlocked);
        internal const string LGnuPGAccessBlocking = nameof(LGnuPGAccessBlocking);
        internal const string LGnuPGBackupError_TO = nameof(LGnuPGBackupError_TO);
        internal const string LGnuPGAccessFreed = nameof(LGnuPGAccessFreed);
        internal const string LGnuPGBackupComplete = nameof(LGnuPGBackupComplete);
        internal const string StrNoDestPathSpecified = nameof(StrNoDestPathSpecified);
        internal const string StrNoSourcePathSpecified = nameof(StrNoSourcePathSpecified);
        internal const string StrNoTempPathSpecified = nameof(StrNoTempPathSpecified);
        internal const string StrNoFiles = nameof(StrNoFiles);
        internal const string KeyServerReadOnly = nameof(KeyServerReadOnly);
        internal const string KeyServerKeyUnavailable = nameof(KeyServerKeyUnavailable);
        /// <summary>
        /// KeyServerCollection passes this as the message of the ArgumentException it throws when a
        /// key and server pair to be removed is not present.
        /// </summary>
        internal const string KeyServerUnknown = nameof(KeyServerUnknown);
    }
}
