/*
 * Texts of the passphrase dialogs. The resource texts are not in the
 * first commit: each member returns its own name.
 */
namespace Belviren.KeyManagement
{
    internal static class UiStrings
    {
        internal static string ChangePass_NullPassError => nameof(ChangePass_NullPassError);

        internal static string ChangePassDialogInvalidGpg14 => nameof(ChangePassDialogInvalidGpg14);

        internal static string ChangePassDialogNoMatch => nameof(ChangePassDialogNoMatch);

        internal static string ChangePassDialogSuccess => nameof(ChangePassDialogSuccess);

        internal static string ChangePassOldIncorrect => nameof(ChangePassOldIncorrect);

        internal static string ErrorTitle => nameof(ErrorTitle);

        internal static string NewPassTitle => nameof(NewPassTitle);

        internal static string ExpirationTimeErrTitle => nameof(ExpirationTimeErrTitle);

        internal static string ExpirationTimeInvalidInteger => nameof(ExpirationTimeInvalidInteger);
    }
}
