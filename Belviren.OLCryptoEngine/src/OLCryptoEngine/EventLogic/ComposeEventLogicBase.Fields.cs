namespace Belviren.OLCryptoEngine.EventLogic;

using Belviren.OLKernel.EventWrapper;

public partial class ComposeEventLogicBase
{
    /// <summary>Handle of the compose window, the owner of the dialogs shown while sending.</summary>
    protected System.IntPtr _sendWndHandle;

    /// <summary>The send options pane placed in the compose window.</summary>
    protected object _extraPane;

    private TimerEventWrapper _refreshSMimeTimer;
}
