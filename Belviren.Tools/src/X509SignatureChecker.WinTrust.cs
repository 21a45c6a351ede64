/*
 * The WINTRUST_DATA field values X509SignatureChecker passes to WinVerifyTrust (wintrust.h).
 */
using System;

namespace Belviren.Tools
{
    public partial class X509SignatureChecker
    {
        /// <summary>
        /// Values are unsigned to match the native fields they fill; each enum here is one
        /// WINTRUST_DATA field, and only ProviderFlags combines its values.
        /// </summary>
        internal enum UIActions : uint
        {
            AllUI = 1,
            NoUI = 2,
            NoBad = 3,
            NoGood = 4,
            /// <summary>
            /// An alias, not a fifth choice: SilentMode and NoUI are the same number, 2, so code
            /// reading the value back cannot tell them apart.
            /// </summary>
            SilentMode = NoUI,
        }

        internal enum RevocationCheckFlags : uint
        {
            None = 0,
            WholeChain = 1,
        }

        /// <summary>
        /// Numbering starts at 1, so default(UnionChoice), 0, names no union member.
        /// </summary>
        internal enum UnionChoice : uint
        {
            File = 1,
            Catalog = 2,
            Blob = 3,
            Signer = 4,
            Certificate = 5,
        }

        internal enum StateActions : uint
        {
            Ignore = 0,
            Verify = 1,
            Close = 2,
        }

        /// <summary>
        /// Each member is its own bit, so flags combine with |; for example
        /// RevocationCheckChainExcludeRoot | SaferFlag gives 0x180.
        /// </summary>
        [Flags]
        internal enum ProviderFlags : uint
        {
            UseIE4TrustFlag = 0x1,
            NoIE4ChainFlag = 0x2,
            NoPolicyUsageFlag = 0x4,
            RevocationCheckNone = 0x10,
            RevocationCheckEndCert = 0x20,
            RevocationCheckChain = 0x40,
            RevocationCheckChainExcludeRoot = 0x80,
            SaferFlag = 0x100,
            HashOnly = 0x200,
        }

        internal enum UIContext : uint
        {
            Execute = 0,
            Install = 1,
        }
    }
}
