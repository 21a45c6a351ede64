namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// Enumeration of all possible problems as collected in the recipient resolver
    /// in order to calculate WHICH crypto operation to perform.
    /// </summary>
    public enum ESendOptionsProblem
    {
        NoProblem,                                      ///< all went well!
        UnknownProblem = 10,                            ///< could not find that

        ProblemWithDecision = 10,                       ///< SendOptions can be okay, but recipient has to decide
        ProblemToBeCanceled = 20,                       ///< SendOptions can not be applied, sending has to be cancelled
        InvalidSendFormatNoAttachmentsForAttachmentsOnly = 11,
        InvalidCryptoOperationKeyProblemNoMdc=12,
        InvalidSendFormatFormatUnknown=20,
        InvalidSendFormatConflict=21,                   ///< inconsistencies between send format settings
        InvalidKeyStatus=22,                            ///< some keys are revoked, expired or simply found invalid
        InvalidCryptoOperationSignAllEncrypAttachmentsOnly=23,
        InvalidCryptoOperationMissingSignerkey=24,
        InvalidCryptoOperationMissingOwnPublickey=25,
        InvalidCryptoOperationKeyProblemTrust=26,
        InvalidCryptoOperationKeyProblemMd5=27,
        InvalidCryptoOperationSmimeConflicted=28
    }
}
