/*
 * Flags for why the configuration cannot be used; the powers of two let several reasons be
 * combined in one short value, and None means no problem was found.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Belviren.GPG4O.Main.Config;

namespace Belviren.GPG4O.Main.Config
{
	[Flags]
	public enum InvalidConfigReason : short
	{
		None = 0,
		MissingGnuPG = 1,
		HomeDirectoryNotFound = 2,
		HomeDirectoryNotAccessible = 4,
		InvalidAccountSettings = 8,
		DefaultKeyMissing = 16,
		DefaultKeyRevoked = 32,
		DefaultKeyExpired = 64,
		DefaultKeyDisabled = 128,
		MissingIconvDll = 256,
		DefaultKeyNotSet = 512,
		VersionUnknown = 1024,
		VersionUnusable = 2048,
		VersionObsolete = 4096,
		NoOutlookAccountActivated = 8192
	}
}
