using System;
using System.Security.AccessControl;
using System.Threading;

/// <summary>
/// A class to check if the application is running in a single instance
/// The semaphore detection mechanism uses the global Kernel namespace
/// and can detect a running instance in all sessions.
/// </summary>
public static class SingleApplicationDetector
{
    // private data
    private static Semaphore __semaphore = null;

    /// <summary>
    /// A function to check if an instance is already running
    /// </summary>
    /// <param name="guid">application guid</param>
    public static bool IsRunning(string guid)
    {
        // the kernel name space to be looked up
        string nameSpace = "Global\\" + guid;

        try
        {
            // check if the application instance exists
            __semaphore = Semaphore.OpenExisting(nameSpace, SemaphoreRights.Synchronize);

            // semaphore existes close it and return true
            Close();
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            // semaphore exists but is owned by another session or user
            return true;
        }
        catch
        {
            // oh we could not open/locate the semaphore
            // so create on for ourselves
            __semaphore = new Semaphore(0, 1, nameSpace);

            return false;
        }
    }

    /// <summary>
    /// A function to close the semaphore resouece 
    /// before the application close
    /// </summary>
    public static void Close()
    {
        if (__semaphore != null)
        {
            // just close
            __semaphore.Close();

            // reset it
            __semaphore = null;
        }
    }
}
