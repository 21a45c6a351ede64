/*
 * Carries the result of a crypto step to event handlers: the encryption and signature states, a
 * free-text note and an IQTaskResult. All of them can be set after construction.
 */
using static Belviren.GPG.GnuPG;
using Belviren.GpgQueue;
using System;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public class EventArgsCryptoResult : EventArgs
    {
        /// <summary>
        /// Every argument is optional, so a bare instance reports nothing processed, an empty note
        /// and a null task result.
        /// </summary>
        public EventArgsCryptoResult(
            EncryptionInfo encInfo = EncryptionInfo.NotProcessed,
            SignInfo signInfo = SignInfo.NotProccessed,
            string moreInfo = "",
            IQTaskResult cryptoResult = null)
        {
            this.EncInfo = encInfo;
            this.SignInfo = signInfo;
            this.MoreInfo = moreInfo;
            this.CryptoResult = cryptoResult;
        }
        public EncryptionInfo EncInfo { get; set; } 
        public SignInfo SignInfo { get; set; } 
        public string MoreInfo { get; set; } 
        public IQTaskResult CryptoResult { get; set; }
    }
}
