/*
 * The notice the hidden update window raises for its open question: its details action asks for
 * the window (property "951931270"), its No action answers No (property "951931124"); the window
 * listens through PropertyChanged. The property names are the window's coded strings.
 */
using System.ComponentModel;
using Belviren.OutlookCommon.Notifications;

internal sealed class ExpiryNotification : NotificationModel, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    internal ExpiryNotification(BackgroundTask.TaskState state)
    {
        Message = state.GetText();
        Type = ENotificationType.Question;
        Actions.Add(new NotificationAction(NotificationAction.EActionType.Details) { MethodToCall = note => Answer(note, StringTable.jp(951931270)) });
        Actions.Add(new NotificationAction(NotificationAction.EActionType.No) { MethodToCall = note => Answer(note, StringTable.jp(951931124)) });
    }

    private bool Answer(NotificationModel note, string propertyName)
    {
        note.Close();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        return true;
    }
}
