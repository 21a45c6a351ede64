/*
 * The options dialog's external tools page. The dialog lists it by its title and calls Save when the user
 * confirms and Cancel when the user cancels; the page holds no setting of its own, so neither changes anything.
 */
namespace Belviren.GPG4O.Main.ConfigDialog;

internal sealed class ExternalToolsPage : ConfigPage
{
    internal ExternalToolsPage()
    {
        Title = AppResources.axb();
        SetValid(true);
    }

    internal void Save()
    {
    }

    internal void Cancel()
    {
    }
}
