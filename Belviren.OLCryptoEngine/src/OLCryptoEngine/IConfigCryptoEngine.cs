/*
 * Crypto engine configuration: display text for a crypto processor error, plus two boolean
 * configuration properties.
 */
namespace Belviren.OLCryptoEngine
{
    using Belviren.OLCryptoEngine.ItemProcessor;
    using Belviren.Tools;

    public interface IConfigCryptoEngine
    {
        string GetCryptoErrorString(ECryptoProcessorError cryptoError);

        BoolConfigProperty ExSignatureCheck { get; }

        BoolConfigProperty SupportGpgOl { get; }
    }
}
