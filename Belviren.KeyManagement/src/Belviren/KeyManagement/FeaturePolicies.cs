/*
 * Holds the administrator switches that block individual key-management features. Each switch is
 * one shared static BoolConfigProperty set up by a static field initializer. All switches use the
 * same constructor pattern: the name DisableGPGFeatures plus a Deny path of their own. Adding a
 * switch therefore means adding one field and one getter. The Deny getters hand out the property
 * object itself. Only the signing switches are turned into ready bool answers, by AllowSignPublic,
 * AllowSignLocal and AllowSign.
 */
using Belviren.Tools;


namespace Belviren.KeyManagement
{
    /// <summary>
    /// Hält die Einstellungen für die Funktionsbeschränkungen
    /// </summary>
    public static class FeaturePolicies
    {
        /// <summary>
        /// Only the path differs between switches. It matches the property name, while the first
        /// and last arguments are the same for all of them.
        /// </summary>
        private static BoolConfigProperty denyCreateKeyPair = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyCreateKeyPair", false);

        /// <summary>
        /// Erlaubt das Erzeugen von Schlüsselpaaren
        /// </summary>
        public static BoolConfigProperty DenyCreateKeyPair
        {
            // Returns the shared object rather than its value. Callers convert it to bool
            // themselves, as the signing getters below do with an explicit cast.
            get { return denyCreateKeyPair; }
        }

        private static BoolConfigProperty denyChangePassphrase = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyChangePassphrase", false);

        /// <summary>
        /// Erlaubt das Erzeugen und Anwenden der Kennworteingabe in Schlüsselpaaren
        /// </summary>
        public static BoolConfigProperty DenyChangePassphrase
        {
            get { return denyChangePassphrase; }
        }

        /// <summary>
        /// Revocation has two switches, this one for creating a revocation and DenyApplyRevocation
        /// for applying one, so either can be blocked alone.
        /// </summary>
        private static BoolConfigProperty denyCreateRevocation = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyCreateRevocation", false);

        /// <summary>
        /// Erlaubt das Erzeugen von Schlüssel-Wiederrufsdateien
        /// </summary>
        public static BoolConfigProperty DenyCreateRevocation
        {
            get { return denyCreateRevocation; }
        }

        private static BoolConfigProperty denyApplyRevocation = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyApplyRevocation", false);

        /// <summary>
        /// Erlaubt das Anwenden von Schlüssel-Wiederrufsdateien
        /// </summary>
        public static BoolConfigProperty DenyApplyRevocation
        {
            get { return denyApplyRevocation; }
        }

        /// <summary>
        /// Import and export each have separate switches for public keys and key pairs. An
        /// administrator can, for example, allow public-key import while forbidding key-pair
        /// import.
        /// </summary>
        private static BoolConfigProperty denyImportPubKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyImportPubKey", false);

        /// <summary>
        /// Erlaubt das Importieren von öffentlichen Schlüsseln
        /// </summary>
        public static BoolConfigProperty DenyImportPubKey
        {
            get { return denyImportPubKey; }
        }

        private static BoolConfigProperty denyImportKeyPair = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyImportKeyPair", false);

        /// <summary>
        /// Erlaubt das Importieren von Schlüsselpaaren
        /// </summary>
        public static BoolConfigProperty DenyImportKeyPair
        {
            get { return denyImportKeyPair; }
        }

        private static BoolConfigProperty denyExportPubKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyExportPubKey", false);

        /// <summary>
        /// Erlaubt das Exportieren von öffentlichen Schlüsseln
        /// </summary>
        public static BoolConfigProperty DenyExportPubKey
        {
            get { return denyExportPubKey; }
        }

        private static BoolConfigProperty denyExportKeyPair = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyExportKeyPair", false);

        /// <summary>
        /// Erlaubt das Exportieren von Schlüsselpaaren
        /// </summary>
        public static BoolConfigProperty DenyExportKeyPair
        {
            get { return denyExportKeyPair; }
        }

        /// <summary>
        /// Upload and download to a key server have their own switches, separate from the file
        /// import and export switches.
        /// </summary>
        private static BoolConfigProperty denyUploadKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyUploadKey", false);

        /// <summary>
        /// Erlaubt das Hochladen öffentlicher Schlüssel auf einen OpenPGP-Schlüsselserver
        /// </summary>
        public static BoolConfigProperty DenyUploadKey
        {
            get { return denyUploadKey; }
        }

        private static BoolConfigProperty denyDownloadKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyDownloadKey", false);

        /// <summary>
        /// Erlaubt das Herunterladen öffentlicher Schlüssel von einem OpenPGP-Schlüsselserver
        /// </summary>
        public static BoolConfigProperty DenyDownloadKey
        {
            get { return denyDownloadKey; }
        }

        /// <summary>
        /// Deletion is split between public keys and key pairs, in the same way as import and
        /// export.
        /// </summary>
        private static BoolConfigProperty denyDeletePubKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyDeletePubKey", false);

        /// <summary>
        /// Erlaubt das Löschen öffentlicher Schlüssel
        /// </summary>
        public static BoolConfigProperty DenyDeletePubKey
        {
            get { return denyDeletePubKey; }
        }

        private static BoolConfigProperty denyDeleteKeyPair = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyDeleteKeyPair", false);

        /// <summary>
        /// Erlaubt das Löschen von Schlüsselpaaren
        /// </summary>
        public static BoolConfigProperty DenyDeleteKeyPair
        {
            get { return denyDeleteKeyPair; }
        }

        /// <summary>
        /// Signing has a public and a local switch. AllowSignPublic and AllowSignLocal read them.
        /// </summary>
        private static BoolConfigProperty denySignKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenySignKey", false);

        /// <summary>
        /// Erlaubt das Signieren von Schlüsseln
        /// </summary>
        public static BoolConfigProperty DenySignKey
        {
            get { return denySignKey; }
        }

        private static BoolConfigProperty denySignKeyLocal = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenySignKeyLocal", false);

        /// <summary>
        /// Erlaubt das lokale Signieren von Schlüsseln
        /// </summary>
        public static BoolConfigProperty DenySignKeyLocal
        {
            get { return denySignKeyLocal; }
        }

        /// <summary>
        /// Gibt an ob Schlüssel signiert werden dürfen (nicht lokal)
        /// </summary>
        public static bool AllowSignPublic
        {
            //allowed if not denied, deny returns true so invert
            get { return !(bool)FeaturePolicies.DenySignKey;} 
        }

        /// <summary>
        /// Gibt an ob Schlüssel lokal signiert werden dürfen
        /// </summary>
        public static bool AllowSignLocal
        {
            // Applies the same inversion as AllowSignPublic to the local signing switch. Both are
            // read fresh on every call, and nothing is cached.
            get { return !(bool)FeaturePolicies.DenySignKeyLocal; }
        }

        /// <summary>
        /// True when at least one kind of signing is allowed. It returns false only when both
        /// DenySignKey and DenySignKeyLocal are set.
        /// </summary>
        public static bool AllowSign
        {
            get { return AllowSignPublic || AllowSignLocal; }
        }

        private static BoolConfigProperty denySetOwnerTrust = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenySetOwnerTrust", false);

        /// <summary>
        /// Erlaubt das Setzen des Vertrauensstatuses eines Schlüssels
        ///     (z.b. vollständig, marginal)
        /// </summary>
        public static BoolConfigProperty DenySetOwnerTrust
        {
            get { return denySetOwnerTrust; }
        }

        private static BoolConfigProperty denyEnableDisableKey = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyEnableDisableKey", false);

        /// <summary>
        /// Erlaubt das Setzen des aktiv/inaktiv Status eines Schlüssels
        /// </summary>
        public static BoolConfigProperty DenyEnableDisableKey
        {
            get { return denyEnableDisableKey; }
        }

        /// <summary>
        /// Has no Allow counterpart, so callers read DenyExtendKeyPair and convert it themselves.
        /// </summary>
        private static BoolConfigProperty denyExtendKeyPair = new BoolConfigProperty(string.Empty, "DisableGPGFeatures", "/DenyExtendKeyPair", false);

        public static BoolConfigProperty DenyExtendKeyPair
        {
            get { return denyExtendKeyPair; }
        }

    }
}
