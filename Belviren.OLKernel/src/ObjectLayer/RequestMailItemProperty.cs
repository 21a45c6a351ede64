/*
 * Gathers the property names that are passed to the property readers. Plain names fail
 * OlTools.IsMapiName and are fetched by a late-bound property get on the item. The full-URL names
 * go through the item's PropertyAccessor instead.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>Names of the mail item's properties the layer reads: Outlook property names, or MAPI (DASL) names.</summary>
    public static class RequestMailItemProperty
    {
        /// <summary>
        /// Plain names must match the object-model member names exactly, because the lookup is by
        /// reflection on the item's runtime type.
        /// </summary>
        public const string Subject = "Subject";
        public const string Body = "Body";
        /// <summary>
        /// The constant's name differs from its value, so callers must use the constant rather than
        /// writing "BodyHtml" as text.
        /// </summary>
        public const string BodyHtml = "HTMLBody";
        /// <summary>PR_MSG_EDITOR_FORMAT: 1 plain, 2 HTML, 3 rich text, as OlBodyFormat.</summary>
        public const string BodyFormat = "http://schemas.microsoft.com/mapi/proptag/0x59090003";
        public const string EntryID = "EntryID";
        public const string ConversationIndex = "ConversationIndex";
        public const string Saved = "Saved";
        public const string Sent = "Sent";
        public const string SentOn = "SentOn";
        public const string ReceivedTime = "ReceivedTime";
        public const string MessageClass = "MessageClass";
        public const string InternetCodepage = "InternetCodepage";
        public const string Size = "Size";
        public const string SendUsingAccount = "SendUsingAccount";
        public const string SentOnBehalfOfName = "SentOnBehalfOfName";
        public const string SenderAddressEntry = "SenderAddressEntry";
        public const string MAPIOBJECT = "MAPIOBJECT";
        public const string Parent = "Parent";
        /// <summary>PR_SEARCH_KEY</summary>
        public const string SearchKey = "http://schemas.microsoft.com/mapi/proptag/0x300B0102";
        /// <summary>PR_SECURITY_FLAGS: 1 encrypted, 2 signed (ESmimeState).</summary>
        public const string SmimeState = "http://schemas.microsoft.com/mapi/proptag/0x6E010003";
    }
}
