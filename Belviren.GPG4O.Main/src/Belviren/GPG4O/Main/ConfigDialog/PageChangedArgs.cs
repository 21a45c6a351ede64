/*
 * Sent by a configuration page when its validity changes.
 */
using System;

namespace Belviren.GPG4O.Main.ConfigDialog;

public class PageChangedArgs : EventArgs
{
    public PageChangedArgs(bool isValid)
    {
        IsValid = isValid;
    }

    public bool IsValid { get; }
}
