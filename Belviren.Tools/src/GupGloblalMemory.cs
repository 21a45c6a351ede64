/*
 * Copies the contents of a Win32 global memory handle into a managed byte array, using the
 * kernel32 lock, size and unlock calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Belviren.Tools
{
  public class GupGloblalMemory
  {
    [DllImport("kernel32.dll", EntryPoint = "GlobalSize", ExactSpelling = true, SetLastError = true)]
    private static extern uint GlobalSize(IntPtr hMem);

    [DllImport("kernel32.dll", EntryPoint = "GlobalLock", ExactSpelling = true, SetLastError = true)]
    public static extern IntPtr GlobalLock(IntPtr handle);

    [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", ExactSpelling = true, SetLastError = true)]
    public static extern IntPtr GlobalUnlock(IntPtr handle);

    /// <summary>
    /// Returns an empty array when the handle cannot be locked or reports size zero. The lock is
    /// released in finally whenever it was taken, and the handle is freed only when freeing is
    /// requested and the lock succeeded.
    /// </summary>
    public static byte[] GetBytes(IntPtr dataHandle, bool bFreeGlobalMemory)
    {
      byte[] data = new byte[0];
      IntPtr pData = GlobalLock(dataHandle);
      try
      {
        if (pData != IntPtr.Zero)
        {
          //Retrieves the current size of the specified global memory object, in bytes.
          uint iSize = GlobalSize(dataHandle);
          if (iSize > 0)
          {
            data = new byte[iSize];
            Marshal.Copy(pData, data, 0, data.Length);
          }
        }
      }
      finally
      {
        if (pData != IntPtr.Zero)
          GlobalUnlock(dataHandle);
      }
      if (pData != IntPtr.Zero && bFreeGlobalMemory)
      {
        Marshal.FreeHGlobal(dataHandle);
      }

      return data;
    }
  }
}
