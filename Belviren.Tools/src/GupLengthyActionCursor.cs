/*
 * Shows the wait cursor while an instance lives and, on Dispose, restores the cursor that was
 * current at construction; until then, Refresh reapplies the wait cursor.
 */
using System;
using System.Windows.Forms;

namespace Belviren.Tools
{
  public class GupLengthyActionCursor : IDisposable
  {
    private readonly Cursor m_cOriginalCursor;
    private bool m_bIsDisposed;

    public GupLengthyActionCursor()
    {
      m_cOriginalCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
    }

    public void Refresh()
    {
      if (Cursor.Current != Cursors.WaitCursor && !m_bIsDisposed)
        Cursor.Current = Cursors.WaitCursor;
    }

    public void Dispose()
    {
      m_bIsDisposed = true;
      Cursor.Current = m_cOriginalCursor ?? Cursors.Default;
    }
  }
}
