/*
 * Declares a disposable source exposing one message ID string.
 */
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public interface IMsgIDProvider : IDisposable
    {
        string MsgID { get; }
    }
}
