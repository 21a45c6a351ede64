/*
 * User interface services the crypto engine calls into: ribbon refresh, a dialog for send option
 * problems, one handler per kind of crypto processor failure, generic dialogs, notification
 * registration and key file import.
 */
namespace Belviren.OLCryptoEngine
{
    using Belviren.OLCryptoEngine.ItemProcessor;
    using Belviren.OLCryptoEngine.SendOptionsProcessing;
    using Belviren.OutlookCommon.Notifications;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public interface IGUIProxy : Belviren.OutlookCommon.IPanelProxy
    {
        void InvalidateRibbon();

        bool ShowSendOptionsProblemDialog(IWin32Window owner, ESendOptionsProblem eSendOptionsProblem);
        
        /// <summary>
        /// Lets the user choose one of allowedStyles after a missing-style error and passes that
        /// choice back through pgpStyle; the other error handlers follow the same pattern, taking
        /// the owner window and the exception that occurred.
        /// </summary>
        bool HandleErrorMissingPGPStyle(IWin32Window owner, List<SendOptions.PgpStyle> allowedStyles, CryptoProcessorException ex, out SendOptions.PgpStyle pgpStyle);
        bool HandleErrorUntrustedKeys(IWin32Window owner, CryptoProcessorException ex, out SendOptions.TrustKeys trustKeys);
        bool HandleErrorInvalidKeys(IWin32Window owner, CryptoProcessorException ex);
        /// <summary>
        /// Also receives the recipient resolver, and reports through sendUnencrypted whether the
        /// mail should go out without encryption.
        /// </summary>
        bool HandleErrorMissingKeys(IWin32Window owner, CryptoProcessorException ex, RecipientResolver recipientResolver, out bool sendUnencrypted);
        DialogResult HandleErrorMailAlreadyProcessed(IWin32Window owner, CryptoProcessorException ex);
        bool HandleErrorUnknownException(IWin32Window owner, Exception ex);

        /// <summary>
        /// Generic dialogs take the owner window, a title, the message text and the button
        /// captions, and return the DialogResult of the button the user picked.
        /// </summary>
        DialogResult ShowYesNoDialog(IWin32Window owner, string title, string question, string yesOption, string noOption);
        DialogResult ShowOkCancelDialog(IWin32Window owner, string title, string question, string okOption, string cancelOption);
        DialogResult ShowRetryCancelDialog(IWin32Window owner, string title, string question, string retryOption, string cancelOption);
        DialogResult ShowOkDialog(IWin32Window owner, string title, string hint, string okOption);
        DialogResult ShowMessageBox(IWin32Window owner, string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon);

        // For communication between GUI and OLCryptoEngine
        void RegisterObjectForNotification(object viewSource);
        /// <summary>
        /// Removes a view source that was registered for notifications by the method above.
        /// </summary>
        void UnRegisterObjectForNotification(object viewSource);
        NotificationController NotficationController { get; }

        // Shenanigans with key import dialog
        bool KmgmtDoKeyImport(IEnumerable<string> keyFileNames);
    }
}
