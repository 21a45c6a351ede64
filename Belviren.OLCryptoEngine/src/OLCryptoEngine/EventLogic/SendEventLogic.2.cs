using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GPG.Properties;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace Belviren.OLCryptoEngine.EventLogic
{
	public class SendEventLogic : EventLogicBase<IMailItemLayer>
	{
		private SendOptions sendOptions;
		private IWin32Window dialogParent;

		public SendEventLogic(OlAbstractLayer layer, ItemEvents_10_Event olItem, object extraItem) : base(layer, olItem, extraItem)
		{
		}

		protected override void InitializeEventLogic(ItemEvents_10_Event mailItem, object extraItem)
		{
			if (!(mailItem is MailItem))
				return;
			InitializeEventLogic();
		}

		public void InitializeEventLogic()
		{
			Layer.InitUniqueId();
			if (!HaveWrapper<MailSend>())
			{
				RegisterWrapper(EventFactory.GetItemEvent<MailSend>(Layer.Item as ItemEvents_10_Event, OnSend));
			}
		}

		private void OnSend(ItemEvents10EventWrapper wrapper, ref bool cancel)
		{
			if (cancel)
				return;

			cancel = true;

			ISendOptionsProcessor optionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);

			try
			{
				OnSendProcessStarted();
				Layer.Recipients.RefreshRecipients();
				// Notify send options processor that all events have been fired
				optionsProcessor.OnSendDataChanged(Layer);

				//The actual detection of the send options and sending happens delayed because the Outlook UI may need some extra calls to fill the Recipients lists depending on the address resolution
				StartCountDown_toDoRegistering(wrapper.ComItem, 50);
			}
			catch (Exception e)
			{
				LayerLog.LogException(e);
				// Send process couldn't even be started: Restore event logic as it was before beginning the send process
				RestoreEventsAfterFailedSendTry();
			}
		}

		private void StartCountDown_toDoRegistering(object wrapper, int milliseconds)
		{
			sendOptions = new SendOptions(GetSendOptions());

			RegisterWrapper(EventFactory.GetTimerEvent_(wrapper, DoRegistering, milliseconds));
		}

		private void DoRegistering(ItemEventWrapper wrapper)
		{
			using (GupAutomaticLogger log = new GupAutomaticLogger())
			{
				try
				{
					dialogParent = GetDialogParent();

					OutgoingMailProcessor processor = new OutgoingMailProcessor(Layer, sendOptions);
					processor.ProcessMail();
					AddUnloadCallbackToOriginalMailItem();

					UnlockAndSaveMail();
					return;
				}
				catch (Exception exception)
				{
					GupLogger.LogException(exception, true, false);
					if (HandleSendError(exception))
					{
						//Exception was handled whithin logic => try again later
						StartCountDown_toDoRegistering(wrapper.ComItem, 30);
						return;
					}
					else
					{
						// Not our problem or not able to fix it: Wind up
						RestoreEventsAfterFailedSendTry();
					}
				}
			}
		}

		private SendOptions GetSendOptions()
		{
			ISendOptionsProcessor optionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);
			return optionsProcessor.CalculateActualSendOptions();
		}

		private void OnSendProcessStarted()
		{
			Layer.GetEventLogic<IComposeEventLogicBase>().OnSendProcessStarted();
		}

		/// <summary>
		/// Handle send exception
		/// </summary>
		/// <param name="exception">Exception to handle</param>
		/// <returns>True if exception was handled successfully and send process should be retried.
		/// False if exception was not handled appropriately and send process should be halted.</returns>
		private bool HandleSendError(Exception exception)
		{
			SendOptionsProcessor sendOptionsProcessor = Layer.GetItemProcessor<SendOptionsProcessor>(true);

			CryptoProcessorException cpe = exception as CryptoProcessorException;
			if (cpe != null)
			{
				switch (cpe.CryptoProcessorError)
				{
					//=== TRUST ERRORS ===
					case ECryptoProcessorError.UntrustedKeys:
						SendOptions.TrustKeys keys;
						if (Environment.GUIProxy.HandleErrorUntrustedKeys(dialogParent, cpe, out keys))
						{
							sendOptionsProcessor.OverwriteSendOptionsPersistent(new SendOptions()
							{
								TrustKeysOpt = new SendOptions.Option<SendOptions.TrustKeys>(keys, SendOptions.SendOptionsProvider.OverWrite)
							});
							return true;
						}
						return false;

					//=== KEY ERRORS ===
					case ECryptoProcessorError.InvalidKeys:
					{
						Environment.GUIProxy.HandleErrorInvalidKeys(dialogParent, cpe);
						return false;
					}

					//=== UNRESOLVED ERRORS ===
					case ECryptoProcessorError.MissingPgpStyle:
						{
							List<SendOptions.PgpStyle> availableEncryptionStyles =
								CryptographyStyleValidator.ListAllowedEncryptionStyles(sendOptions);

							if (Environment.GUIProxy.HandleErrorMissingPGPStyle(dialogParent,availableEncryptionStyles, cpe, out SendOptions.PgpStyle newStyle))
							{
								sendOptionsProcessor.OverwriteSendOptionsUi(new SendOptions()
								{
									PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(newStyle, SendOptions.SendOptionsProvider.UserIrSetting)
								});
								return true;
							}
							return false;
						}

					case ECryptoProcessorError.MissingKeys:
					{
						if (Environment.GUIProxy.HandleErrorMissingKeys(dialogParent, cpe, sendOptionsProcessor.RecipientResolver,out bool noEncryptionAvailable))
						{
							if(noEncryptionAvailable)
							{
								sendOptionsProcessor.OverwriteSendOptionsUi(new SendOptions()
								{
									EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIrSetting)
								});
							}

							sendOptionsProcessor.Invalidate();
							return true;
						}
						return false;
					}

					//=== OTHER PROCESSING ERRORS ===
					case ECryptoProcessorError.MailAlreadyProcessed:
						{	
							DialogResult diaRes = Environment.GUIProxy.HandleErrorMailAlreadyProcessed(dialogParent, cpe);
							if (diaRes == DialogResult.Yes)
							{
								Layer.GetItemProcessor<CryptoProcessorMail>(true).Signed = false; //We don't want to process again in case there are more handler waiting
								return true;
							}
							if (diaRes == DialogResult.No)
							{
								sendOptionsProcessor.OverwriteSendOptionsUi(new SendOptions()
								{
									EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIrSetting),
									SignOpt = new SendOptions.Option<SendOptions.Sign>(SendOptions.Sign.No, SendOptions.SendOptionsProvider.UserIrSetting)
								});
								sendOptionsProcessor.Invalidate();
								return true;
							}
							return false;
						}

					case ECryptoProcessorError.InvalidSendOptions:
						GupLogger.LogString($"Processing error: Invalid send options: {exception.Message}", GupLogger.EGupLogType.Warn);
						ESendOptionsProblem type = (ESendOptionsProblem)cpe.ExtraData;
						if (Environment.GUIProxy.ShowSendOptionsProblemDialog(dialogParent, type))
							return true;

						MessageBox.Show(dialogParent, Resources.ProcessEmail_InvalidSendOptions, Resources.ProductNameShort, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return false;

					case ECryptoProcessorError.SMimeConflict:
						GupLogger.LogString("Processing error: S/MIME conflict", GupLogger.EGupLogType.Warn);
						MessageBox.Show(dialogParent, Resources.ProcessEmail_SMimeConflict, Resources.ProductNameShort,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;

					case ECryptoProcessorError.UnknownErrorEncryptionSigning:
						{
						GupLogger.LogString(cpe.Message, GupLogger.EGupLogType.Error);
						MessageBox.Show(dialogParent, Resources.ProcessEmail_ErrorProcessingFailed, Resources.ProductNameShort,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
			}
			Environment.GUIProxy.HandleErrorUnknownException(dialogParent, exception);
			return false;
		}

		//Unloading the original mail in a reply forward process is made in a to early phase
		//In .net it locks the item
		//=> we use a normal callback to unload it in a later step
		private void AddUnloadCallbackToOriginalMailItem()
		{
			IMailItemLayer originalLayer = Layer.ReplyForwardParenLayer;
			if (originalLayer == null || originalLayer.Unload != null) // No parentLayer => Email is no Reply
				return;
			Layer.Unload = delegate (string x)
			{
				Belviren.OLCryptoEngine.Environment.RemoveFromSelection(originalLayer.EntryID, true, originalLayer.InspectorVisible);
			};
		}

		private void UnlockAndSaveMail()
		{
			using (GupAutomaticLogger log = new GupAutomaticLogger())
			{
				if (String.IsNullOrEmpty(Layer.Subject))
					Layer.Subject = "- No subject -";
				Layer.Save(true);
				DeleteAttachmentsOnOriginalItem(Layer);
				RemoveWrapper<MailSend>();

				ClickSaveAndClose();
			}
		}

		// Resets mapi property for 'last verb execpted' on sent original mail for restoring previous state
		// Otherwise, an email that has been signed but not encrypted would probably be sent with reply/sent flag
		// while the new mail would be sent without that flag which would probably be not what the user expects
		private static void DeleteAttachmentsOnOriginalItem(IMailItemLayer mailLayer)
		{
			try
			{
				using (GupAutomaticLogger log = new GupAutomaticLogger())
				{
					bool isReplyOrForward = mailLayer.IsReply || mailLayer.IsForward;

					IMailItemLayer parentLayer = mailLayer.ReplyForwardParenLayer;
					if (parentLayer == null || !isReplyOrForward)
						return;

					CryptoProcessorMail parentProcessor =
						 parentLayer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;

					if (parentProcessor.MailInfo != null && parentProcessor.MailInfo.IsPGPMimeSignedOnly)
					{
						// If the original ol does not contain anything relevant data it is not necessary to delete it
						return;
					}

					OlTools.MapiLastVerbExecuted reset = mailLayer.IsReply
						  ? OlTools.MapiLastVerbExecuted.olRepliedToSender
						  : OlTools.MapiLastVerbExecuted.olForward;

					//Restore() load the inspector from server for SMtP accounts, 
					parentProcessor.Restore(); 

					try
					{
						parentLayer.SetMapiProperty(OlTools.MAPI_CounterReplyForward.Substring(2), reset);
						parentLayer.Save(true);
					}
					catch (Exception)
					{
						GupLogger.LogString("@@@@@ Could not set mapi property on original mail @@@@@",GupLogger.EGupLogType.Warn);
						throw;
					}
				}
			}
			catch (Exception e)
			{
				GupLogger.LogException(e, true, false);
			}
		}

		private void ClickSaveAndClose()
		{
			GuiTimer timer = new GuiTimer(false, 50);
			timer.Tick += (x, y) =>
			{
				if (dialogParent == null)
					throw new Exception("No parent window in call connected to the Outlook UI.");

				Tools.ClickOlButton(dialogParent.Handle, 4256, "Speichern");
			};
			timer.Start();
		}

		/// <summary>
		/// Restore processed mail if processing has been canceled
		/// </summary>
		public void RestoreEventsAfterFailedSendTry()
		{
			Layer.GetLogic<ComposeEventLogicBase>().OnSendProcessFailed();

			InitializeEventLogic();
		}

		private IWin32Window GetDialogParent()
		{
			IWin32Window parent = Layer.GetEventLogic<ComposeEventLogicInspector>();
			if (parent != null && parent.Handle != IntPtr.Zero)
				return parent;
			parent = Layer.GetEventLogic<ComposeEventLogicInlineResponse>();
			if (parent != null && parent.Handle != IntPtr.Zero)
				return parent;
			return null;
		}

		private void OnFormClosingEvent(object sender, EventArgs e)
		{
			if (dialogParent == null)
				throw new Exception("No parent window in call connected to the Outlook UI.");

			Tools.ClickOlButton(dialogParent.Handle, 4256, "Speichern");
		}
	}
}
