using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
    /// <summary>
    /// Class for representing the data of a PGP File.
    /// </summary>
    public partial class PGPFile
    {
        /// <summary>
        /// The detected pgp data type.
        /// </summary>
        private EPgpType State;

        #region Constructors

        /// <summary>
        /// Default constructor. Automatically checks if the given file is a pgp key, signature or encrypted content file.
        /// </summary>
        /// <param name="file">The pgp file.</param>
        /// <param name="forceComplexParsing">True if simple parsing should be skipped otherwise false.</param>
        public PGPFile(FileInfo file, bool forceComplexParsing = false) : this(File.ReadAllBytes(file.FullName), forceComplexParsing) { }

        /// <summary>
        /// Default constructor. Automatically checks if the given content is a pgp key, signature or encrypted content file.
        /// </summary>
        /// <param name="text">The r content of the pgp file/armored message.</param>
        /// <param name="forceComplexParsing">True if simple parsing should be skipped otherwise false.</param>
        public PGPFile(string text, bool forceComplexParsing = false) : this(Encoding.ASCII.GetBytes(text), forceComplexParsing) { }

        /// <summary>
        /// Default constructor. Automatically checks if the given content is a pgp key, signature or encrypted content file.
        /// </summary>
        /// <param name="content">The r content of the pgp file/armored message.</param>
        /// <param name="forceComplexParsing">True if simple parsing should be skipped otherwise false.</param>
        public PGPFile(byte[] content, bool forceComplexParsing = false)
        {
            string resultString;
            string str = string.Empty;
            try
            {
                if (content == null || !content.Any())
                {
                    GupLogger.LogString("Detection skipped, is empty.", GupLogger.EGupLogType.Debug);
                    return;
                }

                if (UseInternalPacketParser)
                {
                    if ((content[0] & 0x80) != 0x80)
                    {
                        // Armored Data

                        var matches = new List<PGPWhitespaceFixer.PgpBlock>();
                        var parser = new PGPWhitespaceFixer.PgpParserComplicated();
                        str = resultString = Encoding.ASCII.GetString(content);

                        int foundOccurenceCount = System.Text.RegularExpressions.Regex.Matches(resultString, System.Text.RegularExpressions.Regex.Escape(PGPConstStrings.BeginHeader)).Count;
                        int foundOccurenceCount2 = System.Text.RegularExpressions.Regex.Matches(resultString, System.Text.RegularExpressions.Regex.Escape(PGPConstStrings.EndHeader)).Count;

                        if (foundOccurenceCount + foundOccurenceCount2 == 2 && !forceComplexParsing)
                        {
                            var pgpFile = new PGPWhitespaceFixer.PgpBlock();
                            parser.Parse(resultString, pgpFile);
                            ProccessPackets(pgpFile.ListPackets(), str);
                            ReformattedContent = pgpFile.ToString();
                        }
                        else
                        {
                            int iFrom = 0;
                            for (int i = 0; i < foundOccurenceCount; i++)
                            {
                                int iStart = resultString.IndexOf(PGPConstStrings.BeginHeader, iFrom);
                                int iHashStart = resultString.IndexOf(PGPConstStrings.EndHeader, iStart);
                                int iEnd = resultString.IndexOf(PGPConstStrings.EndArmortedBlock, iHashStart + 1) + 5;

                                if (resultString.IndexOf(PGPConstStrings.EndArmortedBlock) == iStart)
                                {
                                    iFrom = resultString.IndexOf(PGPConstStrings.BeginHeader, iStart + 5);
                                    continue;
                                }

                                var pgpFile = new PGPWhitespaceFixer.PgpBlock();

                                string partOfString = resultString.Substring(iStart, iEnd - iStart);

                                parser.Parse(partOfString, pgpFile);
                                matches.Add(pgpFile);
                                iFrom = iEnd;
                            }
                            foreach (var block in matches)
                            {
                                ProccessPackets(block.ListPackets(), str);
                                ReformattedContent += block.ToString();
                            }
                        }
                    }
                    else
                    {
                        // binary data
                        var parser = new PGPWhitespaceFixer.PgpPacketSeries(content);
                        ProccessPackets(parser, str);
                    }
                }
                else
                {
                    var data = GnuPG.ListPackets(content, true, true);

                    GupLogger.LogString("Gpg --list-packets result = " + SimplifyKeyId(data), GupLogger.EGupLogType.Debug);

                    if (data != string.Empty && (State & EPgpType.UnknownData) != EPgpType.UnknownData)
                    {
                        ProccessLine(str, data);
                    }
                }
            }
            catch (Exception e)
            {
                GupLogger.LogException(e);
            }
        }

        /// <summary>
        /// True if GnuPG data should be parsed by internal parser only. Default is false.
        /// </summary>
        public static bool UseInternalPacketParser { get; set; }

        /// <summary>
        /// True if PGP data is encrypted otherwise false.
        /// </summary>
        public bool IsEncrypted => (State & EPgpType.Encrypted) == EPgpType.Encrypted;

        /// <summary>
        /// True if PGP data is signed otherwise false.
        /// </summary>
        public bool IsSigned => (State & EPgpType.Signed) == EPgpType.Signed;

        /// <summary>
        /// True if PGP data is a key file containing at least one secret key otherwise false.
        /// </summary>
        public bool IsSecretKey => (State & EPgpType.SecretKeyFile) == EPgpType.SecretKeyFile;

        /// <summary>
        /// True if PGP data is a key file containing at least one public key otherwise false.
        /// </summary>
        public bool IsPublicKey => (State & EPgpType.PublicKeyFile) == EPgpType.PublicKeyFile;

        /// <summary>
        /// A value indicating whether the file is a keyfile or not.
        /// </summary>
        public bool IsKeyFile => IsSecretKey || IsPublicKey;

        /// <summary>
        /// True if PGP data is a signature file otherwise false.
        /// </summary>
        public bool IsSignatureFile => (State & EPgpType.SignatureFile) == EPgpType.SignatureFile && !IsKeyFile;

        /// <summary>
        /// True if PGP data is unknown (not encrypted, signed or a key file) otherwise false.
        /// </summary>
        public bool IsUnknown => !IsEncrypted && !IsSigned && !IsSecretKey && !IsPublicKey && !IsSignatureFile && !IsRevoCert;

        /// <summary>
        /// True if PGP data is a revocation certificate otherwise false.
        /// </summary>
        public bool IsRevoCert => (State & EPgpType.RevocationCertificate) == EPgpType.RevocationCertificate && !IsKeyFile;

        /// <summary>
        /// Returns the detected signature algorithm. Only works if file is signed.
        /// </summary>
        public SignatureAlgorithm HashAlgorithm { get; private set; } = SignatureAlgorithm.Unknown;

        /// <summary>
        /// Sets the detected signature algorithm.
        /// </summary>
        /// <param name="alog">The algo.</param>
        private void SetSignatureHashAlgo(SignatureAlgorithm alog) => HashAlgorithm = alog;

        /// <summary>
        /// Gets the detected integrity protection method.
        /// </summary>
        public EIntegrityProtectionType IntegrityProtectionMethod { get; private set; } = EIntegrityProtectionType.None;

        /// <summary>
        /// Sets the detected integrity protection method.
        /// </summary>
        /// <param name="methode">The methode.</param>
        private void SetIntegrityProtectionMethod(EIntegrityProtectionType methode) => IntegrityProtectionMethod = methode;

        /// <summary>
        /// Gets the detected concrete algorithm used for integrity protection.
        /// </summary>
        public EIntegrityProtectionAlgo IntegrityProtectionAlgo { get; private set; } = EIntegrityProtectionAlgo.Unknown;

        /// <summary>
        /// Sets the detected concrete algorithm used for integrity protection.
        /// </summary>
        /// <param name="methode">The methode.</param>
        private void SetIntegrityProtectionAlgo(EIntegrityProtectionAlgo methode) => IntegrityProtectionAlgo = methode;

        /// <summary>
        /// Reformatted content.
        /// </summary>
        public string ReformattedContent { get; private set; }

        /// <summary>
        /// Sets the reformatted content.
        /// </summary>
        /// <param name="content">The reformatted content.</param>
        private void SetReformattedContent(string content) => ReformattedContent = content;

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Reformats the output of --List-Packets to Gupackage short data.
        /// </summary>
        /// <param name="returnStr">The return string.</param>
        /// <returns>A simplified data string.</returns>
        private static string SimplifyKeyId(string returnStr)
        {
            returnStr = returnStr.Replace("# off=0 ", "").Trim();

            if (returnStr.Length > 100)
                returnStr = returnStr.Substring(0, 99).Trim();

            return returnStr;
        }

        /// <summary>
        /// Proccesses the line of gpg.exe --List-Packets.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="packet">The packet.</param>
        private void ProccessLine(string data, string packet)
        {
            if (packet.Contains("encrypted data packet"))
                State |= EPgpType.Encrypted;
            if (packet.Contains("public key packet"))
                State |= EPgpType.PublicKeyFile;
            if (packet.Contains("secret key packet"))
                State |= EPgpType.SecretKeyFile;
            if (packet.Contains("signature packet"))
                State |= packet.Contains("literal data packet") || packet.Contains("encrypted data packet") || packet.Contains("key packet") ? EPgpType.Signed : EPgpType.SignatureFile;
            if (packet.Contains("key revocation signature"))
                State |= EPgpType.Compressed;
            if (packet.Contains("-----BEGIN PGP SIGNED MESSAGE-----"))
            {
                if (GnuPG.CheckPGPStyleOfText(data, false, false, false).IsSigned)
                {
                    State |= EPgpType.Signed;
                }
            }
            if (packet.IndexOf("-----BEGIN PGP SIGNATURE-----") != -1 && (State & EPgpType.Signed) != EPgpType.Signed)
            {
                if (packet.Contains("revocation certificate"))
                    State |= EPgpType.RevocationCertificate;
                else
                    State |= EPgpType.SignatureFile;
            }
            if (packet.IndexOf("-----BEGIN PGP MESSAGE-----") > -1)
            {
                State |= EPgpType.Encrypted;
            }
            if (State == 0 && packet.Contains("user ID packet"))
            {
                if (GnuPG.CheckPGPStyleOfText(data, false, false, false).IsSigned)
                {
                    State |= EPgpType.Signed;
                }
            }
        }

        /// <summary>
        /// Proccesses the pgp packets and updates class fields.
        /// </summary>
        /// <param name="packets">The packets.</param>
        /// <param name="data">The data.</param>
        private void ProccessPackets(PGPWhitespaceFixer.PgpPacketSeries packets, string data)
        {
            if (packets.Error.IsNotOk())
            {
                GupLogger.LogString($"Error on lexical analyse : {packets.ToString()}", GupLogger.EGupLogType.Warning);
                State = EPgpType.UnknownData;
                return;
            }
            GupLogger.LogString($"Success lexical analysing : {packets.ToString()}", GupLogger.EGupLogType.Warning);
            Func<PGPWhitespaceFixer.PgpPacketData.EPacketType, bool> packetExists = (a) => packets.Packets.Any(i => i.PacketType == a);

            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_PUBLIC_KEY))
                State |= EPgpType.PublicKeyFile;
            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_SECRET_KEY))
                State |= EPgpType.SecretKeyFile;

            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_ONEPASS_SIG))
                State |= EPgpType.Signed;
            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_COMPRESSED))
                State |= EPgpType.Compressed;

            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_SIGNATURE) && (State & EPgpType.Signed) != EPgpType.Signed)
            {
                if (packets.Packets.Where(a => a.PacketType == PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_SIGNATURE).Any(a => a.IsKeyRevocation()))
                {
                    State |= EPgpType.RevocationCertificate;
                }
                else
                {
                    var encInfo = GnuPG.CheckPGPStyleOfText(data, true, false, false);
                    if (encInfo.SignatureType != GnuPG.PgpSignatureType.Inline)
                    {
                        // was not PGPMime/AttachmentsOnly - is a Signature File
                        State |= EPgpType.SignatureFile;
                    }
                    else
                    {
                        State |= EPgpType.Signed;
                    }
                }
                // Fetch Algo
                foreach (var item in packets.Packets.Where(a => a.PacketType == PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_SIGNATURE).Where(a => !a.IsKeyRevocation()))
                {
                    SetSignatureHashAlgo((SignatureAlgorithm)item.SignatureAlgorithm);
                    break;
                }
            }
            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_ENCRYPTED_MDC))
                SetIntegrityProtectionMethod(EIntegrityProtectionType.MDC);
            else
                SetIntegrityProtectionMethod(EIntegrityProtectionType.None);

            if (IntegrityProtectionMethod == EIntegrityProtectionType.MDC)
                SetIntegrityProtectionAlgo(EIntegrityProtectionAlgo.MDC_SHA1);
            else
                SetIntegrityProtectionAlgo(EIntegrityProtectionAlgo.Unknown);

            if (packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_ENCRYPTED) || packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_ENCRYPTED_MDC))
                State |= EPgpType.Encrypted;
            if (State == 0 && packetExists(PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_PLAINTEXT))
            {
                if (GnuPG.CheckPGPStyleOfText(data, false, false, false).IsSigned)
                {
                    State |= EPgpType.Signed;
                }
            }
        }

        #region Encryption Protection Properties

        /// <summary>
        /// Messsage Integrity Protection Type
        /// </summary>
        public enum EIntegrityProtectionType
        {
            /// <summary>
            /// Unknown integrity protection - Fallback, only combined with Unknown algo icon
            /// </summary>
            None = 0,

            /// <summary>
            /// old style cipher feedback mode MDC
            /// </summary>
            MDC = 1,

            /// <summary>
            /// Integrity Protected Data Packet
            /// </summary>
            AEAD = 2,
        }

        /// <summary>
        /// Integrity Protection Method
        /// </summary>
        public enum EIntegrityProtectionAlgo
        {
            /// <summary>
            /// Unknown, must be checked against list of known values
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// old mode MDC
            /// </summary>
            MDC_SHA1 = 1,

            /// <summary>
            /// authenticated encryption and authentication with associated data - eax mode
            /// </summary>
            AEAD_EAX = 2,

            /// <summary>
            /// authenticated encryption and authentication with associated data - ocb mode
            /// </summary>
            AEAD_OCB = 3,
        }

        #endregion Encryption Protection Properties

        #endregion Methods
    }
}
