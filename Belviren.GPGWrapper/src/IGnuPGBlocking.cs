namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Callbacks of a blocking period started by GnuPGBlockingWrapper.StartBlockingGnuPG
    /// </summary>
    public interface IGnuPGBlocking
    {
        void BlockingStarted();
        void BlockingStoppedNormal();
        void BlockingStoppedTimeout();
    }

    /// <summary>
    /// Marks a wrapper that blocks gpg executions
    /// </summary>
    public interface IGnuPGBlockingWrapper
    {
    }
}
