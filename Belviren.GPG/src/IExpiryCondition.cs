/*
 * A condition that can be switched on and off, implemented by TimedExpiry and FileChangeMonitor.
 */
internal interface IExpiryCondition
{
    bool GetEnabled();

    void SetEnabled(bool enabled);
}
