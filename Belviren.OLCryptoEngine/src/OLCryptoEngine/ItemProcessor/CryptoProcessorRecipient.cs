/*
 * Lazily builds a GupRecipient for the recipient layer given to the constructor and caches it. The
 * wrapper is created on the first call to GetGupRecipient that finds a non-empty EntryID on that
 * layer.
 */
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLCryptoEngine.SendOptionsProcessing;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
    }

    public class CryptoProcessorRecipient : IItemProcessor, ICryptoProcessorRecipient
    {
        private IRecipientLayer _receipentLayer;
        private GupRecipient _gupRecipient;

        public CryptoProcessorRecipient(IRecipientLayer recipientLayer)
        {
            _receipentLayer = recipientLayer;
        }
    
        public void Dispose()
        {            
        }

        public GupRecipient GetGupRecipient()
        {
            // While EntryID is null or empty this returns null and retries on later calls. Once a
            // wrapper exists, the same instance is returned every time.
            if ((_gupRecipient == null) && (!string.IsNullOrEmpty(_receipentLayer.EntryID)))
            {
                _gupRecipient = new GupRecipient(_receipentLayer);
            }

            return _gupRecipient;
        }
    }    
}
