/*
 * Describes one choice offered by a notification: its kind, the label shown for it and the
 * callback run when it is chosen. Standard kinds take their label from localized strings, and only
 * Custom uses the text given to the Text setter. Perform picks one of the two delegate types
 * depending on whether a parameter array is present, and returns false when that delegate is not
 * set.
 */
namespace Belviren.OutlookCommon.Notifications
{
    public class NotificationAction
    {
        #region Fields

        EActionType type;
        object[] parameters;
        string text = string.Empty;
        ActionMethod method;
        ActionMethodWithParams methodWithParam;
        #endregion

        public NotificationAction(EActionType type)
        {
            this.Type = type;
        }

        public EActionType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// The setter stores text that is used only for Custom; None, Dispose, Show, Close and the
        /// ActionUnready kinds fall to the default and return an empty string.
        /// </summary>
        public virtual string Text
        {
            get
            {
                switch (this.Type)
                {
                    case EActionType.Ok:
                        return UiStrings.GetLocalizedString06();
                    case EActionType.Cancel:
                        return UiStrings.GetLocalizedString02();
                    case EActionType.Abort:
                        return UiStrings.GetLocalizedString01();
                    case EActionType.Retry:
                        return UiStrings.GetLocalizedString07();
                    case EActionType.Ignore:
                        return UiStrings.GetLocalizedString04();
                    case EActionType.Yes:
                        return UiStrings.GetLocalizedString08();
                    case EActionType.No:
                        return UiStrings.GetLocalizedString05();
                    case EActionType.Details:
                        return UiStrings.GetLocalizedString03();
                    case EActionType.Custom:
                        return this.text;
                    default:
                        return string.Empty;
                }
            }
            set { this.text = value; }
        }

        public object[] MethodParameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        public ActionMethod MethodToCall
        {
            get { return this.method; }
            set { this.method = value; }
        }

        public ActionMethodWithParams MethodWithToCallWithParams
        {
            get { return this.methodWithParam; }
            set { this.methodWithParam = value; }
        }

        /// <summary>
        /// Calls MethodToCall only when parameters is null, which happens when a null array is
        /// passed, such as a null MethodParameters. A call with no extra arguments, Perform(note),
        /// passes an empty array instead and so goes to MethodWithToCallWithParams. Returns the
        /// delegate's result, or false when the chosen delegate is not set.
        /// </summary>
        public bool Perform(NotificationModel note, params object[] parameters)
        {
            if (parameters == null)
            {
                if (this.MethodToCall == null)
                {
                    return false;
                }
                return this.MethodToCall( note );
            }
            else
            {
                if (this.MethodWithToCallWithParams == null)
                {
                    return false;
                }
                return this.MethodWithToCallWithParams( note, parameters );
            }
        }

        public delegate bool ActionMethod(NotificationModel notification);

        /// <summary>
        /// Receives the same array that was passed to Perform.
        /// </summary>
        public delegate bool ActionMethodWithParams(NotificationModel notification, params object[] parameter);

        public enum EActionType
        {
            Ok,
            Cancel,
            Abort,
            Retry,
            Ignore,
            Yes,
            No,
            Details,
            Custom,
            None,
            Dispose,
            Show,
            Close,
            ActionUnready,
            ActionUnready2,
            ActionUnready3
        }
    }
}
