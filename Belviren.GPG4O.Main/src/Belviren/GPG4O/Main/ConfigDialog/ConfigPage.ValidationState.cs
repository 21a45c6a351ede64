/*
 * States a configuration page reports. None, Valid, Warning and Error are the indices of the state
 * images and highlight colours in ConfigPage; All lies below every page state and is where the
 * options dialog starts when it looks for the highest one; GpgOnly marks a page that only needs
 * GnuPG.
 */
namespace Belviren.GPG4O.Main.ConfigDialog;

public partial class ConfigPage
{
    internal enum ValidationState
    {
        All = -1,
        None = 0,
        Valid = 1,
        Warning = 2,
        Error = 3,
        GpgOnly = 4
    }
}
