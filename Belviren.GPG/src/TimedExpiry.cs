/*
 * Reports expiry once more than ten seconds have passed since the last reset of the local clock
 * mark, and never reports expiry while disabled.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class TimedExpiry : IExpiryCondition
{
    private DateTime startTime;
    private TimeSpan timeout;
    private bool enabled;
    
    internal TimedExpiry(bool enabled)
    {
        this.timeout = new TimeSpan(0, 0, 10);
        SetEnabled(enabled);
        ResetTimer();
    }

    [SpecialName]
    public bool GetEnabled() => enabled;
    [SpecialName]
    public void SetEnabled(bool enabled) => this.enabled = enabled;

    public bool HasExpired()
    {
        if (GetEnabled())
        {
            // Exactly ten seconds still counts as fresh because of the <= test, so a check 10.5
            // seconds after ResetTimer returns true and one at 10.0 returns false.
            TimeSpan difference = DateTime.Now.Subtract(this.startTime);
            if (difference <= this.timeout)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public void ResetTimer()
    {
        this.startTime = DateTime.Now;
    }
}
