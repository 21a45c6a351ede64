/*
 * Wraps an Outlook mail item in a layer object that reads and writes its fields through the base
 * class's GetProp/SetProp and MAPI property helpers, and offers attachments, recipients, user
 * properties, sending, saving, forwarding and display on top of it. Most calls that reach the COM
 * item directly go through OlTools.ExecSynchronized. The instance caches some state: the entry ID,
 * the unique ID, the sent flag after Send, lazily built attachment and recipient layers, and
 * references to the Outlook window that was active when it was built. IsComposeMail, derived from
 * Sent, gates the reply, forward and send-again flags, write protection and how the unique ID is
 * formed. Log lines carry MsgID, built from the unique ID, and unload listeners are called later
 * from a GUI timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belviren.OLKernel.ObjectLayer;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;
using Belviren.OLKernel.ItemProcessor;
using Belviren.Tools;
using static Belviren.Tools.NotifyEventManager;
using System.Windows.Forms;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.EventLogic;
using Belviren.OutlookCommon;
using Belviren.Tools.Extensions;
using System.Runtime.InteropServices;
using Belviren.Tools.Logging;
using Environment = Belviren.OLKernel.Environment;

namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>
    /// Registers the class as the implementation of IMailItemLayer; besides the mail layer contract
    /// it enumerates its own attachments and serves as logger, mail-processing provider, message ID
    /// provider and notify target.
    /// </summary>
    [LayerInterface(typeof(IMailItemLayer), true)]
    public class MailItemLayer : OlAbstractLayer, IEnumerable<AttachmentLayer>, IMailItemLayer, IBasicLogger, IProcessMailProvider, IMsgIDProvider, INotify
    {
        /// <summary>
        /// Casts the wrapped item with as, so this yields null when the base item is not an Outlook
        /// MailItem, and callers that dereference it assume a mail item.
        /// </summary>
        protected Outlook.MailItem MailItem
        {
            get
            {
                Outlook.MailItem result = OlItem as Outlook.MailItem;
                ComUtils.ReleaseComObject(result);
                return result;
            }
        }

        /// <summary>
        /// Makes the base class's wrapped item public through this type.
        /// </summary>
        public object Item { get { return base.Item; } }

        #region Construction / Destruction

        /// <summary>
        /// Both constructors clear the attachment cache and capture Outlook's active window, so
        /// ActiveWindow refers to the window that was active at construction until both references
        /// are cleared.
        /// </summary>
        public MailItemLayer()
        {
            this._Attachments = null;
            this.InitActiveWindow();
        }

        public MailItemLayer(object mi)
            : base(mi)
        {
            this._Attachments = null;
            this.InitActiveWindow();
        }


        /// <summary>
        /// Identity used for comparison: the entry ID if it can be read and is not empty, otherwise
        /// the conversation index, otherwise null.
        /// </summary>
        public override object DataToCompare
        {
            get
            {
                string res = null;

                // A read that throws counts the same as an empty value, and the next key is tried.
                try { res = this.EntryID; }
                catch { }

                if (!string.IsNullOrEmpty(res))
                {
                    return res;
                }

                try{ res = this.ConversationIndex; }
                catch { }

                if (!string.IsNullOrEmpty(res))
                {
                    return res;
                }

                return null;
            }
        }

        /// <summary>
        /// The window references are set to null through their setters, which release the held COM
        /// references; base.Dispose runs even when this layer was already disposed.
        /// </summary>
        public override void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.ActiveWindowExplorer = null;
                this.ActiveWindowInspector = null;

                if (this._Attachments != null)
                {
                    this._Attachments.Dispose();
                    this._Attachments = null;
                }
            }

            base.Dispose();
        }

        #endregion

        #region IMailItemLayer

        public IMailItemLayer ReplyForwardParenLayer { get; set; }

        /// <summary>
        /// Subject, body, format and the other simple members map one to one onto
        /// RequestMailItemProperty keys through GetProp and SetProp.
        /// </summary>
        public string Subject
        {
            get { return this.GetProp<string>(RequestMailItemProperty.Subject); }
            set { this.SetProp<string>(RequestMailItemProperty.Subject, value); }
        }

        private Outlook.AddressEntry GetSenderAddressEntry()
        {
            return this.GetProp<Outlook.AddressEntry>(RequestMailItemProperty.SenderAddressEntry);
        }
 
        /// <summary>
        /// Exchange and remote Exchange senders are resolved to the primary SMTP address of their
        /// Exchange user; any other entry type returns AddressEntry.Address. A missing entry or a
        /// null address gives an empty string and a warning log line.
        /// </summary>
        public string SenderMailAddress
        {
            get
            {
                if (this.GetSenderAddressEntry() == null)
                {
                    GupLogger.LogString("SenderAddressEntry is null! Couldn't calculate sender email address!", GupLogger.EGupLogType.Warning);
                    return String.Empty;
                }

                // The entry is fetched a second time here so that GupComAutoRelease holds it for
                // the length of the block.
                using (GupComAutoRelease releaseHelper = new GupComAutoRelease(this.GetSenderAddressEntry(), false))
                {
                    Outlook.AddressEntry addressEntry = releaseHelper.Item;
                    string toReturn;

                    // Covers Exchange users as well
                    toReturn = addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry ||
                        addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry
                        ? addressEntry.GetExchangeUser().PrimarySmtpAddress
                        : addressEntry.Address;

                    if (toReturn != null)
                    {
                        return toReturn;
                    }

                    GupLogger.LogString("SenderAddressEntry is null! Couldn't calculate sender email address!", GupLogger.EGupLogType.Warning);
                    return String.Empty;
                }
            }
        }

        public Outlook.OlBodyFormat BodyFormat
        {
            get { return this.GetProp<Outlook.OlBodyFormat>(RequestMailItemProperty.BodyFormat); }
            set { this.SetProp<Outlook.OlBodyFormat>(RequestMailItemProperty.BodyFormat, value); }
        }

        public bool IsBodyFormatPlain
        {
            get
            {
                return BodyFormat == Outlook.OlBodyFormat.olFormatPlain;
            }
        }

        public bool IsBodyFormatHtml
        {
            get { return BodyFormat == Outlook.OlBodyFormat.olFormatHTML; }
        }


        /// <summary>
        /// Only the HTML format selects HTMLBody; plain, rich text and any other value return Body.
        /// </summary>
        public string BodyOfFormat(Outlook.OlBodyFormat bodyFormat)
        {
            switch(bodyFormat)
            {
                case Outlook.OlBodyFormat.olFormatHTML:
                    return this.HTMLBody;
                default:
                    return this.Body;
            }
        }

        public string Body
        {
            get { return this.GetProp<string>(RequestMailItemProperty.Body); }
            set { this.SetProp<string>(RequestMailItemProperty.Body, value); }
        }

        /// <summary>
        /// Setting HTMLBody also clears NeedRefreshBody, so a following RefreshBody call without
        /// force does nothing.
        /// </summary>
        public string HTMLBody
        {
            get { return this.GetProp<string>(RequestMailItemProperty.BodyHtml); }
            set
            {
                this.SetProp<string>(RequestMailItemProperty.BodyHtml, value); this.NeedRefreshBody = false;
            }
        }

        /// <summary>
        /// Empty means not read yet; the getter queries the item again on each access while the
        /// property keeps coming back empty.
        /// </summary>
        private string _EntryID = string.Empty;

        public string EntryID
        {
            get { if (string.IsNullOrEmpty(this._EntryID)) { this._EntryID = this.GetProp<string>(RequestMailItemProperty.EntryID); } return this._EntryID; }
        }

        /// <summary>
        /// BitConverter.ToString gives hyphen-separated hex pairs, e.g. bytes 0x0A and 0xFF become
        /// "0A-FF"; an absent property (default null) yields an empty string.
        /// </summary>
        public string SearchKey
        {
            get 
            {
                byte[] skBytes = (byte[])this.GetMapiProperty(RequestMailItemProperty.SearchKey, null );
                if (skBytes != null)
                {
                    return BitConverter.ToString(skBytes);
                }
                return string.Empty;
            }
        }

        public string ConversationIndex
        {
            get { return this.GetProp<string>(RequestMailItemProperty.ConversationIndex); }
        }

        public bool Saved
        {
            get { return this.GetProp<bool>(RequestMailItemProperty.Saved); }
        }

        public bool Sent
        {
            // Once Send has stored _Sent, that value takes precedence over the item's own Sent
            // property.
            get { return this._Sent   ?? this.GetProp<bool>(RequestMailItemProperty.Sent); }
        }

        public DateTime SentOn
        {
            get { return this.GetProp<DateTime>(RequestMailItemProperty.SentOn); }
        }

        public DateTime ReceivedTime
        {
            get { return this.GetProp<DateTime>(RequestMailItemProperty.ReceivedTime); }
        }

        public string MessageClass
        {
            get { return this.GetProp<string>(RequestMailItemProperty.MessageClass); }
            set { this.SetProp<string>(RequestMailItemProperty.MessageClass, value); }
        }

        private bool _InternalCryptoResultNeedsRecalculation;
        public bool CryptoResultNeedsRecalculation
        {
            get { return _InternalCryptoResultNeedsRecalculation; }
            set { _InternalCryptoResultNeedsRecalculation = value; }
        }

        public int InternetCodepage
        {
            get { return this.GetProp<int>(RequestMailItemProperty.InternetCodepage); }
            // Leaves the item untouched when the codepage already matches. Otherwise it reads the
            // body in its current format, changes the codepage, and writes the saved text back in
            // the same format; a rich text body is neither read nor rewritten.
            set
            {
                if (this.InternetCodepage == value)
                {
                    return;
                }

                string bodycontent = null;
                Outlook.OlBodyFormat backupformat = this.BodyFormat;
                if (backupformat == Outlook.OlBodyFormat.olFormatPlain)
                {
                    bodycontent = this.Body;
                }
                else if (backupformat == Outlook.OlBodyFormat.olFormatHTML)
                {
                    bodycontent = this.HTMLBody;
                }

                this.SetProp<int>(RequestMailItemProperty.InternetCodepage, value);

                if (backupformat == Outlook.OlBodyFormat.olFormatPlain)
                {
                    this.Body = bodycontent;
                }
                else if (backupformat == Outlook.OlBodyFormat.olFormatHTML)
                {
                    // Goes through the HTMLBody setter, so NeedRefreshBody is cleared as well.
                    this.HTMLBody = bodycontent;
                }
            }
        }

        public int Size
        {
            get { return this.GetProp<int>(RequestMailItemProperty.Size); }
        }

        /// <summary>
        /// Returns null when the AccountLayerByProperty wrapper is not a valid object. The setter
        /// ignores null and stores the wrapped Item of the given layer, so a non-null value must
        /// derive from OlAbstractLayer.
        /// </summary>
        public IAccountLayer SendUsingAccount
        {
            get
            {
                var alp = new AccountLayerByProperty(this, RequestMailItemProperty.SendUsingAccount);

                if (alp.IsValidObj)
                {
                    return alp;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    this.SetProp<object>(RequestMailItemProperty.SendUsingAccount, (value as OlAbstractLayer).Item);
                }
            }
        }

        public string SentOnBehalfOfName
        {
            get { return this.GetProp<string>(RequestMailItemProperty.SentOnBehalfOfName); }
        }

        /// <summary>
        /// Tries sources in order and returns the first non-empty address: the SMTP address of
        /// SendUsingAccount, then an account picked from AccountsLayer. Exceptions in each stage
        /// are logged and the next stage runs; when all fail the result is an empty string.
        /// </summary>
        private string GetEmailFromOlExchangeAccount()
        {
            try
            {
                if (this.SendUsingAccount != null )
                {
                    string activeacc = this.SendUsingAccount.SmtpAddress;
                    
                    if( ! string.IsNullOrEmpty( activeacc ) )
                    {
                        return activeacc;
                    }
                }
            }
            catch (Exception ex)
            {
                Environment.Library.Log.LogException(ex);
            }

            try
            {
                AccountsLayer aclyr = new AccountsLayer();

                IAccountLayer icc = null;
                 
                // With exactly one configured account that account is used without looking at the
                // item's folder; with several, the account whose store ID matches the parent
                // folder's StoreID is chosen.
                if( aclyr.Count == 1 )
                {
                    icc = aclyr.GetAt( 0 );
                }
                else
                {
                    using (GupComAutoRelease gcar = new GupComAutoRelease(typeof(GupComAutoRelease), this.GetProp<object>(RequestMailItemProperty.Parent)))
                    {
                        // A parent that is not an Outlook Folder leaves icc null, which gives an
                        // empty address below.
                        if (gcar.Item is Outlook.Folder)
                        {
                            icc = aclyr.FindAccountStoreId((gcar.Item as Outlook.Folder).StoreID);
                        }
                    }
                }

                string retaddr = icc != null ? icc.GetEmailFromAccount() : string.Empty;

                if (!string.IsNullOrEmpty(retaddr))
                {
                    return retaddr;
                }
            }
            catch (Exception ex)
            {
                Environment.Library.Log.LogException(ex);
            }

            return string.Empty;
        }
        /// <summary>
        /// Falls back in order through the account lookup, SentOnBehalfOfName, and the text of the
        /// From-account control in the active window; an error is logged only when all three come
        /// back empty.
        /// </summary>
        public string SmtpAddressActiveAccount
        {
            get
            {
                string smtpaddrcalc = string.Empty;
                try
                {
                    smtpaddrcalc = this.GetEmailFromOlExchangeAccount();
                }
                catch { }

                if( string.IsNullOrEmpty( smtpaddrcalc ) )
                {
                    smtpaddrcalc = this.SentOnBehalfOfName;
                }

                if (string.IsNullOrEmpty(smtpaddrcalc) && this.ActiveWindow != null)
                {
                    // Get handle of the sender account field
                    IntPtr hwnd = WindowFinder.Find(WindowFinder.EWindow.FromAccount, new ParentWin32Window(this.ActiveWindow ).Handle);
                    if (hwnd != IntPtr.Zero)
                    {
                        // Now that we have the handle we can get item contained 
                        StringBuilder sb = new StringBuilder(0x101);
                        // The buffer holds 0x101 (257) characters; GetWindowText returns the
                        // number copied, and 0 leaves the value empty.
                        if (0 < GupWinAPI.GetWindowText(hwnd, sb, sb.Capacity))
                        {
                            smtpaddrcalc = sb.ToString();
                        }
                    }
                }

                if (string.IsNullOrEmpty(smtpaddrcalc))
                {
                    this.LogError("All methods failed to obtain 'SMTPAdressUsedAccount' in context!");
                }

                return smtpaddrcalc;
            }
        }

        public object MAPIOBJECT
        {
            get { return this.GetProp<object>(RequestMailItemProperty.MAPIOBJECT); }
        }

        /// <summary>Sets a MAPI property of the message behind mapiObject through the hook class's static SetProperty.</summary>
        public void SetProperty(Type hook, object mapiObject, long tag, string value)
        {
            // GetMethod matches only a public method with exactly the (object, long, string)
            // signature, and the null target passed to Invoke means that method must be static.
            OlTools.ExecSynchronized(() => hook.GetMethod("SetProperty", new[] { typeof(object), typeof(long), typeof(string) })
                .Invoke(null, new object[] { mapiObject, tag, value }));
        }


        /// <summary>
        /// Obtains plain text by way of the item's inspector through
        /// OlTools.GetPlainTextBodyViaInspector.
        /// </summary>
        public string GetPlainTextForHtmlItems()
        {
            return OlTools.ExecSynchronized<string>(() => OlTools.GetPlainTextBodyViaInspector(this.MailItem));
        }

        /// <summary>
        /// Null until Send runs; after that it holds the sent state read in Send's finally block.
        /// </summary>
        private bool? _Sent;

        /// <summary>
        /// A mail counts as being composed whenever Sent is false, so an unsent draft opened from a
        /// folder counts too.
        /// </summary>
        public bool IsComposeMail
        {
            get { return !this.Sent; }
        }

        private bool _Reply;

        /// <summary>
        /// The reply, forward and send-again flags are stored as set, but each reads true only
        /// while the mail is still being composed, so after sending all three read false.
        /// </summary>
        public bool IsReply
        {
            get { return this._Reply && this.IsComposeMail; }
            set { this._Reply = value; }
        }

        private bool _Forward;

        public bool IsForward
        {
            get { return this._Forward && this.IsComposeMail; }
            set { this._Forward = value; }
        }

        private bool _SendAgain;

        public bool IsSendAgain
        {
            get { return this._SendAgain && this.IsComposeMail; }
            set { this._SendAgain = value; }
        }

        /// <summary>
        /// True only when a restore processor is attached and reports IsProcessed; no processor
        /// means false.
        /// </summary>
        public bool IsChangedByItemProcessor
        {
            get
            {
                // Check Restore state of item
                IItemRestoreProcessor ipRestore = this.GetItemProcessor<IItemRestoreProcessor>(false);
                return ipRestore == null ? false : ipRestore.IsProcessed;
            }
        }

        private bool _IsWriteProtected;

        /// <summary>
        /// Checks run in a fixed order: a compose mail is never protected, even with the forced
        /// flag set; then the forced flag wins, then the bypass, then the restore processor state.
        /// For a received mail with neither flag set and a processed restore processor the result
        /// is true.
        /// </summary>
        public override bool IsWriteProtected
        {
            set { this._IsWriteProtected = value; }
            get
            {
                if (this.IsComposeMail)
                {
                    // In compose mode there is no restore processor and thus we could skip another check
                    return false;
                }

                // Forced protection flag
                if (this._IsWriteProtected)
                {
                    return true;
                }

                // Forced bypassing protection
                if (this.BypassWriteProtection)
                {
                    return false;
                }
                // Check Restore state of item
                IItemRestoreProcessor ipRestore = this.GetItemProcessor<IItemRestoreProcessor>(false);
                return ipRestore == null ? false : ipRestore.IsProcessed;
            }
        }

        public bool IsEmpty
        {
            get
            {                
                // All three conditions must hold: size 0, no subject and no entry ID.
                return Size == 0 && string.IsNullOrEmpty(Subject) && string.IsNullOrEmpty(EntryID);
            }
        }

        #region SMIME State handling

        /// <summary>
        /// An absent MAPI property reads as 0, i.e. no S/MIME bits set; the setter writes the enum
        /// back as an Int32.
        /// </summary>
        public ESmimeState SmimeState
        {
            get
            {
                return (ESmimeState)GetMapiProperty( RequestMailItemProperty.SmimeState, 0);
            }
            set
            {
                SetMapiProperty(RequestMailItemProperty.SmimeState, (Int32)value);
            }
        }

        public bool SMimeEncryptState
        {
            // Bit tests on the same state, so a value carrying both the Encrypted and Signed bits
            // makes both properties true.
            get { return (this.SmimeState & ESmimeState.Encrypted) == ESmimeState.Encrypted; }
        }

        public bool SMimeSignState
        {
            get { return (this.SmimeState & ESmimeState.Signed) == ESmimeState.Signed; }
        }

        #endregion
        
        private AttachmentsLayer _Attachments;

        /// <summary>
        /// Built on first access. Any exception is swallowed; if creation fails the result is null
        /// and the next access tries again, but if a later step fails the assigned layer stays
        /// cached without its event setup.
        /// </summary>
        protected AttachmentsLayer AttachmentsLayer
        {
            get
            {
                try
                {
                    if (this._Attachments == null)
                    {
                        this._Attachments = this.CreateLayer<AttachmentsLayer>();
                        // Init attachment events; it needs the logic base.
                        var eventlogicbase = this.GetAnyLogic() as EventLogicBase<IMailItemLayer>;

                        if (this.MailItem != null)
                        {
                            OlTools.ExecSynchronized(() => _Attachments.InitAttachmentEvents(this.MailItem, eventlogicbase));
                            this._Attachments.GetEnumerator();
                        }
                    }
                }
                catch { }

                return this._Attachments;
            }
        }

        public IAttachmentsLayer Attachments
        {
            get { return AttachmentsLayer; }
        }

        private RecipientsLayer _Recipients;

        /// <summary>
        /// Built on first access; if creation throws the result is null and the next access tries
        /// again.
        /// </summary>
        public IRecipientsLayer Recipients
        {
            get
            {
                try
                {
                    if (this._Recipients == null)
                    {
                        this._Recipients = this.CreateLayer<RecipientsLayer>();
                    }
                }
                catch { }

                return this._Recipients;
            }
        }

        public object Inspector
        {
            get { return OlTools.ExecSynchronized<Outlook.Inspector>(() => MailItem.GetInspector); }
        }

        #endregion

        /// <summary>
        /// Forces the unique ID to be computed and cached now and writes it to the log.
        /// </summary>
        public void InitUniqueId()
        {
            // Only here to initialize unique ID right at startup
            String uid = this.UniqueId;

            LogNormal(String.Format("UniqueId of mail init: '{0}'", uid));
        }

        private string _UniqueId = string.Empty;
        /// <summary>
        /// The Outlook Mail entry ID changes when its moved to another folder. This one don't.
        /// </summary>
        public string UniqueId
        {
            get {
                // A compose mail gets a new GUID, so each layer over the same draft has its own
                // ID, fixed once cached. Other mails use the record key with NUL characters
                // removed. A failed lookup stays empty and is retried on the next access.
                if (string.IsNullOrEmpty(this._UniqueId))
                {
                    if (this.IsComposeMail)
                    {
                        this._UniqueId = Guid.NewGuid().ToString();
                    }
                    else
                    {
                        try
                        {
                            this._UniqueId = OlTools.GetRecordKey(MailItem).Replace("\0", string.Empty);
                        }
                        catch {}
                    }
                }
                
                return this._UniqueId; 
            }
        }


        #region AdditionalMembersNotToContinue

        private Object _ActiveWindowExplorer;

        /// <summary>
        /// The setter releases the previously held reference and keeps its own through
        /// ComUtils.AddReference; setting null, as Dispose does, only releases.
        /// </summary>
        public Object ActiveWindowExplorer
        {
            set
            {
                if (this._ActiveWindowExplorer != null)
                {
                    ComUtils.ReleaseComObject(this._ActiveWindowExplorer);
                }

                this._ActiveWindowExplorer = value != null ? ComUtils.AddReference(value) : null;
            }
            get { return this._ActiveWindowExplorer; }
        }

        private Object _ActiveWindowInspector;

        public Object ActiveWindowInspector
        {
            set
            {
                if (this._ActiveWindowInspector != null)
                {
                    ComUtils.ReleaseComObject(this._ActiveWindowInspector);
                }

                this._ActiveWindowInspector = value != null ? ComUtils.AddReference(value) : null;
            }
            get { return this._ActiveWindowInspector; }
        }

        /// <summary>
        /// Captures the active window again if neither reference is held; an inspector takes
        /// precedence over an explorer.
        /// </summary>
        public Object ActiveWindow
        {
            get
            {
                this.InitActiveWindow();
                return this.ActiveWindowInspector != null ? this.ActiveWindowInspector : this.ActiveWindowExplorer;
            }
        }

        /// <summary>
        /// Runs only when no window is held. Any valid active window that is not an Explorer is
        /// stored as the inspector, and the temporary reference is released when the using block
        /// ends because the setters take their own.
        /// </summary>
        private void InitActiveWindow()
        {
            if (this.ActiveWindowExplorer == null && this.ActiveWindowInspector == null)
            {
                using (GupComAutoRelease gcar = new GupComAutoRelease( typeof( GupComAutoRelease ), GupOutlookCommon.Application.ActiveWindow()))
                {
                    if( gcar.ValidComObj )
                    {
                        if( gcar.Item is Outlook.Explorer )
                        {
                            this.ActiveWindowExplorer = gcar.Item;
                        }
                        else
                        {
                            this.ActiveWindowInspector = gcar.Item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the item unless a restore processor has changed it or it is already saved.
        /// </summary>
        private void RebuildForForward()
        {
            if (this.IsChangedByItemProcessor)
            {
                return;
            }
            if (this.Saved)
            {
                return;
            }

            this.Save();
        }

        /// <summary>
        /// Does nothing and returns false unless a restore processor has changed the item. The
        /// steps run in order (close the inspector with discard, close the item, handle the HTML
        /// body), and each one first checks again whether the item is still changed, since an
        /// earlier step may already have cleared that state.
        /// </summary>
        public bool DiscardChanges(bool skipOlClose = false)
        {
            if (this.IsChangedByItemProcessor)
            {
                OlTools.ExecSynchronized(() =>
                {
                    if (!skipOlClose)
                    {
                        if (this.IsChangedByItemProcessor)
                        {
                            GupLogger.LogString("DiscardChanges Close inspector", GupLogger.EGupLogType.Normal);

                            Outlook.Inspector inspector = null;
                            try
                            {
                                inspector = MailItem.GetInspector;
                                if (inspector != null)
                                {
                                    inspector.Close(Outlook.OlInspectorClose.olDiscard);
                                    RebuildForForward();
                                    GupLogger.LogString("DiscardChanges Close inspector done", GupLogger.EGupLogType.Normal);
                                }
                            }
                            finally
                            {
                                ComUtils.ReleaseComObject(inspector);
                            }
                        }

                        if (!skipOlClose)
                        {
                            if (this.IsChangedByItemProcessor)
                            {
                                GupLogger.LogString("DiscardChanges Close Item", GupLogger.EGupLogType.Normal);
                                this.MailItem.Close(Outlook.OlInspectorClose.olDiscard);
                                System.Threading.Thread.Sleep(100);
                                RebuildForForward();
                                GupLogger.LogString("DiscardChanges Close Item done", GupLogger.EGupLogType.Normal);
                            }
                        }
                    }

                    if (this.IsChangedByItemProcessor)
                    {
                        GupLogger.LogString("DiscardChanges check HTMLBody", GupLogger.EGupLogType.Normal);
                        var ipBackup = this.GetItemProcessor<IItemRestoreProcessor>(false);
                        var htmlbody = this.MailItem.HTMLBody;
                        // ipBackup is not null here, because IsChangedByItemProcessor is true only
                        // when GetItemProcessor returned a processor.
                        if (htmlbody == null || htmlbody == ipBackup.HTMLBody)
                        {
                            GupLogger.LogString("DiscardChanges HTMLBody must be handled manually", GupLogger.EGupLogType.Normal);
                            RebuildForForward();
                        }
                    }

                    // Once the item is no longer changed, the attachment layer's list is cleared.
                    if (!this.IsChangedByItemProcessor)
                    {
                        GupLogger.LogString("DiscardChanges Clear Attachments", GupLogger.EGupLogType.Normal);
                        this.AttachmentsLayer.ClearAttachmentList();
                        GupLogger.LogString("DiscardChanges Clear Attachments done", GupLogger.EGupLogType.Normal);
                    }
                });

                if (this.IsChangedByItemProcessor)
                {
                    GupLogger.LogString("DiscardChanges failed, item is still changed", GupLogger.EGupLogType.Error);
                }

                // True means the discard failed and the item is still changed; false means
                // success.
                return this.IsChangedByItemProcessor;
            }

            return false;
        }

        /// <summary>
        /// Wraps the draft returned by Outlook's Forward in a new layer, whose constructor also
        /// captures the active window.
        /// </summary>
        public IMailItemLayer Forward()
        {
            IMailItemLayer olLayer = null;
            OlTools.ExecSynchronized(() =>
            {
                using (var item = new GupComAutoRelease(GetType(), this.MailItem.Forward(), false))
                {
                    olLayer = new MailItemLayer(item.Item);
                }
            });

            
            return olLayer;
        }

        public void Display()
        {
            OlTools.ExecSynchronized(() => { MailItem.Display(System.Type.Missing); });
        }

        /// <summary>
        /// Sends through an extra COM reference. A failed send is logged, not rethrown. The finally
        /// block stores the sent state; if reading it throws, the stored value is whatever
        /// IsDeletedOrMovedMailException returns for that exception. This layer is then disposed,
        /// and the stored _Sent lets Sent and IsComposeMail still answer without reaching the item.
        /// </summary>
        public void Send()
        {
            OlTools.ExecSynchronized(() =>
            {
                Outlook.MailItem mailItem = null;

                try
                {
                    GupCom.AddReferenceCnt(this.MailItem, ref mailItem, false, true);

                    mailItem.Send();

                }
                catch (Exception ex)
                {
                    Environment.Library.Log.LogException(ex);
                }
                finally
                {
                    try
                    {
                        this._Sent = mailItem.Sent;
                    }
                    catch (Exception ex)
                    {
                        this._Sent = OlTools.IsDeletedOrMovedMailException(ex);
                    }

                    GupCom.ReleaseComObject(mailItem);
                    this.Dispose();
                }
            });
        }

        /// <summary>
        /// With throwExceptions false a failed save is swallowed, and the returned Saved flag tells
        /// the caller whether it worked; that read lies outside the try, so it can still throw.
        /// </summary>
        public bool Save(bool throwExceptions = true)
        {
            try
            {
                OlTools.ExecSynchronized(() => MailItem.Save());
            }
            catch
            {
                if (throwExceptions)
                {
                    throw;
                }
            }
            return MailItem.Saved;
        }

        public void Delete(bool throwExceptions = true)
        {
            try
            {
                OlTools.ExecSynchronized(() => MailItem.Delete());
            }
            catch
            {
                if (throwExceptions)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the path actually written. When the file exists and allowOverride is false, the
        /// lambda replaces path with the name from GupFileDirectory.IncrementFileName, and that new
        /// path is returned. On failure with throwExceptions false the result is an empty string.
        /// </summary>
        public String SaveAs(string path, bool allowOverride, object fileType, bool throwExceptions = true)
        {
            try
            {
                OlTools.ExecSynchronized(() =>
                {
                    if (!allowOverride && File.Exists(path))
                    {
                        path = GupFileDirectory.IncrementFileName(path);
                    }

                    DirectoryInfo targetdir = new FileInfo(path).Directory;
                    // FileInfo gives no directory for a path without a parent, such as a drive
                    // root.
                    if (targetdir == null)
                    {
                        throw new ArgumentException("Invalid file path!");
                    }

                    Directory.CreateDirectory(targetdir.FullName);

                    // Logs the raw BodyFormat value followed by its enum name, once before and
                    // once after SaveAs.
                    GupLogger.LogString("MailItem.SaveAs in status 1: '" + MailItem.PropertyAccessor.GetProperty(RequestMailItemProperty.BodyFormat) +
                            (Outlook.OlBodyFormat)MailItem.PropertyAccessor.GetProperty(RequestMailItemProperty.BodyFormat) +
                            "'!", GupLogger.EGupLogType.Always);


                    MailItem.SaveAs(path, fileType);

                    GupLogger.LogString("MailItem.SaveAs in status 2: '" + MailItem.PropertyAccessor.GetProperty(RequestMailItemProperty.BodyFormat) +
                            (Outlook.OlBodyFormat)MailItem.PropertyAccessor.GetProperty(RequestMailItemProperty.BodyFormat) +
                            "'!", GupLogger.EGupLogType.Always);
                });
            }
            catch
            {
                if (throwExceptions)
                {
                    throw;
                }

                return string.Empty;
            }

            return path;
        }

        public IEnumerator<AttachmentLayer> GetEnumerator()
        {
            return this.AttachmentsLayer.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Reads the late-bound property at DispID 107 of the user property, clears bit 4 and
        /// writes the value back; for example a value of 7 becomes 3, and a value without that bit
        /// is unchanged.
        /// </summary>
        protected void SuppressPrintForUserProperty(Microsoft.Office.Interop.Outlook.UserProperty userProperty)
        {
            const long PROPTAG = 107;
            const long SUPRESSPRINT = 4;

            // create property reference
            string proptag = string.Format("[DispID={0}]", PROPTAG);
            // Get Type of UserProperty for Reflexion test
            System.Type propType = userProperty.GetType();
            // Call the GetProperty method with the Reflexion helper
            long proptagvalue = Int64.Parse(propType.InvokeMember(proptag, System.Reflection.BindingFlags.GetProperty, null, userProperty, null).ToString());
            // Supress "Print user property"
            proptagvalue = proptagvalue & ~SUPRESSPRINT;
            //Call the SetProperty method with the Reflexion helper
            propType.InvokeMember(proptag, System.Reflection.BindingFlags.SetProperty, null, userProperty, new object[] { proptagvalue });
        }

        /// <summary>
        /// Looks the name up among custom properties only and deletes it if present; a missing name
        /// is a no-op.
        /// </summary>
        public void DeleteUserProperty(string name)
        {
            OlTools.ExecSynchronized(() =>
            {
                Outlook.UserProperty existingProp = null;
                try
                {
                    using (GupComAutoRelease upreleaser = new GupComAutoRelease( typeof ( GupComAutoRelease ), this.MailItem.UserProperties) )
                    {
                        if( upreleaser.ValidComObj )
                        {
                            existingProp = (upreleaser.Item as Microsoft.Office.Interop.Outlook.UserProperties).Find(name, true);
                            if (existingProp != null)
                            {
                                existingProp.Delete();
                            }
                        }
                    }
                }
                finally
                {
                    GupCom.ReleaseComObject(existingProp);
                }
            });
        }

        /// <summary>
        /// Deletes any property of the same name first, so the stored type can change between
        /// calls. int and long map to olInteger, bool to olYesNo, and every other type is stored as
        /// text through ToString; for example 3.5 as a double becomes the text "3.5". A null value
        /// for a text-mapped type throws at ToString.
        /// </summary>
        public void SetUserProperty<T>(string name, T value, bool printable = false)
        {
            DeleteUserProperty(name);
            OlTools.ExecSynchronized(() =>
            {
                Outlook.UserProperty prop = null;
                try
                {
                    using (GupComAutoRelease upreleaser = new GupComAutoRelease( typeof ( GupComAutoRelease ), this.MailItem.UserProperties) )
                    {
                        if( upreleaser.ValidComObj )
                        {
                            Type type = typeof(T);
                            Outlook.OlUserPropertyType outlookType = Outlook.OlUserPropertyType.olText;
                            if (type == typeof(int) || type == typeof(long))
                            {
                                outlookType = Outlook.OlUserPropertyType.olInteger;
                            }
                            else if (type == typeof(bool))
                            {
                                outlookType = Outlook.OlUserPropertyType.olYesNo;
                            }
                            prop = (upreleaser.Item as Microsoft.Office.Interop.Outlook.UserProperties).Add(name, outlookType, false);

                            if (outlookType == Outlook.OlUserPropertyType.olText)
                            {
                                prop.Value = value.ToString();
                            }
                            else
                            {
                                prop.Value = value;
                            }

                            // Suppress print for user property
                            if (!printable)
                            {
                                this.SuppressPrintForUserProperty(prop);
                            }
                        }
                    }
                }
                finally
                {
                    GupCom.ReleaseComObject(prop);
                }
            });
        }

        /// <summary>
        /// Returns defvalue when the property is missing or the collection is not valid. A stored
        /// value of another type goes through Convert.ChangeType, so the text "42" read as int
        /// gives 42, and a value that cannot convert throws.
        /// </summary>
        public T GetUserProperty<T>(string name, T defvalue = default(T))
        {
            return OlTools.ExecSynchronized<T>(() =>
             {
                 Outlook.UserProperty prop = null;
                 try
                 {
                     using (GupComAutoRelease upreleaser = new GupComAutoRelease( typeof ( GupComAutoRelease ), this.MailItem.UserProperties) )
                     {
                         if( upreleaser.ValidComObj )
                         {
                             prop = (upreleaser.Item as Microsoft.Office.Interop.Outlook.UserProperties).Find(name, true);
                             if (prop != null)
                             {
                                 object propValue = prop.Value;
                                 return propValue is T ? (T)propValue : (T)Convert.ChangeType(propValue, typeof(T));
                             }
                         }
                         return defvalue;
                     }
                 }
                 finally
                 {
                     GupCom.ReleaseComObject(prop);
                 }
             });
        }

        /// <summary>
        /// T must have a constructor taking (layer, mail item, extra item). The instance is
        /// registered with AddLogic before it is returned.
        /// </summary>
        public T InitEventLogic<T>(object extraItem = null) where T : EventLogicBase<IMailItemLayer>
        {
            return OlTools.ExecSynchronized<T>(() => 
            {
                T instance = Activator.CreateInstance(typeof(T), new object[] { this, this.MailItem, extraItem }) as T;
                this.AddLogic(instance);
                return instance;
            });
        }


        #endregion

        #region Logging functions

        /// <summary>
        /// Forwards to LogEvent.LogString using the library's shared log.
        /// </summary>
        public void LogString(string ev, string data, string info = "", long time = -1,
            GupLogger.EGupLogType logType = GupLogger.EGupLogType.Normal)
        {
            LogEvent.LogString(Environment.Library.Log, ev, data, info, time, logType);
        }

        /// <summary>
        /// Writes an error line carrying MsgID, then hands the exception itself to the shared log.
        /// </summary>
        public void LogException(Exception ex)
        {
            LogError("Exception");
            Environment.Library.Log.LogException(ex);
        }

        /// <summary>
        /// Uses MsgID as the event name, so every line logged through the helpers below carries the
        /// mail's ID prefix.
        /// </summary>
        private void LogByMsgID(string msg, GupLogger.EGupLogType logtype)
        {
            LogString(MsgID, msg, string.Empty, -1, logtype);
        }

        public void LogNormal(string msg)
        {
            LogByMsgID(msg, GupLogger.EGupLogType.Normal);
        }

        public void LogAlways(string msg)
        {
            LogByMsgID(msg, GupLogger.EGupLogType.Always);
        }

        public void LogDetail(string msg)
        {
            LogByMsgID(msg, GupLogger.EGupLogType.Detail);
        }

        public void LogError(string msg)
        {
            LogByMsgID(msg, GupLogger.EGupLogType.Error);
        }

        #endregion

        /// <summary>
        /// Only the captured inspector counts; when the captured window was an explorer this is
        /// false.
        /// </summary>
        public bool InspectorVisible
        {
            get
            {
                return ActiveWindowInspector != null && GupWinAPI.IsWindowVisible(new ParentWin32Window(ActiveWindowInspector).Handle);
            }
        }

        #region IProcessMailProvider

        public event EventHandler MailProcessed;

        private Boolean _NeedShowPrintPreview;

        /// <summary>
        /// Due to the style sheets of Office the TB_* templates, warning messages etc were not
        /// displayed. The inspector never got a WM_PAINT thus never displays.
        /// </summary>
        /// <param name="forcePrintPreview"></param>
        public void ShowPrintPreview(Boolean forcePrintPreview = true)
        {
            // A forced call sets the pending flag. While the inspector is hidden the mail is
            // displayed and the flag stays set, so a later call, even ShowPrintPreview(false),
            // shows the preview once the inspector is visible and clears the flag.
            if (!this._NeedShowPrintPreview & forcePrintPreview)
            {
                this._NeedShowPrintPreview = true;
            }
            if (this._NeedShowPrintPreview)
            {
                if (!this.InspectorVisible)
                {
                    this.Display();
                }
                else
                {
                    this._NeedShowPrintPreview = false;
                    GupOutlookCommon.ShowPrintPreview(this.ActiveWindowInspector as Outlook.Inspector);
                }
            }
        }
        #endregion

        #region IMsgIDProvider

        /// <summary>
        /// Yields "[|" plus HashedStr of the unique ID plus "] ", since eml stays empty; a unique
        /// ID that throws leaves the hash taken over an empty string.
        /// </summary>
        public string MsgID
        {
            get
            {
                var eml = string.Empty;

                var hashval = string.Empty;
                try
                {
                    hashval = this.UniqueId;
                }
                catch { }

                return string.Format("[{0}|{1}] ", eml, hashval.HashedStr());
            }
        }
        #endregion

        #region UnloadNotifier

        public UnlodDelegate Unload { get; set; }

        /// <summary>
        /// Defers the listener call to the Tick of a GuiTimer created through ExecSynchronized. The
        /// handler clears Unload after calling it, so it runs at most once, and it passes the
        /// _EntryID field, which is empty unless EntryID was read earlier.
        /// </summary>
        public void TrigerUnload()
        {
            if (this.Unload != null)
            {
                GuiTimer t = OlTools.ExecSynchronized(() => new GuiTimer(false, 30));
                t.Tick += new EventHandler((sender, e) =>
                { 
                    try
                    {
                        if (this.Unload != null)
                        {
                            this.Unload(this._EntryID);
                            this.Unload = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex);
                    }
                });
                t.Start();
            }
        }

        public void OnUnload()
        {
            this.TrigerUnload();
        }


        #endregion

        #region INotify
        /// <summary>
        /// Raises MailProcessed with the caller's sender and arguments; without subscribers nothing
        /// happens.
        /// </summary>
        public void Notify(object sender, EventArgs args)
        {
            if (this.MailProcessed != null)
            {
                this.MailProcessed(sender, args);
            }
        }
        #endregion

        #region INotifyDisposed
        /// <summary>
        /// Reports the layer's own disposed state.
        /// </summary>
        public bool NotifierDisposed
        {
            get { return this.IsDisposed; }
        }

        #endregion 

        #region IProcessMailProvider


        /// <summary>
        /// Starts true, so mail processing is allowed until something sets it false.
        /// </summary>
        private bool _CanProcessMail = true;

        public bool CanProcessMail
        {
            get { return _CanProcessMail; }
            set { _CanProcessMail = value; }
        }
        #endregion

        /// <summary>
        /// Set from outside, cleared by the HTMLBody setter, and read by RefreshBody.
        /// </summary>
        private bool _NeedRefreshBody;

        /// <summary>
        /// For internal use only
        /// </summary>
        public bool NeedRefreshBody
        {
            get
            {
                return this._NeedRefreshBody;
            }
            set
            {
                this._NeedRefreshBody = value;
            }
        }


        /// <summary>
        /// Runs when the flag is set or forceRefresh is true; all exceptions are swallowed. An HTML
        /// body is rewritten with a space appended, which also clears the flag. Any other format is
        /// switched to HTML and restored in finally; that path leaves the flag set, so every
        /// unforced call repeats it.
        /// </summary>
        public void RefreshBody(Boolean forceRefresh = false)
        {
            if (this.NeedRefreshBody | forceRefresh)
            {
                // This ugly provoked body refresh is needed to get the data
                // in synch for displaying in the OUtlook UI.
                try
                {
                    if (this.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                    {
                        // Each refresh adds one more trailing space to the HTML body.
                        this.HTMLBody = this.HTMLBody + " ";
                    }
                    else
                    {
                        Outlook.OlBodyFormat originalFormat = this.BodyFormat;
                        try
                        {
                            this.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;
                        }
                        finally
                        {
                            this.BodyFormat = originalFormat;
                        }
                    }
                }
                catch { }
            }
        }
    }
}
