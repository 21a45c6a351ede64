/*
 * Reads and changes Outlook S/MIME settings stored as binary registry values.
 * ValidSMimeSettingsExist loads the general value, checks its length, and walks its type/size
 * records to pick out the signing and encryption certificate ids. It then asks the X509 wrapper to
 * find and validate each id. DefaultSettingsEncryptSignDisabled reads the low four bits of the
 * first byte of the default value, and DisableDefaultEncryptSign clears them and writes the value
 * back. The registry key, certificate wrapper and Outlook information are injected, and the
 * parameterless constructor supplies the concrete defaults.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    public class OutlookSMimeSecuritySettings : IDisposable
    {
        #region Private variables

        private readonly IRegistryKeyWrapper settingsRegistryKey;
        private readonly IX509Wrapper x509Certificate;
        private readonly IOutlookInformation outlookInformation;
        public static readonly string GeneralSecuritySettingsValueName = "0082";
        public static readonly string DefaultSecuritySettingsValueName = "0084";
        #endregion Private variables

        #region Construction & Destruction

        /// <summary>
        /// constructor
        /// </summary>
        public OutlookSMimeSecuritySettings()
            : this(new OutlookSecuritySettingsRegistryKey(), new X509Wrapper(), OutlookInformation.Instance)
        { }

        /// <summary>
        /// The certificate wrapper is owned from here on: Dispose disposes it, even when the caller
        /// passed it in.
        /// </summary>
        public OutlookSMimeSecuritySettings(IRegistryKeyWrapper registryKeySecuritySettings, IX509Wrapper x509Certificate, IOutlookInformation outlookInformation)
        {
            settingsRegistryKey = registryKeySecuritySettings;
            this.x509Certificate = x509Certificate;
            this.outlookInformation = outlookInformation;
        }

        #endregion Construction & Destruction

        #region Public Members

        /// checks whether a valid signing or encryption certificate is specified
        public bool ValidSMimeSettingsExist
        {
            get
            {
                try
                {
                    // Only OutlookSettingsException is turned into false; exceptions of any other
                    // type raised while parsing reach the caller.
                    var securitySettings = RetrieveRawSecuritySettingsFromRegistry();
                    AssertValidBinary(securitySettings);
                    ExtractSmimeSettingsIDsFromRawBinary(securitySettings, out var signingCertId, out var encryptCertId);
                    // Both ids must validate; if a record type never appeared, its empty id is
                    // passed to the wrapper as is.
                    var encryptCert = ValidCertificateIdIsset(encryptCertId);
                    var signCert = ValidCertificateIdIsset(signingCertId);
                    return encryptCert && signCert;
                }
                catch (OutlookSettingsException ose)
                {
                    GupLogger.LogString("ValidSMimeSettingsExist: Not sure, if outlook SMime settings are ok! Details: "+ose.Message, GupLogger.EGupLogType.LogInfo, false, false);
                    return false;
                }
            }
        }

        /// <summary>
        /// checks whether the newmessage default encryption / signing mode is disabled
        /// </summary>
        public bool DefaultSettingsEncryptSignDisabled
        {
            get
            {
                try
                {
                    var defSecuritySettingsValue = RetrieveRawDefaultSettingsFromRegistry();
                    // A low nibble of zero counts as disabled: a first byte of 0x10 gives true,
                    // 0x13 gives false.
                    return (defSecuritySettingsValue[0] & 0x0f) == 0;
                }
                catch (OutlookSettingsException ose)
                {
                    GupLogger.LogException(ose, true, false);
                    return false;
                }
            }
        }

        /// <summary>
        /// Unlike the two properties, this lets OutlookSettingsException reach the caller when the
        /// value is missing.
        /// </summary>
        public void DisableDefaultEncryptSign()
        {
            // The first byte is then reduced by its value modulo 16, which clears its low nibble:
            // 0x13 (19) becomes 0x10 (16). The whole array is written back under the same value
            // name.
            var defSecuritySettings = RetrieveRawDefaultSettingsFromRegistry();
            // set last digit to 0
            defSecuritySettings[0] = Convert.ToByte(defSecuritySettings[0] - (defSecuritySettings[0] % 16));
            settingsRegistryKey.SetValue(DefaultSecuritySettingsValueName, defSecuritySettings);
        }

        #endregion Public Members

        #region Private Members

        private bool ValidCertificateIdIsset(byte[] certId)
        {
            // Validate takes no argument, so it depends on the lookup just made on the same
            // wrapper; the search covers only the current user's stores.
            x509Certificate.FindCertificate(certId, StoreLocation.CurrentUser);
            return x509Certificate.Validate() == X509ValidationResult.Valid;
        }

        private byte[] RetrieveRawDefaultSettingsFromRegistry()
        {
            var defSecuritySettingsValue = settingsRegistryKey.GetValue(DefaultSecuritySettingsValueName) as byte[];
            if (defSecuritySettingsValue == null)
            {
                throw new OutlookSettingsException("SecuritySetting values could not be retrieved. Please retry configuring your security settings.");
            }
            return defSecuritySettingsValue;
        }

        private byte[] RetrieveRawSecuritySettingsFromRegistry()
        {
            var securitySettings = settingsRegistryKey.GetValue(GeneralSecuritySettingsValueName) as byte[];
            if (securitySettings == null)
            {
                throw new OutlookSettingsException("Security settings could not be retrieved.\n Make sure you have set up your SMIME certificates in your Outlook before installing the tools. Do not add them in between, because the security settings stored in the Outlook registries will be recalculated.");
            }
            return securitySettings;
        }

        private static void AssertValidBinary(byte[] securitySettings)
        {
            // Values of 20 bytes or fewer are rejected before the header is read for the offset of
            // the first record.
            if (securitySettings.Length <= 20)
            {
                throw new OutlookSettingsException("Unexpected form of saved security settings value.");
            }
        }

        private void ExtractSmimeSettingsIDsFromRawBinary(byte[] securitySettings, out byte[] signingCertId, out byte[] encryptCertId)
        {
            // Both ids start as empty arrays, so a record type that never appears still yields a
            // non-null id.
            signingCertId = new byte[0];
            encryptCertId = new byte[0];
            // The loop body runs at least once, and it stops once four bytes or fewer remain after
            // i.
            var i = GetStartOffsetOfCertIds(securitySettings);
            do
            {
                ushort itemType = BitConverter.ToUInt16(securitySettings, i);
                ushort itemSize = BitConverter.ToUInt16(securitySettings, i + 2);
                // Each record's size counts its own four-byte header, so a size of zero would
                // never advance i.
                if (itemSize <= 0)
                {
                    throw new OutlookSettingsException("Provided itemSize is 0! Aborting since this could result in endless looping.");
                }

                switch (itemType)
                {
                    // signing cert, itemValue=checksum of thumbprint
                    case 0x09:
                        // Example: a record at i = 100 with size 24 yields the 20 bytes at offsets
                        // 104 to 123, and the next record starts at 124.
                        signingCertId = securitySettings.Skip(i + 4).Take(itemSize - 4).ToArray();
                        break;
                    // encrypt cert, itemValue=checksum of thumbprint
                    case 0x22:
                        encryptCertId = securitySettings.Skip(i + 4).Take(itemSize - 4).ToArray();
                        break;
                }
                i += itemSize;
            } while (i + 4 < securitySettings.Length);
        }

        private int GetStartOffsetOfCertIds(byte[] securitySettings)
        {
            // The offset of the first record is read from the header: an unsigned 64-bit value at
            // byte 12 for a 64-bit process, or a 32-bit value at byte 8 for a 32-bit one, cast to
            // int.
            switch (this.outlookInformation.Bitness)
            {
                case "OS64":
                    {
                        return (int)BitConverter.ToUInt64(securitySettings, 12);
                    }
                case "OS32":
                    {
                        return (int)BitConverter.ToUInt32(securitySettings, 8);
                    }
            }
            throw new OutlookSettingsException("Unknown architecture!" + this.outlookInformation.Bitness);
        }

        #endregion Private Members


        /// <summary>
        /// Only the certificate wrapper is released; the registry key wrapper is left as it is.
        /// </summary>
        public void Dispose()
        {
            this.x509Certificate?.Dispose();
        }
    }
}
