/*
 * Prepares an outgoing mail item for PGP encryption or signing, driven by the SendOptions given at
 * construction. ProcessMail first refreshes any own-public-key attachment, then stops for accounts
 * that are not enabled. It maps S/MIME choices onto the item's S/MIME state and checks that the
 * options and the item's S/MIME flags agree. If a PGP action remains, it validates the item, may
 * insert nag text, encrypts or signs through the item's CryptoProcessorMail, marks the item
 * processed, saves it and verifies the result. Most failures surface as CryptoProcessorException
 * with an ECryptoProcessorError code; the own-key step throws plain Exception.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools.Logging;
using Belviren.OLKernel.ObjectLayer;
using Belviren.GPG;

namespace Belviren.OLCryptoEngine
{
    public partial class OutgoingMailProcessor
    {
        #region fields



        /// <summary>
        /// Options for this single send, set once by the constructor and read by every step
        /// afterwards.
        /// </summary>
        SendOptions _sendOptions;




        #endregion

        #region methods

        /// <summary>
        /// The layer is stored before the null check; rejecting null options here lets all later
        /// methods use _sendOptions without checks.
        /// </summary>
        public OutgoingMailProcessor(IMailItemLayer miLayer, SendOptions sendOptions)
        {
            _miLayer = miLayer;
            _sendOptions = sendOptions;
            if (_sendOptions == null)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.InvalidSendOptions, StringLookup.ee(1212688611), null);
            }
        }

        public void ProcessMail()
        {
            using (new GupAutomaticLogger())
            {
                // Runs before the account check, so even a disabled account has stale own-key
                // attachments removed and, when SendPublicKey is set, a fresh one attached.
                AddAndRemoveOwnPublicKeys();

                if (_sendOptions.AccountStateOpt.Val != SendOptions.AccountState.Enabled)
                    return;

                // True only for OlSmime style with encrypt or sign set to Yes; the mail is then
                // left to S/MIME and the method returns at the next exit check.
                bool lMailHasSMimeSendOptions = CheckSendOptionsAndIntialSmimeStates();

                // Throws when the options and the item's S/MIME flags disagree, before anything is
                // logged.
                CheckSendOptionsMatching();
                
                Environment.Library.Log.LogNormal(_sendOptions.ToStringTableLog(true));

                // A conflicted option set does not return here, so the validation below raises
                // InvalidSendFormatConflict instead of the mail going out unprocessed.
                if (lMailHasSMimeSendOptions || !_sendOptions.IsAccountEnabled || (!_sendOptions.DoPgpAction && !_sendOptions.AnyConflicted))
                    return;

                ICryptoProcessorMail lICryptoProcessorMail;
                CheckIfMailHasBeenProcessedAndCheckFormatAndSendOption(out lICryptoProcessorMail);

                if (_sendOptions.IsEncrypt || _sendOptions.IsSign)
                {
                    AddTextToMailIfNagingIsEnabled();
                    EncryptSignMailAndAndSaveThrowsCryptoProcessorException(lICryptoProcessorMail);
                }
                // Set even when neither encrypt nor sign applied, so a second run on the same item
                // throws MailAlreadyProcessed.
                lICryptoProcessorMail.IsPGPProcessed = true;
                // Saved before verification so the verifier works on the stored item.
                _miLayer.Save(true);
                VerifyMailAndThrowsCryptoProcessorException();
            }
        }


        private void EncryptSignMailAndAndSaveThrowsCryptoProcessorException(ICryptoProcessorMail lICryptoProcessorMail)
        {
            // A false result from the mail processor is turned into an exception; the second
            // argument is always false here.
            if (!lICryptoProcessorMail.Encrypt(_sendOptions, false))
            {
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorEncryptionSigning, StringLookup.ee(1212694524), null);
            }
        }

        /// <summary>
        /// Returns false without touching item state when neither the style, the active flag nor
        /// the item's current state points to S/MIME.
        /// </summary>
        private bool CheckSendOptionsAndIntialSmimeStates()
        {
            //Öberprüft, welche Einstellung in Outlook zu sehen ist und setzt die dementsprechende BelviRen SmimeOption
            //wenn keine S/Mime Einstellungen im Optionsdialog gefunden wurde, bereinigt die Funktion nur die letzte SmimeOption. 

            if (_sendOptions.PgpStyleOpt.Val != SendOptions.PgpStyle.OlSmime && !_sendOptions.HasActiveSmimeFlag && _miLayer.SmimeState == ESmimeState.NoSMime)
                return false;
            return CheckOptionAndInitialReSetSmimeStates();

        }

        /// <summary>
        /// Example: OlSmime with Encrypt Yes and Sign No sets Encrypted and returns true; any other
        /// style, or OlSmime with both No, clears a leftover S/MIME state and returns false.
        /// </summary>
        private bool CheckOptionAndInitialReSetSmimeStates()
        {
            bool isRegularEncrypt = _sendOptions.EncryptOpt.Val == SendOptions.Encrypt.Yes ? true : false;
            bool isRegularSign = _sendOptions.SignOpt.Val == SendOptions.Sign.Yes ? true : false;

            if (_sendOptions.PgpStyleOpt.Val != SendOptions.PgpStyle.OlSmime || (!isRegularEncrypt && !isRegularSign))
            {
                // Writes only when the state actually differs.
                if (_miLayer.SmimeState != ESmimeState.NoSMime)
                {
                    _miLayer.SmimeState = ESmimeState.NoSMime;
                }
                return false;
            }

            //Überprüft welche Kombination von Encrypt und Sign jeweils aktiv sind und setzt die passende SmimeOption
            if (isRegularEncrypt && isRegularSign)
            {
                _miLayer.SmimeState = ESmimeState.EncryptedSigned;
            }
            else if (isRegularEncrypt)
            {
                _miLayer.SmimeState = ESmimeState.Encrypted;
            }
            else
            {
                _miLayer.SmimeState = ESmimeState.Signed;
            }




            return true;
        }

        void VerifyMailAndThrowsCryptoProcessorException()
        {
            // The verifier is created on demand; if none is returned, verification is skipped,
            // while a failed verification throws.
            CryptoVerifyProcessor lVerifyProcessor = _miLayer.GetItemProcessor<CryptoVerifyProcessor>(create: true);
            if (lVerifyProcessor != null)
            {
                bool lValidateSucceeded = lVerifyProcessor.VerifyMail(_sendOptions);
                if (!lValidateSucceeded)
                {
                    throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorEncryptionSigning, StringLookup.ee(1212693563), null);
                }
            }

        }

        /// <summary>
        /// Returns unchanged when MustUseNagText is false; otherwise the text is placed at the
        /// start with a trailing line break and at the end with a leading one, framing the body.
        /// </summary>
        void AddTextToMailIfNagingIsEnabled()
        {
            if (!Environment.FeaturesCryptoEngine.MustUseNagText(out string lNagText))
            {
                return;
            }

            _miLayer.GetItemProcessor<BodyInsertProcessor>(create: true).InsertTextToMail(lNagText + "\r\n", BodyInsertProcessor.ETextInsertType.EInsertStart);
            _miLayer.GetItemProcessor<BodyInsertProcessor>(create: true).InsertTextToMail("\r\n" + lNagText, BodyInsertProcessor.ETextInsertType.EInsertEnd);
        }
      
        void CheckIfMailHasBeenProcessedAndCheckFormatAndSendOption(out ICryptoProcessorMail lICryptoProcessorMail)
        {
            // The processor is assigned before any check, and the IsPGPProcessed guard stops a
            // mail from being encrypted twice.
            lICryptoProcessorMail = _miLayer.GetItemProcessor<CryptoProcessorMail>(create: true);
            if (lICryptoProcessorMail.IsPGPProcessed)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.MailAlreadyProcessed, StringLookup.ee(1212688611), null);
            }

            // A pending encrypt or sign action needs a concrete style; Ask means the user has not
            // chosen one.
            if (_sendOptions.DoEncryptSignAction && _sendOptions.PgpStyleOpt.Val == SendOptions.PgpStyle.Ask)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.MissingPgpStyle, StringLookup.ee(1212688611), null);
            }

            // Rich text bodies are rejected.
            if (_miLayer.BodyFormat == OlBodyFormat.olFormatRichText)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.RtfNotSupported, StringLookup.ee(1212688611), null);
            }

            ESendOptionsProblem invalidSendOptionProblem;
            if (!CheckSendOptionValidForOutgoingCrytpoOperation(out invalidSendOptionProblem, _sendOptions))
            {
                // The problem's enum name becomes the message and the enum value travels with the
                // exception.
                throw new CryptoProcessorException(ECryptoProcessorError.InvalidSendOptions, invalidSendOptionProblem.ToString(), invalidSendOptionProblem);
            }
        }

        private void CheckSendOptionsMatching()
        {
            // For OlSmime the item's encrypt and sign flags must equal the options exactly; for
            // other styles the item must carry no S/MIME state at all.
            if (_sendOptions.PgpStyleOpt.Val == SendOptions.PgpStyle.OlSmime)
            {
                bool isRegularEncrypt = _sendOptions.EncryptOpt.Val == SendOptions.Encrypt.Yes ? true : false;
                bool isRegularSign = _sendOptions.SignOpt.Val == SendOptions.Sign.Yes ? true : false;

                if (_miLayer.SMimeEncryptState != isRegularEncrypt || _miLayer.SMimeSignState != isRegularSign)
                {
                    throw new CryptoProcessorException(ECryptoProcessorError.SMimeConflict, StringLookup.ee(1212688611), null);
                }
            }
            else if (_miLayer.SmimeState != ESmimeState.NoSMime)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.SMimeConflict, StringLookup.ee(1212688611), null);
            }
            // Runs after both checks above pass, for every style.
            CryptographyStyleValidator.CheckSendOptionsSMimeCompabilityThrowsSMimeConflict(_sendOptions);
        }

        /// <summary>
        /// Überprüft, ob die angegebenen Sendeoptionen für einen ausgehenden Verschlüsselungs- bzw. Signiervorgang verwendbar sind
        /// </summary>
        private bool CheckSendOptionValidForOutgoingCrytpoOperation(out ESendOptionsProblem sendOptionsProblem, SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                sendOptionsProblem = ESendOptionsProblem.NoProblem;

                // An else-if chain, so only the first matching problem is reported and its order
                // sets priority; styles numerically below Eds count as an unknown format.
                if (sendOptions.DoEncryptSignAction && sendOptions.PgpStyleOpt.Val < SendOptions.PgpStyle.Eds)
                {
                    sendOptionsProblem = ESendOptionsProblem.InvalidSendFormatFormatUnknown;
                }
                else if (sendOptions.AnyConflicted)
                {
                    sendOptionsProblem = ESendOptionsProblem.InvalidSendFormatConflict;
                }
                else if (sendOptions.IsSign && sendOptions.PgpStyleOpt.Val == SendOptions.PgpStyle.PgpAttachmentsOnly)
                {
                    sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperationSignAllEncrypAttachmentsOnly;
                }
                else if (sendOptions.EncryptAttachmentsOnly && !sendOptions.SendPublicKey && this._miLayer.Attachments.All(by => by.IsInlineAttachment))
                {
                    // All returns true on an empty collection, so attachments-only without any
                    // attachment and without the public key also lands here.
                    sendOptionsProblem = ESendOptionsProblem.InvalidSendFormatNoAttachmentsForAttachmentsOnly;
                }
                else if (sendOptions.IsEncrypt && !sendOptions.IsValidKeyStatus)
                {
                    // Missing or ambiguous keys throw MissingKeys directly instead of returning a
                    // problem; other invalid key states become InvalidKeyStatus.
                    if (sendOptions.KeyStatusOpt.Val == SendOptions.KeyStatus.KeysMissing || sendOptions.KeyStatusOpt.Val == SendOptions.KeyStatus.KeysAmbiguous)
                    {
                        throw new CryptoProcessorException(ECryptoProcessorError.MissingKeys, StringLookup.ee(1212688611), null);
                    }
                    else
                    {
                        sendOptionsProblem = ESendOptionsProblem.InvalidKeyStatus;
                    }
                }
                else if (sendOptions.IsSign && sendOptions.SendFromPrimaryKey == null)
                {
                    sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperationMissingSignerkey;
                }
                else if (sendOptions.SendPublicKey && sendOptions.SendFromPrimaryKey == null)
                {
                    sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperationMissingOwnPublickey;
                }

                // The result is true only when no branch recorded a problem.
                return sendOptionsProblem == ESendOptionsProblem.NoProblem;
            }
        }

        protected void RemoveOwnPublicKeys()
        {
            using (new GupAutomaticLogger())
            {
                // Removes each attachment whose attachment processor reports IsOwnPublicKey,
                // creating that processor where none exists.
                _miLayer.Attachments.RemoveAttachments(delegate (IAttachmentLayer lAttachment)
                {
                    return lAttachment.GetItemProcessor<CryptoProcessorAttachment>(create: true).IsOwnPublicKey;
                });
            }
        }

        void AddAndRemoveOwnPublicKeys()
        {
            using (new GupAutomaticLogger())
            {
                string lTmpPublicKeyFile = null;
                try
                {
                    // Removing first keeps repeated sends from piling up duplicate key
                    // attachments.
                    RemoveOwnPublicKeys();

                    if (!_sendOptions.SendPublicKey)
                        return;

                    if (_sendOptions.SendFromPrimaryKey == null)
                    {
                        GupLogger.LogString("Send From Pimary Key is null", GupLogger.EGupLogType.Error);
                        throw new Exception(StringConstants.STR_SENDOPTIONS_WANTED_PUBLICKEY_MISSING_SKEY);
                    }

                    // The exported key is written to a temporary file whose path is returned; a
                    // null or missing path counts as failure.
                    lTmpPublicKeyFile = GnuPG.ExportPublicKey(_sendOptions.SendFromPrimaryKey.BestKeyId, null);
                    if(string.IsNullOrEmpty(lTmpPublicKeyFile) || !File.Exists(lTmpPublicKeyFile))
                    {
                        GupLogger.LogString(string.Format("Export of public Key {0} failed", _sendOptions.SendFromPrimaryKey), GupLogger.EGupLogType.Error);
                        throw new Exception(StringConstants.STR_SENDOPTIONS_WANTED_PUBLICKEY_MISSING_EXPORT);
                    }

                    

                    //Eigenen Public Key als Anhang einfügen
                    CryptoProcessorMail lCryptoProcessorMail = _miLayer.GetItemProcessor<CryptoProcessorMail>(create: true);
                    // A null processor or a null result from AddAttachment both mean the key was
                    // not attached.
                    if (lCryptoProcessorMail == null || lCryptoProcessorMail.AddAttachment(EAttachmentTyp.eOwnPublicKey, lTmpPublicKeyFile, null) == null)
                        throw new Exception(StringConstants.STR_SENDOPTIONS_WANTED_PUBLICKEY_FAILED);
                }
                finally
                {
                    // Also runs after the early return, when no file was exported and the path is
                    // still null, hence the guard.
                    if (!string.IsNullOrEmpty(lTmpPublicKeyFile) && File.Exists(lTmpPublicKeyFile))
                        File.Delete(lTmpPublicKeyFile);
                }
            }
        }
        #endregion

    }
}
