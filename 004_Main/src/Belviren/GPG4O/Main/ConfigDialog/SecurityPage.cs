/*
 * The options dialog's security page. The dialog lists it by its title and calls Save when the user
 * confirms; the page holds no setting of its own, so Save changes nothing.
 */
namespace Belviren.GPG4O.Main.ConfigDialog;

internal sealed class SecurityPage : ConfigPage
{
    internal SecurityPage()
    {
        Title = AppResources.axk();
        SetValid(true);
    }

    internal void Save()
    {
    }
}
