/*
 * Shows notifications as plain message boxes. The constructor registers
 * OnRegisteredNotificationChanged with the controller and Dispose unregisters it, so an instance
 * keeps receiving changes until it is disposed. Each time the notification list reports an "Add",
 * the list is sorted by descending Type and every note in it is closed. Then either the note's
 * first Details action is run, or its actions are turned into message-box buttons and the action
 * bound to the clicked button is performed.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belviren.OutlookCommon.Notifications
{
    public class AlternativeNotificationView : GupDisposeHelper
    {
        #region Fields
        NotificationController controller;

        #endregion

        public AlternativeNotificationView(NotificationController controller)
        {
            this.controller = controller;
            this.controller.RegisteredNotificationChangedHandler(this.OnRegisteredNotificationChanged);
        }

        #region Methods
        
        /// <summary>
        /// Returns early for senders that are not a NotificationListModel, for an empty list, for a
        /// null e and for any PropertyName other than "Add".
        /// </summary>
        void OnRegisteredNotificationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is NotificationListModel))
            {
                return;
            }

            NotificationListModel curNotes = (NotificationListModel)sender;

            if (curNotes.Count == 0)
            {
                return;
            }

            if (e == null || e.PropertyName != "Add")
            {
                return;
            }
            
            using (GupAutomaticLogger globalLog = new GupAutomaticLogger())
            {

                // Sorts the shared list in place, highest Type first, because y is compared to x.
                curNotes.Sort( (x, y) => y.Type.CompareTo( x.Type ) );

                // Iterates over a copy because closing or performing a note may change the list;
                // an exception from one note is logged and the loop moves on to the next.
                foreach (NotificationModel note in new List<NotificationModel>( curNotes ))
                {
                    try
                    {
                        note.Close();

                        // A note with no actions is closed and logged, and nothing else is done
                        // with it.
                        if (note.Actions.Count == 0)
                        {
                            GupLogger.LogString( "Skipped note : " + note.Message, GupLogger.EGupLogType.Warning );
                            continue;
                        }

                        // MethodParameters is passed as is: when it is null, Perform runs
                        // MethodToCall, otherwise MethodWithToCallWithParams.
                        NotificationAction detailsAction = note.Actions.Find( cur => cur.Type == NotificationAction.EActionType.Details );
                        if (detailsAction != null)
                        {
                            // Perform the first available Details action
                            detailsAction.Perform( note, detailsAction.MethodParameters );
                        }
                        else
                        {
                            PerformSimpleMessage( note );
                        }
                    }
                    catch (Exception ex)
                    {
                        GupLogger.LogException( ex );
                    }
                }
            }
        }

        /// <summary>
        /// Maps the note's actions to DialogResult values, picks a matching MessageBoxButtons set,
        /// shows the message and performs the action bound to the clicked button. When several
        /// actions map to the same result, the last one in note.Actions wins.
        /// </summary>
        void PerformSimpleMessage(NotificationModel note)
        {
            bool hasOk;
            bool hasAbort;
            bool hasYes;
            bool hasNo;
            bool hasRetry;
            bool hasIgnore;


            bool eCurrent;

            hasOk =
                hasAbort =
                hasYes =
                hasNo =
                hasRetry =
                hasIgnore =
                false;

            Dictionary<DialogResult, NotificationAction> results = new Dictionary<DialogResult, NotificationAction>();
            foreach (NotificationAction action in note.Actions)
            {
                // Ok and Details both answer DialogResult.OK.
                eCurrent = action.Type == NotificationAction.EActionType.Ok || action.Type == NotificationAction.EActionType.Details || action.Type == NotificationAction.EActionType.Details;
                hasOk |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.OK] = action;
                }

                // Cancel and Abort are interchangeable: either one is bound to both
                // DialogResult.Cancel and DialogResult.Abort.
                eCurrent = action.Type == NotificationAction.EActionType.Cancel || action.Type == NotificationAction.EActionType.Abort;
                hasAbort |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.Cancel] = action;
                    results[DialogResult.Abort] = action;
                }

                eCurrent = action.Type == NotificationAction.EActionType.Yes;
                hasYes |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.Yes] = action;
                }

                eCurrent = action.Type == NotificationAction.EActionType.No;
                hasNo |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.No] = action;
                }

                eCurrent = action.Type == NotificationAction.EActionType.Retry;
                hasRetry |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.Retry] = action;
                }

                eCurrent = action.Type == NotificationAction.EActionType.Ignore;
                hasIgnore |= eCurrent;
                if (eCurrent)
                {
                    results[DialogResult.Ignore] = action;
                }
            }

            {
                // Defaults to a single OK button, and a Cancel or Abort action is needed for any
                // set with a cancel-style button. Cancel, Retry and Ignore give AbortRetryIgnore;
                // Retry alone still gives OK, and clicking it performs nothing because no action
                // is bound to OK.
                MessageBoxButtons btns = MessageBoxButtons.OK;
                if (hasAbort)
                {
                    if (hasOk)
                    {
                        btns = MessageBoxButtons.OKCancel;
                    }
                    else if (hasYes && hasNo)
                    {
                        btns = MessageBoxButtons.YesNoCancel;
                    }
                    else if (hasRetry && hasIgnore)
                    {
                        btns = MessageBoxButtons.AbortRetryIgnore;
                    }
                    else if (hasRetry)
                    {
                        btns = MessageBoxButtons.RetryCancel;
                    }
                }
                else if (hasYes && hasNo)
                {
                    btns = MessageBoxButtons.YesNo;
                }

                {
                    DialogResult dlgRes = MessageBox.Show( note.Message, "MSI Group", btns );
                    // A result with no bound action, such as OK in that Retry-only case, just
                    // closes the box.
                    if (results.ContainsKey( dlgRes ))
                    {
                        results[dlgRes].Perform( note, results[dlgRes].MethodParameters );
                    }
                }
            }
        }



        #endregion

        /// <summary>
        /// Only unregisters the handler from the controller; the controller itself is left alone.
        /// </summary>
        public override void Dispose(bool disposeManagedResources)
        {
            this.controller.UnRegisteredNotificationChangedHandler( this.OnRegisteredNotificationChanged );
        }
    }
}
