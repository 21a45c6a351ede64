using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.FeaturesInterface;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OutlookCommon.Notifications;
using Belviren.Tools;

namespace Tests.Gpg
{
    // In the program the add-in's one Config object carries the account and engine settings too.
    internal sealed partial class TestGpgConfig : IConfigAccountSettings, IConfigCryptoEngine
    {
        public event EventHandler AccountSettingsChanged;

        // Every account: enabled, no own choice of encryption, signing or format.
        public SendOptions GetAccountSendOptions(string accountEmailaddress) =>
            new SendOptions(SendOptions.SendOptionsProvider.AccountState, SendOptions.AccountState.Enabled,
                SendOptions.Encrypt.NoChange, SendOptions.Sign.NoChange, SendOptions.PgpStyle.NoChange);

        /// <summary>
        /// Accepts any address and name without storing them, so the engine may call it for any
        /// account.
        /// </summary>
        public void AssertAccountExists(string accountEmailaddress, string displayName) { }

        /// <summary>
        /// Gives the enum member's name, so an error surfaces as its identifier in test output.
        /// </summary>
        public string GetCryptoErrorString(ECryptoProcessorError cryptoError) => cryptoError.ToString();

        public BoolConfigProperty ExSignatureCheck { get; } = Bool("ExSignatureCheck", true);

        public BoolConfigProperty SupportGpgOl { get; } = Bool("SupportGpgOl");
    }
}

namespace Tests.Engine
{
    // The add-in's GUI side (004 GUIProxy) as far as the engine calls it: no panes, no dialogs.
    internal sealed class TestGuiProxy : IGUIProxy
    {
        /// <summary>
        /// Each pane factory returns null, so the engine gets no pane object back, and
        /// HideExtraPane below has nothing to act on.
        /// </summary>
        public object CreateExtraPaneReading(object explorer, object data) => null;
        public object CreateExtraPaneReadingInspector(object inspector, object data) => null;
        public object CreateExtraPaneSendOptionsInspector(object inspector, object data) => null;
        public object CreateExtraPaneSendOptionsInlineResponse(object explorer, object data) => null;
        public object CreateExtraPaneExplorerNotification(object explorer, object data) => null;
        public object CreateExtraPaneInspectorNotification(object inspector, object data) => null;
        public void HideExtraPane(object extraPane) { }
        public void InvalidateRibbon() { }
        /// <summary>
        /// The dialog answers below all decline: problem and error handlers return false with out
        /// values None, NoChange or false, choice dialogs give No or Cancel, and only the plain OK
        /// dialog and message box give OK.
        /// </summary>
        public bool ShowSendOptionsProblemDialog(IWin32Window owner, ESendOptionsProblem eSendOptionsProblem) => false;
        /// <summary>
        /// pgpStyle must be assigned before returning, as an out parameter; None is paired with
        /// false so the caller treats the missing style as unresolved.
        /// </summary>
        public bool HandleErrorMissingPGPStyle(IWin32Window owner, List<SendOptions.PgpStyle> allowedStyles, CryptoProcessorException ex, out SendOptions.PgpStyle pgpStyle) { pgpStyle = SendOptions.PgpStyle.None; return false; }
        public bool HandleErrorUntrustedKeys(IWin32Window owner, CryptoProcessorException ex, out SendOptions.TrustKeys trustKeys) { trustKeys = SendOptions.TrustKeys.NoChange; return false; }
        public bool HandleErrorInvalidKeys(IWin32Window owner, CryptoProcessorException ex) => false;
        public bool HandleErrorMissingKeys(IWin32Window owner, CryptoProcessorException ex, RecipientResolver recipientResolver, out bool sendUnencrypted) { sendUnencrypted = false; return false; }
        public DialogResult HandleErrorMailAlreadyProcessed(IWin32Window owner, CryptoProcessorException ex) => DialogResult.Cancel;
        public bool HandleErrorUnknownException(IWin32Window owner, Exception ex) => false;
        public DialogResult ShowYesNoDialog(IWin32Window owner, string title, string question, string yesOption, string noOption) => DialogResult.No;
        public DialogResult ShowOkCancelDialog(IWin32Window owner, string title, string question, string okOption, string cancelOption) => DialogResult.Cancel;
        public DialogResult ShowRetryCancelDialog(IWin32Window owner, string title, string question, string retryOption, string cancelOption) => DialogResult.Cancel;
        public DialogResult ShowOkDialog(IWin32Window owner, string title, string hint, string okOption) => DialogResult.OK;
        public DialogResult ShowMessageBox(IWin32Window owner, string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon) => DialogResult.OK;
        public void RegisterObjectForNotification(object viewSource) { }
        public void UnRegisterObjectForNotification(object viewSource) { }
        /// <summary>
        /// Null, so any engine code that reaches for the notification controller gets nothing.
        /// </summary>
        public NotificationController NotficationController => null;
        /// <summary>
        /// Each call to KmgmtDoKeyImport appends the file list it was given, in call order, so a
        /// test can check which key files the engine asked to import and how often.
        /// </summary>
        public List<IEnumerable<string>> ImportedKeyFiles { get; } = new List<IEnumerable<string>>();
        /// <summary>
        /// Stores the enumerable as passed rather than a copy, so a lazily built sequence is only
        /// evaluated when a test reads it. Reports success for every call without importing
        /// anything.
        /// </summary>
        public bool KmgmtDoKeyImport(IEnumerable<string> keyFileNames) { ImportedKeyFiles.Add(keyFileNames); return true; }
    }

    // The licence-driven features (004 FeatureManager): reading and sending PGP mail allowed.
    internal sealed class TestFeatures : IFeaturesCryptoEngine
    {
        /// <summary>
        /// Any date counts as licensed and no nag text is requested, so the engine's licence checks
        /// never block a test.
        /// </summary>
        public bool IsValidLicenseForDate(DateTime date) => true;
        public bool MustUseNagText(out string nagText) { nagText = null; return false; }
        public bool CanUseGnuPG => true;
        public bool CanPreviewMail => true;
        public bool CanEncryptSign => true;
        /// <summary>
        /// Public key import, key pair import, detecting keys in attachments and automatic import
        /// are all refused.
        /// </summary>
        public bool CanImportPublicKey => false;
        public bool CanImportKeyPair => false;
        public bool CanDetectKeyInAttachments => false;
        public bool CanAutoImportPublicKey => false;
        public bool IsReadAsPlainTextModeActive => false;
        public bool AddInIsDisabled => false;
        public bool LogAttachmentInfoAlways => false;
        public bool HaveModalInspectorStartet => false;
    }

    internal sealed class TestKeyDataNotification : IKeyDataNotification
    {
        /// <summary>
        /// Declared to satisfy the interface and not raised anywhere in this class.
        /// </summary>
        public event EventHandler KeyListChanged;
    }
}
