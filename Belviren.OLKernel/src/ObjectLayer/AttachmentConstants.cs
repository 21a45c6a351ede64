namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>Names of the attachment's Outlook properties and MAPI (DASL) properties the layer reads.</summary>
    public static class AttachmentConstants
    {
        public const string OLProp_DisplayName = "DisplayName";
        public const string OLProp_FileName = "FileName";
        public const string OLProp_Index = "Index";
        public const string OLProp_PathName = "PathName";
        public const string OLProp_Size = "Size";
        public const string OLProp_Type = "Type";

        private const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/";
        public const string MAPI_ATTACH_DATA_BIN = ProptagPrefix + "0x37010102";
        public const string MAPI_ATTACH_PATHNAME = ProptagPrefix + "0x3708001F";
        public const string MAPI_ATTACH_RENDERING = ProptagPrefix + "0x37090102";
        public const string MAPI_ATTACH_LONG_PATHNAME = ProptagPrefix + "0x370D001F";
        public const string MAPI_ATTACH_MIME_TAG = ProptagPrefix + "0x370E001F";
        public const string MAPI_PR_ATTACH_CONTENT_ID_A = ProptagPrefix + "0x3712001E";
        public const string MAPI_PR_ATTACH_CONTENT_ID_W = ProptagPrefix + "0x3712001F";
        /// <summary>The Content-ID header of the attachment (PS_INTERNET_HEADERS).</summary>
        public const string MAPI_ContentId = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-id";
        public const string MAPI_ContentLocation = ProptagPrefix + "0x3713001F";
        public const string MAPI_ATTACH_FLAGS = ProptagPrefix + "0x37140003";
        public const string MAPI_ATTACH_DISPOSITION = ProptagPrefix + "0x3716001F";
        public const string MAPI_Content_Id = "urn:schemas:mailheader:content-id";

        /// <summary>Start of the content id of attachments kept out of view.</summary>
        public const string StrHidden = "hidden";
        /// <summary>Start of an attachment's id built from its attachment number.</summary>
        public const string TagPrefix = "ATTACHNUM:";
    }
}
