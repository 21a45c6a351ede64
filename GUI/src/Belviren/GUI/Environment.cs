/*
 * Library host of the GUI control library; the add-in hands it its culture settings.
 */
using Belviren.Tools;

namespace Belviren.GUI
{
    public static class Environment
    {
        public static LibraryHost Library = new LibraryHost("Belviren.GUI");
    }
}
