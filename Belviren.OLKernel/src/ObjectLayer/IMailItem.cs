/*
 * Declares the mail item layer contract. It covers subject, body, format, identifiers and
 * timestamps, and nested layers for attachments, recipients and the sending account. It also
 * covers operations such as save, send, forward, display, print preview and delete. IMailItemLayer
 * inherits a logger interface and the CanProcessMail flag from IProcessMailProvider, so one object
 * can be used for logging and for gating processing. Recipients are modelled by IRecipientLayer
 * and IRecipientsLayer, and generic helpers fetch event logic, item processors and user
 * properties.
 */
using Belviren.OLKernel.EventLogic;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;

namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>
    /// Because it inherits IBasicLogger, a mail item layer can be passed wherever that logger
    /// interface is expected.
    /// </summary>
    public interface IMailItemLayer : Belviren.Tools.Logging.IBasicLogger, IProcessMailProvider
    {
        #region Exposed Properties

        string Subject { get; set; }

        OlBodyFormat BodyFormat { get; set; }

        string Body { get; set; }

        string HTMLBody { get; set; }
        string EntryID { get; }
        /// <summary>
        /// This attribute applies to SearchKey, the next declaration, despite the blank line
        /// between them.
        /// </summary>
        [ExcludeFromCache]

        string SearchKey { get; }
        string ConversationIndex { get; }
        bool Saved { get; }
        bool Sent { get; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        string MessageClass { get; set; }
        int InternetCodepage { get; set; }
        int Size { get; }

        [ExcludeFromCache]
        IMailItemLayer ReplyForwardParenLayer { get; set; }
        [ExcludeFromCache]
        object Item { get; }
        [ExcludeFromCache]
        string SenderMailAddress { get; }
        [ExcludeFromCache]
        bool IsSendAgain { get; set; }
        [ExcludeFromCache]
        bool IsBodyFormatHtml { get; }
        [ExcludeFromCache]
        bool IsBodyFormatPlain { get; }
        [ExcludeFromCache]
        string UniqueId { get; }
        [ExcludeFromCache]
        string SentOnBehalfOfName { get; }
        [ExcludeFromCache]
        string SmtpAddressActiveAccount { get; }
        [ExcludeFromCache]
        [LayerInterface(typeof(IAccountLayer), true)]
        IAccountLayer SendUsingAccount { get; set; }
        [ExcludeFromCache]
        object Inspector { get; }
        [ExcludeFromCache]
        object MAPIOBJECT { get; }

        [ExcludeFromCache]
        void SetProperty (System.Type hook, object mapiObject, long tag, string value);

        [LayerInterface(typeof(IAttachmentsLayer), true)]
        IAttachmentsLayer Attachments { get; }

        [ExcludeFromCache]
        [LayerInterface(typeof(IRecipientsLayer), true)]
        IRecipientsLayer Recipients { get; }
        #endregion Exposed Properties

        [ExcludeFromCache]
        bool IsComposeMail { get; }

        [ExcludeFromCache]
        bool IsReply { get; set; }

        [ExcludeFromCache]
        bool IsForward { get; set; }

        [ExcludeFromCache]
        bool IsEmpty { get; }

        [ExcludeFromCache]
        bool SMimeEncryptState { get; }

        [ExcludeFromCache]
        bool SMimeSignState { get; }

        [ExcludeFromCache]
        bool IsChangedByItemProcessor { get; }

        /// <summary>
        /// This flag enum can hold both states at once, for example EncryptedSigned, and sits
        /// beside the separate SMimeEncryptState and SMimeSignState booleans.
        /// </summary>
        [ExcludeFromCache]
        ESmimeState SmimeState { get; set; }

        /// <summary>
        /// Gets the plain text for html items converted by wordEditor.Range.Text
        /// </summary>
        [ExcludeFromCache]
        string GetPlainTextForHtmlItems ();

        /// <summary>
        /// Here T must derive from the class EventLogicBase over IMailItemLayer, whereas
        /// GetEventLogic accepts any implementer of the IEventLogicBase interface.
        /// </summary>
        [ExcludeFromCache]
        T GetLogic<T> () where T : EventLogicBase<IMailItemLayer>;

        /// <summary>
        /// skipOlClose defaults to false, so callers must pass true explicitly to request the skip.
        /// </summary>
        [ExcludeFromCache]
        bool DiscardChanges (bool skipOlClose = false);

        [ExcludeFromCache]
        IMailItemLayer Forward ();

        [ExcludeFromCache]
        void Display ();

        [ExcludeFromCache]
        void Send ();

        [ExcludeFromCache]
        T GetEventLogic<T> () where T : IEventLogicBase<IMailItemLayer>;
        /// <summary>
        /// throwExceptions defaults to true, so a plain Save() call takes the throwing path; Delete
        /// and SaveAs share the same default.
        /// </summary>
        [ExcludeFromCache]
        bool Save (bool throwExceptions = true);

        [ExcludeFromCache]
        T GetItemProcessor<T> (bool create = true) where T : ItemProcessor.IItemProcessor;

        [ExcludeFromCache]
        void InitUniqueId ();

        [ExcludeFromCache]
        object ActiveWindow { get; }

        [ExcludeFromCache]
        void ShowPrintPreview (bool forcePrintPreview = true);

        [ExcludeFromCache]
        bool InspectorVisible { get; }

        [ExcludeFromCache]
        void SetUserProperty<T> (string name, T value, bool printable = false);

        /// <summary>
        /// defvalue defaults to default(T) when omitted: 0 for int, false for bool and null for
        /// string.
        /// </summary>
        [ExcludeFromCache]
        T GetUserProperty<T> (string name, T defvalue = default (T));

        [ExcludeFromCache]
        void DeleteUserProperty (string name);

        [ExcludeFromCache]
        void Delete (bool throwExceptions = true);

        [ExcludeFromCache]
        void SetMapiProperty (string mapiProperty, object value);

        /// <summary>
        /// This settable callback is an UnlodDelegate, which takes an entry ID string.
        /// </summary>
        [ExcludeFromCache]
        UnlodDelegate Unload { get; set; }

        /// <summary>
        /// The interface does not inherit IDisposable, so Dispose is a plain member, and a using
        /// statement on an IMailItemLayer variable will not compile.
        /// </summary>
        [ExcludeFromCache]
        void Dispose ();

        [ExcludeFromCache]
        void OnUnload ();

        event EventHandler MailProcessed;

        [ExcludeFromCache]
        bool NeedRefreshBody { get; set; }

        [ExcludeFromCache]
        void RefreshBody (bool forceRefresh = false);

        [ExcludeFromCache]
        string SaveAs (string path, bool allowOverride, object type, bool throwExceptions = true);

        [ExcludeFromCache]
        string BodyOfFormat (OlBodyFormat bodyFormat);

        [ExcludeFromCache]
        bool CryptoResultNeedsRecalculation { get; set; }
    }

    public interface IProcessMailProvider
    {
        bool CanProcessMail { get; set; }
    }

    public interface IRecipientLayer
    {
        bool Resolve ();

        string Address { get; }

        string EmailAddress { get; }

        string EntryID { get; }

        int Index { get; }

        string Name { get; }

        bool Resolved { get; }

        /// <summary>
        /// Type is a raw int, and IsTypeTo and IsTypeCc sit beside it as read-only checks.
        /// </summary>
        int Type { get; set; }

        bool IsTypeTo { get; }

        bool IsTypeCc { get; }

        [ExcludeFromCache]
        bool IsDistributionList { get; }

        [ExcludeFromCache]
        T GetItemProcessor<T> (bool create = true) where T : ItemProcessor.IItemProcessor;

        [ExcludeFromCache]
        IAddressEntryLayer AddressEntry { get; }

        /// <summary>
        /// These are recipients nested under this one, as an enumerable of the same layer type.
        /// </summary>
        [ExcludeFromCache]
        System.Collections.Generic.IEnumerable<IRecipientLayer> InnerRecipients { get; }
    }

    /// <summary>
    /// The collection is enumerable, also exposes Recipients of the same element type, and offers
    /// refresh and add-by-address operations.
    /// </summary>
    public interface IRecipientsLayer : IEnumerable<IRecipientLayer>
    {
        [LayerInterface(typeof(IRecipientLayer), true)]
        IEnumerable<IRecipientLayer> Recipients { get; }

        void RefreshRecipients ();

        IRecipientLayer AddRecipient (string emailAdress);
    }
}
