/*
 * Downloads one URL to a local file on a BackgroundWorker thread and can mirror the progress in an
 * optional ProgressBar. StartFileDownLoad resets the state and starts DoWorkDownload, which
 * fetches into a temporary file through GupINet.GetFileFromUrl and then copies it over the target.
 * Each progress callback raises ProgressChanged, whose handler sets the bar, and returns
 * CancellationPending so that CancelAsync stops the transfer. When the worker completes, the
 * finished flag is set before the caller's handler runs, so that handler can already read
 * FileDownloadSuccess.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
  public class GupFileDownloader:BackgroundWorker
  {
    private string m_sUri;
    private string m_sFileNameToStore;
    private ProgressBar m_ProgressBar;
    private bool m_bSuccess;
    private bool m_bIsFinished;
    private EventHandler m_finishedHandler;

    public GupFileDownloader(string uri, string fileNameToStore,EventHandler downloadFinished=null, ProgressBar progressBar=null)
    {
      m_sUri = uri;
      m_sFileNameToStore = fileNameToStore;
      m_finishedHandler = downloadFinished;
      m_ProgressBar = progressBar;
      if (m_ProgressBar != null)
      {
        m_ProgressBar.Minimum = 0;
        m_ProgressBar.Maximum = 100;
        m_ProgressBar.Value = 0;
      }
      WorkerSupportsCancellation = true;
      WorkerReportsProgress = true;

      DoWork += DoWorkDownload;
      RunWorkerCompleted += (sender, args) =>
                            {
                              m_bIsFinished = true;
                              if (m_finishedHandler != null)
                                m_finishedHandler(sender, args);
                            };

      ProgressChanged += ReportProgress;
    }
    public string FileNameStored
    {
      get { return m_sFileNameToStore; }
    }
    public bool FileDownloadSuccess
    {
      // Success counts only once the worker has completed, so a target file that already exists
      // while RunWorkerCompleted is still pending reads as false.
      get { return m_bIsFinished && m_bSuccess; }
    }
    public bool FileDownloaderFinished
    {
      get { return m_bIsFinished; }
    }

    public bool StartFileDownLoad()
    {
      // A second start while a download is running is refused with false, instead of letting
      // RunWorkerAsync throw InvalidOperationException.
      if (IsBusy)
        return false;

      m_bSuccess = false;
      m_bIsFinished = false;
      if (m_ProgressBar != null)
      {
        m_ProgressBar.Value = 0;
      }
      RunWorkerAsync();
      return true;
    }

    private void DoWorkDownload(object sender, DoWorkEventArgs e)
    {
      try
      {
        // Nothing is fetched when the target cannot be written, so the result stays false. Any
        // exception, including the abort raised on cancellation, is only logged and also leaves
        // the result false.
        if (GupFileDirectory.IsFileWriteable(m_sFileNameToStore))
        {
          using (TempFileHelper fileHelper = new TempFileHelper())
          {
            GupINet.GetFileFromUrl(m_sUri, fileHelper.Filename, DoProgressDownload);
            if (System.IO.File.Exists(fileHelper.Filename))
            {
              System.IO.File.Copy(fileHelper.Filename, m_sFileNameToStore, true);
              m_bSuccess = System.IO.File.Exists(m_sFileNameToStore);
            }
          }
        }
      }
      catch (Exception ex)
      {
      
          GupLogger.LogString($@"Update-Download-File failed", GupLogger.EGupLogType.LogFunc);
      }
    
      e.Result = m_bSuccess;
    }

    /// <summary>
    /// This calls BackgroundWorker.ReportProgress(int), not the private handler of the same name;
    /// returning true makes GupINet abort the download.
    /// </summary>
    private bool DoProgressDownload(int percentage)
    {
      ReportProgress(percentage);
      return CancellationPending;
    }
    private void SetProgressbarValue(int value)
    {
      if (m_ProgressBar != null)
      {
        if (m_ProgressBar.InvokeRequired)
        {
          m_ProgressBar.Invoke(new System.Action(() => { m_ProgressBar.Value = value;}));
        }
        else
          m_ProgressBar.Value = value;
      }
    }
    private void ReportProgress(object sender, ProgressChangedEventArgs e)
    {
      SetProgressbarValue(e.ProgressPercentage);
    }

  }
}
