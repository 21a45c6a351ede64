/*
 * Builds and refreshes the status strip for one mail item. Setting MailItemLayer subscribes the
 * form to the item's CryptoProcessorMail and draws a first state through Notify, which lands in
 * DecryptStatusChangedNotifyHandler. That handler passes the encryption and signature states to
 * CalcOutlookLine. CalcOutlookLine hides every button, strips its click handlers with
 * DisableButton and re-wires only the ones the current states call for. Button handlers call back
 * into the same processor (Decrypt, Restore, RestoreAttachments), and the shared PreviewModeActive
 * setting decides whether the strip shows decrypted content or only offers it. Closing the form
 * unsubscribes by setting MailItemLayer to null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GupGui;
using Belviren.GPG;
using Belviren.GpgQueue;
using Belviren.GPG4O.Main.Logic;
using Belviren.GPG4O.Main.Dialogs;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;
using Belviren.OutlookCommon.TXPanel;
using Belviren.Tools;
using Belviren.Tools.Logging;
using static Belviren.Tools.NotifyEventManager;
using static Belviren.GPG.GnuPG;

namespace Belviren.GPG4O.Main.Forms
{
    public partial class GPG_ReadingPane : PaneForm, INotify
    {
        /// <summary>
        /// Created at most once per form by CheckIfSecretMissing and never reset to null, so while
        /// it exists no further missing-key dialog is scheduled for this pane.
        /// </summary>
        private GuiTimer _mailReadTimer;
        private System.Windows.Forms.Timer _mailReadClosingTimer;
        private System.Windows.Forms.Timer _openInspectorTimer;
        /// <summary>
        /// Each balloon slot holds at most one live balloon: ShowMessageBalloon disposes the old
        /// one before creating another, and FormClosed disposes both.
        /// </summary>
        private MessageBalloon _messageBalloonOutline;
        private MessageBalloon _messageBalloonDeatails;

        /// <summary>
        /// The mail shown, set through MailItemLayer.
        /// </summary>
        private IMailItemLayer MailItemLayerInt;

        /// <summary>
        /// Owns toolTip1, so Dispose releases the tooltip through it; the other controls are
        /// released as children of the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button _btn_Sign;
        private System.Windows.Forms.PictureBox _pb_Encrypt;
        private System.Windows.Forms.Button _btn_saveAs;
        private System.Windows.Forms.Button _btn_Print;
        private System.Windows.Forms.Button _btn_Capacity;
        private System.Windows.Forms.TextBox _textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _btn_Encrypt;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public GPG_ReadingPane(object miLayer)
        {
            // Must run first: the MailItemLayer setter below may draw the strip at once, and the
            // sizing lines read control fonts and layout.
            InitializeComponent();

            ShowIcon = false;
            _mailReadTimer = null;

            // The setter registers for notifications and may call Notify immediately; an argument
            // that is not an IMailItemLayer becomes null and leaves the pane unbound.
            MailItemLayer = miLayer as IMailItemLayer;

            // Two text lines plus half a line, using integer division; with a font height of 13
            // this is 26 + 6 = 32 pixels.
            _textBox1.Height = (2 * _textBox1.Font.Height) + (_textBox1.Font.Height / 2);
            // The form fits the panel plus equal space above and below, e.g. a 40-pixel panel at
            // Top 3 gives 46.
            Height = tableLayoutPanel1.Height + (2 * tableLayoutPanel1.Top);
            ParentHeight = Height + (2 * Top);
        }

        public IMailItemLayer MailItemLayer
        {
            // Write-only property backed by MailItemLayerInt; every assignment moves the
            // notification subscription from the old item to the new one.
            set
            {
                // Unregister from the previous item first, so a late result for a mail that is no
                // longer shown cannot redraw this pane.
                if (MailItemLayerInt != null)
                {
                    CryptoProcessorMail cpm = MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true);
                    if (cpm != null)
                        cpm.NotifyEventMailDecrypted.UnRegisterNotifier(this);
                }
                MailItemLayerInt = value;
                if (MailItemLayerInt != null)
                {
                    CryptoProcessorMail cpm = MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true);
                    // Only PGP mails get a first draw and, when asynchronous decryption is
                    // configured, a subscription; for other mails the pane keeps its designer
                    // state.
                    if (cpm != null && cpm.IsPGPMail)
                    {
                        // Null args are replaced in the handler by an unencrypted, unsigned
                        // result, so the strip shows a default state until a real result arrives.
                        Notify(cpm, null);
                        if (Environment.Config.UseAsyncronDecryption)
                        {
                            cpm.NotifyEventMailDecrypted.RegisterNotifier(this, true);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Lets the notifier find out whether this receiver has already been disposed.
        /// </summary>
        public bool NotifierDisposed => IsDisposed;

        /// <summary>
        /// Notifier callback; forwards sender and args unchanged to the status handler.
        /// </summary>
        public void Notify(object sender, EventArgs args)
        {
            DecryptStatusChangedNotifyHandler(sender, args);
        }

        /// <summary>
        /// Schedules the missing-private-key dialog on a GuiTimer tick instead of showing it inside
        /// the notification. A null result, a null DecryptionResult or any key status other than
        /// MISSING does nothing, and an existing timer blocks a second dialog.
        /// </summary>
        private void CheckIfSecretMissing(IQTaskResultDecryptVerify result)
        {
            if (_mailReadTimer != null) return;
            if (result?.DecryptionResult != null
                && result.DecryptionResult.SecretKeyStatus == Belviren.GPG.StatusEvaluator.ESecretKeyStatus.KeyIsMissing)
            {
                _mailReadTimer = new GuiTimer(false, 350);
                _mailReadTimer.Tick += (obj, eventArgs) =>
                {
                    // The resource text contains a {name} placeholder that is filled with the
                    // product name.
                    string msg = AppResources.Prefix_Mail_Decryption_Error()
                        .Replace("{name}", AppResources.ProductName());
                    CheckMsgBox.Show(Config.Config.Instance.ShowMissingPrivateKeyDialog, new ParentWin32Window(),
                        AppResources.Action_MissingPrivateKey(), msg, CheckMsgBoxButtons.OK, SystemIcons.Error.ToBitmap(), false, true);
                };
                _mailReadTimer.Start();
            }
        }

        public void DecryptStatusChangedNotifyHandler(object sender, EventArgs args)
        {
            // A notification may still arrive after the form has been disposed; its controls must
            // not be touched then.
            if (IsDisposed) return;
            
            var thisProcessor = sender as CryptoProcessorMail;
            // A live processor reporting a non-PGP mail means there is nothing to show, so the
            // pane closes itself; a null or disposed sender skips this check.
            if (thisProcessor != null && !thisProcessor.IsDisposed && thisProcessor.IsPGPMail == false)
            {
                Close();
                return;
            }
            // Default state for notifications without a result, such as the first draw from the
            // MailItemLayer setter.
            if (args == null)
                args = new EventArgsCryptoResult(Belviren.GPG.GnuPG.EncryptionInfo.NotProcessed, Belviren.GPG.GnuPG.SignInfo.NotSigned, String.Empty, null);

            if (args is EventArgsCryptoResult)
            {
                var acc     = args as EventArgsCryptoResult;
                // acFixed is null for any other result type; only the concrete
                // QTaskResultDecryptVerify is checked for a passphrase error.
                var acFixed = acc.CryptoResult as QTaskResultDecryptVerify;

                if (acFixed != null)
                {
                    try
                    {
                        var dr = (acFixed).DecryptionResult;
                        // A passphrase error turns preview mode off, so the following
                        // CalcOutlookLine forces the NotProcessed state and offers decryption again
                        // instead of showing a failed result. Exceptions from this check are
                        // swallowed so the strip is still drawn.
                        if (dr != null && Environment.Config.PreviewModeActive.Value && dr.IsPassphraseError)
                        {
                            Environment.Config.PreviewModeActive.Value = false;
                        }
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }

                // The strip is drawn before the missing-key check, so the dialog appears over an
                // already updated pane.
                CalcOutlookLine(acc.EncInfo, acc.SignInfo, acc.MoreInfo);
                CheckIfSecretMissing(acc.CryptoResult as IQTaskResultDecryptVerify);
            }
            else if (args is EventArgsBalloon)
            {
                // Balloon notifications use the details balloon anchored to the status text,
                // separate from the outline balloon on the encrypt button.
                ShowMessageBalloon(ref _messageBalloonDeatails, _textBox1, args as EventArgsBalloon);
            }
        }
        /// <summary>
        /// Picks the form caption from the state pair. The combined bad-key case is tested before
        /// the single ones, otherwise the first single check would catch it. Every other
        /// combination keeps the base text.
        /// </summary>
        private void SetPaneTitle(SignInfo si, EncryptionInfo ei)
        {
            string t = AppResources.Text_ReadingPaneBaseText();

            if (si == SignInfo.NotSigned && ei == EncryptionInfo.NotProcessed)
            {
                t = AppResources.Text_UnsignedAndUnencrypted();
            }
            else if (si == SignInfo.SignBad && ei == EncryptionInfo.EncryptionFailed)
            {
                t = AppResources.Text_EncSignBadKey();
            }
            else if (si == SignInfo.SignBad)
            {
                t = AppResources.Text_EncBadKey();
            }
            else if (ei == EncryptionInfo.EncryptionFailed)
            {
                t = AppResources.Text_SignBadKey();
            }
           
            Text = t;
        }
        /// <summary>
        /// Toggles between the processed and the stored message. If the item was changed by the
        /// processor, preview mode is set off, changes are discarded, the processor restores the
        /// mail and the GnuPG agent is reloaded, or started when reload returns false. Otherwise
        /// preview mode is set on and Decrypt runs. Exceptions are swallowed.
        /// </summary>
        private void _btn_Temp_Click(object sender, EventArgs e)
        {
            try
            {
                var wasChanged = MailItemLayerInt.IsChangedByItemProcessor;
                Environment.Config.PreviewModeActive.Value = !wasChanged;
                if (wasChanged)
                {
                    // Whether a modal inspector was started is passed on to DiscardChanges.
                    bool modalInEdit = FeatureManager.Instance.HaveModalInspectorStartet;
                    MailItemLayerInt.DiscardChanges(modalInEdit);
                    (MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Restore();

                    if (!GnuPG.ReloadAgent())
                    {
                        GnuPG.StartGpgAgent(true, string.Empty, string.Empty);
                    }
                }
                else
                {
                    (MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Decrypt(false, false, false, true, false);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Shows the "have been encrypted" balloon again on hover. CalcOutlookLine wires this only
        /// in the NotProcessed branch, and it stays silent in preview mode so the tooltip set there
        /// is kept.
        /// </summary>
        private void _btn_Encrypt_MouseHover(object sender, EventArgs e)
        {
            Button b = sender as Button;

            if (b == null) return;

            if (Config.Config.Instance.PreviewModeActive) return; // do not change toolip during preview

            ShowMessageBalloon(ref _messageBalloonOutline, b, AppResources.Action_Have_Been_Encrypted(), AppResources.Action_Have_Been_Encrypted_More());

        }

        /// <summary>
        /// Demo or expired licences get the about dialog instead of the SaveAsDialog; both open
        /// modeless.
        /// </summary>
        private void _btn_ShowProperties_Click(object sender, EventArgs e)
        {
            if (LicenseManager.IsDemoVersion() || LicenseManager.GetLicense(null, false, true).IsExpired())
            {
                AboutForm dialog = new AboutForm();
                dialog.Show(new ParentWin32Window());
            }
            else
            {
                SaveAsDialog saveSetDialog = new SaveAsDialog(MailItemLayerInt);
                saveSetDialog.Show(this);
            }
        }

        /// <summary>
        /// Printing preparation is limited to the full version; other licences get an information
        /// box.
        /// </summary>
        private void _btn_Print_Click(object sender, EventArgs e)
        {
            if (LicenseManager.IsFullVersion())
            {
                (MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).PrepareMailForPrinting();
            }
            else
            {
                MessageBox.Show(this, AppResources.MessageBox_PrintFunctionLimit_text(),
                    AppResources.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

               
        /// <summary>
        /// Raises logging to the Application, GPG and mediator categories and asks the engine to
        /// remove the mail from the selection with a callback. The callback writes a marker line,
        /// restores the saved level and opens the support mail, so the level stays raised until the
        /// engine invokes it. Nothing happens without a mail item.
        /// </summary>
        private void _btn_showLog_Click(object sender, EventArgs e)
        {
            if (MailItemLayerInt != null)
            {
                ((IBasicLogger)MailItemLayerInt).LogNormal("Information about mail decryption");
                GupLogger.EGupLogType oldLogLevel = GupLogger.GetLogLevel();

                GupLogger.SetLogLevel(GupLogger.EGupLogType.Application | GupLogger.EGupLogType.GPGLogging | GupLogger.EGupLogType.OLCryptoMediatorLogging);

                EventHandler sfd = (obj, e2) =>
                {
                    IBasicLogger logger = obj as IBasicLogger;
                    if (logger != null)
                    {
                        logger.LogNormal("Logging details");
                    }
                    GupLogger.SetLogLevel(oldLogLevel);
                    global::Tools.SendMailToSupport();
                };
                Belviren.OLCryptoEngine.Environment.RemoveFromSelection(MailItemLayerInt.EntryID, true, MailItemLayerInt.InspectorVisible, sfd);

            }
        }

        /// <summary>
        /// Detaches every click handler that CalcOutlookLine or the attachment buttons may attach;
        /// removing a handler that is not attached has no effect. A handler newly wired to these
        /// buttons must be added here too, or repeated redraws would stack it and one click would
        /// run it several times.
        /// </summary>
        private void DisableButton(Button b)
        {
            b.Click -= _btn_Temp_Click;
            b.Click -= _btn_Print_Click;
            b.Click -= _btn_ShowProperties_Click;
            b.Click -= _btn_showLog_Click;
            b.Click -= _btn_DoDecs_Click;
            b.Click -= _btn_saveDecrypted_Click;
            b.Click -= _btn_Encrypt_Click;
            b.Click -= _btn_UndoEncrypt_Click;
        }

        /// <summary>
        /// Always disposes the previous balloon first, so passing a null control hides it. In
        /// preview mode nothing new is shown.
        /// </summary>
        private static void ShowMessageBalloon(ref MessageBalloon b, Control c, string s_txt, string d_txt)
        {
            if (b != null) b.Dispose();

            if (Config.Config.Instance.PreviewModeActive || c == null)
                return;

            b = new MessageBalloon(c);

            b.CenterStem = false;
            b.TitleIcon = TooltipIcon.Info;
            b.Align = BalloonAlignment.BottomLeft;
            b.UseAbsolutePositioning = false;
            b.Title = s_txt;
            b.Text = d_txt;

            b.Show(1000, 8000, 0);
        }
        /// <summary>
        /// Unlike the other overload this one ignores preview mode. Absolute positioning is used
        /// only when the arguments ask for BalloonPosition.Window.
        /// </summary>
        private static void ShowMessageBalloon(ref MessageBalloon b, Control c, EventArgsBalloon args)
        {
            if (b != null) b.Dispose();

            if (c == null || args == null) return;

            b = new MessageBalloon(c);

            b.CenterStem = false;
            b.TitleIcon = args.ToolTipIcon;
            b.Align = args.BalloonAlignment;
            b.UseAbsolutePositioning = args.BalloonPosition == BalloonPosition.Window;
            b.Title = args.Title;
            b.Text = args.Message;

            b.Show(300, 6000, 0);
        }

        /// <summary>
        /// Rebuilds the whole strip for one state pair. It resets all buttons, wires them by
        /// encryption state and then by signature state, then sets the text colour, the print or
        /// log button, the text and the properties button. Because everything is reset first, it
        /// can run any number of times for one pane.
        /// </summary>
        private void CalcOutlookLine(EncryptionInfo ei, SignInfo si, string moreinfo)
        {
            using (var logger = new GupAutomaticLogger())
            {
                // A stale result is not drawn; decryption is started again. The flag is cleared
                // inside RetryDecryptionWithModifiedItem, so the next result is drawn normally.
                if (MailItemLayerInt.CryptoResultNeedsRecalculation)
                {
                    RetryDecryptionWithModifiedItem();
                    return;
                }

                var unenc_and_unsigned = (si == SignInfo.NotSigned && ei == EncryptionInfo.NotProcessed);
                // Outside preview mode the real encryption state is replaced with NotProcessed (not
                // decrypted yet), so the strip offers decryption; e.g. EncryptionOK with preview
                // off is shown as NotProcessed. unenc_and_unsigned was taken from the real state
                // before this override.
                var forcedPreViewMode = !Config.Config.Instance.PreviewModeActive;
                if (forcedPreViewMode)
                    ei = EncryptionInfo.NotProcessed;

                // The picture and the label are mutually exclusive: the picture only for a plain
                // mail in preview mode, the label otherwise.
                _pb_Encrypt.Visible = unenc_and_unsigned && !forcedPreViewMode;
                label1.Visible = !_pb_Encrypt.Visible;

                SetPaneTitle(si, ei);

                if (moreinfo == null)
                    moreinfo = string.Empty;
                // A plain mail in preview mode gets the fixed text; otherwise the detail text is
                // shown with technical information removed.
                string tntmi = unenc_and_unsigned && !forcedPreViewMode
                    ? AppResources.Text_UnsignedAndUnencrypted()
                    : GupString.RemoveTechnicalInfoFromMoreInfo(moreinfo);

                // _btn_Capacity is reset here as well and shown again only at the end if the state
                // allows it.
                Button[] buttons = { _btn_Encrypt, _btn_Sign, _btn_saveAs, _btn_Print, _btn_Capacity };
                foreach (Button button in buttons)
                {
                    button.Visible = false;
                    DisableButton(button);
                    button.BackgroundImageLayout = ImageLayout.Stretch;
                }

                // The null control disposes the outline balloon without showing a new one.
                ShowMessageBalloon(ref _messageBalloonOutline, null, string.Empty,
                                   string.Empty); // hide outline balloon of import info

                // Every state shows the encrypt button. EncryptionOK shares the toggle handler, so
                // the same button restores the stored message.
                switch (ei)
                {
                    case EncryptionInfo.EncryptionFailed:
                    case EncryptionInfo.EncryptionOK:
                        _btn_Encrypt.Visible = true;
                        _btn_Encrypt.BackgroundImage   = AppResources.R_PayloadDecryptable();
                        _btn_Encrypt.Click += _btn_Temp_Click;
                        toolTip1.SetToolTip(_btn_Encrypt, Belviren.GPG.GnuPG.EncryptionInfoString(ei) + AppResources.ClickToDecrypt());
                        break;

                    // The mail can still be decrypted, so besides the toggle the hide-attachments
                    // button is offered.
                    case EncryptionInfo.EncryptionOKOnlyBody:
                        _btn_Encrypt.Visible = true;
                        _btn_Encrypt.BackgroundImage = AppResources.R_PayloadDecryptable();
                        _btn_Encrypt.Click += _btn_Temp_Click;
                        toolTip1.SetToolTip(_btn_Encrypt, Belviren.GPG.GnuPG.EncryptionInfoString(ei) + AppResources.ClickToDecrypt());

                        _btn_saveAs.Visible = true;
                        _btn_saveAs.BackgroundImage = AppResources.R_HideAttachments();
                        _btn_saveAs.Click += _btn_Encrypt_Click;
                        toolTip1.SetToolTip(_btn_saveAs, AppResources.WhatYouShouldKnowAboutThisDocument());
                        break;


                    case EncryptionInfo.NotProcessed:
                        _btn_Encrypt.Visible = true;
                        _btn_Encrypt.BackgroundImage  = AppResources.R_PayloadUnencryptedNegative();
                        _btn_Encrypt.Click += _btn_Temp_Click;
                        _btn_Encrypt.MouseHover += _btn_Encrypt_MouseHover;
                        // In preview mode the NotProcessed state may open the MDC question; the
                        // root policy alt flag suppresses it.
                        if (Config.Config.Instance.PreviewModeActive)
                        {
                            toolTip1.SetToolTip(_btn_Encrypt, Belviren.GPG.GnuPG.EncryptionInfoString(ei) + AppResources.ClickToCheck());
                            if (!PolicyConfig.GetRootPolicyAltFlag())
                            {
                                CheckMdcAndDecrypt();
                            }
                        }
                        else
                        {
                            // Outside preview mode the outline balloon and hover handler explain
                            // the state instead of a tooltip.
                            ShowMessageBalloon(ref _messageBalloonOutline, _btn_Encrypt, AppResources.Action_Have_Been_Encrypted(),
                                               AppResources.Action_Have_Been_Encrypted_More());
                            toolTip1.SetToolTip(_btn_Encrypt, string.Empty);
                        }
                        break;
                }


                // Signature states not listed here, such as unsigned, leave the sign button
                // hidden.
                switch (si) // (S)ignatureinfo
                {
                    case SignInfo.SignBad:
                    case SignInfo.SignElse:
                        _btn_Sign.Visible = true;
                        _btn_Sign.BackgroundImage    = AppResources.R_SignatureVerifiedButExpired();
                        _btn_Sign.Click += _btn_saveDecrypted_Click;
                        toolTip1.SetToolTip(_btn_Sign, Belviren.GPG.GnuPG.SignInfoString(si));
                        break;

                    case SignInfo.SignOK:
                        _btn_Sign.Visible = true;
                        _btn_Sign.BackgroundImage        = AppResources.R_SignatureVerified();
                        _btn_Sign.Click += _btn_Temp_Click;
                        toolTip1.SetToolTip(_btn_Sign, Belviren.GPG.GnuPG.SignInfoString(si));
                        break;

                    case SignInfo.SignUnknown:
                        _btn_Sign.Visible = true;
                        _btn_Sign.BackgroundImage      = AppResources.R_SignatureUnsigned();
                        _btn_Sign.Click += _btn_Temp_Click;
                        toolTip1.SetToolTip(_btn_Sign, Belviren.GPG.GnuPG.SignInfoString(si));
                        break;

                    // Same hide-attachments wiring as in the encryption switch, here for a signature
                    // that covers the body only.
                    case SignInfo.SignOkOnlyBody:
                        _btn_Sign.Visible = true;
                        _btn_Sign.BackgroundImage        = AppResources.R_SignatureVerifiedButExpired();
                        _btn_Sign.Click += _btn_saveDecrypted_Click;
                        toolTip1.SetToolTip(_btn_Sign, Belviren.GPG.GnuPG.SignInfoString(si));

                        _btn_saveAs.Visible = true;
                        _btn_saveAs.BackgroundImage           = AppResources.R_HideAttachments();
                        _btn_saveAs.Click += _btn_Encrypt_Click;
                        toolTip1.SetToolTip(_btn_saveAs, AppResources.WhatYouShouldKnowAboutThisDocument());
                        break;
                }

                // Color.Empty means no status colour applies, so the box falls back to the default
                // control colour.
                Color cb = GpgStatusColors.GetGpgStatusColor(ei, si, moreinfo);
                if (cb == System.Drawing.Color.Empty)
                {
                    _textBox1.BackColor = Control.DefaultBackColor;
                }
                else
                {
                    _textBox1.BackColor = cb;
                }

                // Depends on the declaration order of SignInfo: values after NotSigned carry a
                // signature. With a decrypted-type state either, the button opens
                // printing; otherwise a non-plain mail gets the log button.
                if (!unenc_and_unsigned && (si > SignInfo.NotSigned || DecryptedResult(ei)))
                {
                    _btn_Print.Visible = true;
                    _btn_Print.BackgroundImageLayout = ImageLayout.Stretch;
                    _btn_Print.BackgroundImage       = AppResources.R_EncryptionInfo();
                    _btn_Print.Click += _btn_Print_Click;
                    toolTip1.SetToolTip(_btn_Print, LicenseManager.IsFullVersion() ? AppResources.Tooltip_InfoAboutFunction_developer() : AppResources.Tooltip_InfoAboutFunction_customer());
                }
                else if (unenc_and_unsigned == false)
                {
                    _btn_Print.Visible = true;
                    _btn_Print.BackgroundImageLayout = ImageLayout.Stretch;
                    _btn_Print.BackgroundImage       = AppResources.R_EncryptionInfoWarning();
                    _btn_Print.Click += _btn_showLog_Click;
                    toolTip1.SetToolTip(_btn_Print, AppResources.SaveMailDecrypedTooltip());
                }

                if (forcedPreViewMode)
                {
                    // The explanation follows after a blank line, or stands alone when tntmi is
                    // empty, so no leading blank lines appear.
                    tntmi = tntmi + (string.IsNullOrEmpty(tntmi) ? string.Empty : "\n\n") + AppResources.Action_Have_Been_Encrypted_More();
                }

                // Tag keeps the full detail text for the double-click dialog; the box shows tntmi
                // reduced with a limit of 2, and the tooltip shows it whole.
                _textBox1.Tag = moreinfo;
                _textBox1.Text = GupString.ReduceLineNumbers(tntmi, 2);
                toolTip1.SetToolTip(_textBox1, tntmi);


                // The properties button requires a decrypted-type state and the root policy flag
                // one to be off.
                bool canShowIndividualOptions = DecryptedResult(ei) && !PolicyConfig.GetRootPolicyFlagOne();
                _btn_Capacity.Visible = canShowIndividualOptions;
                if (canShowIndividualOptions)
                {
                    _btn_Capacity.BackgroundImageLayout = ImageLayout.Stretch;
                    _btn_Capacity.BackgroundImage  = AppResources.R_properties().ToBitmap();
                    _btn_Capacity.Click += _btn_ShowProperties_Click;
                    toolTip1.SetToolTip(_btn_Capacity, AppResources.Tooltip_OpenMailProperties());
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Runs only when the result reports a missing or wrong MDC and the user agrees;
        /// attachments are restored before Decrypt is called with its fifth flag set.
        /// </summary>
        private void CheckMdcAndDecrypt()
        {
            CryptoProcessorMail cpmail = MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true);
            if (!IsMdcMissingOrWrong(cpmail) || !AskDecryptWithoutMdc())
                return;

            cpmail.RestoreAttachments();
            cpmail.Decrypt(false, false, false, true, true);
        }

        /// <summary>
        /// A null result or a result of another type counts as "not missing".
        /// </summary>
        private bool IsMdcMissingOrWrong(CryptoProcessorMail cpmail)
        {
            return (cpmail.FinalCryptoResult as QTaskResultDecryptVerify)?.DecryptionResult?.MdcMissingOrWrong ?? false;
        }

        private bool AskDecryptWithoutMdc()
        {
            return YesNoDialog.Show(this, AppResources.Text_MdcMissing(), AppResources.Caption_MdcMissing(),
                AppResources.Button_DecryptAnyway(), AppResources.Button_Cancel(), 2) == DialogResult.Yes;
        }

        /// <summary>
        /// True for every state except NotProcessed, including the failure EncryptionFailed.
        /// </summary>
        private static bool DecryptedResult(EncryptionInfo ei)
        {
            return ei != EncryptionInfo.NotProcessed;
        }

        private void _btn_DoDecs_Click(object sender, EventArgs e)
        {
            CryptoProcessorMail cm =
                MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
            // Differs from the toggle's Decrypt call only in the third flag.
            cm?.Decrypt(false, false, true, true, false);
        }

        /// <summary>
        /// Refreshes the attachments with a predicate that is true for those that are neither
        /// crypto transport nor inserted decrypted data. The button is then re-wired to undo,
        /// encrypt and sign are hidden, the warning colour and text are set, and the body is
        /// refreshed.
        /// </summary>
        private void _btn_Encrypt_Click(object sender, EventArgs e)
        {
            GetMailCryptoProcessor().RefreshAttachments(x => !x.IsCryptoTransport && !x.IsInsertDecryptedData);
            _btn_saveAs.BackgroundImage = AppResources.R_PayloadUnencrypted();
            _btn_saveAs.Click -= _btn_Encrypt_Click;
            _btn_saveAs.Click += _btn_UndoEncrypt_Click; // re-wire click

            _btn_Encrypt.Visible = false;
            _btn_Sign.Visible = false;

            _textBox1.BackColor = UiConstants.GpgStateColorWarning;
            _textBox1.Text = AppResources.Here_is_an_unencrypted_email();

            MailItemLayerInt.RefreshBody(false);
        }
        /// <summary>
        /// Discards the changes and decrypts again, which re-establishes the state the undo
        /// reverses.
        /// </summary>
        private void _btn_UndoEncrypt_Click(object sender, EventArgs e)
        {
            MailItemLayerInt.DiscardChanges(true);
            RetryDecryptionWithModifiedItem();
        }
        private void RetryDecryptionWithModifiedItem()
        {
            // Cleared before decrypting so CalcOutlookLine draws the next result instead of
            // retrying again.
            MailItemLayerInt.CryptoResultNeedsRecalculation = false;
            var cpmail = GetMailCryptoProcessor();
            cpmail.RestoreAttachments();
            cpmail.Decrypt(false, false, false, true, false);
        }
        /// <summary>
        /// Logs and returns null when the item has no mail processor.
        /// </summary>
        private CryptoProcessorMail GetMailCryptoProcessor()
        {
            var cpmail = MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
            if (cpmail == null)
            {
                GupLogger.LogString("Could not get cpmail", GupLogger.EGupLogType.Application, false, false, null);
            }

            return cpmail;
        }

        /// <summary>
        /// Discards the item's changes and runs the same Decrypt call as the toggle, without
        /// restoring first.
        /// </summary>
        private void _btn_saveDecrypted_Click(object sender, EventArgs e)
        {
            MailItemLayerInt.DiscardChanges(false);
            (MailItemLayerInt.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail)?.
                Decrypt(false, false, false, true, false);
        }
        /// <summary>
        /// Holding Ctrl shows the raw Tag text, technical information included. Otherwise the
        /// cleaned text is shown, followed by a section for each signed attachment or attachment
        /// with a detached signature; crypto transport attachments are skipped.
        /// </summary>
        private void _textBox1_DoubleClick(object sender, EventArgs e)
        {
            string text = _textBox1.Tag as string;
            bool noDebug = !((Control.ModifierKeys & Keys.Control) == Keys.Control || (Control.ModifierKeys & Keys.ControlKey) == Keys.ControlKey);
            
            if (noDebug == true)
            {
                text = GupString.RemoveTechnicalInfoFromMoreInfo(text);

                foreach (IAttachmentLayer attachmentLayer in MailItemLayerInt.Attachments)
                {
                    var cpa = attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>(true) as CryptoProcessorAttachment;

                    if (cpa.IsCryptoTransport)
                        continue;

                    if (!cpa.IsPgpSigned && cpa.DetachedSignatureLayer == null)
                        continue;

                    // Starting with a line break and then appending an empty line separates the
                    // section from the text before it; file names follow on tab-indented lines.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder("\r\n");
                    sb.AppendLine();
                    sb.AppendLine(GupString.RemoveTechnicalInfoFromMoreInfo(cpa.MoreInfo).Trim());
                    sb.AppendLine();
                    sb.AppendLine(AppResources.FileNames());
                    sb.AppendLine("\t" + cpa.RealFileName);
                    if (cpa.DetachedSignatureLayer != null)
                        sb.AppendLine("\t" + cpa.DetachedSignatureLayer.FileName);


                    text += "\n\n" + sb;
                }
            }
            MessageBox.Show(new ParentWin32Window(), text, AppResources.DocumentInformation(), MessageBoxButtons.OK, MessageBoxIcon.Information);


        }

        /// <summary>
        /// Stops the missing-key timer, disposes both balloons and clears MailItemLayer, which
        /// unregisters the form from the processor.
        /// </summary>
        private void GPG_ReadingPane_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_mailReadTimer != null)
            {
                _mailReadTimer.Stop();
            }
            if (_messageBalloonDeatails != null)
            {
                _messageBalloonDeatails.Dispose();
                _messageBalloonDeatails = null;
            }
            if (_messageBalloonOutline != null)
            {
                _messageBalloonOutline.Dispose();
                _messageBalloonOutline = null;
            }
            MailItemLayer = null;
        }

        /// <summary>
        /// Releases the component container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out one table row of eight columns: label, picture, status text, then properties,
        /// print, hide-attachments, sign and encrypt from left to right. Only the text column is
        /// sized in percent, so it takes up any spare width.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._btn_Encrypt = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._btn_Sign = new System.Windows.Forms.Button();
            this._btn_saveAs = new System.Windows.Forms.Button();
            this._btn_Print = new System.Windows.Forms.Button();
            this._btn_Capacity = new System.Windows.Forms.Button();
            this._textBox1 = new System.Windows.Forms.TextBox();
            this._pb_Encrypt = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pb_Encrypt)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 8;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this._btn_Encrypt, 7, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._btn_Sign, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this._btn_saveAs, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this._btn_Print, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this._btn_Capacity, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._textBox1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._pb_Encrypt, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(643, 40);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // _btn_Encrypt
            // 
            this._btn_Encrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn_Encrypt.Location = new System.Drawing.Point(610, 1);
            this._btn_Encrypt.Margin = new System.Windows.Forms.Padding(1);
            this._btn_Encrypt.Name = "_btn_Encrypt";
            this._btn_Encrypt.Size = new System.Drawing.Size(32, 32);
            this._btn_Encrypt.TabIndex = 14;
            this._btn_Encrypt.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.DarkOrange;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 39);
            this.label1.TabIndex = 13;
            this.label1.Text = "label1";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _btn_Sign
            // 
            this._btn_Sign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn_Sign.Location = new System.Drawing.Point(576, 1);
            this._btn_Sign.Margin = new System.Windows.Forms.Padding(1);
            this._btn_Sign.Name = "_btn_Sign";
            this._btn_Sign.Size = new System.Drawing.Size(32, 32);
            this._btn_Sign.TabIndex = 10;
            this._btn_Sign.UseVisualStyleBackColor = true;
            // 
            // _btn_saveAs
            // 
            this._btn_saveAs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn_saveAs.Location = new System.Drawing.Point(542, 1);
            this._btn_saveAs.Margin = new System.Windows.Forms.Padding(1);
            this._btn_saveAs.Name = "_btn_saveAs";
            this._btn_saveAs.Size = new System.Drawing.Size(32, 32);
            this._btn_saveAs.TabIndex = 9;
            this._btn_saveAs.UseVisualStyleBackColor = true;
            // 
            // _btn_Print
            // 
            this._btn_Print.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn_Print.Location = new System.Drawing.Point(508, 1);
            this._btn_Print.Margin = new System.Windows.Forms.Padding(1);
            this._btn_Print.Name = "_btn_Print";
            this._btn_Print.Size = new System.Drawing.Size(32, 32);
            this._btn_Print.TabIndex = 8;
            this._btn_Print.UseVisualStyleBackColor = true;
            // 
            // _btn_Capacity
            // 
            this._btn_Capacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn_Capacity.Location = new System.Drawing.Point(474, 1);
            this._btn_Capacity.Margin = new System.Windows.Forms.Padding(1);
            this._btn_Capacity.Name = "_btn_Capacity";
            this._btn_Capacity.Size = new System.Drawing.Size(32, 32);
            this._btn_Capacity.TabIndex = 7;
            this._btn_Capacity.UseVisualStyleBackColor = true;
            // 
            // _textBox1
            // 
            this._textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._textBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this._textBox1.Location = new System.Drawing.Point(116, 3);
            this._textBox1.Multiline = true;
            this._textBox1.Name = "_textBox1";
            this._textBox1.ReadOnly = true;
            this._textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._textBox1.Size = new System.Drawing.Size(354, 34);
            this._textBox1.TabIndex = 12;
            this._textBox1.DoubleClick += new System.EventHandler(this._textBox1_DoubleClick);
            // 
            // _pb_Encrypt
            // 
            this._pb_Encrypt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._pb_Encrypt.Image = AppResources.R_Unencrypted();
            this._pb_Encrypt.Location = new System.Drawing.Point(78, 3);
            this._pb_Encrypt.Name = "_pb_Encrypt";
            this._pb_Encrypt.Size = new System.Drawing.Size(32, 32);
            this._pb_Encrypt.TabIndex = 11;
            this._pb_Encrypt.TabStop = false;
            // 
            // GPG_ReadingPane
            // 
            this.ClientSize = new System.Drawing.Size(643, 134);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "GPG_ReadingPane";
            this.Text = "GPG_ReadingPane";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GPG_ReadingPane_FormClosed);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pb_Encrypt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
