/*
 * Pages of the options dialog that hold no setting of their own: the external tools, security and
 * advanced pages. The dialog lists each by its title and calls Save when the user confirms (and the
 * external tools page's Cancel when the user cancels); with nothing to store, these change nothing.
 */
namespace Belviren.GPG4O.Main.ConfigDialog;

internal abstract class PageWithoutSettings : ConfigPage
{
    protected PageWithoutSettings(string title)
    {
        Title = title;
        SetValid(true);
    }

    internal void Save()
    {
    }
}

internal sealed class ExternalToolsPage : PageWithoutSettings
{
    internal ExternalToolsPage() : base(AppResources.axb())
    {
    }

    internal void Cancel()
    {
    }
}

internal sealed class SecurityPage : PageWithoutSettings
{
    internal SecurityPage() : base(AppResources.axk())
    {
    }
}

/// <summary>
/// AutoOpenPgpCreated is raised when the page has set up OpenPGP by itself, which closes the
/// dialog; this page sets up nothing.
/// </summary>
internal sealed class AdvancedPage : PageWithoutSettings
{
    private event System.EventHandler autoOpenPgpCreated;

    internal AdvancedPage() : base(AppResources.axd())
    {
    }

    internal void AddAutoOpenPgpCreatedHandler(System.EventHandler handler)
    {
        autoOpenPgpCreated += handler;
    }
}
