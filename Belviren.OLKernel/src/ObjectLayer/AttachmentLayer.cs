/*
 * Wraps an Outlook attachment COM object in a layer that exposes its properties, raw bytes, text
 * encoding and OpenPGP markers. The layer keys itself to the attachment by the id from
 * GetUniqueId. When a valid parent layer exists, OlItem finds the live attachment again by
 * scanning the parent item's Attachments collection for that id, instead of using the reference
 * given to the constructor. Deleting, saving and the temporary-path lookup run through
 * OlTools.ExecSynchronized with the COM object wrapped in GupComAutoRelease. Data reads the
 * temporary file first, then the MAPI binary property, then a fresh save to disk, and the PGP
 * checks and Encoding build on Data and that temporary path.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;

using Microsoft.Office.Interop.Outlook;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;
using Belviren.OLKernel.ItemProcessor;
using System.ComponentModel;

namespace Belviren.OLKernel.ObjectLayer
{
    [LayerInterface(typeof (IAttachmentLayer))]
    public class AttachmentLayer : OlAbstractLayer, IAttachmentLayer
    {
        /// <summary>
        /// Only stored and returned through InternalMarkForDeletion; nothing in this class acts on
        /// it.
        /// </summary>
        private bool     _internalMarkForDeletion;
        /// <summary>
        /// Set once in the constructor and then used by OlItem to find the matching attachment in
        /// the parent item.
        /// </summary>
        private string   _attachId;
        /// <summary>
        /// Null means not yet worked out; IsInlineAttachment fills it on first read, and its setter
        /// can override the result.
        /// </summary>
        private bool? _isInlineAttachment;

        // Dictionary with MAPI-Props for experimental purposes: dictKeys contains all ExtendedProps which will be looked up on demand!
        // If not trial-and-error then use the AttachmentMapi class with some more known properties
        private readonly Dictionary<string, object> dictMapis = new Dictionary<string, object>
                                                                {
                                                                  { AttachmentConstants.MAPI_ContentLocation, null },      //= { Tag = 3683, Message = "Location from where an object was retrieved (a link)" }
                                                                  { AttachmentConstants.MAPI_ATTACH_DISPOSITION, null },    //= { Tag = 8215, Message = "Item type description 'MHTML-Datei'" }
                                                                  { AttachmentConstants.MAPI_ATTACH_RENDERING, null },      //= { Tag = 14081, Message = "Linkicon" }
                                                                  { AttachmentConstants.MAPI_ATTACH_LONG_PATHNAME, null },  //= { Tag = 14353, Message = "Linkinformation for the RTF file Word prints the order number + the address" }
                                                                  { AttachmentConstants.MAPI_ContentId, null },            //= { Tag = 55358, Message = "ContentId" } = HTML-IMG-SRC-Property!
                                                                  { AttachmentConstants.MAPI_Content_Id, null },            //= { Tag = 1214, Message = "Content-Id property" } = HTML-IMG-SRC-Property!
                                                                  { AttachmentConstants.MAPI_ATTACH_PATHNAME, null },      //= { Tag = 14358, Message = "Unknown. Possibly the election path of the attachment without FILENAME-Tag." }
                                                                  { AttachmentConstants.MAPI_PR_ATTACH_CONTENT_ID_A, null },//= { Tag = 1214, Message = "ContentId" } = HTML-IMG-SRC-Property!
                                                                  { AttachmentConstants.MAPI_PR_ATTACH_CONTENT_ID_W, null },//= { Tag = 1214, Message = "ContentId" } = HTML-IMG-SRC-Property!
                                                                  { AttachmentConstants.MAPI_ATTACH_MIME_TAG, null }
                                                                };

        /// <summary>
        /// Cache for GetTemporaryFilePath; it stays empty, and the lookup is retried, until a
        /// non-empty path has been returned once.
        /// </summary>
        private string _temporaryFilePath = string.Empty;

        public AttachmentLayer(Attachment attachment)
            : base(attachment)
        {
            // The id must be set before OlItem is used, because OlItem returns only the
            // constructor's reference while AttachmentId is empty.
            AttachmentId = GetUniqueId(attachment);
            Environment.LogLayer.LogDetail($@"The layer for the attachment '{AttachmentId}' is about to be created.");
        }

        protected override object OlItem
        {
            get
            {
                // With no usable parent there is no collection to search, so the reference passed
                // to the constructor is used.
                if (ParentLayer == null || !ParentLayer.IsValidObj) { return base.OlItem; }

                if (string.IsNullOrEmpty(AttachmentId)) { return base.OlItem; }
                return OlTools.ExecSynchronized(GetAttachmentFromParent);
            }
        }

        private object GetAttachmentFromParent()
        {
            using (var attachments = new OlReferenceHelper<Attachments>(ParentLayer.Item, false, false))
            {
                // Outlook collections are 1-based, so the loop runs from 1 up to and including
                // Count.
                for (var i = 1; i <= attachments.OlObj.Count; i++)
                {
                    using (var attachment = new OlReferenceTraceHelper<Attachment>(attachments.OlObj[i]))
                    {
                        // Each candidate's id is computed the same way as in the constructor,
                        // either as the record key or as TagPrefix plus the attach number, so
                        // equal ids identify the same attachment.
                        if (AttachmentId == GetUniqueId(attachment.ComObj as Attachment))
                        {
                            // The match is returned through ReferenceNoRelease rather than ComObj;
                            // every other entry's helper is disposed at the end of its iteration.
                            return attachment.ReferenceNoRelease;
                        }
                    }
                }
            }
            // No entry matched, for example after the attachment was removed from the parent, so
            // the constructor's reference is returned.
            return base.OlItem;
        }

        public IMailItemLayer CorrespondingMailItem
        {
            get
            {
                // Walks up the ParentLayer chain starting at this layer and returns the first
                // IMailItemLayer it meets, which is the nearest enclosing mail; it returns null
                // when the chain ends without one.
                var next = this as OlAbstractLayer;
                do
                {
                    if (next is IMailItemLayer) { return (IMailItemLayer)next; }
                    next = next.ParentLayer;
                } while (next != null);
                return null;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override bool IsWriteProtected
        {
            // Write protection belongs to the parent: without a parent the property reads false
            // and writes are ignored.
            get => ParentLayer != null && ParentLayer.IsWriteProtected;
            set
            {
                if (ParentLayer != null) { ParentLayer.IsWriteProtected = value; }
            }
        }

        /// <summary>
        /// The Attachment-Icon doesn't shown in Outlook if this returns true. Something like inline attachments.
        /// Supported by OL2003/SP3, OL2007, OL2010, OL2013!
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/office/aa171361(v=office.11).aspx"/>
        public bool IsHidden => (ContentId ?? string.Empty).StartsWith(AttachmentConstants.StrHidden);

        /// <summary>The attachment holds OpenPGP data: ASCII armour, or a .pgp/.gpg file.</summary>
        public bool IsAttachmentPGP =>
            GupString.FindStringInArray(Data, 0, "-----BEGIN PGP ") >= 0
            || FileName.EndsWith(".pgp", StringComparison.OrdinalIgnoreCase) || FileName.EndsWith(".gpg", StringComparison.OrdinalIgnoreCase);

        /// <summary>The encrypted part of a PGP/MIME message as Outlook names it.</summary>
        public bool IsAttachmentMsPGP =>
            IsAttachmentPGP && (string.Equals(FileName, "encrypted.asc", StringComparison.OrdinalIgnoreCase) || string.Equals(FileName, "msg.asc", StringComparison.OrdinalIgnoreCase));

        /// <summary>Holds an OpenPGP encrypted message (also inside a PGP/MIME message).</summary>
        public bool IsEncryptedAttachment => GupString.FindStringInArray(Data, 0, "-----BEGIN PGP MESSAGE-----") >= 0;

        /// <summary>
        /// A plain flag for callers; this class never reads it.
        /// </summary>
        public bool IsMarkedInlineDecryptNeeded { get; set; }

        /// <summary>The file name of a PGP/MIME signature part, otherwise empty.</summary>
        public string GetPgpMimeFilenameSign()
        {
            // Passing null as the default means a missing property yields null, and the cast with
            // ?? turns that, or any non-string value, into an empty string.
            string mimeTag = GetMapiProperty(AttachmentConstants.MAPI_ATTACH_MIME_TAG, null) as string ?? string.Empty;
            // Either test is enough: the MIME tag "application/pgp-signature" or the file name
            // "signature.asc", both compared without regard to case.
            bool signature = mimeTag.Equals("application/pgp-signature", StringComparison.OrdinalIgnoreCase)
                || string.Equals(FileName, "signature.asc", StringComparison.OrdinalIgnoreCase);
            return signature ? FileName : string.Empty;
        }

        public void LookupMapis()
        {
            // The keys are copied first so that the loop can assign into the dictionary without
            // enumerating it at the same time. ToString lists these values, so before this runs
            // they are all null and left out.
            foreach (var key in new List<string>(dictMapis.Keys)) { dictMapis[key] = GetMapiProperty(key); }
        }

        // Use AttachmentMapi-Class for more known PropertyAccessor

        #region OlAttachmentTypeProps

        public string DisplayName { get => GetProp<string>(AttachmentConstants.OLProp_DisplayName); set => SetProp(AttachmentConstants.OLProp_DisplayName, value); }

        /// <summary>
        /// Any exception from the property is swallowed and turns into an empty string, so the PGP
        /// checks that call EndsWith on FileName do not fail for attachments without a real file.
        /// </summary>
        public string FileName
        {
            get
            {
                //FileName can throw an exception if fileName not exists. (e.g. MailShaker-Email are embedded images and no real files
                try { return GetProp<string>(AttachmentConstants.OLProp_FileName); }
                catch { }
                return string.Empty;
            }
        }

        public int Index => GetProp<int>(AttachmentConstants.OLProp_Index);

        public string PathName => GetProp<string>(AttachmentConstants.OLProp_PathName);

        public int Size => GetProp<int>(AttachmentConstants.OLProp_Size);

        /// <summary>
        /// Both reading and writing go through the MAPI ContentId property; IsHidden and
        /// IsInlineAttachment are derived from it.
        /// </summary>
        public string ContentId
        {
            get => GetMapiProperty(AttachmentConstants.MAPI_ContentId) as string;
            set => SetMapiProperty(AttachmentConstants.MAPI_ContentId, value);
        }

        public bool InternalMarkForDeletion { get => _internalMarkForDeletion; set => _internalMarkForDeletion = value; }

        // Return the used attachment-flags from the internal mapi: possible values are 7 und 2399
        // 2399 turns the attachment into a non-visible attachment
        // Found x2399 with Inline-Attachments attached HTML-Mails with MailShaker (Inline-Images)
        // 7 = PR_ATTACHMENT_HIDDEN + PR_ATTACHMENT_LINKFLAG + PR_ATTACHMENT_FLAGS use as OL-Attachment
        // 2399 = Unknown -> maybe Outlook flag
        public OlTools.MapiAttachmentFlags AttachmentFlags => (OlTools.MapiAttachmentFlags)GetMapiProperty(AttachmentConstants.MAPI_ATTACH_FLAGS);

        /// <summary>
        /// Read through GetProp like the other Outlook properties in this region.
        /// </summary>
        public OlAttachmentType Type => GetProp<OlAttachmentType>(AttachmentConstants.OLProp_Type);

        #endregion OlAttachmentTypeProps

        /// <summary>
        /// Uses the record key when it is available. Only an ArgumentNullException is caught; it is
        /// logged and the id falls back to TagPrefix plus the attach number, while any other
        /// exception reaches the caller.
        /// </summary>
        public static string GetUniqueId(Attachment attachment)
        {
            //Supported by OL2003/SP3, OL2007 and OL2010
            try
            {
                return OlTools.GetRecordKey(attachment);
            }
            catch (ArgumentNullException exception)
            {
                Environment.Library.Log.LogException(exception);
            }
            return AttachmentConstants.TagPrefix + OlTools.GetAttachNum(attachment);
        }

        /// <summary>
        /// Only this class and its subclasses can change the id after construction.
        /// </summary>
        public string AttachmentId { get => _attachId; protected set => _attachId = value; }

        /// <summary>
        /// Tries three sources in turn: an existing temporary file, the MAPI binary data property,
        /// and finally a save to a new temporary file that is read back.
        /// </summary>
        public byte[] Data
        {
            get
            {
                var localTempPath = string.Empty;

                // Errors while looking up the temporary path are ignored here so that Data can
                // still fall back to the other sources.
                try
                {
                    localTempPath = GetTemporaryFilePath();
                }
                catch {}

                if (!string.IsNullOrEmpty(localTempPath) && File.Exists(localTempPath))
                {
                    var data = File.ReadAllBytes(localTempPath);
                    Environment.Library.Log.LogDetail($@"Found temporary file for attachment '{
                        AttachmentId}'. Length: {data.Length}/{Size}");
                    return data;
                }
                var mapiData = (byte[])GetMapiProperty(AttachmentConstants.MAPI_ATTACH_DATA_BIN);
                // An empty MAPI array is accepted only when Size is also 0. For example, with Size
                // 1200 and an empty array the code moves on to saving a file.
                if (mapiData != null && (mapiData.Length != 0 || Size == 0))
                {
                    Environment.Library.Log.LogDetail($@"Found mapi data for attachment '{
                        AttachmentId}'. Length: {mapiData.Length}/{Size}");
                    return mapiData;
                }
                // The temporary file is wrapped in a using block so it is handled by
                // TempFileHelper's disposal once its bytes have been read.
                using (var tmpFile = new TempFileHelper())
                {
                    SaveAsFile(tmpFile.Filename);
                    var tmpData = File.ReadAllBytes(tmpFile.Filename);
                    Environment.Library.Log.LogDetail($@"Found temp file for attachment '{
                        AttachmentId}'. Length: {tmpData.Length}/{Size}");
                    return tmpData;
                }
            }
        }

        /// <summary>
        /// A pattern found in the temporary file takes priority; otherwise the code page of the
        /// enclosing mail item is used, and without one it falls back to
        /// Encoding.UTF8.WindowsCodePage.
        /// </summary>
        public Encoding Encoding => GetAttachmentDetectedEncoding() ?? GetCorrespondingMailItemEncoding();

        private Encoding GetAttachmentDetectedEncoding()
        {
            // Unlike Data, this does not catch errors from the path lookup. An empty path fails
            // File.Exists, so the method then returns null.
            var tempPath = GetTemporaryFilePath();
            if (!File.Exists(tempPath)) return null;

            var content = File.ReadAllText(tempPath);
            Encoding encoding = null;
            // The first matching regex wins, so the order of RegexConstants.Encodings decides
            // between patterns that match the same content.
            foreach (var keyValuePair in RegexConstants.Encodings)
            {
                if (keyValuePair.Key.Match(content).Success)
                {
                    encoding = keyValuePair.Value;
                    break;
                }
            }

            return encoding;
        }

        /// <summary>
        /// The null-conditional operator covers a layer with no mail item in its parent chain.
        /// </summary>
        private Encoding GetCorrespondingMailItemEncoding() => Encoding.GetEncoding(CorrespondingMailItem?.InternetCodepage 
                                                                          ?? Encoding.UTF8.WindowsCodePage);

        public void Delete()
        {
            // Errors during deletion are logged in DeleteInternal and never reach the caller.
            OlTools.ExecSynchronized(DeleteInternal);
        }

        public string TemporaryFilePath => _temporaryFilePath;

        private void SetTemporaryFilePath(string path)
        {
            _temporaryFilePath = path;
        }

        /// <summary>
        /// Asks Outlook only while the cache is empty. A non-empty answer is kept for later calls,
        /// and an empty one leads to another query next time.
        /// </summary>
        public string GetTemporaryFilePath()
        {
            if (string.IsNullOrEmpty(TemporaryFilePath))
            {
                SetTemporaryFilePath(OlTools.ExecSynchronized<string>(() =>
                {
                    // An invalid COM object yields an empty string instead of a call to Outlook.
                    using (var guardedResource = new GupComAutoRelease(OlItem))
                    {
                        return guardedResource.ValidComObj ? guardedResource.Item.GetTemporaryFilePath() : string.Empty;
                    }
                }));
            }
            return TemporaryFilePath;
        }

        /// <summary>
        /// Nothing is written when the wrapped COM object is not valid, and this method catches no
        /// exceptions.
        /// </summary>
        public void SaveAsFile(string Path)
        {
            OlTools.ExecSynchronized(() =>
            {
                using (var guardedItem = new GupComAutoRelease(OlItem))
                {
                    if (guardedItem.ValidComObj) guardedItem.Item.SaveAsFile(Path);
                }
            });
        }

        public bool IsInlineAttachment
        {
            get
            {
                // The value is computed once from ContentId, so a later change to ContentId does
                // not change it unless the setter is used.
                if (_isInlineAttachment == null)
                {
                    _isInlineAttachment = !string.IsNullOrEmpty(ContentId);
                }

                return _isInlineAttachment.Value;
            }
            set => _isInlineAttachment = value;
        }

        /// <summary>
        ///     Using Property.List to generate the info-string. Currently there aren't other properties relevant for debugging
        /// </summary>
        public override string ToString()
        {
            // The Type, Size and Index properties come first, then DisplayName, FileName and
            // PathName with the extra true argument, then any item-processor info and the MAPI
            // values.
            var info = "Attachment Info: ";
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_Type);
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_Size);
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_Index);
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_DisplayName, true);
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_FileName, true);
            AddInfoPropertyHelper(ref info, this, AttachmentConstants.OLProp_PathName, true);
            IItemInfoProcessor itemProcessor = this.GetItemProcessor<IItemInfoProcessor>(false);
            if (itemProcessor != null) info += ", " + itemProcessor.Info;
            var lstMapis = new List<string>();
            foreach (var key in dictMapis.Keys)
            {
                // Null values become empty strings and are skipped, so only properties filled by
                // LookupMapis appear.
                var value = (dictMapis[key] ?? string.Empty).ToString();
                if (!string.IsNullOrEmpty(value)) { lstMapis.Add($"{key}: {value}"); }
            }

            return string.Format(@"{0}; Mapis found: {1}", info, string.Join(", ", lstMapis));
        }

        #region Attachment-COM-calls

        //See: http://msdn.microsoft.com/en-us/library/office/aa210946(v=office.10).aspx
        //See: http://msdn.microsoft.com/en-us/library/ms526242.aspx
        //Use Attachment.PropertyAccessor instead of MailItem.PropertyAccessor
        //These tags are currently unknown: 55358 and 1214 will be ContentId-IDs (OL-IMG-ContentId) ... One of them is used as HTML-Img header-property
        //     Namespace: urn:schemas:mailheader://
        //     Namespace: urn:schemas:httpmail:
        //     Namespace: http://schemas.microsoft.com/mapi/attrib/0x%04X%04X/
        //     Namespace: http://schemas.microsoft.com/mapi/id/{00020386-0000-0000-C000-000000000046}/0x%08X
        //
        //Using DASL-Namespaces
        //http://schemas.microsoft.com/mapi/proptag/0x%04X%04X
        private void DeleteInternal()
        {
            // Every exception is caught and logged, so a failed delete leaves the attachment in
            // place without telling the caller.
            try
            {
                using (var guardedResource = new GupComAutoRelease(OlItem))
                {
                    if (guardedResource.ValidComObj) guardedResource.Item.Delete();
                }
            }
            catch (Exception exception)
            {
                GupLogger.LogException(exception);
            }
        }

        #endregion
    }
}
