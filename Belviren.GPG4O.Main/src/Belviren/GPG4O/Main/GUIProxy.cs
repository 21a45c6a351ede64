/*
 * The add-in's user interface as the crypto engine sees it (IGUIProxy): the panes it places in the
 * host's windows, the questions and errors of sending, the add-in's notifications and the key
 * import of key files found in mails. Dialogs use the task-dialog wrappers of Dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Dialogs;
using Belviren.GPG4O.Main.Forms;
using Belviren.KeyManagement;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OutlookCommon.Notifications;
using Belviren.OutlookCommon.TXPanel;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main
{
    public sealed class GUIProxy : IGUIProxy
    {
        public static readonly GUIProxy Instance = new GUIProxy();

        private readonly NotificationController notificationController = new NotificationController();

        /// <summary>
        /// The host windows registered for notifications; while there is one, the notifications are
        /// shown through the fallback view.
        /// </summary>
        private readonly HashSet<object> notificationSources = new HashSet<object>();

        private AlternativeNotificationView notificationView;

        private GUIProxy()
        {
        }

        #region Panes

        /// <summary>
        /// The PGP status strip above a mail in the explorer's reading area.
        /// </summary>
        public object CreateExtraPaneReading(object explorer, object data)
        {
            return new ExtraPaneReading().Show<GPG_ReadingPane>(explorer, data);
        }

        /// <summary>
        /// The PGP status strip above a mail opened in its own window.
        /// </summary>
        public object CreateExtraPaneReadingInspector(object inspector, object data)
        {
            return new ExtraPaneInspector().Show<GPG_ReadingPane>(inspector, data);
        }

        /// <summary>
        /// The send-options strip above a mail being composed in its own window.
        /// </summary>
        public object CreateExtraPaneSendOptionsInspector(object inspector, object data)
        {
            return new ExtraPaneInspector().Show<GPG_SendOptionsPane>(inspector, data);
        }

        /// <summary>
        /// The send-options strip above an inline reply in the explorer's reading area.
        /// </summary>
        public object CreateExtraPaneSendOptionsInlineResponse(object explorer, object data)
        {
            return new ExtraPaneInlineResponse().Show<GPG_SendOptionsPane>(explorer, data);
        }

        /// <summary>
        /// The add-in has no notification pane of its own: no pane is placed.
        /// </summary>
        public object CreateExtraPaneExplorerNotification(object explorer, object data) => null;

        public object CreateExtraPaneInspectorNotification(object inspector, object data) => null;

        /// <summary>
        /// Closing the pane form removes its container from the window too.
        /// </summary>
        public void HideExtraPane(object extraPane)
        {
            (extraPane as Form)?.Close();
        }

        #endregion

        public void InvalidateRibbon()
        {
            Environment.ThisAddinBase?.Ribbon?.Invalidate();
        }

        #region Sending

        /// <summary>
        /// No problem is settled here: the caller then tells the user that the send options are
        /// invalid.
        /// </summary>
        public bool ShowSendOptionsProblemDialog(IWin32Window owner, ESendOptionsProblem eSendOptionsProblem)
        {
            GupLogger.LogString("Send options problem: " + eSendOptionsProblem, GupLogger.EGupLogType.Debug);
            return false;
        }

        public bool HandleErrorMissingPGPStyle(IWin32Window owner, List<SendOptions.PgpStyle> allowedStyles, CryptoProcessorException ex, out SendOptions.PgpStyle pgpStyle)
        {
            pgpStyle = SendFormatDialog.Show(owner, allowedStyles);
            return pgpStyle != SendOptions.PgpStyle.None;
        }

        /// <summary>
        /// Asks whether to encrypt to the untrusted keys anyway; yes trusts all of them for this
        /// mail.
        /// </summary>
        public bool HandleErrorUntrustedKeys(IWin32Window owner, CryptoProcessorException ex, out SendOptions.TrustKeys trustKeys)
        {
            bool trust = YesNoDialog.Show(owner, AppResources.are(), ex.Message, AppResources.getYes(), AppResources.getNo()) == DialogResult.Yes;
            trustKeys = trust ? SendOptions.TrustKeys.TrustAll : SendOptions.TrustKeys.NoTrust;
            return trust;
        }

        public bool HandleErrorInvalidKeys(IWin32Window owner, CryptoProcessorException ex)
        {
            MessageBox.Show(owner, ex.Message, AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Asks whether to send without encryption when recipients' keys are missing.
        /// </summary>
        public bool HandleErrorMissingKeys(IWin32Window owner, CryptoProcessorException ex, RecipientResolver recipientResolver, out bool sendUnencrypted)
        {
            sendUnencrypted = YesNoDialog.Show(owner, AppResources.are(), ex.Message, AppResources.getYes(), AppResources.getNo()) == DialogResult.Yes;
            return sendUnencrypted;
        }

        /// <summary>
        /// Yes processes the mail again, No sends it without encryption and signature, anything
        /// else cancels the send.
        /// </summary>
        public DialogResult HandleErrorMailAlreadyProcessed(IWin32Window owner, CryptoProcessorException ex)
        {
            switch (ChoiceDialog.Show(owner, AppResources.are(), ex.Message, AppResources.getYes(), AppResources.getNo(), AppResources.Button_Cancel()))
            {
                case 1:
                    return DialogResult.Yes;
                case 2:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }

        public bool HandleErrorUnknownException(IWin32Window owner, Exception ex)
        {
            GupLogger.LogException(ex);
            MessageBox.Show(owner, ex.Message, AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        #endregion

        #region Dialogs

        public DialogResult ShowYesNoDialog(IWin32Window owner, string title, string question, string yesOption, string noOption)
        {
            return YesNoDialog.Show(owner, title, question, yesOption, noOption);
        }

        public DialogResult ShowOkCancelDialog(IWin32Window owner, string title, string question, string okOption, string cancelOption)
        {
            return OkCancelDialog.Show(owner, title, question, okOption, cancelOption);
        }

        public DialogResult ShowRetryCancelDialog(IWin32Window owner, string title, string question, string retryOption, string cancelOption)
        {
            return RetryCancelDialog.Show(owner, title, question, retryOption, cancelOption);
        }

        public DialogResult ShowOkDialog(IWin32Window owner, string title, string hint, string okOption)
        {
            return OkDialog.Show(owner, title, hint, okOption);
        }

        public DialogResult ShowMessageBox(IWin32Window owner, string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, message, title, buttons, icon);
        }

        #endregion

        #region Notifications

        public void RegisterObjectForNotification(object viewSource)
        {
            if (notificationSources.Add(viewSource) && notificationView == null)
            {
                notificationView = new AlternativeNotificationView(notificationController);
            }
        }

        public void UnRegisterObjectForNotification(object viewSource)
        {
            if (notificationSources.Remove(viewSource) && notificationSources.Count == 0 && notificationView != null)
            {
                notificationView.Dispose();
                notificationView = null;
            }
        }

        public NotificationController NotficationController => notificationController;

        #endregion

        /// <summary>
        /// Key files found in a mail are shown in the key manager's import preview.
        /// </summary>
        public bool KmgmtDoKeyImport(IEnumerable<string> keyFileNames)
        {
            string[] files = keyFileNames.ToArray();
            KeyMgmtLogic.ImportKeyDataWithPreview(files);
            return files.Length > 0;
        }
    }
}
