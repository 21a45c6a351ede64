/*
 * The add-in's resource manager for the ribbon's texts; the resource file is missing, so each text
 * is its own key (see AppResources).
 */
using System.Resources;

namespace Belviren.GPG4O.Main
{
    internal static class Resources
    {
        internal static ResourceManager GppAddInResManager => AppResources.ResourceManager;
    }
}
