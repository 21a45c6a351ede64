/*
 * Asks the user once whether to turn on automatic key-store backups, unless the licence lacks the
 * feature or the choice is already settled. The constructor decides whether the notification is
 * processable: when the backup setting is read-only or the question is switched off, it starts the
 * backup at once and stays unprocessable. Otherwise it builds three actions, and
 * ShowActivationPrompt hands the notification to the controller. Each action clears the
 * show-question flag, stores the answer in config and closes the notification. The later action
 * asks again in a message box.
 */
using System;
using System.Windows.Forms;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.OutlookCommon.Notifications;
using Belviren.GPG4O.Main;
using Belviren.OLCryptoEngine;
using Belviren.GPG;
using Environment = Belviren.GPG4O.Main.Environment;

sealed internal class HomeDirBackupNotification : NotificationModel
{
	protected HomeDirBackupNotification()
	{
		using (GupAutomaticLogger logger = new GupAutomaticLogger())
		{
			try
			{
				// Starts false so that any early return or caught exception leaves the
				// notification unprocessable; it becomes true only after all three actions are
				// added.
				IsProcessable = false;

				if (!LicenseManager.bni(LicenseManager.E_LicenseFeature.AutoHomedirBackupAllowed))
					return;

				// When nothing is left to ask, the backup is started straight away and no prompt
				// is built.
				if (Environment.Config.HomeDirBackup_Active.IsReadOnly
					|| !Environment.Config.HomeDirBackup_ShowActivationQuestion)
				{
					Environment.GlobalAddin.GetHomeDirBackup().StartHomedirBackup();
					return;
				}

				Message = AppResources.aqm();
				Type = ENotificationType.InfoLong;

				NotificationAction action = new NotificationAction(NotificationAction.EActionType.ActionUnready);
				action.MethodToCall = yes;
				Actions.Add(action);

				action = new NotificationAction(NotificationAction.EActionType.ActionUnready2);
				action.MethodToCall = no;
				Actions.Add(action);

				action = new NotificationAction(NotificationAction.EActionType.ActionUnready3);
				action.MethodToCall = later;

				Actions.Add(action);
				IsProcessable = true;
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}
	}

	internal static void ShowActivationPrompt()
	{
		HomeDirBackupNotification notification = new HomeDirBackupNotification();

		GUIProxy.Instance.NotficationController.Add(
			notification,
			NotificationAction.EActionType.ActionUnready3);
	}

	private static bool yes(NotificationModel n)
	{
		Environment.Config.HomeDirBackup_ShowActivationQuestion.Value = false;
		Environment.Config.HomeDirBackup_Active.Value = true;

		n.Close();
		return true;
	}

	private static bool no(NotificationModel n)
	{
		Environment.Config.HomeDirBackup_ShowActivationQuestion.Value = false;
		Environment.Config.HomeDirBackup_Active.Value = false;

		n.Close();
		return true;
	}

	private static bool later(NotificationModel n)
	{
		Environment.Config.HomeDirBackup_ShowActivationQuestion.Value = false;

		string message = AppResources.amt();
		if (GnuPG.Is21Version())
			message = message + "\n\n" + AppResources.amu();

		DialogResult answer = MessageBox.Show(
			new ParentWin32Window(),
			message,
			AppResources.are(),
			MessageBoxButtons.YesNoCancel,
			MessageBoxIcon.Question,
			MessageBoxDefaultButton.Button1);

		// Cancel turns the flag back on so the question comes back; Yes or No store the backup
		// choice, and the question stays off.
		if (answer == DialogResult.Cancel)
			Environment.Config.HomeDirBackup_ShowActivationQuestion.Value = true;
		else
			Environment.Config.HomeDirBackup_Active.Value = (answer == DialogResult.Yes);

		n.Close();
		return true;
	}
}
