namespace Belviren.OLCryptoEngine.EventLogic
{
    public interface IComposeEventLogicBase
    {
        void OnSendProcessStarted();
        void OnSendProcessFailed();
    }
}
