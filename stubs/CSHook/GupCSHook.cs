// Stand-in for the native MAPI hook GupCSHook, which watched Outlook's MAPI streams and kept the raw MIME of
// the messages Outlook opened, by search key. Here the host's mail item holds its raw MIME in the MAPI
// property PR_INTERNET_CONTENT; the hook finds the item Outlook shows (explorer selection or inspector) by
// its search key and returns that property.
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.OutlookCommon;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.Tools
{
    public static class GupCSHook
    {
        private const string PropTag = "http://schemas.microsoft.com/mapi/proptag/";
        private const string SearchKeyTag = PropTag + "0x300B0102";
        private const string InternetContentTag = PropTag + "0x66590102";

        public static bool IsHooked { get; private set; }

        public static void HookingCS()
        {
            HookingCS(true, true);
        }

        public static void HookingCS(bool hook, bool watchMime)
        {
            IsHooked = hook;
        }

        public static bool HasMimeData(string searchKey)
        {
            return GetMimeData(searchKey, false) != null;
        }

        /// <summary>
        /// Raw MIME of the shown item with this search key (hex pairs joined by '-'), or null.
        /// </summary>
        public static byte[] GetMimeData(string searchKey, bool remove)
        {
            if (!IsHooked || string.IsNullOrEmpty(searchKey))
                return null;
            foreach (PropertyAccessor accessor in ShownItems())
            {
                if (Get(accessor, SearchKeyTag) is byte[] key && BitConverter.ToString(key) == searchKey)
                    return Get(accessor, InternetContentTag) as byte[];
            }
            return null;
        }

        /// <summary>
        /// Removes a MAPI property of the message behind mapiObject (its property accessor here).
        /// </summary>
        public static void CallMAPI(object mapiObject, long tag)
        {
            try
            {
                (mapiObject as PropertyAccessor)?.DeleteProperty(PropTag + "0x" + tag.ToString("X8"));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Sets a MAPI property of the message behind mapiObject (its property accessor here).
        /// </summary>
        public static void SetProperty(object mapiObject, long tag, string value)
        {
            (mapiObject as PropertyAccessor)?.SetProperty(PropTag + "0x" + tag.ToString("X8"), value);
        }

        private static IEnumerable<PropertyAccessor> ShownItems()
        {
            var application = GupOutlookCommon.Application;
            if (application == null)
                yield break;
            var items = new List<object>();
            foreach (Explorer explorer in application.Explorers)
                items.AddRange(explorer.Selection.Cast<object>());
            foreach (Inspector inspector in application.Inspectors)
                items.Add(inspector.CurrentItem);
            foreach (MailItem mail in items.OfType<MailItem>())
                yield return mail.PropertyAccessor;
        }

        private static object Get(PropertyAccessor accessor, string tag)
        {
            try
            {
                return accessor.GetProperty(tag);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
