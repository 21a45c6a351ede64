/*
 * The host's folders as the ribbon's "decrypt folder" command asks about them: whether an explorer
 * is running a full decryption of its folder, and whether the current folder is marked for
 * decryption. Nothing in the add-in starts a full folder decryption or marks a folder, so neither
 * holds; the command then offers the folder export.
 */
using Explorer = Microsoft.Office.Interop.Outlook.Explorer;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;

namespace Belviren.OutlookCommon
{
    public static class OutlookLifeTime
    {
        public static bool HasAnyFullyRunningExplorerDecryptionFolder => false;
    }

    public class OutlookFolder
    {
        private OutlookFolder(MAPIFolder folder)
        {
            Folder = folder;
        }

        public MAPIFolder Folder { get; }

        public bool AllowDecryption => false;

        /// <summary>
        /// The folder shown in the explorer (the active one when none is given).
        /// </summary>
        public static OutlookFolder GetCurrentFolder(Explorer explorer, bool refresh, bool useActiveExplorer)
        {
            if (explorer == null && useActiveExplorer)
            {
                explorer = GupOutlookCommon.Application?.ActiveExplorer();
            }
            return new OutlookFolder(explorer?.CurrentFolder);
        }
    }
}
