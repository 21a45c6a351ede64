/*
 * Handles send options: overwrites them persistently, seeds them from parent settings, calculates
 * the options actually used, and reacts when a mail item's send data changes.
 */
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public interface ISendOptionsProcessor
    {
        void OverwriteSendOptionsPersistent(SendOptions so);

        void SendOptionsInitParentSettings(SendOptions so);
        SendOptions CalculateActualSendOptions();

        void OnSendDataChanged(IMailItemLayer mi);
    }
}
