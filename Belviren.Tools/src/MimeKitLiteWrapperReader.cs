using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Belviren.Tools
{
    public class MimeKitLiteWrapperReader
    {
        #region Private Fields

        private readonly MimeMessage mimeMessage;
        private readonly Regex givDataHeaderRegex = new Regex(@"^apsp");
        private readonly Regex encriptedDataRegex = new Regex(@"MIMEx?/[sx][\w]*-mime");
        private readonly Regex fromRegex = new Regex(@"^from");
        private readonly Regex toRegex = new Regex(@"^to");
        private readonly Regex ccRegex = new Regex(@"^cc");
        private readonly Regex messageIdRegex = new Regex(@"^message-id");
        private readonly Regex subjectRegex = new Regex(@"^subject");
        private bool testedForEncryptedMetaData;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Loads an mime attached file from disk and parses it with the help of the MimeKit.MimeMessage.Load method
        /// </summary>
        /// <param name="pathToMimeAttachment"></param>
        public MimeKitLiteWrapperReader(string pathToMimeAttachment)
        {
            this.mimeMessage = MimeMessage.Load(pathToMimeAttachment);
            this.Initialize();
        }

        /// <summary>
        /// Creates an instance with an initial mime message
        /// </summary>
        /// <param name="mimeMessage"></param>
        public MimeKitLiteWrapperReader(MimeMessage mimeMessage)
        {
            this.mimeMessage = mimeMessage;
            this.Initialize();
        }

        /// <summary>
        /// Loads an mime attached file from a byte[] and parses it with the help of the MimeKit.MimeMessage.Load method
        /// </summary>
        /// <param name="mimeMessage"></param>
        public MimeKitLiteWrapperReader(byte[] mimeMessage)
        {
            using (var ms = new MemoryStream(mimeMessage))
            {
                this.mimeMessage = MimeMessage.Load(ms);
            }
            this.Initialize();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Outlook encrypts additional data in the mail body and attachements. This property flags if this data has been found or not. Accessing the metadata properties should be avoided if this property is false!
        /// </summary>
        public bool FoundEncryptedMetaData { get; private set; }

        /// <summary>
        /// A wrapper List containing the mime parts which might be mime parts, mime body and mime attachements
        /// </summary>
        public List<MimeEntityWrapperModel> MimeEntities { get; private set; }

        /// <summary>
        /// Gives you a byte[] of the already parsed mime message
        /// </summary>
        public byte[] MimeMessageAsBytes
        {
            get
            {
                byte[] toReturn;
                using (var ms = new MemoryStream())
                {
                    this.mimeMessage.WriteTo(ms);
                    toReturn = ms.ToArray();
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Gives you the plain html body of the mail from the MimeKit mailMessage
        /// </summary>
        public string HtmlBody => this.mimeMessage.HtmlBody;

        /// <summary>
        /// Gives the plain text body from the mail fromt he MimeKit mailMessage
        /// </summary>
        public string TextBody => this.mimeMessage.TextBody;

        /// <summary>
        /// Returns the subject of the mime message. In the mailitem is the contents of the parent mail subject found as encrypted header data, the subject will be replaced at that point after calling testForEncryptedMetaData.
        /// </summary>
        public string Subject { get; private set; }

        /// <summary>
        /// returns a signature
        /// </summary>
        public MimeEntityWrapperModel SignatureThrowsSingleOrDefault => this.MimeEntities.SingleOrDefault(e => e.IsSignature);

        /// <summary>
        /// Gives the message id embedded into the MimeEntity
        /// </summary>
        public string MessageId { get; private set; }

        /// <summary>
        /// Gives the from header field as it has been set in the MimeEntity
        /// </summary>
        public string From { get; private set; }

        /// <summary>
        /// Gives the to header field as it has been set in the MimeEntity
        /// </summary>
        public IEnumerable<string> To { get; private set; }

        /// <summary>
        /// Gives the cc header field as it has been set in the MimeEntity
        /// </summary>
        public IEnumerable<string> Cc { get; private set; }

        /// <summary>
        /// Returns all body parts found in the parent entities list
        /// </summary>
        public IEnumerable<MimeBodyPartWrapperModel> BodyParts => this.MimeEntities.OfType<MimeBodyPartWrapperModel>();

        /// <summary>
        /// Returns all attachements in the parent entities list
        /// </summary>
        public IEnumerable<MimeAttachmentWrapperModel> Attachments => this.MimeEntities.OfType<MimeAttachmentWrapperModel>();

        #endregion Public Properties

        #region Private Methods

        private void BuildMimeEntityCollection()
        {
            this.Reset();
            MimeIterator iter = new MimeIterator(this.mimeMessage);

            while (iter.MoveNext())
            {
                var entity = iter.Current;

                if (entity == null)
                {
                    return;
                }

                this.AddMimeEntityToCollection(entity, iter.Depth);
                this.TestForEncryptedMetaData(entity);
            }
        }

        private void AddMimeEntityToCollection(MimeEntity entity, int depth)
        {
            MimeEntityWrapperModel newEntity;

            if (this.IsAttachment(entity))
            {
                newEntity = new MimeAttachmentWrapperModel();
            }
            else if (this.IsBodyPart(entity))
            {
                newEntity = new MimeBodyPartWrapperModel();
                ((MimeBodyPartWrapperModel)newEntity).IsTextPart = entity is TextPart;
            }
            else
            {
                newEntity = new MimeEntityWrapperModel();
            }

            newEntity.FileName = (entity as MimePart)?.FileName ??
                                 (entity as MessagePart)?.ContentDisposition?.FileName;
            newEntity.MimeEntity = entity;
            newEntity.ContentId = entity.ContentId;
            newEntity.Depth = depth;
            newEntity.IsSignature = this.IsSignature(entity);

            this.MimeEntities.Add(newEntity);
        }

        private void Reset()
        {
            this.FoundEncryptedMetaData = false;
            this.Subject = this.mimeMessage.Subject ?? string.Empty;
            this.To = new HashSet<string>();
            this.Cc = new HashSet<string>();
            this.From = string.Empty;
            this.MessageId = string.Empty;

            this.MimeEntities = new List<MimeEntityWrapperModel>();
        }

        private bool IsSignature(MimeEntity entity)
        {
            if (!(entity is MimePart part))
            {
                return false;
            }

            return part.Headers.Any(this.IsSignatureHeader);
        }

        private bool IsBodyPart(MimeEntity entity)
        {
            return entity is MimePart && !entity.IsAttachment;
        }

        private bool IsAttachment(MimeEntity entity)
        {
            return entity.IsAttachment;
        }

        /// <summary>
        /// Checks if the mime entity contains some mime data with the Outlook metadata, initialize the class with that info if its has been found
        /// </summary>
        /// <param name="entity"></param>
        private void TestForEncryptedMetaData(MimeEntity entity)
        {
            if (this.FoundEncryptedMetaData)
            {
                return;
            }

            if (!entity.Headers.Any(r => this.givDataHeaderRegex.IsMatch(r.Value)))
            {
                return;
            }

            this.Subject = entity.Headers.FirstOrDefault(s => this.subjectRegex.IsMatch(s.Field))?.Value ?? this.mimeMessage.Subject;
            this.MessageId = entity.Headers.FirstOrDefault(this.IsMessageIdHeader)?.Value;
            var fromData = entity.Headers.FirstOrDefault(u => this.fromRegex.IsMatch(u.Field))?.Value;
            var toData = entity.Headers.FirstOrDefault(w => this.toRegex.IsMatch(w.Field))?.Value;
            var ccData = entity.Headers.FirstOrDefault(x => this.ccRegex.IsMatch(x.Field))?.Value;
            this.From = fromData?.Split('<', '>').ElementAtOrDefault(1)?.ToLower() ?? fromData?.Trim().ToLower();
            this.To = SeparateRecipientsFromHeader(toData);
            this.Cc = SeparateRecipientsFromHeader(ccData);

            this.FoundEncryptedMetaData = true;
        }

        private static HashSet<string> SeparateRecipientsFromHeader(string toData)
        {
            if (string.IsNullOrEmpty(toData))
            {
                return new HashSet<string>();
            }

            HashSet<string> strings = new HashSet<string>();
            int startIndex = toData.IndexOf("<", 0, StringComparison.Ordinal);
            int endIndex = toData.IndexOf(">", 0, StringComparison.Ordinal);

            while (startIndex >= 0 && endIndex > startIndex)
            {
                strings.Add(toData.Substring(startIndex + 1, endIndex - startIndex - 1));

                startIndex = toData.IndexOf("<", endIndex, StringComparison.Ordinal);
                endIndex = toData.IndexOf(">", endIndex + 1, StringComparison.Ordinal);
            }

            return strings;
        }

        private bool IsSignatureHeader(Header entityHeader) => this.encriptedDataRegex.IsMatch(entityHeader.Value);

        private bool IsMessageIdHeader(Header entityHeader) => this.messageIdRegex.IsMatch(entityHeader.Field);

        private void Initialize()
        {
            this.BuildMimeEntityCollection();
        }
        #endregion Private Methods
    }
}
