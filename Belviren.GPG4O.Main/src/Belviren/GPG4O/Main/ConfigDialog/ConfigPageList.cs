/*
 * The wizard's pages in the order they are shown.
 */
using System.Collections.Generic;

namespace Belviren.GPG4O.Main.ConfigDialog;

internal sealed class ConfigPageList : List<ConfigPage>
{
}
