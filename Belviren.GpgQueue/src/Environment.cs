/*
 * Hosts the queue library for its host framework. The init handler stores the GnuPG configuration
 * passed as the first argument. The language handler passes each language change on to the GPG
 * wrapper, both as the gpg language and as the resource culture. GetConfig returns whatever
 * SetConfig last stored, which is null before init has run.
 */
using System;
using Belviren.Tools;
using Belviren.GPG;
using Belviren.GPGWrapper;

namespace Belviren.GpgQueue
{
	public static class Environment
	{
		private static IConfigGnuPG config;

        public static LibraryHost Library = new LibraryHost("Belviren.GpgQueue")
        
        {
            InitHandler = (object[] args) =>
            {
                Tools.LibraryHost.CheckArg(1, args);

                // The as cast stores null when the first argument is not an IConfigGnuPG.
                Belviren.GpgQueue.Environment.SetConfig(args[0] as Belviren.GPG.IConfigGnuPG);
            },
            LanguageChangedHandler = (s, e) =>
            {
                GnuPGWrapper.GpgLanguage = e.Language;

                Belviren.GPGWrapper.LibrarySwitches.SetLibCulture(e.CultureInfo);
            }
        };

        internal static void SetConfig(IConfigGnuPG config)
		{
			Belviren.GpgQueue.Environment.config = config;
		}

		internal static IConfigGnuPG GetConfig()

        {
			return Environment.config;
		}

	}
}
