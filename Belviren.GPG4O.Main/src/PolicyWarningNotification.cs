/*
 * Builds a clickable warning notice and hands it to the shared notification controller; clicking
 * it shows a modal error box and then closes the notice.
 */
using Belviren.GPG4O.Main;
using Belviren.OutlookCommon;
using Belviren.OutlookCommon.Notifications;
using Belviren.Tools.Logging;
using System;
using System.Windows.Forms;

internal sealed class PolicyWarningNotification : NotificationModel
{
  protected PolicyWarningNotification()
  {
    using (GupAutomaticLogger automaticLogger = new GupAutomaticLogger())
    {
      try
      {
        // Starting false means an early return or a caught exception leaves IsProcessable false;
        // only the last step, after full setup, sets it true.
        this.IsProcessable = false;
        if (!Tools.IsGpg4oAddInConnected())
          return;
        this.Message = AppResources.GetPolicyWarningMessage();
        this.Type = ENotificationType.Collocation;
        NotificationAction notificationAction = new NotificationAction(NotificationAction.EActionType.Dispose);
        notificationAction.MethodToCall = new NotificationAction.ActionMethod(PolicyWarningNotification.ShowPolicyWarningDetails);
        this.Actions.Add(notificationAction);
        this.IsProcessable = true;
      }
      catch (Exception ex)
      {
        GupLogger.LogException(ex, true, false);
      }
    }
  }

  internal static void ShowWarningNotification()
  {
    GUIProxy.Instance.NotficationController.Add(new PolicyWarningNotification(), NotificationAction.EActionType.Show, null);
  }

  private static bool ShowPolicyWarningDetails(NotificationModel notification)
  {
    MessageBox.Show(new ParentWin32Window(), AppResources.GetPolicyWarningDetails(), AppResources.GetPolicyWarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
    // Runs only after the user dismisses the box, since MessageBox.Show blocks until then.
    notification.Close();
    return false;
  }
}
