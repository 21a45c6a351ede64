/*
 * Takes over Outlook's send for a mail item. It cancels the native send, runs the outgoing crypto
 * processing on a deferred timer, and then triggers sending again by clicking an Outlook button.
 * InitializeEventLogic hooks the MailSend event to cancel. That handler calls interceptSend, which
 * snapshots the send options and schedules OutgoingMailProcessor. On success,
 * performSendOutgoingMail saves the item, unhooks MailSend and starts sendViaTimer. On failure,
 * plopUpTransientErrorHandling shows a dialog and may schedule another attempt; otherwise
 * RestoreEventsAfterFailedSendTry re-arms the hook. The fields sendOptions and
 * cryptoMailParentContainer carry state between these steps.
 */
using System;
using System.Windows.Forms;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.Tools.Localization;
using Belviren.GPG;
using Belviren.OLKernel;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.Common;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.OLCryptoEngine.EventLogic
{
	public class SendEventLogic : EventLogicBase<IMailItemLayer>
	{
		/// <summary>
		/// Snapshot taken at the start of each interceptSend call. It feeds OutgoingMailProcessor
		/// and, after a MissingPgpStyle error, the list of allowed styles.
		/// </summary>
		private SendOptions sendOptions;

		/// <summary>
		/// Set at the start of every timer callback. It owns the error dialogs and receives the
		/// send-button click. It is null when neither the inspector nor the inline response has a
		/// window handle.
		/// </summary>
		private IWin32Window cryptoMailParentContainer;

		public SendEventLogic(OlAbstractLayer layer, Outlook.ItemEvents_10_Event olItem, object extraItem) : base(layer, olItem, extraItem)
		{
		}

		/// <summary>
		/// Only MailItem instances get their send intercepted; any other item type is left
		/// unhooked.
		/// </summary>
		protected override void InitializeEventLogic(Outlook.ItemEvents_10_Event mailItem, object extraItem)
		{
			if (!(mailItem is Outlook.MailItem))
				return;

			InitializeEventLogic();
		}

		/// <summary>
		/// Public so RestoreEventsAfterFailedSendTry can re-arm the hook. The HaveWrapper check
		/// keeps repeated calls from registering a second MailSend wrapper.
		/// </summary>
		public void InitializeEventLogic()
		{
			Layer.InitUniqueId();

			if (!HaveWrapper<MailSend>())
			{
				RegisterWrapper(EventFactory.GetItemEvent<MailSend>(Layer.Item as Outlook.ItemEvents_10_Event, cancel));
			}
		}

		/// <summary>
		/// Does nothing if the send was already cancelled elsewhere. Otherwise it always cancels
		/// Outlook's own send, since the real send is issued later by sendViaTimer.
		/// </summary>
		private void cancel(ItemEvents10EventWrapper ev, ref bool cancel)
		{
			if (cancel)
				return;

			cancel = true;

			try
			{
				ISendOptionsProcessor sendOptionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);
				runSendEvents();
				// Recipients are refreshed before OnSendDataChanged is raised, so the processor is
				// notified once the recipient list is current.
				Layer.Recipients.RefreshRecipients();
				sendOptionsProcessor.OnSendDataChanged(Layer);

				// Processing is deferred to a timer event with a default delay of 50 ms instead of
				// running inside the send handler.
				interceptSend(ev.ComItem);
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
				// A failure before the timer is registered leaves the mail unsent but sendable
				// again.
				RestoreEventsAfterFailedSendTry();
			}
		}

		/// <summary>
		/// Each call builds a fresh SendOptions snapshot. A retry therefore sees options that a
		/// dialog has overwritten or invalidated. Each call also registers a new timer wrapper.
		/// </summary>
		private void interceptSend(object comItem, int timerMillis = 50)
		{
			sendOptions = new SendOptions(getActualSendOptions());

			RegisterWrapper(EventFactory.GetTimerEvent_(comItem, delegate (ItemEventWrapper t)
			{
				using (GupAutomaticLogger gupAutomaticLogger = new GupAutomaticLogger())
				{
					try
					{
						// Resolved before processing so that any error dialog raised below has an
						// owner window.
						cryptoMailParentContainer = getCryptoMailParentContainer();

						OutgoingMailProcessor outgoingMailProcessor = new OutgoingMailProcessor(Layer, sendOptions);
						outgoingMailProcessor.ProcessMail();

						encryptedMailInjectUnloadOfReplyForLayer();
						performSendOutgoingMail();
					}
					catch (Exception ex)
					{
						GupLogger.LogException(ex);

						// True means the user resolved the problem in a dialog, so the whole
						// attempt repeats with a 30 ms delay. This can recur for as long as the
						// user keeps resolving errors.
						if (plopUpTransientErrorHandling(ex))
						{
							interceptSend(t.ComItem, 30);
						}
						else
						{
							RestoreEventsAfterFailedSendTry();
						}
					}
				}
			}, timerMillis));
		}

		private SendOptions getActualSendOptions()
		{
			ISendOptionsProcessor sendOptionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);
			return sendOptionsProcessor.CalculateActualSendOptions();
		}

		private void runSendEvents()
		{
			Layer.GetEventLogic<IComposeEventLogicBase>().OnSendProcessStarted();
		}

		/// <summary>
		/// Returns true only when a retry should follow. An exception that is not a
		/// CryptoProcessorException, or one whose code reaches the default branch, falls through to
		/// HandleErrorUnknownException and returns false.
		/// </summary>
		private bool plopUpTransientErrorHandling(Exception e)
		{
			SendOptionsProcessor sendOptionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);
			CryptoProcessorException ex = e as CryptoProcessorException;
			if (ex != null)
			{
				switch (ex.CryptoProcessorError)
				{
					case ECryptoProcessorError.UntrustedKeys:
						{
							// The user's trust choice is stored through
							// OverwriteSendOptionsPersistent; the other cases write through
							// OverwriteSendOptionsUi.
							if (Environment.GUIProxy.HandleErrorUntrustedKeys(cryptoMailParentContainer, ex, out SendOptions.TrustKeys keyTrustOption))
							{
								// Store feedback to options
								var newOptions = new SendOptions { TrustKeysOpt = new SendOptions.Option<SendOptions.TrustKeys>(keyTrustOption, SendOptions.SendOptionsProvider.OverWrite) };
								sendOptionsProcessor.OverwriteSendOptionsPersistent(newOptions);

								return true;
							}
							return false;
						}
					case ECryptoProcessorError.InvalidKeys:
						{
							Environment.GUIProxy.HandleErrorInvalidKeys(cryptoMailParentContainer, ex);
							return false;
						}
					case ECryptoProcessorError.MissingPgpStyle:
						{
							var allowedEncryptionStyles = CryptographyStyleValidator.ListAllowedEncryptionStyles(sendOptions);

							if (Environment.GUIProxy.HandleErrorMissingPGPStyle(cryptoMailParentContainer, allowedEncryptionStyles, ex, out SendOptions.PgpStyle cryptoStyle))
							{
								var newOptions = new SendOptions { PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(cryptoStyle, SendOptions.SendOptionsProvider.UserIrSetting) };
								sendOptionsProcessor.OverwriteSendOptionsUi(newOptions);

								return true;
							}
							return false;
						}
					case ECryptoProcessorError.MissingKeys:
						{
							bool forcePlainTextSending;
							// After confirmation the processor is invalidated in either case.
							// Choosing plain-text sending additionally switches encryption off.
							if (Environment.GUIProxy.HandleErrorMissingKeys(cryptoMailParentContainer, ex, sendOptionsProcessor.RecipientResolver, out forcePlainTextSending))
							{
								if (forcePlainTextSending)
								{
									var newOptions = new SendOptions { EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIrSetting) };
									sendOptionsProcessor.OverwriteSendOptionsUi(newOptions);
								}

								sendOptionsProcessor.Invalidate();
								return true;
							}
							else
							{
								return false;
							}
						}
					case ECryptoProcessorError.MailAlreadyProcessed:
						{
							// Yes clears DontRestoreMail and retries. No turns off both encryption
							// and signing and retries. Any other result aborts the send.
							DialogResult dialogResult = Environment.GUIProxy.HandleErrorMailAlreadyProcessed(cryptoMailParentContainer, ex);

							if (dialogResult == DialogResult.Yes)
							{
								Layer.GetItemProcessor<CryptoProcessorMail>(true).DontRestoreMail = false;
								return true;
							}
							else if (dialogResult == DialogResult.No)
							{
								var newOptions = new SendOptions
								{
									EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIrSetting),
									SignOpt = new SendOptions.Option<SendOptions.Sign>(SendOptions.Sign.No, SendOptions.SendOptionsProvider.UserIrSetting),
								};
								sendOptionsProcessor.OverwriteSendOptionsUi(newOptions);

								sendOptionsProcessor.Invalidate();
								return true;
							}
							else
							{
								return false;
							}
						}
					case ECryptoProcessorError.InvalidSendOptions:
						{
							GupLogger.LogString(string.Format("Outlook: SendEventLogic.plopUpTransientErrorHandling() -> InvalidSendOptions, {0}", ex.Message), GupLogger.EGupLogType.Error);

							// For this error code, ExtraData is unboxed as an ESendOptionsProblem.
							var sendOptionsProblem = (ESendOptionsProblem)ex.ExtraData;
							var handled = Environment.GUIProxy.ShowSendOptionsProblemDialog(cryptoMailParentContainer, sendOptionsProblem);
							if (handled) return true;

							// Reached only when the problem dialog did not handle the issue; a
							// generic error box is shown instead.
							MessageBox.Show(cryptoMailParentContainer, Belviren.GPG.Properties.Resources.ProcessEmail_InvalidSendOptions, Belviren.GPG.Properties.Resources.ProductNameShort, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					case ECryptoProcessorError.SMimeConflict:
						{
							GupLogger.LogString(string.Format("Outlook: Outlook.SendEventLogic.plopUpTransientErrorHandling() -> SMimeConflict"), GupLogger.EGupLogType.Error);

							MessageBox.Show(cryptoMailParentContainer, Belviren.GPG.Properties.Resources.ProcessEmail_SMimeConflict, Belviren.GPG.Properties.Resources.ProductNameShort, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					case ECryptoProcessorError.UnknownErrorEncryptionSigning:
						{
							GupLogger.LogString(ex.Message, GupLogger.EGupLogType.Exception);

							MessageBox.Show(cryptoMailParentContainer, Belviren.GPG.Properties.Resources.ProcessEmail_ErrorProcessingFailed, Belviren.GPG.Properties.Resources.ProductNameShort, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}
					default:
						break;
				}
			}

			// Shared fallback for non-crypto exceptions and for error codes not listed above.
			Environment.GUIProxy.HandleErrorUnknownException(cryptoMailParentContainer, e);
			return false;
		}

		/// <summary>
		/// Returns early when there is no reply/forward parent, or when the parent already has an
		/// Unload handler. Otherwise it gives this layer an Unload handler that ignores its string
		/// argument. That handler removes the parent's entry from the selection, passing along the
		/// parent's inspector visibility.
		/// </summary>
		private void encryptedMailInjectUnloadOfReplyForLayer()
		{
			var mailItemLayer = Layer.ReplyForwardParenLayer;
			if (mailItemLayer == null || mailItemLayer.Unload != null)
			{
				return;
			}

			Layer.Unload = delegate (string s)
			{
				Environment.RemoveFromSelection(mailItemLayer.EntryID, true, mailItemLayer.InspectorVisible);
			};
		}

		/// <summary>
		/// An empty or null subject is replaced by a placeholder before saving. The reply state is
		/// restored before MailSend is unhooked.
		/// </summary>
		private void performSendOutgoingMail()
		{
			using (GupAutomaticLogger gupAutomaticLogger = new GupAutomaticLogger())
			{
				if (string.IsNullOrEmpty(Layer.Subject))
				{
					Layer.Subject = Belviren.GPG.Properties.Resources.OL_Placeholder_Subject;
				}
				Layer.Save(saveConfirmationPromptEvadeShake: true);
				restoreReplyFwState(Layer);
				// With the MailSend wrapper removed, the send triggered by sendViaTimer is no
				// longer routed into cancel.
				RemoveWrapper<MailSend>();

				sendViaTimer();
			}
		}

		/// <summary>
		/// The tick throws a GlobalFocusLost exception when no parent container was found.
		/// Otherwise it clicks the button on that window's handle.
		/// </summary>
		private void sendViaTimer()
		{
			GuiTimer timer = new GuiTimer(false, 50);
			timer.Tick += delegate
			{
				if (cryptoMailParentContainer == null)
				{
					throw new Exception(Belviren.GPG.Properties.Resources.GlobalFocusLost);
				}
				Tools.ClickOlButton(cryptoMailParentContainer.Handle, 4256, "SMTP");
			};
			timer.Start();
		}

		/// <summary>
		/// Acts only on replies or forwards that have a parent layer. It skips the step when the
		/// parent is PGP/MIME signed only; a null MailInfo counts as not signed-only.
		/// </summary>
		private static void restoreReplyFwState(IMailItemLayer originaLayer)
		{
			try
			{
				using (GupAutomaticLogger l = new GupAutomaticLogger())
				{
					bool isReplyOrFwd = originaLayer.IsReply || originaLayer.IsForward;

					IMailItemLayer prLayer = originaLayer.ReplyForwardParenLayer;
					if (prLayer == null || !isReplyOrFwd) return;

					bool pgpMimeSign = (prLayer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).MailInfo?.IsPGPMimeSignedOnly == true;
					if (pgpMimeSign) return;

					// IsReply takes precedence, so an item that is neither a reply nor a forward
					// cannot reach this line.
					var lastVerb = originaLayer.IsReply ? OlTools.MapiLastVerbExecuted.REPLYTOSENDER_OLD : OlTools.MapiLastVerbExecuted.FORWARD_OLD;
					(prLayer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Restore();
					// The inner catch adds a specific log line and rethrows. The outer catch then
					// logs and swallows the error, so the send still proceeds.
					try
					{
						// Persist the reply state in outlook.
						prLayer.SetMapiProperty(PropTags.MAPI_LAST_VERB_EXECUTED, lastVerb);
						prLayer.Save(saveConfirmationPromptEvadeShake: true);
					}
					catch (Exception)
					{
						GupLogger.LogString("Failed to set last verb execution", GupLogger.EGupLogType.Error);
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Notifies the compose logic of the failure and re-arms the MailSend hook. Exceptions are
		/// only logged.
		/// </summary>
		public void RestoreEventsAfterFailedSendTry()
		{
			try
			{
				Layer.GetLogic<ComposeEventLogicBase>().OnSendProcessFailed();
				InitializeEventLogic();
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Prefers the inspector window, then the inline response. A logic whose handle is
		/// IntPtr.Zero is skipped.
		/// </summary>
		private IWin32Window getCryptoMailParentContainer()
		{
			var inspector = Layer.GetEventLogic<ComposeEventLogicInspector>();
			if (inspector != null && inspector.Handle != IntPtr.Zero)
			{
				return inspector;
			}

			var inlineResponse = Layer.GetEventLogic<ComposeEventLogicInlineResponse>();
			if (inlineResponse != null && inlineResponse.Handle != IntPtr.Zero)
			{
				return inlineResponse;
			}

			return null;
		}
	}
}
