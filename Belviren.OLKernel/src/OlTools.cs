/*
 * Gives the add-in static access to the Outlook Application. Calls to the host are marshalled to
 * the UI thread that CreateSynchronizationContext captured. Properties are read or written either
 * by late-bound reflection or, for DASL names, through the object's PropertyAccessor, and To
 * converts the raw values. The remaining helpers build on this to find explorers, inspectors and
 * selected items, wrap mail items in MailItemLayer and read MAPI keys.
 * CreateSynchronizationContext must run on the UI thread first; until then, every ExecSynchronized
 * call runs on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace Belviren.OLKernel
{
    /// <summary>
    /// Access to the Outlook application: calls on the UI thread, late-bound and MAPI properties,
    /// active windows, selection, MAPI tags.
    /// </summary>
    public static class OlTools
    {
        private const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/";
        private const string PR_RECORD_KEY = ProptagPrefix + "0x0FF90102";
        private const string PR_ATTACH_NUM = ProptagPrefix + "0x0E210003";

        /// <summary>PR_ATTACH_TAG (the attachment's type OID)</summary>
        public const string MimeOID = "0x370A0102";
        /// <summary>PR_ATTACH_MIME_TAG</summary>
        public const string MimeTagAttach = "0x370E001F";
        /// <summary>PR_ATTACH_FLAGS</summary>
        public const string MimeFlag = "0x37140003";
        /// <summary>PR_LAST_VERB_EXECUTED</summary>
        public const string MAPI_CounterReplyForward = "0x10810003";

        /// <summary>Values of PR_LAST_VERB_EXECUTED.</summary>
        public enum MapiLastVerbExecuted
        {
            None = 0,
            /// <summary>
            /// Several names share 102 and 104, so ToString on such a value may give any of those
            /// names; compare values, not names.
            /// </summary>
            Reply = 102,
            Forward = 104,
            olRepliedToSender = 102,
            olForward = 104,
            REPLYTOSENDER_OLD = 102,
            FORWARD_OLD = 104
        }

        /// <summary>Values of PR_ATTACH_FLAGS.</summary>
        [Flags]
        public enum MapiAttachmentFlags
        {
            None = 0,
            InvisibleInHtml = 1,
            InvisibleInRtf = 2,
            RenderedInBody = 4
        }

        /// <summary>
        /// Both stay unset until CreateSynchronizationContext runs, and while uiContext is null
        /// ExecSynchronized runs everything inline.
        /// </summary>
        private static SynchronizationContext uiContext;
        private static int uiThreadId;

        public static Application Application { get; set; }

        /// <summary>Items are loaded by Outlook's own means (no event logic set up on ItemLoad).</summary>
        public static bool LoadItemNative { get; set; }

        /// <summary>Remembers the calling (UI) thread and its context (a WinForms one if it has none yet) for ExecSynchronized.</summary>
        public static void CreateSynchronizationContext()
        {
            uiThreadId = Thread.CurrentThread.ManagedThreadId;
            // The WinForms context is created only when the thread has none yet, so a context
            // already installed on the UI thread is kept.
            uiContext = SynchronizationContext.Current ?? new System.Windows.Forms.WindowsFormsSynchronizationContext();
        }

        public static void ExecSynchronized(Action action)
        {
            ExecSynchronized<object>(() => { action(); return null; });
        }

        /// <summary>Runs the function on the UI thread (at once when called there).</summary>
        public static T ExecSynchronized<T>(Func<T> func)
        {
            // Running inline on the UI thread avoids a Send to the thread's own context; a null
            // context also runs inline, on whatever thread made the call.
            if (uiContext == null || Thread.CurrentThread.ManagedThreadId == uiThreadId)
            {
                return func();
            }
            T result = default(T);
            System.Exception error = null;
            // Send blocks the caller until the UI thread has run the delegate, so result and error
            // are set before they are read below.
            uiContext.Send(_ =>
            {
                try { result = func(); }
                catch (System.Exception ex) { error = ex; }
            }, null);
            if (error != null)
            {
                // Only calls made off the UI thread wrap the exception, with the original as
                // InnerException; inline calls throw the original directly, and
                // IsDeletedOrMovedMailException accepts both forms.
                throw new TargetInvocationException(error);
            }
            return result;
        }

        private static bool IsMapiName(string name)
        {
            return name.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || name.StartsWith("urn:", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A MAPI tag ("0x…" or bare hex) as DASL name; other names stay.</summary>
        private static string MapiName(string tag)
        {
            if (IsMapiName(tag)) return tag;
            // Example: "0x370a0102" loses its prefix, passes as eight hex digits and becomes the
            // prefix plus "0x370A0102". "Subject" has seven characters and is returned unchanged,
            // as is any name that is not exactly eight hex digits.
            string hex = tag.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? tag.Substring(2) : tag;
            return hex.Length == 8 && hex.All(Uri.IsHexDigit) ? ProptagPrefix + "0x" + hex.ToUpperInvariant() : tag;
        }

        private static T To<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Enums are built from the integral value, so an int 2 read as OlBodyFormat gives
            // olFormatHTML; non-numeric values throw here.
            if (type.IsEnum) return (T)Enum.ToObject(type, Convert.ToInt64(value));
            return (T)Convert.ChangeType(value, type);
        }

        /// <summary>Reads a property by name (MAPI names through the PropertyAccessor); default(T) on failure unless asked to throw.</summary>
        public static T GetProp<T>(object obj, string propName, bool throwException = false)
        {
            try
            {
                // The null check throws into the catch below, so without throwException a null
                // object is logged and yields default(T) like any other failure.
                if (obj == null) throw new ArgumentNullException(nameof(obj));
                if (IsMapiName(propName))
                {
                    PropertyAccessor accessor = GetProp<PropertyAccessor>(obj, "PropertyAccessor", true);
                    return To<T>(accessor.GetProperty(propName));
                }
                return To<T>(obj.GetType().InvokeMember(propName, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, obj, null));
            }
            catch (System.Exception ex)
            {
                if (throwException) throw;
                // Failures are logged at trace level and default(T) is returned, so the caller
                // cannot tell a failure from a stored 0, false or null.
                Environment.LogLayer.LogString("GetProp", propName, ex.Message, -1L, GupLogger.EGupLogType.eTrace);
                return default(T);
            }
        }

        /// <summary>
        /// Unlike GetProp, this has no catch, so any reflection or COM failure reaches the caller.
        /// </summary>
        public static void SetProp<T>(object obj, string propName, T value)
        {
            if (IsMapiName(propName))
            {
                SetMapiProperty(obj, propName, value);
                return;
            }
            obj.GetType().InvokeMember(propName, BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance, null, obj, new object[] { value });
        }

        public static object GetMapiProperty(object obj, string mapiProperty, object defValue = null)
        {
            try
            {
                // A null result and any failure, including a missing accessor, both give defValue;
                // MapiName lets callers pass bare hex tags.
                return GetProp<PropertyAccessor>(obj, "PropertyAccessor", true).GetProperty(MapiName(mapiProperty)) ?? defValue;
            }
            catch (System.Exception)
            {
                return defValue;
            }
        }

        public static void SetMapiProperty(object obj, string mapiProperty, object value)
        {
            GetProp<PropertyAccessor>(obj, "PropertyAccessor", true).SetProperty(MapiName(mapiProperty), value);
        }

        public static void DelMapiProperty(object obj, string mapiProperty)
        {
            GetProp<PropertyAccessor>(obj, "PropertyAccessor", true).DeleteProperty(MapiName(mapiProperty));
        }

        /// <summary>A host object that is still usable.</summary>
        public static bool CheckOlObj(object obj)
        {
            if (!GupCom.IsComObject(obj)) return false;
            try
            {
                // An object that passed GupCom.IsComObject but is not a runtime COM object counts
                // as usable. A COM object must answer Class, and a throwing read, for example on a
                // released wrapper, means unusable.
                return !Marshal.IsComObject(obj) || GetProp<int>(obj, "Class", true) >= 0;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>The exception Outlook gives for an item that was moved or deleted meanwhile.</summary>
        public static bool IsDeletedOrMovedMailException(System.Exception ex)
        {
            // The COMException may arrive directly or wrapped in the TargetInvocationException
            // that ExecSynchronized throws.
            var com = (ex as TargetInvocationException)?.InnerException as COMException ?? ex as COMException;
            return ex is InvalidComObjectException
                || (com != null && (com.ErrorCode == unchecked((int)0x8004010A) || com.ErrorCode == unchecked((int)0x8004010F)));
        }

        public static T CreateOutlookItem<T>(OlItemType itemType) where T : class
        {
            object item = ExecSynchronized(() => Application.CreateItem(itemType));
            // Mail items come back wrapped in a new MailItemLayer; any other item is cast to T,
            // giving null when it is not a T.
            return item is MailItem mail ? new MailItemLayer(mail) as T : item as T;
        }

        public static T ImportTemplate<T>(string templateName) where T : class
        {
            object item = ExecSynchronized(() => (object)((dynamic)Application).CreateItemFromTemplate(templateName));
            return item is MailItem mail ? new MailItemLayer(mail) as T : item as T;
        }

        public static object ActiveWindow() => Application?.ActiveWindow();

        public static bool HaveActiveWindow => ActiveWindow() != null;

        public static bool HaveActiceExplorer => Application?.ActiveExplorer() != null;

        /// <summary>The active window when it is of the given kind (e.g. Inspector).</summary>
        public static T CurrentItem<T>() where T : class => ActiveWindow() as T;

        /// <summary>The explorer itself, or the one whose selection holds the item, else the active one.</summary>
        public static object GetActiveExplorer(object item)
        {
            if (item is Explorer || Application == null) return item as Explorer;
            foreach (Explorer explorer in Application.Explorers)
            {
                // Items are matched by object reference, not by EntryID.
                if (explorer.Selection.Cast<object>().Any(s => ReferenceEquals(s, item)))
                    return explorer;
            }
            return Application.ActiveExplorer();
        }

        public static Inspector GetInspector(object item)
        {
            return item as Inspector ?? (item as MailItem)?.GetInspector;
        }

        public static IMailItemLayer GetItemForInspector(Inspector inspector)
        {
            return inspector.CurrentItem is MailItem mail ? OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(mail) : null;
        }

        public static IMailItemLayer GetCurrentItemForExplorer(Explorer explorer)
        {
            Selection selection = explorer.Selection;
            // Outlook collections are 1-based, so selection[1] is the first selected item; an
            // empty selection or a non-mail first item gives null.
            return selection.Count > 0 && selection[1] is MailItem mail ? OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(mail) : null;
        }

        /// <summary>Wrappers to compare with for the selected items (only the first unless all).</summary>
        public static IEnumerable<CompareEventWrapper> GetSelected(Explorer explorer, bool all = false)
        {
            var result = new List<CompareEventWrapper>();
            if (explorer == null) return result;
            foreach (object item in explorer.Selection)
            {
                var wrapper = new CompareEventWrapper(item);
                if (item is MailItem mail)
                {
                    // Only mail items get compare data, taken from a fresh layer; other items are
                    // wrapped without it.
                    wrapper.SetCompareData(OlAbstractLayer.CreateLayer<MailItemLayer, MailItem>(mail), true);
                }
                result.Add(wrapper);
                // Without all, the loop stops after the first selected item, so the list holds at
                // most one wrapper.
                if (!all) break;
            }
            return result;
        }

        public static object GetSelectedItem(Explorer explorer, string entryId)
        {
            return explorer.Selection.Cast<object>().FirstOrDefault(i => GetProp<string>(i, "EntryID") == entryId);
        }

        public static bool SelectItemByEntryId(Explorer explorer, string entryId)
        {
            object item = GetProp<Items>(explorer.CurrentFolder, "Items")?.Cast<object>().FirstOrDefault(i => GetProp<string>(i, "EntryID") == entryId);
            // A missing item, or one that cannot be selected in the current view, leaves the
            // selection untouched.
            if (item == null || !explorer.IsItemSelectableInView(item)) return false;
            explorer.ClearSelection();
            explorer.AddToSelection(item);
            return true;
        }

        public static OlObjectClass GetOlObjectClass(object obj) => (OlObjectClass)GetProp<int>(obj, "Class");

        public static OlExchangeConnectionMode GetOnlineMode()
        {
            return Application?.Session?.ExchangeConnectionMode ?? OlExchangeConnectionMode.olNoExchange;
        }

        /// <summary>PR_RECORD_KEY as hex text.</summary>
        public static string GetRecordKey(object item)
        {
            byte[] key = GetMapiProperty(item, PR_RECORD_KEY) as byte[];
            if (key == null) throw new ArgumentNullException("PR_RECORD_KEY");
            // For example, bytes 0x0A and 0xFF give "0A-FF" from BitConverter and "0AFF" once the
            // dashes are removed.
            return BitConverter.ToString(key).Replace("-", string.Empty);
        }

        public static int GetAttachNum(object attachment) => Convert.ToInt32(GetMapiProperty(attachment, PR_ATTACH_NUM, 0));

        /// <summary>The text of the body as the inspector's editor shows it.</summary>
        public static string GetPlainTextBodyViaInspector(MailItem mailItem)
        {
            return (mailItem.GetInspector?.WordEditor as Word.Document)?.Content.Text ?? mailItem.Body;
        }

        public static long ToLong(string hex)
        {
            // For example, "0x1F" and "1f" both give 31; text that is not hex throws
            // FormatException.
            return Convert.ToInt64(hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? hex.Substring(2) : hex, 16);
        }

        /// <summary>DASL name of a named string property in the property set GpgOL uses.</summary>
        public static string CustomPropTagGpgOl(string name)
        {
            return "http://schemas.microsoft.com/mapi/string/{31805ab8-3e92-11dc-879c-00061b031004}/" + name;
        }
    }
}
