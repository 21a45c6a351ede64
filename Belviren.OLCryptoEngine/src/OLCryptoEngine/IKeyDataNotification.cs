/*
 * Raises KeyListChanged so listeners learn that the key list has changed.
 */
namespace Belviren.OLCryptoEngine
{
    using System;

    public interface IKeyDataNotification
    {
        event EventHandler KeyListChanged;
    }
}
