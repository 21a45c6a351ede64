/*
 * The options dialog's advanced page. The dialog lists it by its title and calls Save when the user
 * confirms; the page holds no setting of its own, so Save changes nothing.
 * AutoOpenPgpCreated is raised when the page has created an OpenPGP setup by itself, which closes
 * the dialog; this page creates none.
 */
namespace Belviren.GPG4O.Main.ConfigDialog;

internal sealed class AdvancedPage : ConfigPage
{
    private event System.EventHandler autoOpenPgpCreated;

    internal AdvancedPage()
    {
        Title = AppResources.axd();
        SetValid(true);
    }

    internal void Save()
    {
    }

    internal void AddAutoOpenPgpCreatedHandler(System.EventHandler handler)
    {
        autoOpenPgpCreated += handler;
    }
}
