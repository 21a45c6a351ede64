/*
 * Describes one attachment and the collection that holds it. IAttachmentLayer exposes name, index,
 * size, type and raw bytes, file operations such as saving or getting a temporary path,
 * PGP-related checks, inline and hidden states, and a CorrespondingMailItem link.
 * IAttachmentsLayer enumerates attachments, removes them singly or by predicate, finds them by
 * display name, logs them to an IBasicLogger and adds a file with optional MAPI properties.
 */
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Text;
using System;

namespace Belviren.OLKernel.ObjectLayer
{
    public interface IAttachmentLayer
    {
        string DisplayName { get; set; }

        string FileName { get; }

        int Index { get; }

        string PathName { get; }

        int Size { get; }

        [ExcludeFromCache]
        byte[] Data { get; }

        OlAttachmentType Type { get; }

        bool InternalMarkForDeletion { get; set; }

        string AttachmentId { get; }

        void Delete ();

        string GetTemporaryFilePath ();

        void SaveAsFile (string Path);

        [ExcludeFromCache]
        T GetItemProcessor<T> (bool create = true) where T : ItemProcessor.IItemProcessor;

        bool IsInlineAttachment { get; set; }

        [ExcludeFromCache]
        Encoding Encoding { get; }

        [ExcludeFromCache]
        IMailItemLayer CorrespondingMailItem { get; }

        [ExcludeFromCache]
        bool IsHidden { get; }

        [ExcludeFromCache]
        bool IsAttachmentPGP { get; }

        [ExcludeFromCache]
        bool IsAttachmentMsPGP { get; }

        [ExcludeFromCache]
        bool IsMarkedInlineDecryptNeeded { get; set; }

        string GetPgpMimeFilenameSign ();
    }

    public interface IAttachmentsLayer : IEnumerable<IAttachmentLayer>
    {
        [LayerInterface(typeof(IAttachmentsLayer), true)]
        IEnumerable<IAttachmentLayer> Attachments { get; }

        void RemoveAttachment (IAttachmentLayer attLayer);

        /// <summary>
        /// The predicate selects which attachments to remove, for example a =&gt; a.IsHidden.
        /// </summary>
        void RemoveAttachments (Predicate<IAttachmentLayer> predicate);

        void LogAttachments (Belviren.Tools.Logging.IBasicLogger logger);

        IEnumerable<IAttachmentLayer> GetAttachments (string displayName);

        /// <summary>
        /// mapiProps defaults to null, so a caller may add a file without passing any extra
        /// properties.
        /// </summary>
        IAttachmentLayer AddAttachment (string attachmentfile, Dictionary<string, object> mapiProps = null);
    }
}
