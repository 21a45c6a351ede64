/*
 * Sent by the GnuPG page while it downloads or installs GnuPG: IsBusy() is true while that work runs.
 */
using System;

namespace Belviren.GPG4O.Main.ConfigDialog;

public class KeyFileStateEventArgs : EventArgs
{
    private readonly bool busy;

    public KeyFileStateEventArgs(bool busy)
    {
        this.busy = busy;
    }

    public bool IsBusy()
    {
        return busy;
    }
}
