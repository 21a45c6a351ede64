namespace Belviren.GPG
{
    public class GeneralResultCode : KSync.TransferResultCode
    {

        public enum GeneralCode
        {
            TimeOut  = 600,  //: timeout while remoteProvider was communicating
            NoIP     = 601,  //: no ip configured for remote provider
            DnsResolveFail = 602,  //: couldnt resolve remoteserver---
            UnknownStatus = 700,  //: unknown remote error
           
        }

        private GeneralCode _code;

        public GeneralResultCode(GeneralCode statusCode)
        {
            _code = statusCode;
        }

        public GeneralCode Code
        {   
            get { return _code; }
            private set { _code = value; }
        }

        public override int GetErrorCode()
        {
            return (int)_code;
        }
    }
}
