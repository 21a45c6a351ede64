/*
 * Represents one user ID with its trust, a validity derived from that trust, and the signatures
 * made on it. DecodeUserID builds instances from either escaped GnuPG listing text or URL-encoded
 * key server data. On first access to ResolvedSignatures or UnresolvedSignatures, the signatures
 * are split into those whose signer has a valid verification key in the local key list and those
 * without one, and the split is cached.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using Belviren.GPGWrapper;

namespace Belviren.GPG;

public class UserID : ISignable, IPureUserID
{
    private string _value;
    /// <summary>
    /// Once set, the split is not redone, so signatures added through AddSignature after the first
    /// access do not appear in either list.
    /// </summary>
    private bool _filledResolvedSignatures = false;    
    private KeyTrustLevel _trust;
    private KeyValidity _validity;
    private List<Signature> _unresolvedSignatures = new List<Signature>();
    private List<Signature> _resolvedSignatures = new List<Signature>();
    private List<Signature> _signatures;

    public UserID(string uid, KeyTrustLevel trust)
    {
        Signatures = new List<Signature>();
        Value = uid;
        Trust = trust;

        // Disabled, expired and revoked trust make the user ID invalid, full or ultimate trust
        // makes it valid, and any other trust leaves validity unknown.
        switch (trust)
        {
            case KeyTrustLevel.Disabled:
            case KeyTrustLevel.Expired:
            case KeyTrustLevel.Revoked:
                Validity = KeyValidity.Invalid;
                break;
            case KeyTrustLevel.FullTrust:
            case KeyTrustLevel.Ultimate:
                Validity = KeyValidity.Valid;
                break;
            default:
                Validity = KeyValidity.Unknown;
                break;
        }
    }

    public virtual string Value
    {
        get => _value;
        protected set => _value = value;
    }

    public virtual KeyTrustLevel Trust
    {
        get => _trust;
        protected set => _trust = value;
    }

    public KeyValidity Validity
    {
        get => _validity;
        protected set => _validity = value;
    }

    /// <summary>
    /// Key server data is URL-decoded; other sources go through ParseHexStr2Byte to decode their
    /// \xNN escapes.
    /// </summary>
    public static UserID DecodeUserID(string uid, KeyTrustLevel trust, bool isKeyServerDataSource)
    {
        if (!isKeyServerDataSource)
        {
            return new UserID(ParseHexStr2Byte(uid), trust);
        }
        
        return new UserID(HttpUtility.UrlDecode(uid), trust);
    }

    
    public string MailAddress => IPureUserIdExtensions.MailAddress(this);

    public List<Signature> UnresolvedSignatures
    {
        get
        {
            EvaluateResolvedSignatures();
            // Returns a copy, so callers cannot change the cached list.
            return new List<Signature>(_unresolvedSignatures);
        }
    }

    public List<Signature> ResolvedSignatures
    {
        get
        {
            EvaluateResolvedSignatures();
            return new List<Signature>(_resolvedSignatures);
        }
    }

    private void EvaluateResolvedSignatures()
    {
        if (_filledResolvedSignatures)
        {
            return;
        }

        foreach (var signature in Signatures)
        {
            if (GnuPGKeyList
                    .Instance()
                    .PublicKeys(signature.LongKeyID, GnuPGKeyCacheObject.EKeyUsage.ValidPublicKeysForVerification, false)
                    .Count > 0)
            {
                _resolvedSignatures.Add(signature);
            }
            else
            {
                _unresolvedSignatures.Add(signature);
            }
        }

        _filledResolvedSignatures = true;
    }

    public List<Signature> Signatures
    {
        get => _signatures;
        protected set => _signatures = value;
    }

    public void AddSignature(Signature toAdd)
    {
        Signatures.Add(toAdd);
    }

    /// <summary>
    /// Each valid \xNN escape becomes one raw byte and every other character is UTF-8 encoded; the
    /// bytes are then decoded together, so escaped multibyte sequences join up. Example: "\xc3\xa9"
    /// gives bytes C3 A9, which decode to "é".
    /// </summary>
    private static string ParseHexStr2Byte(string uid)
    {
        var bytes = new List<byte>(uid.Length);
        for (int i = 0; i < uid.Length; i++)
        {
            // The length check keeps i+3 in range, and invalid hex such as "\xZZ" is copied
            // through literally.
            if (uid.Length - i >= 4 && uid[i] == '\\' && uid[i + 1] == 'x' &&
                byte.TryParse(uid.Substring(i + 2, 2), NumberStyles.AllowHexSpecifier,
                    CultureInfo.InvariantCulture, out byte value))
            {
                bytes.Add(value);
                // Together with the loop's i++, this skips all four characters of the escape.
                i += 3;
            }
            else
            {
                bytes.AddRange(Encoding.UTF8.GetBytes(new[] { uid[i] }));
            }
        }

        return Encoding.UTF8.GetString(bytes.ToArray());
    }
}
