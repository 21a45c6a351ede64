/*
 * Copies encryption and signing choices from an existing mail layer onto another layer as send
 * options tagged with the ParentMail provider. AdoptSendOptionsFromParent first tries the S/MIME
 * path. When the target is a send-again item and the parent is S/MIME signed or encrypted, those
 * states are written persistently through the target's SendOptionsProcessor and nothing else runs.
 * Otherwise the parent's PGP mail info becomes encrypt, sign and style options, handed to the
 * processor as parent settings. Options that do not apply stay at NoChange rather than being set
 * to No.
 */
using System.Linq;
using Belviren.GPG;
using static Belviren.GPG.GnuPG;
using Belviren.Tools;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLCryptoEngine.ItemProcessor;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// Adoption of SendOptions between different MailItemLayers (e.g., copying SendOptions from Smime activated original Mail to a resent activated MailItemLayer)
    /// </summary>
    public static class SendOptionsHeritage
    {
        /// <summary>
        /// Adopts the send options from parent mail layer
        /// </summary>
        /// <param name="parentMailLayer">The layer containing the parent send options to be copied. Usually the original Mail, i.e., the item to be resent.</param>
        /// <param name="miLayer">The mi layer. Usually a newly created and empty mailLayer. It serve as a container for the copied send options.</param>
        public static void AdoptSendOptionsFromParent(IMailItemLayer parentMailLayer, IMailItemLayer miLayer)
        {
            // The S/MIME branch takes priority; when it applies, the parent's PGP info is never
            // examined.
            var sendAgainProceeded = GetSMimeSendOptionsFromSendAgainParent(parentMailLayer, miLayer);
            if (sendAgainProceeded) { return; }

            var parentPGP = parentMailLayer.GetItemProcessor<CryptoProcessorMail>(true) as ICryptoProcessorMail;
            // A parent without PGP mail info yields no options, so the target layer keeps its own
            // settings.
            if (null == parentPGP.MailInfo) { return; }
            var soInfo = GetSendOptionsPGP(parentPGP.MailInfo);
            // The cast can yield null, in which case the computed options are discarded.
            var proc = miLayer.GetItemProcessor<SendOptionsProcessor>(true) as ISendOptionsProcessor;

            if (null != proc)
                proc.SendOptionsInitParentSettings(soInfo);
        }

        private static bool GetSMimeSendOptionsFromSendAgainParent(IMailItemLayer parentMailLayer, IMailItemLayer miLayer)
        {
            var parentSmimeCrypted = parentMailLayer.SMimeEncryptState;
            var parentSmimeSigned = parentMailLayer.SMimeSignState;
            // Both conditions must hold; e.g. a resent mail whose parent is only S/MIME signed
            // returns true with encrypt at NoChange and sign at Yes.
            if (!miLayer.IsSendAgain || (!parentSmimeSigned && !parentSmimeCrypted)) { return false; }

            // Style OlSmime marks these options as S/MIME rather than one of the PGP styles.
            AdoptSMimeSendOptions(miLayer, SendOptions.PgpStyle.OlSmime, parentSmimeCrypted, parentSmimeSigned);
            return true;
        }

        private static SendOptions GetSendOptionsPGP(PgpMailInfo info)
        {
            // Only an OK result counts; any other encryption or signature result leaves that
            // option at NoChange.
            bool pgpEncrypted = info.EncryptionInfoResult == EncryptionInfo.EncryptionOK;
            bool pgpSigned = info.SignatureInfoResult == SignInfo.SignOK;
            var pgpStyle = DeterminePgpStyleFromMailInfo(info);
            return CreateOlSendOptionsPersistent(pgpStyle, pgpEncrypted, pgpSigned);
        }

        private static SendOptions.PgpStyle DeterminePgpStyleFromMailInfo(PgpMailInfo info)
        {
            // The checks are ordered, so a mail reporting both inline and MIME traits is treated
            // as inline; when none match, the style is NoChange.
            if (info.IsPGPInlineOrPartioned) { return SendOptions.PgpStyle.PgpInline; }
            if (info.IsPGPMimeType) { return SendOptions.PgpStyle.PgpMime; }
            if (info.IsAttachmentsOnlyType) { return SendOptions.PgpStyle.PgpAttachmentsOnly; }

            return SendOptions.PgpStyle.NoChange;
        }

        private static void AdoptSMimeSendOptions(IMailItemLayer custMailLayer, SendOptions.PgpStyle pgpStyle, bool sMimeEncrypt = false, bool sMimeSign = false)
        {
            // Unlike the PGP path, which passes parent settings, this overwrites the target's
            // persistent send options.
            var so = CreateOlSendOptionsPersistent(pgpStyle, sMimeEncrypt, sMimeSign);
            var proc = custMailLayer.GetItemProcessor<SendOptionsProcessor>(true) as ISendOptionsProcessor;

            if (null != proc)
                proc.OverwriteSendOptionsPersistent(so);
        }

        private static SendOptions CreateOlSendOptionsPersistent(SendOptions.PgpStyle pgpStyle, bool encrypt, bool sign)
        {
            // Every option built here is tagged as coming from the parent mail.
            var provider = SendOptions.SendOptionsProvider.ParentMail;

            // NoChange
            var so = new SendOptions
            {
                AccountStateOpt = new SendOptions.Option<SendOptions.AccountState>(SendOptions.AccountState.NoChange, provider),
                EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(encrypt ? SendOptions.Encrypt.Yes : SendOptions.Encrypt.NoChange, provider),
                SignOpt = new SendOptions.Option<SendOptions.Sign>(sign ? SendOptions.Sign.Yes : SendOptions.Sign.NoChange, provider),
                PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(pgpStyle, provider)
            };
            return so;
        }
    }
}
