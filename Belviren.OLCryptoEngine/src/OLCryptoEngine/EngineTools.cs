namespace Belviren.OLCryptoEngine.EngineTools
{
    internal static class CryptoTools
    {
        /// <summary>
        /// File name ending of a licence file sent as attachment.
        /// </summary>
        public const string KeyFileSuffix = ".lic";
    }
}

namespace Belviren.OLCryptoEngine.EventLogic
{
    internal static class EventHelpers
    {
        /// <summary>
        /// Key of the delay timer kept in a property-changed wrapper's data.
        /// </summary>
        public const string DelayTimer = "DelayTimer";
    }
}

