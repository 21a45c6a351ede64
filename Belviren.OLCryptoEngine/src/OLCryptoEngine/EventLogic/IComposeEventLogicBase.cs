/*
 * Event logic for mail items being composed, with callbacks for when sending starts and when it
 * fails.
 */
namespace Belviren.OLCryptoEngine.EventLogic
{
    public interface IComposeEventLogicBase : Belviren.OLKernel.EventLogic.IEventLogicBase<Belviren.OLKernel.ObjectLayer.IMailItemLayer>
    {
        void OnSendProcessStarted();
        void OnSendProcessFailed();
    }
}
