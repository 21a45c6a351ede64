/*
 * Wraps a MimeKit entity together with caller-set data: depth, signature flag, content id and file
 * name. Content gives the decoded payload through DecodeTo, and EncodedPart gives the entity as
 * written, headers included; both build a new byte array on each read. The entity is write-only
 * and must be set before either is read.
 */
using MimeKit;
using System.IO;


namespace Belviren.Tools
{
    public class MimeEntityWrapperModel
    {
        private MimeEntity _MimeEntity;
        private int _Depth;
        private bool _IsSignature;
        private string _ContentId;
        private string _FileName;

        public MimeEntityWrapperModel()
        {

        }

        #region ******** Properties********
        private MimeEntity mimeEntity()
        {
            return _MimeEntity;
        }
        public MimeEntity MimeEntity
        {
            set
            {
                _MimeEntity = value;
            }
        }

        public byte[] Content
        {
            get
            {
                return getContent();
            }
        }

        public byte[] EncodedPart
        {
            get
            {
                return getEncodedPart();
            }
        }

        public int Depth
        {
            get
            {
                return _Depth;
            }

            set
            {
                _Depth = value;
            }
        }

        public bool IsSignature
        {
            get
            {
                return _IsSignature;
            }

            set
            {
                _IsSignature = value;
            }
        }

        public string ContentId
        {
            get
            {
                return _ContentId;
            }

            set
            {
                _ContentId = value;
            }
        }

        public string FileName
        {
            get
            {
                return _FileName;
            }

            set
            {
                _FileName = value;
            }
        }
        #endregion ******** Properties********

        /// <summary>
        /// A MimePart yields its content with the transfer encoding removed (base64 back to bytes),
        /// a MessagePart its embedded message written out, and any other entity, such as a
        /// multipart, is written whole with its headers. With no entity set, the final branch
        /// throws NullReferenceException.
        /// </summary>
        public void DecodeTo(Stream stream)
        {
            if( mimeEntity() is MimePart )
            {
                ( ( MimePart )mimeEntity() ).Content.DecodeTo( stream );
            }
            else if( mimeEntity() is MessagePart )
            {
                ( ( MessagePart )mimeEntity() ).Message.WriteTo( stream );
            }
            else
            {
                mimeEntity().WriteTo( stream );
            }
        }

        private byte[] getContent()
        {
            using( MemoryStream cStream = new MemoryStream() )
            {
                DecodeTo( cStream );
                return cStream.ToArray();
            }
        }
        /// <summary>
        /// Unlike Content, this keeps the headers and the transfer encoding.
        /// </summary>
        private byte[] getEncodedPart()
        {
            using( MemoryStream memoryStream = new MemoryStream() )
            {
                mimeEntity().WriteTo( memoryStream );
                return memoryStream.ToArray();
            }
        }
    }
}
