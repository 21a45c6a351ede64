/*
 * Carries out key-management actions for the user interface: deleting, disabling, enabling,
 * exporting, copying, uploading and importing OpenPGP keys through the GnuPG wrapper. Each action
 * first checks FeaturePolicies flags and returns quietly when denied, then often asks for
 * confirmation, shows a ProgressDialog when more than one key is involved, and calls GnuPG once
 * per key. The shared ConfigWachter field, when set, is suspended while keys with secret parts are
 * deleted or disabled, resumed in finally blocks, and then told which kind of change happened.
 * File and clipboard exports funnel into ExportKeyToFile or ExportMultipleIntern, and imports from
 * clipboard, file or file dialog all end in ImportKeyData.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GupGui;
using Belviren.GPG;
using GupGui.TaskDialog;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System.Linq.Expressions;
using Environment = System.Environment;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// All members are static, so every caller shares the single ConfigWachter field declared at
    /// the end of the class.
    /// </summary>
    public static class KeyMgmtLogic
    {
        /// <summary>
        /// Does nothing while ConfigWachter is unassigned, so callers need no null check; every
        /// call in this class is paired with ConfigWatcherResume in a finally block.
        /// </summary>
        public static void ConfigWatcherSuspend()
        {
            if (ConfigWachter != null)
            {
                ConfigWachter.Suspend();
            }
        }
        /// <summary>
        /// Counterpart of ConfigWatcherSuspend, likewise a no-op when no watcher is assigned.
        /// </summary>
        public static void ConfigWatcherResume()
        {
            if (ConfigWachter != null)
            {
                ConfigWachter.Resume();
            }
        }

        /// <summary>
        /// Passes the kind of change that just happened (missing, revoked or deactivated) and the
        /// owner window on to the watcher; skipped when no watcher is set.
        /// </summary>
        public static void ConfigWatcherSetEventHandler(IWin32Window parent, bool missing, bool revoked, bool deactivated)
        {
            if (ConfigWachter != null)
            {
                ConfigWachter.SetSpecializedEvent(parent, missing, revoked, deactivated);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes each key by fingerprint and returns true if at least
        /// one GnuPG deletion succeeded. Empty input, a denying policy or any answer other than Yes
        /// return false without touching a key. A GnuPGException on one key is logged and shown,
        /// and the loop goes on, so with three keys and one failure the result is still true.
        /// </summary>
        internal static bool ConfirmAndDeleteKeys(IWin32Window parent, ICollection<ExtendedKey> keys)
        {
            if (keys.Count == 0)
            {
                return false;
            }

            ProgressDialog pgDlg;
            DialogResult ret;
            // One flag picks both the policy and the dialog: a single key with a secret part puts
            // the whole batch under DenyDeleteKeyPair instead of DenyDeletePubKey.
            bool deleteSecret = keys.Any(p => p.IsSecretKey);
            if (!deleteSecret)
            {
                if (FeaturePolicies.DenyDeletePubKey)
                {
                    return false;
                }
                // MessageBoxDefaultButton.Button2 makes No the answer when the user just presses
                // Enter.
                ret = MessageBox.Show(parent, UiResources.ResourceText48(), UiResources.ResourceText4(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }
            else
            {
                if (FeaturePolicies.DenyDeleteKeyPair)
                {
                    return false;
                }

                // Only the message text differs between one and several key pairs; both boxes use
                // a warning icon and default to No.
                if (keys.Count > 1)
                {
                    ret = MessageBox.Show(parent, UiResources.ResourceText50(), UiResources.ResourceText5(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                }
                else
                {
                    ret = MessageBox.Show(parent, UiResources.ResourceText49(), UiResources.ResourceText5(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                }
            }
            if (ret != DialogResult.Yes)
            {
                return false;
            }
            // Suspends the watcher only when a secret key is involved; the finally block resumes
            // it under the same condition, so the calls stay paired even if something throws.
            if (deleteSecret)
            {
                ConfigWatcherSuspend();
            }
            pgDlg = null;
            bool delDone = false;
            try
            {
                // The progress dialog exists only for more than one key; otherwise pgDlg stays
                // null, which the loop and the finally block check.
                if (keys.Count > 1)
                {
                    pgDlg = new ProgressDialog(string.Empty, false);
                    pgDlg.Show(parent);
                }

                int cntEntry = 1;
                foreach (ExtendedKey key in keys)
                {
                    if (pgDlg != null)
                    {
                        // cntEntry starts at 1 and is post-incremented, so with three keys the
                        // dialog shows 1 of 3, 2 of 3, 3 of 3.
                        pgDlg.SetProgressValue(cntEntry++, keys.Count, UiResources.ResourceText29());
                    }
                    // Only GnuPGException is caught per key; any other exception leaves the loop
                    // and skips the watcher event, while the finally block still resumes the
                    // watcher and closes the dialog.
                    try
                    {
                        Belviren.GPG.GnuPG.DeletePublicKey(key.Fingerprint);
                        delDone = true;
                    }
                    catch (GnuPGException gpgEx)
                    {
                        GupLogger.LogException(gpgEx);
                        MessageBox.Show(parent, UiResources.ResourceText70(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // Reports a missing-key change only when something was deleted; the revoked and
                // deactivated flags stay false here.
                ConfigWatcherSetEventHandler(parent, delDone, false, false);
            }
            finally
            {
                if (deleteSecret)
                {
                    ConfigWatcherResume();
                }
                pgDlg?.Close();
            }
            return delDone;
        }

        /// <summary>
        /// Disables each non-null key by BestKeyId and returns true once at least one call ran. A
        /// caller may pass a ProgressDialog to reuse across operations: this method closes it at
        /// the end only if it created it or the dialog was hidden when the method started, so a
        /// dialog the caller already showed stays open. With a single key a passed dialog is
        /// neither shown nor closed.
        /// </summary>
        internal static bool DisableSelectedKeys(IWin32Window parent, ICollection<ExtendedKey> keys, ProgressDialog pgDlg)
        {
            if (FeaturePolicies.DenyEnableDisableKey)
            {
                return false;
            }

            bool requiresCloseDlgAtEnd = false;
            bool atLeastOneOperationDone = false;
            bool multiple = keys.Count > 1;
            requiresCloseDlgAtEnd = false;
            bool containsSecretKey = false;
            try
            {
                // Assigned inside try so the finally block can read it; its initial false keeps
                // Resume from running if this line throws before Suspend.
                containsSecretKey = keys.Any(p => p.IsSecretKey);
                if (containsSecretKey)
                {
                    ConfigWatcherSuspend();
                }

                if (multiple)
                {
                    if (pgDlg == null)
                    {
                        requiresCloseDlgAtEnd = true;
                        pgDlg = new ProgressDialog(string.Empty, false);
                    }
                    // |= keeps the true set for a newly created dialog and adds the case of a
                    // passed but hidden dialog.
                    requiresCloseDlgAtEnd |= !pgDlg.Visible;
                    pgDlg.Show(parent);
                }

                int cnt = 1;
                foreach (ExtendedKey key in keys)
                {
                    // multiple guarantees pgDlg is non-null here, since it was either passed in or
                    // created above.
                    if (multiple)
                    {
                        pgDlg.SetProgressValue(cnt++, keys.Count, UiResources.ResourceText31());
                    }
                    // Null entries are skipped but still counted in the progress numbers, because
                    // cnt has already advanced.
                    if (key != null)
                    {
                        // Exceptions from DisableKey are not caught; they leave the loop, and
                        // later keys stay untouched, after the finally block resumes the watcher
                        // and closes an owned dialog.
                        Belviren.GPG.GnuPG.DisableKey(key.BestKeyId);
                        atLeastOneOperationDone = true;
                    }
                }
                // Signals a deactivated change only when at least one key was actually disabled.
                ConfigWatcherSetEventHandler(parent, false, false, atLeastOneOperationDone);
            }
            finally
            {
                if (containsSecretKey)
                {
                    ConfigWatcherResume();
                }

                if (requiresCloseDlgAtEnd && pgDlg != null)
                {
                    pgDlg.Close();
                }
            }
            return atLeastOneOperationDone;
        }

        /// <summary>
        /// Enables each key by BestKeyId and returns true once any call has run; a GnuPG failure
        /// propagates, with the finally block still closing the progress dialog. Unlike disabling,
        /// this path neither suspends ConfigWachter nor sends a watcher event.
        /// </summary>
        internal static bool EnableSelectedKeys(IWin32Window parent, ICollection<ExtendedKey> keys)
        {
            if (FeaturePolicies.DenyEnableDisableKey)
            {
                return false;
            }

            bool ret = false;
            ProgressDialog pgDlg = null;
            try
            {
                if (keys.Count > 1)
                {
                    pgDlg = new ProgressDialog(string.Empty, false);
                    pgDlg.Show(parent);
                }
                int cnt = 1;
                foreach (ExtendedKey key in keys)
                {
                    if (pgDlg != null)
                    {
                        pgDlg.SetProgressValue(cnt++, keys.Count, UiResources.ResourceText33());
                    }

                    Belviren.GPG.GnuPG.EnableKey(key.BestKeyId);
                    ret = true;
                }
            }
            finally
            {
                if (pgDlg != null)
                {
                    pgDlg.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Fallback used by ExportPublicKeysAsText when no delegate is supplied; it lists the
        /// exported files in a message box.
        /// </summary>
        private static void ShowSendMailWithAttachments(IEnumerable<string> fileNames)
        {
            MessageBox.Show("Sorry, we don´t support email sending anymore. Please send following files manually: " + Environment.NewLine + string.Join(Environment.NewLine, fileNames));
        }

        /// <summary>
        /// Receives the paths of exported key files and leaves it to the supplier what happens to
        /// them.
        /// </summary>
        public delegate void SendMailWithAttachmentsDelegate(IEnumerable<string> fileNames);
        /// <summary>
        /// Exports each public key through GnuPG and passes all resulting file paths, one per key
        /// in collection order, to myDelegate or, when it is null, to ShowSendMailWithAttachments.
        /// Nothing is exported when the policy check for the set fails.
        /// </summary>
        internal static void ExportPublicKeysAsText(ICollection<PrimaryPublicKey> keys, SendMailWithAttachmentsDelegate myDelegate)
        {
            if (!IsExportAllowedForAnyKey(keys))
            {
                return;
            }

            string[] tempFileNames = new string[keys.Count];
            int cnt = 0;
            foreach (PrimaryPublicKey pubKey in keys)
            {
                tempFileNames[cnt++] = GnuPG.ExportPublicKey(pubKey);
            }
            if (myDelegate != null)
            {
                myDelegate(tempFileNames);
            }
            else
            {
                ShowSendMailWithAttachments(tempFileNames);
            }
        }

        /// <summary>
        /// Exports one key and either puts its text, a fingerprint marker and the file itself on
        /// the clipboard, or moves the exported file to origFileName. Secret data is exported only
        /// when the key has a secret part and exportSecretKey is true; otherwise the
        /// public key is exported. ShowExportKeysDialog passes its export choice answer
        /// for that flag.
        /// </summary>
        internal static void ExportKeyToFile(ExtendedKey key, string origFileName, bool exportSecretKey, bool toClipboard)
        {
            if (!IsExportAllowedForExtendedKey(key))
            {
                return;
            }

            string exportFileName;
            if (key.IsSecretKey && exportSecretKey)
            {
                exportFileName = GnuPG.ExportSecretKey(key);
            }
            else
            {
                exportFileName = GnuPG.ExportPublicKey(key);
            }

            if (toClipboard)
            {
                // The exported file stays where GnuPG wrote it, because its path is also offered
                // as a file drop alongside the text.
                SetClipboardData(File.ReadAllText(exportFileName), new List<ClipboardKey> { new ClipboardKey(key.Fingerprint) }, new StringCollection { exportFileName });
            }
            else
            {
                // File.Move throws when the target exists, so any existing file is removed first;
                // File.Delete does nothing when no file is there.
                File.Delete(origFileName);
                File.Move(exportFileName, origFileName);
            }
        }

        /// <summary>
        /// Shared worker for multi-key file export and clipboard copy. Per key it exports secret or
        /// public data as ExportKeyToFile does, then either gathers text and file paths for one
        /// clipboard write after the loop or moves the file into destination under a name from
        /// GupGpgCommon.FilenameForKeyExport. destination is used only in the file branch; the
        /// clipboard caller passes null.
        /// </summary>
        private static void ExportMultipleIntern(IWin32Window parent, ICollection<ExtendedKey> keys, string destination, bool exportPrivateKeysOfSecPubKeyCombination, bool toClipboard)
        {
            if (!IsExportAllowedForAnyKey(keys))
            {
                return;
            }

            string exportFileName;
            ProgressDialog pgDlg = new ProgressDialog(string.Empty, false);
            pgDlg.Show(parent);
            try
            {
                int cnt = 1;
                StringBuilder sb = new StringBuilder();
                StringCollection fileDrop = new StringCollection();
                foreach (ExtendedKey key in keys)
                {
                    pgDlg.SetProgressValue(cnt++, keys.Count, UiResources.ResourceText30());
                    if (key.IsSecretKey && exportPrivateKeysOfSecPubKeyCombination)
                    {
                        exportFileName = GnuPG.ExportSecretKey(key);
                    }
                    else
                    {
                        exportFileName = GnuPG.ExportPublicKey(key);
                    }
                    if (toClipboard)
                    {
                        // Texts are appended without separators, so the clipboard text holds the
                        // exported blocks back to back in key order.
                        sb.Append(File.ReadAllText(exportFileName));
                        if (!string.IsNullOrEmpty(exportFileName))
                        {
                            fileDrop.Add(exportFileName);
                        }
                    }
                    else
                    {
                        GupGpgCommon.EFilenameTypeForExport filenameType = GupGpgCommon.EFilenameTypeForExport.Keyid;
                        // The FingerprintWithSecInfo name is chosen only when secret export was
                        // requested and the key list holds at least one secret key for BestKeyId;
                        // otherwise the Keyid form is used.
                        if (exportPrivateKeysOfSecPubKeyCombination && GnuPGKeyList.Instance().SecretKeys(key.BestKeyId, GnuPGKeyCacheObject.EKeyUsage.SCEA, false).Count > 0)
                        {
                            filenameType = GupGpgCommon.EFilenameTypeForExport.FingerprintWithSecInfo;
                        }
                        string dest = GupGpgCommon.FilenameForKeyExport(key, filenameType);
                        dest = Path.Combine(destination, dest);
                        // Deleting first lets the move replace an existing file;
                        // ShowExportKeysDialog asks the user beforehand about names that already
                        // exist.
                        File.Delete(dest);
                        File.Move(exportFileName, dest);
                    }
                }
                // The clipboard is written once after the loop, so all keys arrive together and an
                // exception during the loop leaves the clipboard as it was.
                if (toClipboard)
                {
                    List<ClipboardKey> clipboardKeys = new List<ClipboardKey>();
                    foreach (ExtendedKey clipboardKey in keys)
                    {
                        clipboardKeys.Add(new ClipboardKey(clipboardKey.Fingerprint));
                    }
                    SetClipboardData(sb.ToString(), clipboardKeys, fileDrop);
                }
            }
            finally
            {
                // The dialog closes even when an export or move throws; the exception still
                // reaches the caller, which shows and logs it.
                pgDlg.Close();
            }
        }

        /// <summary>
        /// Interactive export: returns silently on null or empty input or a denying policy, may ask
        /// how key pairs are treated, then offers a folder picker for several keys or a save dialog
        /// for one. Every exception inside is shown as an error balloon and logged, so callers
        /// never see it; the GupAutomaticLogger is disposed in the outer finally.
        /// </summary>
        internal static void ShowExportKeysDialog(IWin32Window parent, ICollection<ExtendedKey> keys, bool exportPrivateKeysOfSecPubKeyCombination, Control c)
        {
            bool exportSecretKeys;
            SaveFileDialog saveDlg;
            string msg;
            FolderBrowserDialog openDlg;
            List<ExtendedKey> keysToAskIfOverwrite;
            DialogResult exportChoiceAnswer;
            GupGpgCommon.EFilenameTypeForExport filenameType;
            GupAutomaticLogger l = new GupAutomaticLogger();

            try
            {
                msg = string.Empty;
                try
                {
                    if (keys == null || keys.Count == 0)
                    {
                        return;
                    }

                    if (!IsExportAllowedForAnyKey(keys))
                    {
                        return;
                    }

                    bool multiple = keys.Count > 1;
                    exportChoiceAnswer = exportPrivateKeysOfSecPubKeyCombination && keys.Any(p => p.IsSecretKey) ? DialogResult.Yes : DialogResult.None;
                    // The choice dialog appears only when the caller passed false and at least one
                    // key has a secret part. Its Yes answer sets exportSecretKeys, which selects
                    // FingerprintWithSecInfo names and is also passed on as the secret-export
                    // flag; OK or no dialog leaves Keyid names and public export. When the caller
                    // passes true, no dialog is shown and the answer is Yes if at least one key
                    // has a secret part, as if the user had chosen it.
                    if (!exportPrivateKeysOfSecPubKeyCombination)
                    {
                        if (keys.Any(p => p.IsSecretKey))
                        {
                            exportChoiceAnswer = ShowExportChoiceDialog(parent);
                            if (exportChoiceAnswer == DialogResult.Cancel)
                            {
                                return;
                            }
                        }
                    }
                    exportSecretKeys = exportChoiceAnswer == DialogResult.Yes;
                    filenameType = exportSecretKeys ? GupGpgCommon.EFilenameTypeForExport.FingerprintWithSecInfo : GupGpgCommon.EFilenameTypeForExport.Keyid;
                    if (multiple)
                    {
                        openDlg = new FolderBrowserDialog();
                        if (openDlg.ShowDialog(parent) != DialogResult.OK)
                        {
                            return;
                        }
                        // Keys whose generated name, built from PrimPubKey, already exists in the
                        // chosen folder are held back for an overwrite question.
                        keysToAskIfOverwrite = new List<ExtendedKey>();
                        foreach (ExtendedKey key in keys)
                        {
                            if (File.Exists(Path.Combine(openDlg.SelectedPath, GupGpgCommon.FilenameForKeyExport(key.PrimPubKey, filenameType))))
                            {
                                keysToAskIfOverwrite.Add(key);
                            }
                        }
                        // Non-conflicting keys are exported first without asking; the held-back
                        // keys follow in a second pass only after Yes, each pass with its own
                        // progress dialog.
                        List<ExtendedKey> keysExcept = keys.Except(keysToAskIfOverwrite).ToList();
                        ExportMultipleIntern(parent, keysExcept, openDlg.SelectedPath, exportSecretKeys, false);
                        if (keysToAskIfOverwrite.Count > 0 && DialogResult.Yes == MessageBox.Show(UiResources.ResourceText72(), UiResources.WarningCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                        {
                            //Overwrite all with duplicate names
                            ExportMultipleIntern(parent, keysToAskIfOverwrite, openDlg.SelectedPath, exportSecretKeys, false);
                        }
                        // The success message depends only on exportSecretKeys and appears after
                        // both passes.
                        msg = exportSecretKeys ? UiResources.ResourceText57() : UiResources.ResourceText60();
                        GuiHelper.ShowMsgOrBalloon(parent, msg, UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information, c);
                    }
                    else
                    {
                        saveDlg = new SaveFileDialog();
                        // Suggests the generated name and takes its extension as the default, so a
                        // name typed without an extension gets the same one added.
                        saveDlg.FileName = GupGpgCommon.FilenameForKeyExport(keys.ElementAt(0).PrimPubKey, filenameType);
                        saveDlg.AddExtension = true;
                        saveDlg.DefaultExt = Path.GetExtension(saveDlg.FileName);
                        if (saveDlg.ShowDialog(parent) != DialogResult.OK)
                        {
                            return;
                        }
                        // exportSecretKeys is passed as the secret-export flag, as in the
                        // multi-key branch.
                        ExportKeyToFile(keys.ElementAt(0), saveDlg.FileName, exportSecretKeys, false);
                        msg = exportSecretKeys ? UiResources.ResourceText56() : UiResources.ResourceText59();
                        GuiHelper.ShowMsgOrBalloon(parent, msg, UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information, c);
                    }
                }
                catch (Exception ex)
                {
                    GuiHelper.ShowMsgOrBalloon(parent, UiResources.ResourceText53(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error, null, 5, BalloonAlignment.BottomCenter);
                    GupLogger.LogException(ex);
                }
            }
            finally
            {
                l.Dispose();
            }
        }

        /// <summary>
        /// Shows a command-link task dialog with two custom buttons plus Cancel. Button IDs are
        /// DialogResult values cast to int, so the result casts straight back to OK, Yes or Cancel.
        /// Any &amp; is stripped from the two labels, since in Windows Forms text it marks an
        /// access key.
        /// </summary>
        internal static DialogResult ShowExportChoiceDialog(IWin32Window form)
        {
            TaskDialog taskDialog = new TaskDialog
            {
                MainIcon = TaskDialogIcon.None,
                WindowTitle = UiResources.WarningCaption(),
                MainInstruction = UiResources.ResourceText100(),
                Content = UiResources.ResourceText97()
            };

            List<TaskDialogButton> buttons = new List<TaskDialogButton>
            {
                new TaskDialogButton((int)DialogResult.OK, UiResources.ResourceText99().Replace(@"&", string.Empty)),
                new TaskDialogButton((int)DialogResult.Yes, UiResources.ResourceText98().Replace(@"&", string.Empty))
            };

            taskDialog.Buttons = buttons.ToArray();

            // OK is the default, so Enter picks the answer that leads to Keyid names and public
            // export.
            taskDialog.DefaultButton = (Int32)DialogResult.OK;
            taskDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
            taskDialog.UseCommandLinks = true;

            return (DialogResult)taskDialog.Show(form);
        }

        /// <summary>
        /// Copies keys through ExportMultipleIntern with secret export off, so only public data
        /// reaches the clipboard even for key pairs; the information box shown when any key has a
        /// secret part comes before the copy and does not stop it. Errors are shown as a balloon
        /// and logged.
        /// </summary>
        internal static void CopyKeysToClipboard(IWin32Window parent, List<ExtendedKey> keys, Control c)
        {
            if (!IsExportAllowedForAnyKey(keys))
            {
                return;
            }
            using (new GupAutomaticLogger())
            {
                if (keys.Exists(p => p.IsSecretKey))
                {
                    MessageBox.Show(parent, UiResources.ResourceText55(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                try
                {
                    ExportMultipleIntern(parent, keys, null, false, true);
                    GuiHelper.ShowMsgOrBalloon(parent, UiResources.ResourceText58(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information, c);
                }
                catch (Exception ex)
                {
                    GuiHelper.ShowMsgOrBalloon(parent, UiResources.ResourceText53(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error, null, 5, BalloonAlignment.BottomCenter);
                    GupLogger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Builds one DataObject with up to three formats: plain text, a file drop list, and the
        /// key list under a custom format named after the full type name of
        /// List&lt;ClipboardKey&gt;. Returns false at once when text is empty and both lists are
        /// null; when a list is non-null but empty and nothing else is given, the clipboard is
        /// still cleared and false is returned.
        /// </summary>
        private static bool SetClipboardData(string text, List<ClipboardKey> clipboardKeys, StringCollection fileDropList)
        {
            if (string.IsNullOrEmpty(text) && clipboardKeys == null && fileDropList == null)
            {
                return false;
            }

            Clipboard.Clear();
            DataObject copyData = new DataObject();
            // DataFormats.GetFormat registers the name when it is new, so every reader asking for
            // the same name gets the same format.
            DataFormats.Format clipboardFormat = DataFormats.GetFormat(typeof(List<ClipboardKey>).FullName);
            if (!string.IsNullOrEmpty(text))
            {
                copyData.SetText(text);
            }
            if (fileDropList != null && fileDropList.Count > 0)
            {
                copyData.SetFileDropList(fileDropList);
            }
            if (clipboardKeys != null && clipboardKeys.Count > 0)
            {
                // autoConvert false stores the list only under the custom format name.
                copyData.SetData(clipboardFormat.Name, false, clipboardKeys);
            }
            // Setting the clipboard only when at least one format was added avoids putting an
            // empty data object there.
            if (copyData.ContainsText() || copyData.ContainsFileDropList() || copyData.GetDataPresent(clipboardFormat.Name))
            {
                // The copy argument true keeps the data on the clipboard after the application
                // exits.
                Clipboard.SetDataObject(copyData, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Confirms, then uploads each key to one keyserver and fetches it back from the same
        /// server to count confirmed uploads. keyCntDstAll counts keys GnuPG reports as sent and
        /// keyCntDstSuccessful those it could import back; the summary message is chosen from both.
        /// </summary>
        internal static void UploadKeysToKeyserver(IWin32Window parent, ICollection<PrimaryPublicKey> keys, string keyserver)
        {
            if (FeaturePolicies.DenyUploadKey)
            {
                return;
            }
            if (keys.Count <= 0)
            {
                return;
            }

            string qKeys = string.Empty;
            // Each entry is prefixed with a newline, so two keys A and B give a newline, A, a
            // newline, B, and the list starts on its own line inside the message.
            foreach (PrimaryKey pubKey in keys)
            {
                qKeys = qKeys + Environment.NewLine + pubKey.QualifiedNameAndKey;
            }
            string msg;
            if (keys.Count > 1)
            {
                msg = string.Format(UiResources.ResourceText85(), qKeys, keyserver);
            }
            else
            {
                msg = string.Format(UiResources.ResourceText87(), qKeys, keyserver);
            }
            if (MessageBox.Show(parent, msg, UiResources.WarningCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }
            int keyCntDstAll = 0;
            int keyCntDstSuccessful = 0;
            ProgressDialog pgDlg = new ProgressDialog(string.Empty, false);
            pgDlg.Show(parent);
            try
            {
                int cnt = 1;
                foreach (PrimaryPublicKey key in keys)
                {
                    pgDlg.SetProgressValue(cnt++, keys.Count, UiResources.ResourceText35());
                    string keyText;
                    if (GnuPG.ExportPublicKeysToServer(key.LongKeyID, out keyText, keyserver))
                    {
                        //Key was send: Check if it was exported to destination keyserver
                        keyCntDstAll++;
                        // The round trip serves as the delivery check; keyText from the upload is
                        // overwritten here and never read.
                        if (GnuPG.ImportPublicKeysFromServer(key.LongKeyID, out keyText, keyserver))
                        {
                            keyCntDstSuccessful++;
                        }
                    }
                }
            }
            finally
            {
                if (pgDlg != null)
                {
                    pgDlg.Close();
                }
            }
            string qMsg;
            // For servers matching RegexConstants.KeysOpenPgpOrg with some keys sent but not
            // fetched back, the message gets sent count, total and difference: 3 sent of 4 keys
            // with 1 fetched back gives 3, 4 and 2. Every other case reports the fetched count
            // against the total.
            if (RegexConstants.KeysOpenPgpOrg.IsMatch(keyserver) && keyCntDstAll > keyCntDstSuccessful)
            {
                qMsg = string.Format(UiResources.ResourceText43(), keyCntDstAll, keys.Count, (keyCntDstAll - keyCntDstSuccessful));
            }
            else
            {
                qMsg = string.Format(UiResources.ResourceText42(), keyCntDstSuccessful, keys.Count);
            }
            MessageBoxIcon icon = MessageBoxIcon.Information;
            MessageBox.Show(parent, qMsg, UiResources.WarningCaption(), MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Imports key text from the clipboard; missing text, empty text and a failed or refused
        /// import all show the same error box and return false. The text becomes bytes through
        /// Encoding.Default, the system ANSI code page under .NET Framework, before it reaches
        /// ImportKeyData; exceptions from there are not caught.
        /// </summary>
        public static bool ImportKeyClipboard()
        {
            GupAutomaticLogger l = new GupAutomaticLogger();
            try
            {
                IDataObject dataObj = Clipboard.GetDataObject();

                if (dataObj == null || !dataObj.GetDataPresent(DataFormats.Text))
                {
                    MessageBox.Show(UiResources.ResourceText89(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    string data = dataObj.GetData(DataFormats.Text) as string;
                    if (string.IsNullOrEmpty(data))
                    {
                        MessageBox.Show(UiResources.ResourceText89(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    else
                    {
                        if (!ImportKeyData(Encoding.Default.GetBytes(data), null))
                        {
                            MessageBox.Show(UiResources.ResourceText89(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        return true;
                    }
                }
            }
            finally
            {
                l.Dispose();
            }
        }

        /// <summary>
        /// Reads the whole file and hands the bytes to ImportKeyData with parent as message-box
        /// owner. A null or empty name returns false, and any exception from reading or importing
        /// is logged and also returns false, without an error box.
        /// </summary>
        public static bool ImportKeyFile(string fileName, IWin32Window parent = null)
        {
            GupAutomaticLogger l = new GupAutomaticLogger();
            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        return ImportKeyData(File.ReadAllBytes(fileName), null, parent);
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex);
                }
                return false;
            }
            finally
            {
                l.Dispose();
            }
        }

        /// <summary>
        /// Opens a file picker and imports the chosen file; Cancel returns false. parent is passed
        /// on as null, so the import result box has no owner window.
        /// </summary>
        public static bool ImportKeyFileDlg(IWin32Window parent)
        {
            GupAutomaticLogger l = new GupAutomaticLogger();
            try
            {
                OpenFileDialog openDlg = new OpenFileDialog();
                openDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                openDlg.Filter = UiResources.ResourceText131();
                openDlg.FilterIndex = 1;
                openDlg.RestoreDirectory = true;
                if (openDlg.ShowDialog(parent) == DialogResult.OK)
                {
                    try
                    {
                        return ImportKeyFile(openDlg.FileName, parent: null);
                    }
                    catch (Exception ex)
                    {
                        GupLogger.LogException(ex);
                    }
                }
                return false;
            }
            finally
            {
                l.Dispose();
            }
        }

        /// <summary>
        /// Parses the bytes as a PGPFile and imports only data that holds a public or secret key,
        /// is not a revocation certificate and passes IsImportAllowed; anything else returns false
        /// without a message. After an import the evaluated status text is shown, with an error
        /// icon unless the all flag is set, and that flag is returned. Only on full success is
        /// keyMgmt refreshed and an AddKey event raised for each affected primary key.
        /// </summary>
        public static bool ImportKeyData(Byte[] keyData, KeyMngmt keyMgmt, IWin32Window parent = null)
        {
            bool ret;
            GupAutomaticLogger l = new GupAutomaticLogger();
            try
            {
                PGPFile pgpFile = new PGPFile(keyData, false);
                //either public or private key
                if ((pgpFile.IsPublicKey || pgpFile.IsSecretKey) && !pgpFile.IsRevoCert)
                {
                    if (IsImportAllowed(pgpFile))
                    {
                        // Public and secret key data alike go through ImportPublicKeyRaw with the
                        // original bytes.
                        StatusEvaluator.ImportResult importResult = GnuPG.ImportPublicKeyRaw(keyData);
                        bool all;
                        string msg = StatusEvaluator.GetEvaluatedStringAfterImport(importResult, out all);
                        MessageBoxIcon icon = all ? MessageBoxIcon.Information : MessageBoxIcon.Error;
                        // keyMgmt is the owner when given, otherwise parent, which may also be
                        // null.
                        MessageBox.Show(keyMgmt ?? parent, msg, UiResources.ResourceText6(), MessageBoxButtons.OK, icon);
                        if (all && keyMgmt != null)
                        {
                            keyMgmt.UpdateDataSource();
                        }
                        if (all && importResult.HasAffectedKeys())
                        {
                            foreach (KeyValuePair<Key, StatusEvaluator.ImportAffectionType> key in importResult.AffectedKeys)
                            {
                                // Only primary keys whose affection is not None raise the event;
                                // subkeys and unchanged keys are skipped.
                                if (key.Key is PrimaryKey && key.Value != StatusEvaluator.ImportAffectionType.NoChanges)
                                {
                                    // The event goes through KeyMngmt.Instance rather than
                                    // keyMgmt, so it is raised even when the caller passed null.
                                    KeyMngmt.Instance.RaiseAfterKeyChange(KeyMngmt.EKeyAction.AddKey, key.Key as PrimaryKey);
                                }
                            }
                        }
                        return all;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            finally
            {
                l.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Hands a non-empty file list to KeyMngmt.Instance.ImportKeyFiles; null or empty arrays
        /// are ignored.
        /// </summary>
        public static void ImportKeyDataWithPreview(string[] filenamesToImport)
        {
            if (filenamesToImport == null || filenamesToImport.Length == 0)
            {
                return;
            }

            KeyMngmt.Instance.ImportKeyFiles(filenamesToImport);
        }


        /// <summary>
        /// Tries every configured keyserver that reports itself online and returns true if at least
        /// one import succeeded; a success does not stop the loop, so the key is fetched from each
        /// server. An exception stops the loop, is logged, and keeps the result reached so far. The
        /// policy check here covers public-key import only.
        /// </summary>
        public static bool ImportKeyFromAllKeyserver(string keyIdOrFingerprint)
        {
            GupAutomaticLogger l;
            bool ret = false;
            GupAutomaticLogger outerLogger = new GupAutomaticLogger();
            try
            {
                if (FeaturePolicies.DenyImportPubKey)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(keyIdOrFingerprint))
                {
                    return false;
                }

                l = new GupAutomaticLogger();
                try
                {
                    // A case-insensitive check keeps both 0x and 0X from being prefixed twice:
                    // ABCD1234 becomes 0xABCD1234, while 0Xabcd stays as it is.
                    if (!keyIdOrFingerprint.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                    {
                        keyIdOrFingerprint = "0x" + keyIdOrFingerprint;
                    }
                    try
                    {
                        foreach (KeyServer server in KeyServerCollection.Instance.KeyServers)
                        {
                            string keyText;

                            if (server.IsOnline() &&
                                GnuPG.ImportPublicKeysFromServer(keyIdOrFingerprint, out keyText, server.ServerUri))
                            {
                                ret = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GupLogger.LogException(ex);
                    }
                }
                finally
                {
                    l.Dispose();
                }
            }
            finally
            {
                outerLogger.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// True unless both public-key and key-pair export are denied.
        /// </summary>
        internal static bool IsExportAllowed()
        {
            return !FeaturePolicies.DenyExportPubKey || !FeaturePolicies.DenyExportKeyPair;
        }
        /// <summary>
        /// Overload for plain Key values: a key counts as secret when the key list holds any secret
        /// key for its fingerprint, and one such key puts the whole set under the key-pair policy.
        /// </summary>
        internal static bool IsExportAllowedForAnyKey(IEnumerable<Key> enumKeys)
        {
            return IsExportAllowedPublicOrPrivate(enumKeys.Any(p => GnuPGKeyList.Instance().SecretKeys(p.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.SCEA, false).Count != 0));
        }
        internal static bool IsExportAllowedForKey(Key key)
        {
            return IsExportAllowedPublicOrPrivate(GnuPGKeyList.Instance().SecretKeys(key.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.SCEA, false).Count != 0);
        }
        /// <summary>
        /// Uses IsSecretKey directly instead of querying the key list; as above, one secret key
        /// decides the policy for the whole set.
        /// </summary>
        internal static bool IsExportAllowedForAnyKey(IEnumerable<ExtendedKey> enumKeys)
        {
            return IsExportAllowedPublicOrPrivate(enumKeys.Any(p => p.IsSecretKey));
        }
        internal static bool IsExportAllowedForExtendedKey(ExtendedKey key)
        {
            return IsExportAllowedPublicOrPrivate(key.IsSecretKey);
        }
        /// <summary>
        /// A secret key needs DenyExportKeyPair off and a public key needs DenyExportPubKey off;
        /// &amp;&amp; binds tighter than ||, so the two cases are evaluated separately.
        /// </summary>
        private static bool IsExportAllowedPublicOrPrivate(bool isSecKey)
        {
            return isSecKey && !FeaturePolicies.DenyExportKeyPair || !isSecKey && !FeaturePolicies.DenyExportPubKey;
        }

        /// <summary>
        /// Checks the import type and returns, if the import is allowed or not.
        /// </summary>
        public static bool IsImportAllowedPublicOrPrivate
        {
            get
            {
                return (!FeaturePolicies.DenyImportPubKey || !FeaturePolicies.DenyImportKeyPair);
            }
        }

        /// <summary>
        /// Checks the import type and returns, if the import is allowed or not.
        /// </summary>
        public static bool IsImportDeniedPublicAndPrivate
        {
            // Exact negation of IsImportAllowedPublicOrPrivate by De Morgan's law.
            get
            {
                return (FeaturePolicies.DenyImportKeyPair && FeaturePolicies.DenyImportPubKey);
            }
        }

        /// <summary>
        /// Checks the import type and returns, if the import is allowed or not.
        /// </summary>
        /// <param name="pgpFile">PGPFile</param>
        /// <returns>True if import allowed otherwise false</returns>
        public static bool IsImportAllowed(PGPFile pgpFile)
        {
            // Secret key data is judged only by the key-pair policy, even if the file also holds
            // public keys; a file with neither kind is never allowed.
            if (pgpFile.IsSecretKey)
            {
                return (!FeaturePolicies.DenyImportKeyPair);
            }
            return (pgpFile.IsPublicKey && !FeaturePolicies.DenyImportPubKey);
        }

        /// <summary>
        /// Assigned from outside this class; while it is null, the three ConfigWatcher methods at
        /// the top do nothing.
        /// </summary>
        public static IConfigWatcher ConfigWachter;

        /// <summary>
        /// Contract for the component reacting to key-store changes: Suspend and Resume bracket
        /// batch changes to keys with secret parts, and SetSpecializedEvent reports which kind of
        /// change happened.
        /// </summary>
        public interface IConfigWatcher
        {
            void Suspend();
            void Resume();
            void SetSpecializedEvent(IWin32Window parent, bool missing, bool revoked, bool deactivated);
        }
    }
}
