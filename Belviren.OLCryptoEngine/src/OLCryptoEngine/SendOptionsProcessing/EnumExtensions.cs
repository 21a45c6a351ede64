/*
 * Turns each send-option enum value into a short fixed tag of three or four characters, for
 * compact text such as log lines. Every overload is an independent switch. A value without a case,
 * including any number cast to the enum, yields the string INVALID instead of throwing.
 */
namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// For example, UserIrSetting, the provider that CanUseCryptographyStyle puts on its trial
        /// options, gives UIns.
        /// </summary>
        public static string Short(this SendOptions.SendOptionsProvider a)
        {
            switch (a)
            {
                case SendOptions.SendOptionsProvider.Configuration: return "Cnfg";
                case SendOptions.SendOptionsProvider.AccountState: return "Acct";
                case SendOptions.SendOptionsProvider.ParentMail: return "Prnt";
                case SendOptions.SendOptionsProvider.Rules: return "Rule";
                case SendOptions.SendOptionsProvider.RecipientResolver: return "Rslv";
                case SendOptions.SendOptionsProvider.UserKeySelection: return "Kyus";
                case SendOptions.SendOptionsProvider.UserIrSetting: return "UIns";
                case SendOptions.SendOptionsProvider.OverWrite: return "Ovrw";
                case SendOptions.SendOptionsProvider.OutlookSmime: return "OLSM";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// The three disabled states get separate tags, Dsbl, DLic and DCon, so the reason stays
        /// visible. Like the provider and KeyStatus overloads, this switch has no Conflicted case.
        /// </summary>
        public static string Short(this SendOptions.AccountState a)
        {
            switch (a)
            {
                case SendOptions.AccountState.Unknown: return "Unk";
                case SendOptions.AccountState.NoChange: return "NchN";
                case SendOptions.AccountState.DisabledByUser: return "Dsbl";
                case SendOptions.AccountState.DisabledByLicense: return "DLic";
                case SendOptions.AccountState.DisabledByConfiguration: return "DCon";
                case SendOptions.AccountState.Enabled: return "Enbl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// Yes and No use Ja__ and Nein, padded to four characters, the same tags as the other
        /// yes/no overloads. IfPossible, which appears only here, gives IfPs.
        /// </summary>
        public static string Short(this SendOptions.Encrypt a)
        {
            switch (a)
            {
                case SendOptions.Encrypt.Unknown: return "Unk";
                case SendOptions.Encrypt.NoChange: return "NchN";
                case SendOptions.Encrypt.No: return "Nein";
                case SendOptions.Encrypt.IfPossible: return "IfPs";
                case SendOptions.Encrypt.Yes: return "Ja__";
                case SendOptions.Encrypt.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// Uses the same tags as Encrypt except IfPs: Unk, NchN, Nein, Ja__ and Cnfl.
        /// </summary>
        public static string Short(this SendOptions.Sign a)
        {
            switch (a)
            {
                case SendOptions.Sign.Unknown: return "Unk";
                case SendOptions.Sign.NoChange: return "NchN";
                case SendOptions.Sign.No: return "Nein";
                case SendOptions.Sign.Yes: return "Ja__";
                case SendOptions.Sign.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// Only the seven listed styles have tags. PgpAttachmentsOnly has no case here, so it falls
        /// to the default and returns INVALID, as any other unlisted value does.
        /// </summary>
        public static string Short(this SendOptions.PgpStyle a)
        {
            switch (a)
            {
                case SendOptions.PgpStyle.Unknown: return "Unk";
                case SendOptions.PgpStyle.NoChange: return "NchN";
                case SendOptions.PgpStyle.Ask: return "Ask_";
                case SendOptions.PgpStyle.PgpInline: return "PgIn";
                case SendOptions.PgpStyle.PgpMime: return "PgMi";
                case SendOptions.PgpStyle.OlSmime: return "OSMM";
                case SendOptions.PgpStyle.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// Shares the five-value Unk/NchN/Nein/Ja__/Cnfl tag set with Sign and EncryptToMySelf.
        /// </summary>
        public static string Short(this SendOptions.AttachMyPublicKey a)
        {
            switch (a)
            {
                case SendOptions.AttachMyPublicKey.Unknown: return "Unk";
                case SendOptions.AttachMyPublicKey.NoChange: return "NchN";
                case SendOptions.AttachMyPublicKey.No: return "Nein";
                case SendOptions.AttachMyPublicKey.Yes: return "Ja__";
                case SendOptions.AttachMyPublicKey.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// Produces the same tags as AttachMyPublicKey, so a tag alone does not say which of the
        /// two options it came from.
        /// </summary>
        public static string Short(this SendOptions.EncryptToMySelf a)
        {
            switch (a)
            {
                case SendOptions.EncryptToMySelf.Unknown: return "Unk";
                case SendOptions.EncryptToMySelf.NoChange: return "NchN";
                case SendOptions.EncryptToMySelf.No: return "Nein";
                case SendOptions.EncryptToMySelf.Yes: return "Ja__";
                case SendOptions.EncryptToMySelf.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// ShowName and HideName become Shwn and Hidn. The shared Unknown, NoChange and Conflicted
        /// states keep their common tags.
        /// </summary>
        public static string Short(this SendOptions.AttachmentFileName a)
        {
            switch (a)
            {
                case SendOptions.AttachmentFileName.Unknown: return "Unk";
                case SendOptions.AttachmentFileName.NoChange: return "NchN";
                case SendOptions.AttachmentFileName.ShowName: return "Shwn";
                case SendOptions.AttachmentFileName.HideName: return "Hidn";
                case SendOptions.AttachmentFileName.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// UsePgp and UseGpg differ only in their last two letters: UsPg against UsGp.
        /// </summary>
        public static string Short(this SendOptions.AttachmentFileExtension a)
        {
            switch (a)
            {
                case SendOptions.AttachmentFileExtension.Unknown: return "Unk";
                case SendOptions.AttachmentFileExtension.NoChange: return "NchN";
                case SendOptions.AttachmentFileExtension.UsePgp: return "UsPg";
                case SendOptions.AttachmentFileExtension.UseGpg: return "UsGp";
                case SendOptions.AttachmentFileExtension.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// NoTrust reuses Nein instead of having its own tag, so it reads the same as No in the
        /// yes/no overloads. TrustAll gives TrAl.
        /// </summary>
        public static string Short(this SendOptions.TrustKeys a)
        {
            switch (a)
            {
                case SendOptions.TrustKeys.Unknown: return "Unk";
                case SendOptions.TrustKeys.NoChange: return "NchN";
                case SendOptions.TrustKeys.NoTrust: return "Nein";
                case SendOptions.TrustKeys.TrustAll: return "TrAl";
                case SendOptions.TrustKeys.Conflicted: return "Cnfl";
                default: return "INVALID";
            }
        }

        /// <summary>
        /// The five key states map to NoRq, KyAm, Srch, Miss and KyOk. Unknown and NoChange keep
        /// the shared Unk and NchN.
        /// </summary>
        public static string Short(this SendOptions.KeyStatus a)
        {
            switch (a)
            {
                case SendOptions.KeyStatus.Unknown: return "Unk";
                case SendOptions.KeyStatus.NoChange: return "NchN";
                case SendOptions.KeyStatus.KeysNotRequired: return "NoRq";
                case SendOptions.KeyStatus.KeysAmbiguous: return "KyAm";
                case SendOptions.KeyStatus.KeysSearching: return "Srch";
                case SendOptions.KeyStatus.KeysMissing: return "Miss";
                case SendOptions.KeyStatus.KeysOk: return "KyOk";
                default: return "INVALID";
            }
        }
    }
}
