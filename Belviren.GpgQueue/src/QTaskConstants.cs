namespace Belviren.GpgQueue
{
    /// <summary>
    /// Language settings the queue hands to gpg: the default (follow the system) is passed on as English.
    /// </summary>
    internal static class LanguageTypes
    {
        internal const string Default = "system";
        internal const string English = "en-US";
    }

    internal static class CoreStaticConstants
    {
        /// <summary>
        /// Armor header naming the charset of the armored text; the charset name follows.
        /// </summary>
        internal const string AppMixedContentTypeDescription = "Charset: ";
    }
}
