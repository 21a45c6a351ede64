namespace Belviren.GPG.Local
{
    /// <summary>
    /// Looks up the library's localized messages; no message table exists, so each key is returned as its text.
    /// </summary>
    public sealed class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        public string GetString(string key)
        {
            return key;
        }
    }
}
