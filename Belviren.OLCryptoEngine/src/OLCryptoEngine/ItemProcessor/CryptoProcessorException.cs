/*
 * Carries a crypto-processing error code and an optional extra payload alongside the usual message
 * and inner exception. ToString appends the code to the message, and GetResourceString prefers the
 * configured text for that code, falling back to ToString.
 */
using System;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public class CryptoProcessorException : Exception
    {
        #region Attributes
        private ECryptoProcessorError m_ProcessorError;
        private object m_ExtraData;
        #endregion

        /// <summary>
        /// Delegates with a null inner exception, so both constructors store the code and extra
        /// data the same way.
        /// </summary>
        public CryptoProcessorException(ECryptoProcessorError processorError, string message = "Crypto ERROR", object extraData = null)
            : this(processorError, null, message, extraData)
        {
        }

        public CryptoProcessorException(ECryptoProcessorError processorError, Exception innerException, string message = "Crypto ERROR", object extraData = null)
            : base(message, innerException)
        {
            SetCryptoProcessorError(processorError);
            SetExtraData(extraData);
        }

        void SetCryptoProcessorError(ECryptoProcessorError a)
        {
            m_ProcessorError = a;
        }

        public ECryptoProcessorError CryptoProcessorError
        {
            get { return m_ProcessorError; }
        }

        public object ExtraData
        {
            get
            {
                return m_ExtraData;
            }
        }

        void SetExtraData(object a)
        {
            m_ExtraData = a;
        }

        public override string ToString()
        {
            // A default message with UnknownErrorDecryption gives "Crypto ERROR, ErrorCode:
            // UnknownErrorDecryption".
            return this.Message + ", ErrorCode: " + CryptoProcessorError.ToString();
        }

        public string GetResourceString()
        {
            // A null or empty configured text falls back to ToString, so the caller always gets a
            // non-empty string.
            string strRes = Environment.ConfigCryptoEngine.GetCryptoErrorString(CryptoProcessorError);
            if (!String.IsNullOrEmpty(strRes))
            {
                return strRes;
            }
            return ToString();
        }


    }
}
