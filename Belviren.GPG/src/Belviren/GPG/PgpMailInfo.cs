#region #using Directives

using System;
using System.Collections.Generic;

using Belviren.GPG;

#endregion #using Directives

#pragma warning disable CS1591
namespace Belviren.GPG
{
    #region PGP Information Class Container

/// <summary>
/// Summary information and error data about the pgp mail (e.g. Outlook) message
/// - (de)cryption
/// - signature
/// - attachments
/// </summary>
public class PgpMailInfo
{
    #region Properties

    /// <summary>
    /// Backing field of <see cref="MoreInfo"/>.
    /// </summary>
    private string moreInfo;

    /// <summary>
    /// True if we can use GnuPG in general.
    /// </summary>
    public bool UsingGnuPGAllowed { get; set; }

    /// <summary>
    /// Gets or sets the type of the pgp mail.
    /// </summary>
    /// <value>
    /// The type of the mail.
    /// </value>
    public GnuPG.PgpMailType MailType { get; set; }

    /// <summary>
    /// Gets Type as Bool - Inline
    /// </summary>
    public bool IsPGPInlineType => MailType == GnuPG.PgpMailType.Inline;

    /// <summary>
    /// Gets Type as Bool - Partitioned
    /// </summary>
    public bool IsPGPPartionedType => MailType == GnuPG.PgpMailType.Partitioned;

    /// <summary>
    /// Gets Type as Bool - Mime
    /// </summary>
    public bool IsPGPMimeType => MailType == GnuPG.PgpMailType.MIME;

    /// <summary>
    /// Gets Type as Bool - attachementsOnly
    /// </summary>
    public bool IsAttachmentsOnlyType => MailType == GnuPG.PgpMailType.AttachmentsOnly;

    /// <summary>
    /// Gets Type as Bool - Inline Or Partioned.
    /// </summary>
    public bool IsPGPInlineOrPartioned => IsPGPInlineType || IsPGPPartionedType;

    /// <summary>
    /// Gets if the type is mime and the pgp message is only signed.
    /// </summary>
    public bool IsPGPMimeSignedOnly
    {
        get
        {
            if (IsPGPMimeType)
            {
                return EncSigInfo.IsSigned && !EncSigInfo.IsEncrypted;
            }
            return false;
        }
    }

    /// <summary>
    /// Gets if the type is mime and the pgp message is encrypted.
    /// </summary>
    public bool IsPGPMimeEncrypted
    {
        get
        {
            if (IsPGPMimeType)
            {
                return EncSigInfo.IsEncrypted;
            }
            return false;
        }
    }

    // Class Members ------------------------------------------------

    /// <summary>
    /// Encryption / Signature Info Properties
    /// </summary>
    public GnuPG.PgpEncryptionSignatureInfo EncSigInfo { get; set; }

    /// <summary>
    /// Attachments containing file data.
    /// </summary>
    public List<PGPFile> Attachments { get; set; }

    // Members that hold (En/De)cryption and Signature Information:
    // -------------------------------------------------------------

    /// <summary>
    /// Summary result of signature checking operation.
    /// </summary>
    public GnuPG.SignInfo SignatureInfoResult { get; set; }

    /// <summary>
    /// Summary result of decrypting operation.
    /// </summary>
    public GnuPG.EncryptionInfo EncryptionInfoResult { get; set; }

    /// <summary>
    /// Get more information about the UID (the mail partner(s). The mail address, or more precisely the
    /// UID in general).
    /// </summary>
    public string MoreInfo
    {
        get { return moreInfo; }
        set { moreInfo = value ?? string.Empty; }
    }

    #endregion Properties
    #region Methods

    /// <summary>
    /// Default Constructor.
    /// </summary>
    public PgpMailInfo()
    {
        this.SignatureInfoResult = GnuPG.SignInfo.NotProccessed;
        this.EncryptionInfoResult = GnuPG.EncryptionInfo.NotProcessed;
    }

    #endregion Methods
}

#endregion PGP Information Class Container
}
