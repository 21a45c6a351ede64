/*
 * Holds every send option of one outgoing mail, each wrapped in an Option that records which
 * provider set it, along with the resolved recipients and the state of the key search. The
 * parameterless constructor starts every option at NoChange with provider Unknown. The
 * five-argument constructor sets account, encrypt, sign and style for one provider. The copy
 * constructor builds new Option objects, so a copy's options can change without affecting the
 * source. Computed properties turn option values into yes/no decisions, and Equals compares option
 * values but ignores providers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.GPG;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// The options an outgoing mail is sent with, each value with the provider that set it.
    /// NoChange leaves the value of an earlier provider in place when options are merged.
    /// </summary>
    public class SendOptions : ICloneable
    {
        #region enums

        public enum SendOptionsProvider
        {
            /// <summary>
            /// Member order fixes the numeric values, so Unknown is 0 and
            /// default(SendOptionsProvider) reads as Unknown.
            /// </summary>
            Unknown, Configuration, AccountState, ParentMail, Rules, RecipientResolver, UserKeySelection, UserIrSetting, OverWrite, OutlookSmime,
            UserIRSetting = UserIrSetting,
            GpgDefaults = AccountState
        }

        public enum AccountState
        {
            Unknown, NoChange, DisabledByUser, DisabledByLicense, DisabledByConfiguration, DisabledByNoSmimeIntegrationAllowed, Enabled,
            /// <summary>
            /// Each alias equals an earlier member, e.g. Active is Enabled; for a value with
            /// several names, ToString may return any of them.
            /// </summary>
            Active = Enabled,
            Inactive = DisabledByUser,
            InactiveGpgNotFound = DisabledByConfiguration,
            InvalidLicence = DisabledByLicense
        }

        public enum Encrypt
        {
            Unknown, NoChange, No, IfPossible, Yes, Conflicted,
            Mandatory, NoChoice, ReadOnly,
            /// <summary>
            /// Rulemanager stores Encrypt, Sign and PgpStyle with ToString and reads them back with
            /// Enum.TryParse, so any alias name read from a file maps to its base member.
            /// </summary>
            NoNchange = NoChange,
            Never = No,
            Disabled = No,
            WhenPossible = IfPossible,
            Always = Yes,
            Enabled = Yes
        }

        public enum Sign
        {
            Unknown, NoChange, No, Yes, Conflicted,
            NoChoice, ReadOnly,
            NoNchange = NoChange,
            Never = No,
            Disabled = No,
            /// <summary>
            /// WhenPossible maps to Yes here but to IfPossible in Encrypt, because Sign has no
            /// if-possible state.
            /// </summary>
            WhenPossible = Yes,
            Enabled = Yes
        }

        /// <summary>
        /// Values below Eds name no format (OutgoingMailProcessor).
        /// </summary>
        public enum PgpStyle
        {
            Unknown, NoChange, Ask, Eds, PgpAttachmentsOnly, PgpInline, PgpMime, OlSmime, Conflicted,
            None, Default, Optional, Disabled, SaveContentFormat,
            /// <summary>
            /// Every name after SaveContentFormat is an alias, e.g. PGPInlineForced is PgpInline
            /// and Opaque is PgpAttachmentsOnly, so these names cannot be told apart once parsed.
            /// </summary>
            NoNchange = NoChange,
            Inline = PgpInline,
            PGPInline = PgpInline,
            PGP_InLine = PgpInline,
            PGPInlineForced = PgpInline,
            Mime = PgpMime,
            PGP_MIME = PgpMime,
            PGPModernPCKS = PgpMime,
            PGPInlineMIMEMultipart = PgpMime,
            PGPInlineMIMEMultipartEncrypted = PgpMime,
            Attachment = PgpAttachmentsOnly,
            Opaque = PgpAttachmentsOnly,
            Sign = OlSmime
        }

        public enum AttachMyPublicKey { Unknown, NoChange, No, Yes, Conflicted }

        public enum EncryptToMySelf
        {
            Unknown, NoChange, No, Yes, Conflicted,
            Disabled = No,
            Enabled = Yes
        }

        public enum AttachmentFileName
        {
            Unknown, NoChange, Conflicted, ShowName, HideName,
            Visible = ShowName,
            Hidden = HideName
        }

        public enum AttachmentFileExtension
        {
            Unknown, NoChange, Conflicted, UsePgp, UseGpg,
            Pgp = UsePgp,
            Gpg = UseGpg
        }

        public enum TrustKeys
        {
            Unknown, NoChange, Conflicted, NoTrust, TrustAll,
            VerifyUsedKeys = NoTrust
        }

        public enum KeyStatus { Unknown, NoChange, KeysNotRequired, KeysAmbiguous, KeysSearching, KeysMissing, KeysOk }

        public enum SMimeIntegration { Unknown, NoChange, Active, Inactive }

        #endregion

        /// <summary>
        /// One value and the provider that set it; compares with a plain value.
        /// </summary>
        public class Option<T> where T : struct
        {
            public T Val;

            public SendOptionsProvider Provider;

            public Option(T val, SendOptionsProvider provider)
            {
                Val = val;
                Provider = provider;
            }

            /// <summary>
            /// Lets an Option stand where a plain T is expected; converting a null Option throws
            /// because Val is read from it.
            /// </summary>
            public static implicit operator T(Option<T> option) => option.Val;

            /// <summary>
            /// A null Option never equals a value, so null == Encrypt.Yes is false and != is true.
            /// Two Options compared with == use reference equality, so use Equals to compare their
            /// values.
            /// </summary>
            public static bool operator ==(Option<T> option, T val) => !ReferenceEquals(option, null) && EqualityComparer<T>.Default.Equals(option.Val, val);

            public static bool operator !=(Option<T> option, T val) => !(option == val);

            /// <summary>
            /// Equality ignores Provider, so the same Val set by Configuration and by Rules
            /// compares equal; this matches GetHashCode, which uses only Val.
            /// </summary>
            public override bool Equals(object obj) => obj is Option<T> other && EqualityComparer<T>.Default.Equals(Val, other.Val);

            public override int GetHashCode() => Val.GetHashCode();

            public override string ToString() => Val.ToString();

            /// <summary>
            /// Gives a separate Option, so a SendOptions copy can change Val or Provider without
            /// changing the original.
            /// </summary>
            internal Option<T> Copy() => new Option<T>(Val, Provider);
        }

        #region ctor

        /// <summary>
        /// Every Option starts out non-null here; the computed properties, Equals and GetHashCode
        /// read .Val or call methods on them without null checks.
        /// </summary>
        public SendOptions()
        {
            var p = SendOptionsProvider.Unknown;
            AccountStateOpt = new Option<AccountState>(AccountState.NoChange, p);
            EncryptOpt = new Option<Encrypt>(Encrypt.NoChange, p);
            SignOpt = new Option<Sign>(Sign.NoChange, p);
            PgpStyleOpt = new Option<PgpStyle>(PgpStyle.NoChange, p);
            AttachMyPublicKeyOpt = new Option<AttachMyPublicKey>(AttachMyPublicKey.NoChange, p);
            EncryptToMySelfOpt = new Option<EncryptToMySelf>(EncryptToMySelf.NoChange, p);
            AttachmentFileNameOpt = new Option<AttachmentFileName>(AttachmentFileName.NoChange, p);
            AttachmentFileExtensionOpt = new Option<AttachmentFileExtension>(AttachmentFileExtension.NoChange, p);
            TrustKeysOpt = new Option<TrustKeys>(TrustKeys.NoChange, p);
            KeyStatusOpt = new Option<KeyStatus>(KeyStatus.NoChange, p);
            SMimeIntegrationOpt = new Option<SMimeIntegration>(SMimeIntegration.NoChange, p);
            SMimeEncryptMapiFlagStatus = new Option<Encrypt>(Encrypt.NoChange, p);
            SMimeSignMapiFlagStatus = new Option<Sign>(Sign.NoChange, p);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so every option other than these four stays
        /// NoChange with provider Unknown, while the four share the given provider.
        /// </summary>
        public SendOptions(SendOptionsProvider provider, AccountState accountState, Encrypt encrypt, Sign sign, PgpStyle pgpStyle) : this()
        {
            AccountStateOpt = new Option<AccountState>(accountState, provider);
            EncryptOpt = new Option<Encrypt>(encrypt, provider);
            SignOpt = new Option<Sign>(sign, provider);
            PgpStyleOpt = new Option<PgpStyle>(pgpStyle, provider);
        }

        /// <summary>
        /// Copy whose option values can change without changing the source.
        /// </summary>
        public SendOptions(SendOptions so)
        {
            // A null source throws instead of producing default options.
            if (so == null)
                throw new ArgumentNullException(nameof(so));

            AccountStateOpt = so.AccountStateOpt.Copy();
            EncryptOpt = so.EncryptOpt.Copy();
            SignOpt = so.SignOpt.Copy();
            PgpStyleOpt = so.PgpStyleOpt.Copy();
            AttachMyPublicKeyOpt = so.AttachMyPublicKeyOpt.Copy();
            EncryptToMySelfOpt = so.EncryptToMySelfOpt.Copy();
            AttachmentFileNameOpt = so.AttachmentFileNameOpt.Copy();
            AttachmentFileExtensionOpt = so.AttachmentFileExtensionOpt.Copy();
            TrustKeysOpt = so.TrustKeysOpt.Copy();
            KeyStatusOpt = so.KeyStatusOpt.Copy();
            SMimeIntegrationOpt = so.SMimeIntegrationOpt.Copy();
            SMimeEncryptMapiFlagStatus = so.SMimeEncryptMapiFlagStatus.Copy();
            SMimeSignMapiFlagStatus = so.SMimeSignMapiFlagStatus.Copy();
            // Only the options get new objects; the remaining members are assigned as they are.
            SendFromPrimaryKey = so.SendFromPrimaryKey;
            UsedRuleNames = so.UsedRuleNames;
            RecpDict = so.RecpDict;
            MissingOrAmbiguousKeyCount = so.MissingOrAmbiguousKeyCount;
            InfoKeySearchCurrent = so.InfoKeySearchCurrent;
            InfoKeySearchIndex = so.InfoKeySearchIndex;
            InfoKeySearchTotal = so.InfoKeySearchTotal;
            IsAutomatic = so.IsAutomatic;
            SMimeInitiallyActivated = so.SMimeInitiallyActivated;
            SMimeSignFlagActivatedOnce = so.SMimeSignFlagActivatedOnce;
        }

        /// <summary>
        /// Clone calls the copy constructor, so a clone's Option objects are separate from this
        /// instance's.
        /// </summary>
        public object Clone()
        {
            return new SendOptions(this);
        }

        #endregion

        #region options

        public Option<AccountState> AccountStateOpt { get; set; }
        public Option<Encrypt> EncryptOpt { get; set; }
        public Option<Sign> SignOpt { get; set; }
        public Option<PgpStyle> PgpStyleOpt { get; set; }
        public Option<AttachMyPublicKey> AttachMyPublicKeyOpt { get; set; }
        public Option<EncryptToMySelf> EncryptToMySelfOpt { get; set; }
        public Option<AttachmentFileName> AttachmentFileNameOpt { get; set; }
        public Option<AttachmentFileExtension> AttachmentFileExtensionOpt { get; set; }
        public Option<TrustKeys> TrustKeysOpt { get; set; }
        public Option<KeyStatus> KeyStatusOpt { get; set; }
        public Option<SMimeIntegration> SMimeIntegrationOpt { get; set; }
        public Option<Encrypt> SMimeEncryptMapiFlagStatus { get; set; }
        public Option<Sign> SMimeSignMapiFlagStatus { get; set; }

        public PrimaryKey SendFromPrimaryKey { get; set; }
        public string UsedRuleNames { get; set; } = string.Empty;
        public ResolvedRecipientDict RecpDict { get; set; } = new ResolvedRecipientDict();
        public int MissingOrAmbiguousKeyCount { get; set; }
        public string InfoKeySearchCurrent { get; set; }
        public int InfoKeySearchIndex { get; set; }
        public int InfoKeySearchTotal { get; set; }
        /// <summary>
        /// New instances count as automatic, and the copy constructor carries the flag over.
        /// </summary>
        public bool IsAutomatic { get; set; } = true;
        public bool SMimeInitiallyActivated { get; set; }
        public bool SMimeSignFlagActivatedOnce { get; set; }

        /// <summary>
        /// The keys the resolved recipients are encrypted to.
        /// </summary>
        public List<string> EncryptionKeys
        {
            get
            {
                // A set merges keys that several recipients share, e.g. two recipients both using
                // key K give one K. The no-key marker and GnuPG.NO_ENCRYPTION are then removed,
                // and the list order follows the set, not the recipients.
                var keys = new HashSet<string>();
                foreach (ResolvedRecipient recipient in RecpDict.Values)
                    keys.UnionWith(recipient.Keys);
                keys.Remove(ResolvedRecipient.cNoKey);
                keys.Remove(GnuPG.NO_ENCRYPTION);
                return keys.ToList();
            }
        }

        #endregion

        #region computed

        /// <summary>
        /// Only Yes, or its aliases Always and Enabled, counts; IfPossible, Mandatory and NoChange
        /// read as not encrypting.
        /// </summary>
        public bool IsEncrypt => EncryptOpt.Val == Encrypt.Yes;
        public bool IsSign => SignOpt.Val == Sign.Yes;
        public bool IsAccountEnabled => AccountStateOpt.Val == AccountState.Enabled;
        /// <summary>
        /// KeysOk and KeysNotRequired both count as valid; searching, missing, ambiguous, Unknown
        /// and NoChange do not.
        /// </summary>
        public bool IsValidKeyStatus => KeyStatusOpt.Val == KeyStatus.KeysOk || KeyStatusOpt.Val == KeyStatus.KeysNotRequired;

        /// <summary>
        /// Account state, key status and the S/MIME options have no Conflicted member, so they are
        /// not checked.
        /// </summary>
        public bool AnyConflicted =>
            EncryptOpt.Val == Encrypt.Conflicted || SignOpt.Val == Sign.Conflicted || PgpStyleOpt.Val == PgpStyle.Conflicted
            || AttachMyPublicKeyOpt.Val == AttachMyPublicKey.Conflicted || EncryptToMySelfOpt.Val == EncryptToMySelf.Conflicted
            || AttachmentFileNameOpt.Val == AttachmentFileName.Conflicted || AttachmentFileExtensionOpt.Val == AttachmentFileExtension.Conflicted
            || TrustKeysOpt.Val == TrustKeys.Conflicted;

        public bool HasConflict => AnyConflicted;

        public bool DoEncryptSignAction => IsEncrypt || IsSign;
        /// <summary>
        /// With style OlSmime this is false even when encrypt or sign is Yes.
        /// </summary>
        public bool DoPgpAction => DoEncryptSignAction && PgpStyleOpt.Val != PgpStyle.OlSmime;
        public bool EncryptAttachmentsOnly => PgpStyleOpt.Val == PgpStyle.PgpAttachmentsOnly;
        public bool SendPublicKey => AttachMyPublicKeyOpt.Val == AttachMyPublicKey.Yes;
        public bool TrustAllKeys => TrustKeysOpt.Val == TrustKeys.TrustAll;
        public bool SmimeIntegrationEnabled => SMimeIntegrationOpt.Val == SMimeIntegration.Active;
        /// <summary>
        /// An S/MIME flag is active when either MAPI flag status is Yes. It counts as a conflict
        /// under any style other than OlSmime, including NoChange and Unknown.
        /// </summary>
        public bool HasActiveSmimeFlag => SMimeEncryptMapiFlagStatus.Val == Encrypt.Yes || SMimeSignMapiFlagStatus.Val == Sign.Yes;
        public bool HasAnyPotentiallyConflictingSmimeFlag => HasActiveSmimeFlag || SMimeInitiallyActivated;
        public bool HasOlSMimeConflict => PgpStyleOpt.Val != PgpStyle.OlSmime && HasActiveSmimeFlag;

        #endregion

        #region methods

        /// <summary>
        /// Name an attachment is sent under: hidden names become "attachment" and the index,
        /// the extension follows the armor and the configured extension.
        /// </summary>
        public string GetFileNameForSending(string fileName, bool asciiArmor, int attCounter)
        {
            // With hidden names, a counter of 0 or more is appended, e.g. 2 gives "attachment2"; a
            // negative counter gives just "attachment".
            string name = AttachmentFileNameOpt.Val == AttachmentFileName.HideName
                ? "attachment" + (attCounter >= 0 ? attCounter.ToString() : string.Empty)
                : fileName;
            // Armored output always ends in .asc, whatever extension is set; otherwise the
            // extension is .gpg only for UseGpg and .pgp for anything else, including NoChange.
            // For example, "report.docx" with armor and visible names becomes "report.docx.asc".
            string extension = asciiArmor ? ".asc" : AttachmentFileExtensionOpt.Val == AttachmentFileExtension.UseGpg ? ".gpg" : ".pgp";
            return name + extension;
        }

        public string ToStringTableLog(bool withKeys = false)
        {
            // Each option is logged as name=value(provider) with both parts shortened by Short,
            // followed by the used rule names; the S/MIME options are not logged.
            string Opt<T>(string name, Option<T> o, Func<T, string> shortName) where T : struct
                => name + "=" + shortName(o.Val) + "(" + o.Provider.Short() + ") ";

            string log = Opt("Acct", AccountStateOpt, EnumExtensions.Short)
                + Opt("Enc", EncryptOpt, EnumExtensions.Short)
                + Opt("Sig", SignOpt, EnumExtensions.Short)
                + Opt("Stl", PgpStyleOpt, EnumExtensions.Short)
                + Opt("Pub", AttachMyPublicKeyOpt, EnumExtensions.Short)
                + Opt("Me", EncryptToMySelfOpt, EnumExtensions.Short)
                + Opt("Nam", AttachmentFileNameOpt, EnumExtensions.Short)
                + Opt("Ext", AttachmentFileExtensionOpt, EnumExtensions.Short)
                + Opt("Tru", TrustKeysOpt, EnumExtensions.Short)
                + Opt("Key", KeyStatusOpt, EnumExtensions.Short)
                + "Rules=" + UsedRuleNames;
            if (withKeys)
                log += " Recp=" + RecpDict.ToDebugString();
            return log;
        }

        public override bool Equals(object obj)
        {
            var o = obj as SendOptions;
            if (o == null)
                return false;
            // Option values are compared but providers are not, so the same settings set by
            // different providers are equal. IsAutomatic and the S/MIME activation flags take no
            // part in the comparison.
            return AccountStateOpt.Equals(o.AccountStateOpt) && EncryptOpt.Equals(o.EncryptOpt) && SignOpt.Equals(o.SignOpt)
                && PgpStyleOpt.Equals(o.PgpStyleOpt) && AttachMyPublicKeyOpt.Equals(o.AttachMyPublicKeyOpt)
                && EncryptToMySelfOpt.Equals(o.EncryptToMySelfOpt) && AttachmentFileNameOpt.Equals(o.AttachmentFileNameOpt)
                && AttachmentFileExtensionOpt.Equals(o.AttachmentFileExtensionOpt) && TrustKeysOpt.Equals(o.TrustKeysOpt)
                && KeyStatusOpt.Equals(o.KeyStatusOpt) && SMimeIntegrationOpt.Equals(o.SMimeIntegrationOpt)
                && SMimeEncryptMapiFlagStatus.Equals(o.SMimeEncryptMapiFlagStatus) && SMimeSignMapiFlagStatus.Equals(o.SMimeSignMapiFlagStatus)
                && Equals(SendFromPrimaryKey, o.SendFromPrimaryKey) && UsedRuleNames == o.UsedRuleNames
                && MissingOrAmbiguousKeyCount == o.MissingOrAmbiguousKeyCount && RecpDict == o.RecpDict
                && InfoKeySearchCurrent == o.InfoKeySearchCurrent && InfoKeySearchIndex == o.InfoKeySearchIndex
                && InfoKeySearchTotal == o.InfoKeySearchTotal;
        }

        public override int GetHashCode()
        {
            // Only four option values go into the hash, shifted 4 bits apart, so instances that
            // are equal under Equals always hash alike, while instances that differ only in other
            // members share a hash.
            return EncryptOpt.GetHashCode() ^ (SignOpt.GetHashCode() << 4) ^ (PgpStyleOpt.GetHashCode() << 8) ^ (KeyStatusOpt.GetHashCode() << 12);
        }

        #endregion
    }
}
