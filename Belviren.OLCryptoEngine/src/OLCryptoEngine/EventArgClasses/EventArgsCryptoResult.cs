/*
 * Carries the outcome of a crypto operation to event subscribers: the encryption and signature
 * status, extra text and the queued task result. If constructed with no arguments, both statuses
 * are the error values, the text is empty and there is no result.
 */
using System;
using static Belviren.GPG.GnuPG;
using Belviren.GpgQueue;

namespace Belviren.OLCryptoEngine.EventArgClasses
{
    public class EventArgsCryptoResult : EventArgs
    {
        public EventArgsCryptoResult(EncryptionInfo encInfo = EncryptionInfo.enc_ERROR, SignInfo signInfo = SignInfo.sign_ERROR, string moreInfo = "", IQTaskResult cryptoResult = null)
        {
            EncInfo = encInfo;
            SignInfo = signInfo;
            MoreInfo = moreInfo;
            CryptoResult = cryptoResult;
        }

        #region Properties

        public EncryptionInfo EncInfo { get; set; }
        public SignInfo SignInfo { get; set; }
        public string MoreInfo { get; set; }
        public IQTaskResult CryptoResult { get; set; }

        #endregion
    }
}
