using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class BodyInsertProcessor
    {
        private IMailItemLayer _miLayer;
    }

    internal partial class CryptoVerifyProcessor
    {
        /// <summary>
        /// Own layer over the sent item, disposed with the processor.
        /// </summary>
        private MailItemLayer _miLayer;
    }
}

namespace Belviren.OLCryptoEngine
{
    public partial class OutgoingMailProcessor
    {
        private readonly IMailItemLayer _miLayer;
    }
}
