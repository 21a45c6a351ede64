/*
 * Forwards key-management configuration watcher calls to the static ConfigChecker, which pauses,
 * resumes or reports configuration errors.
 */
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.Config;

public class ConfigWatcherWrapper : Belviren.KeyManagement.KeyMgmtLogic.IConfigWatcher
{
    public void Suspend()
    {
        ConfigChecker.PauseChecks();
    }

    public void Resume()
    {
        ConfigChecker.ResumeChecks();
    }

    public void SetSpecializedEvent(IWin32Window parent, bool missing, bool revoked, bool deactivated)
    {
        ConfigChecker.ShowConfigError(parent, missing, revoked, deactivated);
    }
}
