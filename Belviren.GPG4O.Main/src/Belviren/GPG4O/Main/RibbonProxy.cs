/*
 * Routes Outlook ribbon button clicks and ribbon state queries to the add-in's dialogs, key store
 * and attachment processors. Click handlers open dialogs or act on the selected attachments. Query
 * handlers return the booleans the ribbon uses to show or enable controls. Most attachment work
 * goes through HandleAttachmentInSelection, which resolves the current attachment selection from
 * the ribbon context or the active window and runs a per-attachment predicate. The key-management
 * window is a shared instance: hooks and events are attached before it is shown, and a
 * delete-warning check runs before each key change.
 */
#region Using

using System;
using System.IO;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPG4O.Main.Forms;
using Belviren.GPG4O.Main.Licensing;
using Belviren.GPG4O.Main.Logic;
using Belviren.GPG4O.Main.RuleEditor;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Environment = Belviren.GPG4O.Main.Environment;
using Exception = System.Exception;
using View = Microsoft.Office.Interop.Outlook.View;

#endregion

namespace Belviren.GPG4O.Main
{
    /// <summary>
    /// Holds no instance state, so every ribbon callback can share the single Instance.
    /// </summary>
    public sealed class RibbonProxy : IRibbonProxy
    {

        #region Constructor, Singleton

        private RibbonProxy()
        {
        }

        /// <summary>
        /// Only instance, since the constructor is private.
        /// </summary>
        public static readonly IRibbonProxy Instance = new RibbonProxy();

        #endregion Constructor, Singleton

        #region Ribbon callbacks

        public void OnOpenAboutDlg(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            try
            {
                using (new GupAutomaticLogger("Ribbon_OpenAbut"))
                {
                    InfoForm infoForm = new InfoForm();
                    // A Yes result from the info dialog starts a mail to support; other results
                    // just close it.
                    if (infoForm.ShowDialog(new ParentWin32Window()) == DialogResult.Yes)
                    {
                        Tools.SendMailToSupport();
                    }
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
        }

        public void OnTestTrigger(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
        }

        public void OnOptions(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            try
            {
                LicenseInformationFacade.DoHintLicenseType();
                using (new GupAutomaticLogger("Ribbon_Options"))
                {
                    SetThreadDPICntx();
                    new ConfigDialog.GupConfig(string.Empty).ShowDialog(new ParentWin32Window());
                    // Invalidating makes the ribbon ask every state callback again, so option
                    // changes show up at once; ribbonUi may be null, and then nothing is
                    // refreshed.
                    ribbonUi?.Invalidate();
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
        }

        public void OnSendingRules(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            RuleOverview.Show();
        }

        /// <summary>
        /// Returns true when some account's settings name this key. The out value is the account's
        /// display name, or its email address when the display name is empty, and stays empty when
        /// nothing is found. The same method also serves as the key-management window's
        /// UseKeyAsDefaultForAppHook.
        /// </summary>
        private bool GetAccountSettingsDisplayNameByKeyId(string keyId, out string displayName)
        {
            displayName = string.Empty;
            AccountSettings settings = Config.Config.Instance.FindAccountSettingsByKey(keyId, false);
            bool bHaveSecondaryAccountRs = settings != null;
            if (settings != null)
            {
                displayName = string.IsNullOrEmpty(settings.DisplayName) ? settings.AccountEmailAddress : settings.DisplayName;
            }
            return bHaveSecondaryAccountRs;
        }

        private void OnKeyManagement_BeforeKeyChanged(object sender, KeyManagement.KeyMngmt.BeforeKeyChangeEventArgs e)
        {
            // Only delete actions are checked; every other key action, or a null argument, passes
            // through untouched.
            if (e == null || e.KeyAction != KeyManagement.KeyMngmt.EKeyAction.DelKey)
            {
                return;
            }
            var key = e.Key;
            // Looks the key up by its long ID, both among secret keys and in account settings.
            string keyId = key.MaxKeyId(MaxKeyIdType.LongID);
            // True when at least one secret key with this ID matches the OR-combined usage mask.
            bool bIsDefaultForPrimaryAccountRs = GnuPGKeyList.Instance().SecretKeys(keyId, (GnuPGKeyCacheObject.EKeyUsage)(0x02 | 0x04 | 0x08 | 0x10 | 0x20 | 0x40), false).Count > 0;
            bool bIsDefaultForSecondaryAccountRs = GetAccountSettingsDisplayNameByKeyId(keyId, out var otherConfigName);
            // The warning appears only when both checks hit, and the second one supplies the
            // account name shown in the text.
            if (bIsDefaultForPrimaryAccountRs && bIsDefaultForSecondaryAccountRs)
            {
                var warning = string.Format(Resources.GppAddInResManager.GetString("KeyMngm_WarningDelKeyMail1"), key.UserIDAsString, otherConfigName);
                // Button2 makes No the default, so pressing Enter keeps the key.
                var dr = MessageBox.Show(sender as IWin32Window, warning, Resources.GppAddInResManager.GetString("KeyMngm_WarningDelKeyTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                // OR-assignment keeps a cancel already set by another handler; a Yes answer never
                // clears it.
                e.CancelAction |= dr == DialogResult.No;
            }
        }

        public void OnKeyManagement(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            using (new GupAutomaticLogger())
            {
                using (new GupLengthyActionCursor())
                {
                    try
                    {
                        SetThreadDPICntx();
                        LicenseInformationFacade.DoHintLicenseType();

                        GupLogger.LogString("Ribbon_KeyAdmin", GupLogger.EGupLogType.Debug);
                        KeyManagement.KeyMngmt keyMngmt = KeyManagement.KeyMngmt.Instance;
                        // Hooks, the config watcher and event handlers are attached only while the
                        // window is hidden, right before Show. When it is already open, the code
                        // just restores and focuses it.
                        if (!keyMngmt.Visible)
                        {
                            keyMngmt.SendMailWithAttachmentsHook = Tools.CreateAndShowMailWithAttachments;
                            keyMngmt.UseKeyAsDefaultForAppHook = GetAccountSettingsDisplayNameByKeyId;
                            keyMngmt.ConfigWatcher = new Config.ConfigWatcherWrapper();
                            keyMngmt.KeylistUpdated += KeyDataNotificationAdapter.Instance.OnKeyListChanged;
                            keyMngmt.BeforeKeyChange += OnKeyManagement_BeforeKeyChanged;
                            ParentWin32Window parent = new ParentWin32Window();
                            // Sets the DPI context against the same parent window that is then
                            // used to center the form.
                            SetThreadDPICntx(parent);
                            keyMngmt.Show();
                            // Centering must follow Show, because the form needs a window before
                            // it can be positioned.
                            Tools.CenterFormToOutlookWindow(parent.Handle, keyMngmt);
                        }
                        keyMngmt.WindowState = FormWindowState.Normal;
                        keyMngmt.Focus();
                    }
                    catch (Exception ex)
                    {
                        GupLogger.LogException(ex);
                    }
                }
            }
        }

        public void OnImportLicenseFile(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // Saves the attachment to a temporary file because the license import takes a file
            // path. The import result replaces the detection result, so a detected but rejected
            // file counts as not handled. The about dialog opens only after a successful import.
            bool LicHandle(Attachment attachment)
            {
                using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                {
                    bool isLic = (attachmentLayer.GetItemProcessor<LicenseProcessorAttachment>() as LicenseProcessorAttachment).IsLicenseAttachment;
                    if (isLic)
                    {
                        using (TempFileHelper tempFile = new TempFileHelper())
                        {
                            attachmentLayer.SaveAsFile(tempFile.Filename);
                            isLic = LicenseInformationFacade.ImportLicenseFile(tempFile.Filename, false);
                        }
                    }
                    if (isLic)
                    {
                        OnOpenAboutDlg(control, ribbonUi);
                    }
                    return isLic;
                }
            }

            // Importing runs only when both policy flags are false. anyMatch is true, so the loop
            // stops after the first attachment that imports.
            if (!(bool)(ConfigProperty<bool, int>)PolicyConfig.GetTertiaryPolicyFlagOne()
                && !(bool)(ConfigProperty<bool, int>)PolicyConfig.GetTertiaryPolicyFlagTwo())
            {
                HandleAttachmentInSelection(control, true, LicHandle);
            }
        }

        public void OnImportPublicKey(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            bool publicKeyHandle(Attachment attachment)
            {
                using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                {
                    // Imports the attachment's raw data only when the key logic allows its PGP
                    // content; otherwise the handler returns false.
                    if (KeyManagement.KeyMgmtLogic.IsImportAllowed((attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>() as CryptoProcessorAttachment).PGPFile))
                        return KeyManagement.KeyMgmtLogic.ImportKeyData(attachmentLayer.Data, null, new ParentWin32Window());
                }

                return false;
            }

            // anyMatch is false, so every selected attachment is tried. The combined result is
            // ignored.
            HandleAttachmentInSelection(control, false, publicKeyHandle);
        }

        public void OnDecryptFolder(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            SetThreadDPICntx();
            if (OutlookLifeTime.HasAnyFullyRunningExplorerDecryptionFolder || OutlookFolder.GetCurrentFolder(null, false, true).AllowDecryption)
                new AboutForm().Show(new ParentWin32Window());
            else
            {
                var fdDecrypt = new ExportFolderDecrypt();
                fdDecrypt.ShowDialog(new ParentWin32Window());
            }
        }

        private void SetThreadDPICntx(ParentWin32Window p_window = null)
        {
            if (p_window == null)
                p_window = new ParentWin32Window();
            // The thread DPI context is changed only when configuration allows it and the Outlook
            // version check passes; otherwise this does nothing.
            if ((bool)Environment.Config.AllowSettingDpiContext && GupOutlookCommon.IsOL2016_OR_2019)
                GupDpiHelper.SetThreadDPIContexWnd(p_window.Handle);
        }

        #endregion Ribbon callbacks

        #region Ribbon Dynamic Properties

        /// <summary>
        /// Falls back to the active window's Attachments property through dynamic dispatch. Any
        /// failure, such as a window without that property, returns null. The window and view
        /// references are released in finally, while the returned selection is left for the caller
        /// to release.
        /// </summary>
        private static AttachmentSelection ForceAttachmentSelection()
        {
            AttachmentSelection attachmentSelection = null;
            dynamic itemSelection = null;
            View view = null;
            try
            {
                itemSelection = OlTools.ActiveWindow();
                if (itemSelection is Explorer)
                    view = (itemSelection as Explorer).CurrentView;
                attachmentSelection = (itemSelection as dynamic).Attachments;
                return attachmentSelection;
            }
            catch
            {
                return null;
            }
            finally
            {
                ComUtils.ReleaseComObject(view);
                ComUtils.ReleaseComObject(itemSelection);
            }
        }

        private static AttachmentSelection GetAttachmentSelection(IRibbonControl control)
        {
            AttachmentSelection attachmentSelection = null;
            try
            {
                // When the ribbon context already is an attachment selection it is returned as is.
                // Otherwise the context is released and the active window is asked instead.
                dynamic rContext = control.Context;
                if (rContext is AttachmentSelection)
                    attachmentSelection = rContext;
                else
                {
                    attachmentSelection = ForceAttachmentSelection();
                    ComUtils.ReleaseComObject(rContext);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
            // Returns null when an exception was logged or both lookups failed.
            return attachmentSelection;
        }

        public bool IsPublicKey(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // Enabled when any selected attachment holds PGP data that the key logic allows to be
            // imported.
            return HandleAttachmentInSelection(control, true, (attachment) =>
            {
                using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                {
                    return KeyManagement.KeyMgmtLogic.IsImportAllowed((attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>() as CryptoProcessorAttachment).PGPFile);
                }
            });
        }

        public bool IsLicenseFile(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // When policy flag one is set, the control is reported as not applicable without
            // touching the selection.
            if ((bool)(ConfigProperty<bool, int>)PolicyConfig.GetTertiaryPolicyFlagOne())
                return false;
            try
            {
                // Before the add-in finishes initializing, this returns false so the ribbon does
                // not query the attachment processors.
                if (!Environment.GlobalAddin.AddInInitialized)
                    return false;
                return HandleAttachmentInSelection(control, true, (attachment) =>
                {
                    using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                    {
                        return (attachmentLayer.GetItemProcessor<LicenseProcessorAttachment>() as LicenseProcessorAttachment).IsLicenseAttachment;
                    }
                });
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
            return false;
        }

        public bool IsExportDecryptedVisible(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // The export-decrypted control is visible only while the root policy flag is false.
            return !(bool)PolicyConfig.GetRootPolicyFlagOne();
        }

        public bool IsRibbonVisible(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // Globals are ensured first, because the ribbon may ask for visibility before anything
            // else has run.
            Environment.GlobalAddin.EnsureAddinGlobals();
            using (new GupAutomaticLogger())
            {
                if (!Environment.GlobalAddin.AddInInitialized)
                    return false;
                // The ribbon is hidden while the restriction check reports a misconfiguration.
                return !Environment.ConfigRestriction.RestrictGPG4OMisconfiguration(false);
            }
        }

        public bool IsActiveMode(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            return true;
        }

        public bool IsGnuPGStarted(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            return FeatureManager.Instance.CanUseGnuPG;
        }

        public bool IsGroupEnabled(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // Requires an active window and then checks the three attachment tests in order,
            // stopping at the first true one.
            return OlTools.HaveActiveWindow && (IsPublicKey(control) || IsLicenseFile(control) || IsEncryptedFile(control));
        }

        public bool IsEncryptedFile(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            // allowMultipleSelection is false, so selecting more than one attachment disables this
            // control even when all of them are encrypted.
            return HandleAttachmentInSelection(control, true, attachment =>
            {
                using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                {
                    return (attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>() as CryptoProcessorAttachment).IsPgpEncrypted;
                }
            }, false);
        }

        public void OnSaveDecryptedAttachment(IRibbonControl control, IRibbonUI ribbonUi = null)
        {
            bool DecHandle(Attachment attachment)
            {
                using (AttachmentLayer attachmentLayer = new AttachmentLayer(attachment))
                {
                    CryptoProcessorAttachment cryptoAttachment = attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>() as CryptoProcessorAttachment;
                    // Only PGP-encrypted attachments reach the save dialog; others count as not
                    // handled.
                    if (cryptoAttachment.IsPgpEncrypted)
                        return SaveDecryptedAttachment(cryptoAttachment);
                    return false;
                }
            }
            HandleAttachmentInSelection(control, true, DecHandle);
        }

        private static bool SaveDecryptedAttachment(CryptoProcessorAttachment attachment)
        {
            try
            {
                // An empty real file name throws, and the catch below logs it, shows the failure
                // message and returns false.
                if (string.IsNullOrEmpty(attachment.RealFileName))
                {
                    throw new ArgumentNullException("attachment.RealFileName");
                }
                string docPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // The path is built only to get the default extension; for "report.pdf" DefaultExt
                // becomes ".pdf".
                string path = docPath + "\\" + attachment.RealFileName;

                SaveFileDialog saveFileDialog1 = new SaveFileDialog
                {
                    FileName = attachment.RealFileName,
                    InitialDirectory = docPath,
                    Filter = Resources.GppAddInResManager.GetString("MainAcRabbonProxy_filter1"),
                    RestoreDirectory = true,
                    AddExtension = true,
                    DefaultExt = Path.GetExtension(path)
                };

                //show save file dialog
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    //delete the file before writing it
                    File.Delete(saveFileDialog1.FileName);

                    //write attachment to new file
                    File.WriteAllBytes(saveFileDialog1.FileName, attachment.DecryptedData);
                    // A cancelled dialog skips this and falls through to return false.
                    return true;
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                // Any failure here, including a file write error, leads to this error box followed
                // by a false result.
                MessageBox.Show(new ParentWin32Window(), Resources.GppAddInResManager.GetString("ExportDecrypt_ExportFailedText"), Resources.GppAddInResManager.GetString("KeyMngm_WarningDelKeyTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Returns whether one attachment matched or was handled; HandleAttachmentInSelection
        /// combines the results.
        /// </summary>
        private delegate bool AttachmentPredicate(Attachment attachment);

        /// <summary>
        /// With anyMatch, returns true at the first attachment where dlg succeeds. Without it,
        /// returns the AND of all results, so true, false, true gives false. result starts true only
        /// without anyMatch, so there a null selection, an empty one or only invalid items returns
        /// true; with anyMatch they return false. Exceptions from one
        /// attachment are logged and leave result unchanged.
        /// </summary>
        private bool HandleAttachmentInSelection(IRibbonControl control, bool anyMatch, AttachmentPredicate dlg, bool allowMultipleSelection = true)
        {
            bool result = !anyMatch;
            AttachmentSelection attachmentSelection = GetAttachmentSelection(control);
            using (GupComAutoRelease attachmentSelectionAr = new GupComAutoRelease(attachmentSelection, false))
            {
                if (attachmentSelectionAr.ValidComObj)
                {
                    // Returns false before any predicate runs when single selection is required
                    // and several attachments are selected.
                    if (!allowMultipleSelection && attachmentSelection.Count > 1)
                        return false;
                    // Outlook collections are 1-based, so the loop runs from 1 to Count inclusive.
                    for (int i = 1; i <= attachmentSelection.Count; i++)
                    {
                        // Each attachment is wrapped for release when its iteration ends,
                        // including an early return from inside the using block.
                        using (GupComAutoRelease attachmentAr = new GupComAutoRelease(attachmentSelection[i]))
                        {
                            try
                            {
                                if (attachmentAr.ValidComObj)
                                {
                                    bool handled = dlg(attachmentAr.Item);
                                    if (anyMatch && handled)
                                        return true;
                                    result &= handled;
                                }
                            }
                            catch (Exception ex)
                            {
                                GupLogger.LogException(ex);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion Ribbon Dynamic Properties
    }
}
