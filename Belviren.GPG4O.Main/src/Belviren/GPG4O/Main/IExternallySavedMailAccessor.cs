/*
 * Opens and deletes mails stored outside the mail store, each found by its file path.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Belviren.GPG4O.Main
{
	public interface IExternallySavedMailAccessor
	{
		IExternallySavedMailWrapper OpenMail(string path);

		void DeleteExternalMail(string path, bool throwException = false);
	}
}
