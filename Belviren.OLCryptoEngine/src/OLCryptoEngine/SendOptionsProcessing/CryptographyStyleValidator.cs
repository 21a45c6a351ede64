/*
 * Decides which message cryptography styles a set of send options permits. Each candidate style is
 * tried on a new SendOptions built from the caller's, with that style set. The new options then go
 * through three checks in turn. A check that throws CryptoProcessorException makes the style
 * invalid, and ListAllowedEncryptionStyles returns the styles that pass, in the order of the fixed
 * candidate list.
 */
using System.Collections.Generic;
using System.Linq;
using Belviren.OLCryptoEngine.ItemProcessor;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public static class CryptographyStyleValidator
    {
        /// <summary>
        /// Candidate order here sets the order of the list that ListAllowedEncryptionStyles
        /// returns; for example, with S/MIME integration off, OlSmime is dropped and the other
        /// three keep their relative order.
        /// </summary>
        private static readonly List<SendOptions.PgpStyle> ValidCryptographyStyles = new List<SendOptions.PgpStyle>
        {
            SendOptions.PgpStyle.PgpMime,
            SendOptions.PgpStyle.OlSmime,
            SendOptions.PgpStyle.PgpAttachmentsOnly,
            SendOptions.PgpStyle.PgpInline
        };

        public static List<SendOptions.PgpStyle> ListAllowedEncryptionStyles(SendOptions sendOptions)
        {
            return ValidCryptographyStyles.Where(a => CanUseCryptographyStyle(sendOptions, a)).ToList();
        }

        public static bool CanUseCryptographyStyle(SendOptions sendOptions, SendOptions.PgpStyle encryptionStyleToValidate)
        {
            // The style is set on a new SendOptions built from the caller's, so the caller's
            // object keeps its own PgpStyleOpt. The trial option is tagged with the UserIrSetting
            // provider.
            SendOptions sendOptionsToCheck = new SendOptions(sendOptions) {PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(encryptionStyleToValidate, SendOptions.SendOptionsProvider.UserIrSetting)};
            return ValidateSendOptions(sendOptionsToCheck);
        }

        public static bool ValidateSendOptions(SendOptions sendOptionsToCheck)
        {
            // The first failing check ends the run. Only CryptoProcessorException is turned into
            // false; any other exception propagates to the caller.
            try
            {
                AssertOlSmimeIsEnabledInSendOptions(sendOptionsToCheck);
                AssertNoSigningForAttachmentsOnly(sendOptionsToCheck);
                CheckSendOptionsSMimeCompabilityThrowsSMimeConflict(sendOptionsToCheck);
            }
            catch (CryptoProcessorException)
            {
                return false;
            }

            return true;
        }

        public static void CheckSendOptionsSMimeCompabilityThrowsSMimeConflict(SendOptions sendOptions)
        {
            // Only PgpMime clashes with the potentially conflicting S/MIME flags; other styles
            // pass this check whatever those flags say.
            if (sendOptions.PgpStyleOpt.Val == SendOptions.PgpStyle.PgpMime && sendOptions.HasAnyPotentiallyConflictingSmimeFlag)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.SMimeConflict, "CanUseCryptographyStyle: invalid send options for outlook s-mime", null);
            }
        }

        private static void AssertOlSmimeIsEnabledInSendOptions(SendOptions a)
        {
            if ((SendOptions.PgpStyle) a.PgpStyleOpt == SendOptions.PgpStyle.OlSmime && !a.SmimeIntegrationEnabled)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.InvalidSendOptions, "CanUseCryptographyStyle: invalid send options for outlook s-mime", null);
            }
        }

        private static void AssertNoSigningForAttachmentsOnly(SendOptions a)
        {
            // The attachments-only style cannot be combined with signing set to Yes; signing at
            // NoChange or Unknown still passes.
            if ((SendOptions.PgpStyle) a.PgpStyleOpt == SendOptions.PgpStyle.PgpAttachmentsOnly && (SendOptions.Sign) a.SignOpt == SendOptions.Sign.Yes)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.InvalidSendOptions, "CanUseCryptographyStyle: invalid send options for outlook s-mime", null);
            }
        }
    }
}
