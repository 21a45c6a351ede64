using Belviren.OutlookCommon;

namespace Belviren.OLKernel.StringConstants
{
    /// <summary>
    /// Message classes the reading logic turns back into a normal note.
    /// </summary>
    internal static class StaticMsgClassDefinitions
    {
        public const string IPmMsgClassKey = GupOutlookCommon.cMessageClass_Default;
        public const string PGPMimeMsgClassKey = "IPM.Note.Belviren-Reply";
        public const string PGPMimeMultipartSignedMsgClass = "IPM.Note.Belviren-Forward";
        public const string TnefSignedMsgClassKey = "SMIME";
    }
}
