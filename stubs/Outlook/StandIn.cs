// Outlook's stand-in: in-memory classes behind the interop interfaces (Interop.cs, Office.cs). They keep
// the session, accounts, stores, folders and mail items in memory (attachments as files in a temp folder)
// and raise Outlook's events when the host program acts (select items, open an inspector, send, close).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookStandIn
{
    /// <summary>1-based collection as Outlook's collections are.</summary>
    public class OlList<T> : IEnumerable
    {
        internal readonly List<T> List = new List<T>();
        public OlList() { }
        public OlList(IEnumerable<T> items) { List.AddRange(items); }
        public int Count => List.Count;
        /// <summary>
        /// An index outside 1..Count throws the List's ArgumentOutOfRangeException here, where
        /// Outlook's collections raise a COMException.
        /// </summary>
        public T this[object Index] => List[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>MAPI properties by DASL name; computed ones come from the owner.</summary>
    public class OlPropertyAccessor : PropertyAccessor
    {
        /// <summary>
        /// Stored values are keyed by the full schema name, so two different DASL names for the
        /// same property tag are kept as separate entries in this stub, whereas Outlook treats
        /// every name of a tag as one property.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Func<string, object> computed;
        private readonly Action<string, object> computedSet;

        public OlPropertyAccessor(Func<string, object> computed = null, Action<string, object> computedSet = null)
        {
            this.computed = computed;
            this.computedSet = computedSet;
        }

        public OlObjectClass Class => OlObjectClass.olPropertyAccessor;

        public static string Tag(string schemaName)
        {
            var m = Regex.Match(schemaName ?? string.Empty, "0x[0-9A-Fa-f]{8}$");
            return m.Success ? m.Value.ToUpperInvariant().Replace("0X", "0x") : schemaName;
        }

        public object GetProperty(string SchemaName)
        {
            object value = computed?.Invoke(Tag(SchemaName));
            if (value == null && !values.TryGetValue(SchemaName, out value))
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            // A computed tag that computedSet does not handle (for a mail, anything but the
            // message class and editor format) is silently dropped here. Without a computedSet,
            // the value goes into the dictionary but stays hidden behind the computed one. Outlook
            // instead rejects writes to read-only properties such as the entry ID with an error.
            if (computed?.Invoke(Tag(SchemaName)) != null && computedSet != null)
                computedSet(Tag(SchemaName), Value);
            else
                values[SchemaName] = Value;
        }

        public void DeleteProperty(string SchemaName) => values.Remove(SchemaName);

        internal Dictionary<string, object> Copy() => new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);

        internal void Restore(Dictionary<string, object> copy)
        {
            values.Clear();
            foreach (var kv in copy) values[kv.Key] = kv.Value;
        }
    }

    public class OlApplication : Microsoft.Office.Interop.Outlook.Application
    {
        private object activeWindow;
        private readonly List<object> loaded = new List<object>();

        public OlApplication(string profileName = "Outlook")
        {
            TempFolder = Path.Combine(Path.GetTempPath(), "OutlookStandIn", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempFolder);
            Session = new OlNameSpace(this, profileName);
            Explorers = new OlExplorers();
            Inspectors = new OlInspectors();
        }

        /// <summary>Folder under which mail items keep their attachment files.</summary>
        public string TempFolder { get; }

        public OlObjectClass Class => OlObjectClass.olApplication;
        public OlNameSpace Session { get; }
        NameSpace _Application.Session => Session;
        public OlExplorers Explorers { get; }
        Explorers _Application.Explorers => Explorers;
        public OlInspectors Inspectors { get; }
        Inspectors _Application.Inspectors => Inspectors;
        /// <summary>
        /// A fixed version string; Outlook reports the build that is installed.
        /// </summary>
        public string Version => "16.0.0.0";

        public event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;

        /// <summary>Raised for the host when a mail has been sent.</summary>
        public event Action<OlMail> ItemSent;

        /// <summary>Raised for the host when the add-in runs an Office command (ExecuteMso).</summary>
        public event Action<string, OlInspector> MsoExecuted;

        public Explorer ActiveExplorer() => activeWindow as Explorer ?? Explorers.List.LastOrDefault();

        public object ActiveWindow() => activeWindow ?? Explorers.List.LastOrDefault();

        /// <summary>
        /// Every item type gives a mail item in this stub, while Outlook creates the requested
        /// kind, such as an appointment or contact.
        /// </summary>
        public object CreateItem(OlItemType ItemType) => new OlMail(this);

        /// <summary>Host: Outlook loads an item (before showing it), once while a window shows it.</summary>
        public void LoadItem(object item)
        {
            if (loaded.Contains(item)) return;
            loaded.Add(item);
            ItemLoad?.Invoke(item);
        }

        /// <summary>Outlook releases (Unload) each loaded item that no explorer selects and no inspector shows;
        /// the store keeps no unsaved changes.</summary>
        internal void ReleaseItems()
        {
            foreach (var item in loaded.Where(i => !Explorers.List.OfType<OlExplorer>().Any(e => e.Selects(i))
                && !Inspectors.List.Any(n => n.CurrentItem == i)).ToList())
            {
                loaded.Remove(item);
                if (item is OlMail mail)
                {
                    mail.RaiseUnload();
                    mail.Discard();
                }
            }
        }

        /// <summary>Host: opens an explorer on a folder.</summary>
        public OlExplorer OpenExplorer(OlFolder folder)
        {
            var explorer = new OlExplorer(this, folder);
            Explorers.List.Add(explorer);
            Explorers.RaiseNewExplorer(explorer);
            Activate(explorer);
            return explorer;
        }

        /// <summary>Host: shows an item in an inspector (Open event first; null when cancelled).</summary>
        public OlInspector Display(OlMail item)
        {
            var inspector = item.Inspector ?? new OlInspector(this, item);
            if (!Inspectors.List.Contains(inspector))
            {
                LoadItem(item);
                if (item.RaiseOpen()) { ReleaseItems(); return null; }
                Inspectors.List.Add(inspector);
            }
            Activate(inspector);
            return inspector;
        }

        /// <summary>Host: a window becomes the active one.</summary>
        public void Activate(object window)
        {
            activeWindow = window;
            (window as OlInspector)?.RaiseActivate();
        }

        internal void Closed(object window)
        {
            Inspectors.List.Remove(window as Inspector);
            Explorers.List.Remove(window as Explorer);
            if (activeWindow == window) activeWindow = Inspectors.List.LastOrDefault() ?? (object)Explorers.List.LastOrDefault();
            ReleaseItems();
        }

        internal void RaiseSent(OlMail mail) => ItemSent?.Invoke(mail);

        internal void RaiseMso(string id, OlInspector inspector) => MsoExecuted?.Invoke(id, inspector);
    }

    public class OlNameSpace : NameSpace
    {
        private readonly OlApplication application;

        public OlNameSpace(OlApplication application, string profileName)
        {
            this.application = application;
            CurrentProfileName = profileName;
        }

        public OlObjectClass Class => OlObjectClass.olNamespace;
        public OlAccounts Accounts { get; } = new OlAccounts();
        Accounts NameSpace.Accounts => Accounts;
        public string CurrentProfileName { get; }
        public Recipient CurrentUser => Accounts.Count > 0 ? ((OlAccount)Accounts[1]).CurrentUser : null;
        public OlExchangeConnectionMode ExchangeConnectionMode => OlExchangeConnectionMode.olNoExchange;

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) =>
            Accounts.Count > 0 ? ((OlAccount)Accounts[1]).DeliveryStore.GetDefaultFolder(FolderType) : null;

        /// <summary>Host: adds a mail account with its own store.</summary>
        public OlAccount AddAccount(string displayName, string smtpAddress)
        {
            var account = new OlAccount(displayName, smtpAddress, new OlStore(this, displayName));
            Accounts.List.Add(account);
            return account;
        }
    }

    public class OlAccounts : OlList<Account>, Accounts
    {
        public OlObjectClass Class => OlObjectClass.olAccounts;
    }

    public class OlAccount : Account
    {
        public OlAccount(string displayName, string smtpAddress, OlStore store)
        {
            DisplayName = displayName;
            SmtpAddress = smtpAddress;
            DeliveryStore = store;
        }

        public OlObjectClass Class => OlObjectClass.olAccount;
        public string SmtpAddress { get; }
        public string DisplayName { get; }
        public string UserName => DisplayName;
        /// <summary>
        /// Fixed to POP3 and no Exchange for every account, whereas Outlook reports each account's
        /// real type and connection.
        /// </summary>
        public OlAccountType AccountType => OlAccountType.olPop3;
        public Recipient CurrentUser => new OlRecipient(SmtpAddress, DisplayName, 1);
        public OlStore DeliveryStore { get; }
        Store Account.DeliveryStore => DeliveryStore;
        public OlExchangeConnectionMode ExchangeConnectionMode => OlExchangeConnectionMode.olNoExchange;
        public OlAutoDiscoverConnectionMode AutoDiscoverConnectionMode => OlAutoDiscoverConnectionMode.olAutoDiscoverConnectionUnknown;
        public string ExchangeMailboxServerName => string.Empty;
        public string ExchangeMailboxServerVersion => string.Empty;
    }

    public class OlStore : Store
    {
        private readonly Dictionary<OlDefaultFolders, OlFolder> folders = new Dictionary<OlDefaultFolders, OlFolder>();

        public OlStore(NameSpace session, string displayName)
        {
            Session = session;
            DisplayName = displayName;
            StoreID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            // Every member of OlDefaultFolders gets a folder here, named by the enum name without
            // its "olFolder" prefix (olFolderSentMail gives "SentMail"). Outlook uses localized
            // display names such as "Sent Items", and a store has only some default folders.
            foreach (OlDefaultFolders type in Enum.GetValues(typeof(OlDefaultFolders)))
                folders[type] = new OlFolder(this, type.ToString().Substring(8));
        }

        public OlObjectClass Class => OlObjectClass.olStore;
        public string StoreID { get; }
        public string DisplayName { get; }
        public NameSpace Session { get; }
        public OlFolder Folder(OlDefaultFolders type) => folders[type];
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => folders[FolderType];
    }

    public class OlFolder : Folder
    {
        public OlFolder(OlStore store, string name)
        {
            Store = store;
            Name = name;
        }

        public OlObjectClass Class => OlObjectClass.olFolder;
        public string Name { get; }
        public Store Store { get; }
        public string StoreID => Store.StoreID;
        public OlItems Items { get; } = new OlItems();
        Items MAPIFolder.Items => Items;

        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

        /// <summary>Host: puts an item into this folder.</summary>
        public void Add(OlMail item)
        {
            (item.Parent as OlFolder)?.Items.List.Remove(item);
            Items.List.Add(item);
            item.Parent = this;
            item.AssignEntryId();
        }

        /// <summary>Host: moves an item to another folder (BeforeItemMove first; false when cancelled).</summary>
        public bool Move(OlMail item, OlFolder target)
        {
            bool cancel = false;
            BeforeItemMove?.Invoke(item, target, ref cancel);
            if (!cancel) target.Add(item);
            return !cancel;
        }
    }

    public class OlItems : OlList<object>, Items
    {
        public OlObjectClass Class => OlObjectClass.olItems;
    }

    public class OlView : Microsoft.Office.Interop.Outlook.View
    {
        public OlObjectClass Class => OlObjectClass.olView;
    }

    public class OlExplorers : OlList<Explorer>, Explorers
    {
        public OlObjectClass Class => OlObjectClass.olExplorers;
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
        internal void RaiseNewExplorer(Explorer explorer) => NewExplorer?.Invoke(explorer);
    }

    public class OlInspectors : OlList<Inspector>, Inspectors
    {
        public OlObjectClass Class => OlObjectClass.olInspectors;
    }

    public class OlSelection : OlList<object>, Selection
    {
        public OlSelection(IEnumerable<object> items) : base(items) { }
        public OlObjectClass Class => OlObjectClass.olSelection;
    }

    public class OlAttachmentSelection : OlList<Attachment>, AttachmentSelection
    {
        public OlAttachmentSelection(IEnumerable<Attachment> items) : base(items) { }
        public OlObjectClass Class => OlObjectClass.olAttachmentSelection;
    }

    public class OlExplorer : Explorer, IWin32Window
    {
        private readonly OlApplication application;
        private readonly List<object> selection = new List<object>();
        private readonly List<Attachment> attachmentSelection = new List<Attachment>();

        public OlExplorer(OlApplication application, OlFolder folder)
        {
            this.application = application;
            CurrentFolder = folder;
        }

        public OlObjectClass Class => OlObjectClass.olExplorer;

        /// <summary>The host's window that shows this explorer.</summary>
        public IWin32Window Window { get; set; }
        public IntPtr Handle => Window?.Handle ?? IntPtr.Zero;

        public MAPIFolder CurrentFolder { get; set; }
        public dynamic CurrentView { get; } = new OlView();
        public Selection Selection => new OlSelection(selection);
        public AttachmentSelection AttachmentSelection => new OlAttachmentSelection(attachmentSelection);

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
        public event ExplorerEvents_10_BeforeItemCopyEventHandler BeforeItemCopy;
        public event ExplorerEvents_10_CloseEventHandler Close;

        public bool IsItemSelectableInView(object Item) => (CurrentFolder as OlFolder)?.Items.List.Contains(Item) == true;

        public void AddToSelection(object Item)
        {
            if (!IsItemSelectableInView(Item)) throw new COMException("The item cannot be selected in this view.");
            if (!selection.Contains(Item)) selection.Add(Item);
            ChangedSelection();
        }

        public void RemoveFromSelection(object Item)
        {
            selection.Remove(Item);
            ChangedSelection();
            application.ReleaseItems();
        }

        public void ClearSelection()
        {
            selection.Clear();
            ChangedSelection();
            application.ReleaseItems();
        }

        /// <summary>Host: the user selects these items (ItemLoad, SelectionChange, then Read of a single mail).</summary>
        public void Select(params object[] items)
        {
            foreach (var item in items) application.LoadItem(item);
            selection.Clear();
            selection.AddRange(items);
            ChangedSelection();
            if (items.Length == 1) (items[0] as OlMail)?.RaiseRead();
            application.ReleaseItems();
        }

        internal bool Selects(object item) => selection.Contains(item);

        /// <summary>Host: the user selects attachments of the shown mail.</summary>
        public void SelectAttachments(params Attachment[] attachments)
        {
            attachmentSelection.Clear();
            attachmentSelection.AddRange(attachments);
            AttachmentSelectionChange?.Invoke();
        }

        /// <summary>Host: the user copies the selection (false when cancelled).</summary>
        public bool CopySelection()
        {
            bool cancel = false;
            BeforeItemCopy?.Invoke(ref cancel);
            return !cancel;
        }

        /// <summary>Host: the explorer window closes.</summary>
        public void CloseWindow()
        {
            Close?.Invoke();
            application.Closed(this);
        }

        private void ChangedSelection()
        {
            attachmentSelection.Clear();
            SelectionChange?.Invoke();
        }
    }

    public class OlInspector : Inspector, IWin32Window
    {
        private readonly OlApplication application;
        private readonly OlMail item;

        public OlInspector(OlApplication application, OlMail item)
        {
            this.application = application;
            this.item = item;
            item.Inspector = this;
            CommandBars = new OlCommandBars(this);
        }

        public OlObjectClass Class => OlObjectClass.olInspector;

        /// <summary>The host's window that shows this inspector.</summary>
        public IWin32Window Window { get; set; }
        public IntPtr Handle => Window?.Handle ?? IntPtr.Zero;

        public object CurrentItem => item;
        /// <summary>
        /// Each call returns a new plain-text view of the mail's Body. Outlook's WordEditor is the
        /// formatted Word document of the item, with its own ranges and formatting.
        /// </summary>
        public object WordEditor => new OlDocument(item);
        public Microsoft.Office.Core.CommandBars CommandBars { get; }

        public event InspectorEvents_10_ActivateEventHandler Activate;

        internal void RaiseActivate() => Activate?.Invoke();

        internal OlApplication Application => application;

        public void Display(object Modal) => application.Display(item);

        private bool closing;

        /// <summary>Close is raised once per closing, also when a handler closes the item itself.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (!closing)
            {
                closing = true;
                bool cancel = item.RaiseClose();
                closing = false;
                if (cancel || item.Inspector != this) return;
            }
            // With olPromptForSave, this stub neither asks, saves nor discards, but just closes.
            // Outlook prompts the user when the item has unsaved changes.
            if (SaveMode == OlInspectorClose.olSave) item.Save();
            else if (SaveMode == OlInspectorClose.olDiscard) item.Discard();
            item.Inspector = null;
            application.Closed(this);
        }
    }

    public class OlCommandBars : Microsoft.Office.Core.CommandBars
    {
        private readonly OlInspector inspector;
        public OlCommandBars(OlInspector inspector) { this.inspector = inspector; }
        /// <summary>
        /// No built-in command runs. The id is only passed on to the host's MsoExecuted handlers,
        /// while Outlook executes the Office command itself.
        /// </summary>
        public void ExecuteMso(string idMso) => inspector.Application.RaiseMso(idMso, inspector);
    }

    /// <summary>Word's document behind an inspector: its content is the mail's body.</summary>
    public class OlDocument : Word.Document, Word.Range
    {
        private readonly OlMail mail;
        public OlDocument(OlMail mail) { this.mail = mail; }
        public Word.Range Content => this;
        /// <summary>
        /// Reads and writes the plain Body directly. A Word range's text in Outlook also carries
        /// paragraph marks (a final "\r") and reflects the formatted body.
        /// </summary>
        public string Text { get => mail.Body; set => mail.Body = value; }
        public void InsertBefore(string Text) => mail.Body = Text + mail.Body;
        public void InsertAfter(string Text) => mail.Body = mail.Body + Text;
        public void Delete() => mail.Body = string.Empty;
    }

    public class OlMail : MailItem
    {
        private const string TagRecordKey = "0x0FF90102", TagSearchKey = "0x300B0102", TagEntryId = "0x0FFF0102",
            TagMessageClass = "0x001A001F", TagEditorFormat = "0x59090003";

        private readonly OlApplication application;
        private readonly byte[] recordKey = Guid.NewGuid().ToByteArray();
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        private Dictionary<string, object> savedProps;
        private Dictionary<string, object> savedMapi;

        public OlMail(OlApplication application)
        {
            this.application = application;
            Folder = Path.Combine(application.TempFolder, Guid.NewGuid().ToString("N"));
            props["Subject"] = string.Empty;
            props["Body"] = string.Empty;
            props["HTMLBody"] = null;
            props["BodyFormat"] = OlBodyFormat.olFormatPlain;
            props["MessageClass"] = "IPM.Note";
            props["InternetCodepage"] = 65001;
            props["SenderEmailAddress"] = string.Empty;
            props["SenderName"] = string.Empty;
            props["SentOnBehalfOfName"] = string.Empty;
            // as Outlook gives every item: a reserved byte, five bytes of the time, a GUID (hex)
            props["ConversationIndex"] = "01" + DateTime.UtcNow.ToFileTimeUtc().ToString("X16").Substring(0, 10) + BitConverter.ToString(recordKey).Replace("-", string.Empty);
            Recipients = new OlRecipients(this);
            Attachments = new OlAttachments(this);
            UserProperties = new OlUserProperties();
            PropertyAccessor = new OlPropertyAccessor(Computed, ComputedSet);
        }

        internal string Folder { get; }
        internal OlInspector Inspector { get; set; }
        internal OlApplication Application => application;

        public OlObjectClass Class => OlObjectClass.olMail;
        public string Subject { get => (string)props["Subject"]; set => Set("Subject", value ?? string.Empty); }

        public string Body
        {
            get => (string)props["Body"];
            set
            {
                Set("Body", value ?? string.Empty);
                if (BodyFormat == OlBodyFormat.olFormatHTML) Set("HTMLBody", ToHtml(Body));
            }
        }

        public string HTMLBody
        {
            get => (string)props["HTMLBody"] ?? ToHtml(Body);
            set
            {
                Set("BodyFormat", OlBodyFormat.olFormatHTML);
                Set("HTMLBody", value ?? string.Empty);
                Set("Body", WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(HTMLBody, "(?is)<(head|style|script).*?</\\1>", string.Empty), "<[^>]*>", string.Empty)).Trim());
            }
        }

        public OlBodyFormat BodyFormat
        {
            get => (OlBodyFormat)props["BodyFormat"];
            set
            {
                if (value == OlBodyFormat.olFormatHTML && BodyFormat != OlBodyFormat.olFormatHTML) Set("HTMLBody", ToHtml(Body));
                if (value == OlBodyFormat.olFormatPlain) Set("HTMLBody", null);
                Set("BodyFormat", value);
            }
        }

        public string EntryID { get; private set; } = string.Empty;
        public string ConversationIndex => (string)props["ConversationIndex"];
        public string MessageClass { get => (string)props["MessageClass"]; set => Set("MessageClass", value); }
        public int InternetCodepage { get => (int)props["InternetCodepage"]; set => Set("InternetCodepage", value); }
        /// <summary>
        /// An estimate: two bytes per character of Body and HTMLBody plus the attachment file
        /// lengths. Outlook reports the stored message size.
        /// </summary>
        public int Size => (Body.Length + (HTMLBody?.Length ?? 0)) * 2 + Attachments.List.Sum(a => a.Size);
        public bool Saved { get; private set; }
        public bool Sent { get; private set; }
        public DateTime SentOn { get; set; } = new DateTime(4501, 1, 1);
        public DateTime ReceivedTime { get; set; } = new DateTime(4501, 1, 1);
        public Account SendUsingAccount { get => props.TryGetValue("SendUsingAccount", out var a) ? (Account)a : null; set => Set("SendUsingAccount", value); }
        public string SenderEmailAddress { get => (string)props["SenderEmailAddress"]; set => Set("SenderEmailAddress", value); }
        public string SenderName { get => (string)props["SenderName"]; set => Set("SenderName", value); }
        public string SentOnBehalfOfName { get => (string)props["SentOnBehalfOfName"]; set => Set("SentOnBehalfOfName", value); }
        public AddressEntry SenderAddressEntry => string.IsNullOrEmpty(SenderEmailAddress) ? null : new OlAddressEntry(SenderEmailAddress, SenderName);
        public object MAPIOBJECT => PropertyAccessor;
        public object Parent { get; internal set; }

        public string To
        {
            get => string.Join("; ", Recipients.List.Where(r => r.Type == 1).Select(r => r.Name));
            set
            {
                Recipients.List.RemoveAll(r => r.Type == 1);
                foreach (var name in (value ?? string.Empty).Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
                    Recipients.Add(name);
                Changed("To");
            }
        }

        public OlRecipients Recipients { get; }
        Recipients _MailItem.Recipients => Recipients;
        public OlAttachments Attachments { get; }
        Attachments _MailItem.Attachments => Attachments;
        public UserProperties UserProperties { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public Inspector GetInspector => Inspector ?? new OlInspector(application, this);

        #region events
        private ItemEvents_10_OpenEventHandler open;
        private ItemEvents_10_ReadEventHandler read;
        private ItemEvents_10_ReadCompleteEventHandler readComplete;
        private ItemEvents_10_WriteEventHandler write;
        private ItemEvents_10_SendEventHandler send;
        private ItemEvents_10_CloseEventHandler close;
        private ItemEvents_10_ReplyEventHandler reply;
        private ItemEvents_10_ReplyAllEventHandler replyAll;
        private ItemEvents_10_ForwardEventHandler forward;
        private ItemEvents_10_BeforeDeleteEventHandler beforeDelete;
        private ItemEvents_10_UnloadEventHandler unload;
        private ItemEvents_10_PropertyChangeEventHandler propertyChange;
        private ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler beforeAttachmentWrite;

        event ItemEvents_10_OpenEventHandler ItemEvents_10_Event.Open { add => open += value; remove => open -= value; }
        event ItemEvents_10_ReadEventHandler ItemEvents_10_Event.Read { add => read += value; remove => read -= value; }
        event ItemEvents_10_ReadCompleteEventHandler ItemEvents_10_Event.ReadComplete { add => readComplete += value; remove => readComplete -= value; }
        event ItemEvents_10_WriteEventHandler ItemEvents_10_Event.Write { add => write += value; remove => write -= value; }
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add => send += value; remove => send -= value; }
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add => close += value; remove => close -= value; }
        event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply { add => reply += value; remove => reply -= value; }
        event ItemEvents_10_ReplyAllEventHandler ItemEvents_10_Event.ReplyAll { add => replyAll += value; remove => replyAll -= value; }
        event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add => forward += value; remove => forward -= value; }
        event ItemEvents_10_BeforeDeleteEventHandler ItemEvents_10_Event.BeforeDelete { add => beforeDelete += value; remove => beforeDelete -= value; }
        event ItemEvents_10_UnloadEventHandler ItemEvents_10_Event.Unload { add => unload += value; remove => unload -= value; }
        event ItemEvents_10_PropertyChangeEventHandler ItemEvents_10_Event.PropertyChange { add => propertyChange += value; remove => propertyChange -= value; }
        event ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler ItemEvents_10_Event.BeforeAttachmentWriteToTempFile { add => beforeAttachmentWrite += value; remove => beforeAttachmentWrite -= value; }

        internal bool RaiseOpen() { bool c = false; open?.Invoke(ref c); if (!c) { c = false; readComplete?.Invoke(ref c); } return c; }
        internal bool RaiseClose() { bool c = false; close?.Invoke(ref c); return c; }
        internal bool RaiseAttachmentWrite(Attachment a) { bool c = false; beforeAttachmentWrite?.Invoke(a, ref c); return c; }

        /// <summary>Host: the item is shown in the reading pane.</summary>
        public void RaiseRead() => read?.Invoke();

        /// <summary>Host: Outlook releases the item.</summary>
        public void RaiseUnload() => unload?.Invoke();

        /// <summary>Host: the user replies (all); the new item, or null when cancelled.</summary>
        public OlMail Reply(bool all = false)
        {
            var response = Response("RE: ");
            // Reply All addresses the sender plus every recipient, the current user included.
            // Outlook's Reply All leaves the current user out.
            response.To = all ? string.Join("; ", new[] { SenderEmailAddress }.Concat(Recipients.List.Select(r => r.Address))) : SenderEmailAddress;
            bool c = false;
            if (all) replyAll?.Invoke(response, ref c); else reply?.Invoke(response, ref c);
            return c ? null : response;
        }
        #endregion

        public void Close(OlInspectorClose SaveMode)
        {
            if (Inspector != null) { Inspector.Close(SaveMode); return; }
            if (RaiseClose()) return;
            if (SaveMode == OlInspectorClose.olSave) Save();
            else if (SaveMode == OlInspectorClose.olDiscard) Discard();
        }

        public void Delete()
        {
            bool c = false;
            beforeDelete?.Invoke(this, ref c);
            if (c) throw new COMException("The operation was cancelled.");
            var folder = Parent as OlFolder;
            var deleted = (folder?.Store as OlStore)?.Folder(OlDefaultFolders.olFolderDeletedItems);
            if (folder != null && folder != deleted) deleted.Add(this);
            else folder?.Items.List.Remove(this);
        }

        public void Display(object Modal) => application.Display(this);

        public MailItem Forward()
        {
            var response = Response("FW: ");
            foreach (var a in Attachments.List) response.Attachments.Add(a.FilePath, a.Type, null, a.DisplayName);
            bool c = false;
            forward?.Invoke(response, ref c);
            if (c) throw new COMException("The operation was cancelled.");
            return response;
        }

        public void Save()
        {
            bool c = false;
            write?.Invoke(ref c);
            if (c) return;
            Keep();
            if (Parent == null && application.Session.Accounts.Count > 0)
                ((OlAccount)application.Session.Accounts[1]).DeliveryStore.Folder(OlDefaultFolders.olFolderDrafts).Add(this);
            AssignEntryId();
            Saved = true;
        }

        public void SaveAs(string Path, object Type)
        {
            // Every type other than olHTML, olMSG included, writes a short text file with subject,
            // To line and body. Outlook writes a binary message file for olMSG.
            if (Equals(Type, OlSaveAsType.olHTML))
                File.WriteAllText(Path, HTMLBody);
            else
                File.WriteAllText(Path, "Subject: " + Subject + "\r\nTo: " + To + "\r\n\r\n" + Body);
        }

        public void Send()
        {
            bool c = false;
            send?.Invoke(ref c);
            if (c) return;
            // After sending, the item stays fully readable and sits in the Sent folder. In
            // Outlook, the sent item moves out of reach, and touching it afterwards raises an
            // error.
            Sent = true;
            SentOn = DateTime.Now;
            var account = (SendUsingAccount ?? (application.Session.Accounts.Count > 0 ? application.Session.Accounts[1] : null)) as OlAccount;
            if (string.IsNullOrEmpty(SenderEmailAddress) && account != null) { SenderEmailAddress = account.SmtpAddress; SenderName = account.DisplayName; }
            account?.DeliveryStore.Folder(OlDefaultFolders.olFolderSentMail).Add(this);
            Keep();
            Saved = true;
            if (Inspector != null) { Inspector.Window = null; application.Closed(Inspector); Inspector = null; }
            application.RaiseSent(this);
        }

        /// <summary>Host: a mail that arrived (received, not a draft).</summary>
        public void MarkReceived(DateTime sentOn, DateTime receivedTime)
        {
            Sent = true;
            SentOn = sentOn;
            ReceivedTime = receivedTime;
            Keep();
            Saved = true;
        }

        /// <summary>The store's copy of the item: what Discard goes back to.</summary>
        private void Keep()
        {
            savedProps = new Dictionary<string, object>(props);
            savedMapi = ((OlPropertyAccessor)PropertyAccessor).Copy();
        }

        internal void AssignEntryId()
        {
            if (string.IsNullOrEmpty(EntryID)) EntryID = "00000000" + BitConverter.ToString(recordKey).Replace("-", string.Empty);
        }

        internal void Discard()
        {
            if (savedProps == null) return;
            props.Clear();
            foreach (var kv in savedProps) props[kv.Key] = kv.Value;
            ((OlPropertyAccessor)PropertyAccessor).Restore(savedMapi);
            Saved = true;
        }

        private OlMail Response(string prefix)
        {
            var response = new OlMail(application) { Subject = prefix + Subject };
            response.BodyFormat = BodyFormat;
            // The response gets the original body unchanged, without the quoted header block
            // (sender, date, recipients, subject) that Outlook puts above it.
            if (BodyFormat == OlBodyFormat.olFormatHTML) response.HTMLBody = HTMLBody; else response.Body = Body;
            return response;
        }

        private void Set(string name, object value)
        {
            if (props.TryGetValue(name, out var old) && Equals(old, value)) return;
            props[name] = value;
            Changed(name);
        }

        private void Changed(string name)
        {
            Saved = false;
            propertyChange?.Invoke(name);
        }

        private object Computed(string tag)
        {
            switch (tag)
            {
                case TagRecordKey:
                case TagSearchKey: return recordKey;
                case TagEntryId: return string.IsNullOrEmpty(EntryID) ? null : EntryID;
                case TagMessageClass: return MessageClass;
                case TagEditorFormat: return (int)BodyFormat;
                default: return null;
            }
        }

        private void ComputedSet(string tag, object value)
        {
            if (tag == TagMessageClass) MessageClass = (string)value;
            else if (tag == TagEditorFormat) BodyFormat = (OlBodyFormat)Convert.ToInt32(value);
        }

        private static string ToHtml(string text) =>
            "<html><body><p>" + WebUtility.HtmlEncode(text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "<br>") + "</p></body></html>";
    }

    public class OlAttachments : OlList<OlAttachment>, Attachments
    {
        private readonly OlMail mail;
        public OlAttachments(OlMail mail) { this.mail = mail; }
        public OlObjectClass Class => OlObjectClass.olAttachments;
        Attachment Attachments.this[object Index] => this[Index];

        /// <summary>
        /// Position is ignored here. In Outlook, it places the attachment within the body of a
        /// rich-text item.
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string source = Source is OlMail m ? SaveItem(m) : (string)Source;
            string dir = Path.Combine(mail.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, Path.GetFileName(source));
            File.Copy(source, file);
            var attachment = new OlAttachment(mail, file, Type is OlAttachmentType t ? t : OlAttachmentType.olByValue)
            {
                DisplayName = DisplayName as string ?? Path.GetFileName(source)
            };
            List.Add(attachment);
            return attachment;
        }

        public void Remove(int Index) => List.RemoveAt(Index - 1);

        private string SaveItem(OlMail item)
        {
            string file = Path.Combine(mail.Folder, (item.Subject.Length > 0 ? item.Subject : "item") + ".msg");
            Directory.CreateDirectory(mail.Folder);
            item.SaveAs(file, OlSaveAsType.olMSG);
            return file;
        }
    }

    public class OlAttachment : Attachment
    {
        private readonly OlMail mail;
        private readonly byte[] recordKey = Guid.NewGuid().ToByteArray();
        private readonly int attachNum;
        private static int lastAttachNum;

        public OlAttachment(OlMail mail, string file, OlAttachmentType type)
        {
            this.mail = mail;
            FilePath = file;
            Type = type;
            // Numbers come from one counter shared by all mails in the process, so they keep
            // rising across items. Outlook numbers attachments within their own message.
            attachNum = ++lastAttachNum;
            PropertyAccessor = new OlPropertyAccessor(Computed);
        }

        /// <summary>The file that holds the attachment's data.</summary>
        public string FilePath { get; }

        public OlObjectClass Class => OlObjectClass.olAttachment;
        public object Parent => mail;
        public string DisplayName { get; set; }
        public string FileName => Path.GetFileName(FilePath);
        public int Index => mail.Attachments.List.IndexOf(this) + 1;
        public string PathName => Type == OlAttachmentType.olByReference ? FilePath : string.Empty;
        public int Size => File.Exists(FilePath) ? (int)new FileInfo(FilePath).Length : 0;
        public OlAttachmentType Type { get; }
        public PropertyAccessor PropertyAccessor { get; }

        public void SaveAsFile(string Path) => File.Copy(FilePath, Path, true);

        // a handler of the write event that asks for the file again gets it without a second event
        private bool writing;

        public string GetTemporaryFilePath()
        {
            if (!writing)
            {
                writing = true;
                try
                {
                    if (mail.RaiseAttachmentWrite(this)) throw new COMException("The operation was cancelled.");
                }
                finally
                {
                    writing = false;
                }
            }
            string dir = Path.Combine(mail.Application.TempFolder, "OLK", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, FileName);
            File.Copy(FilePath, file, true);
            return file;
        }

        public void Delete() => mail.Attachments.List.Remove(this);

        private object Computed(string tag)
        {
            switch (tag)
            {
                case "0x0FF90102": return recordKey;
                case "0x0E210003": return attachNum;
                case "0x37010102": return File.ReadAllBytes(FilePath);
                case "0x3707001F": return FileName;
                default: return null;
            }
        }
    }

    public class OlRecipients : OlList<OlRecipient>, Recipients
    {
        private readonly OlMail mail;
        public OlRecipients(OlMail mail) { this.mail = mail; }
        public OlObjectClass Class => OlObjectClass.olRecipients;
        Recipient Recipients.this[object Index] => this[Index];

        public Recipient Add(string Name)
        {
            var m = Regex.Match(Name ?? string.Empty, "^\\s*(.*?)\\s*<([^>]+)>\\s*$");
            var recipient = m.Success ? new OlRecipient(m.Groups[2].Value, m.Groups[1].Value.Trim('"'), 1) : new OlRecipient(Name, Name, 1);
            recipient.Owner = this;
            List.Add(recipient);
            return recipient;
        }
    }

    public class OlRecipient : Recipient
    {
        public OlRecipient(string address, string name, int type)
        {
            Address = address;
            Name = string.IsNullOrEmpty(name) ? address : name;
            Type = type;
            PropertyAccessor = new OlPropertyAccessor(t => t == "0x39FE001F" && Resolved ? Address : null);
        }

        internal OlRecipients Owner { get; set; }
        public OlObjectClass Class => OlObjectClass.olRecipient;
        public string Address { get; }
        public string Name { get; }
        public string EntryID => "SMTP:" + Address.ToUpperInvariant();
        public int Index => Owner == null ? 0 : Owner.List.IndexOf(this) + 1;
        public int Type { get; set; }
        /// <summary>
        /// A recipient counts as resolved whenever the address has the shape name@domain. Outlook
        /// resolves names against its address books, so a display name alone can resolve and a
        /// malformed address does not.
        /// </summary>
        public bool Resolved => Regex.IsMatch(Address ?? string.Empty, "^[^@\\s]+@[^@\\s]+$");
        public AddressEntry AddressEntry => new OlAddressEntry(Address, Name);
        public PropertyAccessor PropertyAccessor { get; }
        public bool Resolve() => Resolved;
    }

    public class OlAddressEntry : AddressEntry
    {
        public OlAddressEntry(string address, string name)
        {
            Address = address;
            Name = string.IsNullOrEmpty(name) ? address : name;
        }

        public OlObjectClass Class => OlObjectClass.olAddressEntry;
        public string Address { get; set; }
        public string Name { get; set; }
        public string ID => "SMTP:" + Address?.ToUpperInvariant();
        public string Type { get; set; } = "SMTP";
        public OlDisplayType DisplayType => OlDisplayType.olUser;
        public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
        public AddressEntries Members => null;
        public ExchangeUser GetExchangeUser() => null;
        public ContactItem GetContact() => null;
        public ExchangeDistributionList GetExchangeDistributionList() => null;
    }

    public class OlUserProperties : OlList<UserProperty>, UserProperties
    {
        public OlObjectClass Class => OlObjectClass.olUserProperties;

        public UserProperty Find(string Name, object Custom = null) =>
            List.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var property = new OlUserProperty(this, Name, Type);
            List.Add(property);
            return property;
        }
    }

    public class OlUserProperty : UserProperty
    {
        private readonly OlUserProperties owner;
        private object value;

        public OlUserProperty(OlUserProperties owner, string name, OlUserPropertyType type)
        {
            this.owner = owner;
            Name = name;
            Type = type;
        }

        public OlObjectClass Class => OlObjectClass.olUserProperty;
        public string Name { get; }
        public OlUserPropertyType Type { get; }

        public object Value
        {
            get => value;
            // Any type other than text and yes/no is converted to an int. An olNumber value
            // therefore loses its fraction, and a DateTime for olDateTime cannot be converted.
            // Outlook keeps a double for olNumber and a DateTime for olDateTime.
            set => this.value = Type == OlUserPropertyType.olText ? Convert.ToString(value)
                : Type == OlUserPropertyType.olYesNo ? Convert.ToBoolean(value) : (object)Convert.ToInt32(value);
        }

        public void Delete() => owner.List.Remove(this);
    }
}
