// Outlook's stand-in (Outlook object model): the interfaces, enums and event delegates the add-in calls,
// with only the members it calls. The in-memory classes behind them are in StandIn.cs.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlItemType { olMailItem = 0 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlUserPropertyType { olText = 1, olNumber = 3, olYesNo = 6, olInteger = 20 }
    public enum OlExchangeConnectionMode { olNoExchange = 0, olOffline = 100, olOnline = 800 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olEas = 4, olOtherAccount = 5 }
    public enum OlDisplayType { olUser = 0, olDistList = 1 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }
    public enum OlSaveAsType { olTXT = 0, olMSG = 3, olHTML = 5 }
    public enum OlObjectClass
    {
        olApplication = 0, olNamespace = 1, olFolder = 2, olRecipient = 4, olAttachment = 5, olAddressEntry = 8,
        olItems = 16, olRecipients = 17, olAttachments = 18, olExplorer = 34, olInspector = 35,
        olUserProperties = 38, olUserProperty = 39, olMail = 43, olExplorers = 60, olInspectors = 61,
        olSelection = 74, olView = 80, olAccount = 105, olAccounts = 106, olStore = 107, olExchangeUser = 110,
        olPropertyAccessor = 112, olAttachmentSelection = 169
    }

    // events
    public delegate void ApplicationEvents_11_ItemLoadEventHandler(object Item);
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_AttachmentSelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_BeforeItemCopyEventHandler(ref bool Cancel);
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ReadEventHandler();
    public delegate void ItemEvents_10_ReadCompleteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ReplyAllEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);
    public delegate void ItemEvents_10_UnloadEventHandler();
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler(Attachment Attachment, ref bool Cancel);

    public interface ApplicationEvents_11_Event { event ApplicationEvents_11_ItemLoadEventHandler ItemLoad; }
    public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
        event ExplorerEvents_10_BeforeItemCopyEventHandler BeforeItemCopy;
        event ExplorerEvents_10_CloseEventHandler Close;
    }
    public interface InspectorEvents_10_Event { event InspectorEvents_10_ActivateEventHandler Activate; }
    public interface MAPIFolderEvents_12_Event { event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove; }
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_ReadEventHandler Read;
        event ItemEvents_10_ReadCompleteEventHandler ReadComplete;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_ReplyEventHandler Reply;
        event ItemEvents_10_ReplyAllEventHandler ReplyAll;
        event ItemEvents_10_ForwardEventHandler Forward;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        event ItemEvents_10_UnloadEventHandler Unload;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler BeforeAttachmentWriteToTempFile;
    }

    // application, session, accounts, stores, folders
    public interface _Application
    {
        Explorer ActiveExplorer();
        object ActiveWindow();
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        NameSpace Session { get; }
        string Version { get; }
        object CreateItem(OlItemType ItemType);
    }
    public interface Application : _Application, ApplicationEvents_11_Event { }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        string CurrentProfileName { get; }
        Recipient CurrentUser { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
    }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    public interface Account
    {
        string SmtpAddress { get; }
        string DisplayName { get; }
        string UserName { get; }
        OlAccountType AccountType { get; }
        Recipient CurrentUser { get; }
        Store DeliveryStore { get; }
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
        string ExchangeMailboxServerName { get; }
        string ExchangeMailboxServerVersion { get; }
    }

    public interface Store
    {
        string StoreID { get; }
        string DisplayName { get; }
        NameSpace Session { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        Store Store { get; }
        string StoreID { get; }
        Items Items { get; }
    }
    public interface Folder : MAPIFolder, MAPIFolderEvents_12_Event { }

    public interface Items : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface View { }
    public interface StorageItem { }
    public interface ContactItem { }
    public interface AddressEntries { }
    public interface ExchangeDistributionList { }

    // windows
    public interface Explorers : IEnumerable, ExplorersEvents_Event
    {
        int Count { get; }
        Explorer this[object Index] { get; }
    }

    public interface _Explorer
    {
        MAPIFolder CurrentFolder { get; }
        object CurrentView { get; }
        Selection Selection { get; }
        AttachmentSelection AttachmentSelection { get; }
        void AddToSelection(object Item);
        void RemoveFromSelection(object Item);
        void ClearSelection();
        bool IsItemSelectableInView(object Item);
    }
    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface AttachmentSelection : IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
    }

    public interface Inspectors : IEnumerable
    {
        int Count { get; }
    }

    public interface _Inspector
    {
        object CurrentItem { get; }
        object WordEditor { get; }
        Microsoft.Office.Core.CommandBars CommandBars { get; }
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal);
    }
    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    // items
    public interface _MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        string EntryID { get; }
        string To { get; set; }
        bool Saved { get; }
        bool Sent { get; }
        Attachments Attachments { get; }
        Recipients Recipients { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        object Parent { get; }
        void Close(OlInspectorClose SaveMode);
        void Delete();
        void Display(object Modal);
        MailItem Forward();
        void Save();
        void SaveAs(string Path, object Type);
        void Send();
    }
    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
        void Remove(int Index);
    }

    public interface Attachment
    {
        string DisplayName { get; set; }
        string FileName { get; }
        int Index { get; }
        string PathName { get; }
        int Size { get; }
        OlAttachmentType Type { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
        string GetTemporaryFilePath();
        void Delete();
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        string Address { get; }
        string Name { get; }
        string EntryID { get; }
        int Index { get; }
        int Type { get; set; }
        bool Resolved { get; }
        AddressEntry AddressEntry { get; }
        PropertyAccessor PropertyAccessor { get; }
        bool Resolve();
    }

    public interface AddressEntry
    {
        string Address { get; set; }
        string Name { get; set; }
        string ID { get; }
        string Type { get; set; }
        OlDisplayType DisplayType { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        AddressEntries Members { get; }
        ExchangeUser GetExchangeUser();
        ContactItem GetContact();
        ExchangeDistributionList GetExchangeDistributionList();
    }

    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    public interface UserProperties : IEnumerable
    {
        UserProperty Find(string Name, object Custom = null);
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
    }

    public interface UserProperty
    {
        string Name { get; }
        object Value { get; set; }
        void Delete();
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
    }
}
