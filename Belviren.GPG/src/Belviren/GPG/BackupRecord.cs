using Belviren.Tools;

namespace Belviren.GPG
{
    /// <summary>
    /// A setting that records the data involved in the last reported backup or gpg error (as text).
    /// </summary>
    public class BackupRecord : StringConfigProperty
    {
        public BackupRecord(string keyPath, string keyPathPolicy, string propertyName, string defaultValue = null)
            : base(keyPath, keyPathPolicy, propertyName, defaultValue)
        {
        }
    }
}
