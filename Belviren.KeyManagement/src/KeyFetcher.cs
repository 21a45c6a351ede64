/*
 * Searches one key server for the keys of one e-mail address on a BackgroundWorker, imports each
 * key found and reports the run through three events. StartFetch stores the address, server and
 * passphrase in fields and starts the worker. SearchOnKeyServer reads those fields on the worker
 * thread and fills the counter and result lists. FormatOperationOnKeyServer then raises Finished
 * from the same fields once the worker completes. Only one run may be active at a time, because
 * every run shares these fields, and CancelFetch can stop a run between steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Belviren.Tools;
using Belviren.Tools.Logging;

using GupGui;

using Belviren.GPGWrapper;
using Belviren.GPG;

internal sealed class KeyFetcher
{
    // The Components
    private BackgroundWorker m_cWorker = null;
    private string m_rEmail;
    private string m_rKeyServer;
    private string m_rPassphrase;
    private List<string> m_cKeysToImport = new List<string>();
    private List<string> m_cSuccessfulImports = new List<string>();
    private List<string> m_cSuccessfulFingerprints = new List<string>();
    private List<string> m_cSuccessfulKeyIds = new List<string>();
    /// <summary>
    /// Number of keys handled so far in the current run. It is reset to 0 at the start of each run
    /// and passed as the first value of every KeyListEventArgs.
    /// </summary>
    private int m_iCounter;

    // Events
    private event EventHandler<KeyListEventArgs> Started;
    /// <summary>
    /// Started and this event are raised directly from DoWork, so their handlers run on the worker
    /// thread. Finished comes through RunWorkerCompleted instead.
    /// </summary>
    private event EventHandler<KeyListEventArgs> ContinuousInformation;
    private event EventHandler<KeyListEventArgs> Finished;


    public KeyFetcher()
    {
        GupLogger.LogString(Belviren.KeyManagement.Properties.Resources.SearchOnKeyServerLog_WorkerInitiated, GupLogger.EGupLogType.Information);
        
        // Initialize the members
        m_cWorker = new BackgroundWorker();
        m_cWorker.DoWork += new DoWorkEventHandler(SearchOnKeyServer);
        m_cWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FormatOperationOnKeyServer);
        // CancelFetch depends on this, because CancelAsync throws InvalidOperationException when
        // cancellation support is off.
        m_cWorker.WorkerSupportsCancellation = true;
        m_cWorker.WorkerReportsProgress = true;
        m_cKeysToImport = new List<string>();
    }


    private string Email
    {
        get { return m_rEmail; }
        set { m_rEmail = value; }
    }


    private string KeyServer
    {
        get { return m_rKeyServer; }
        set { m_rKeyServer = value; }
    }


    private string Passphrase
    {
        get { return m_rPassphrase; }
        set { m_rPassphrase = value; }
    }


    private int Counter
    {
        get { return m_iCounter; }
        set { m_iCounter = value; }
    }


    internal bool IsBusy()
    {
        return m_cWorker.IsBusy;
    }


    // Event handler


    internal void AddStarted(EventHandler<KeyListEventArgs> eventHandler)
    {
        Started += eventHandler;
    }

    internal void RemoveStarted(EventHandler<KeyListEventArgs> eventHandler)
    {
        Started -= eventHandler;
    }

    internal void AddProgressChanged(EventHandler<KeyListEventArgs> eventHandler)
    {
        ContinuousInformation += eventHandler;
    }

    internal void RemoveProgressChanged(EventHandler<KeyListEventArgs> eventHandler)
    {
        ContinuousInformation -= eventHandler;
    }

    internal void AddCompleted(EventHandler<KeyListEventArgs> eventHandler)
    {
        Finished += eventHandler;
    }

    internal void RemoveCompleted(EventHandler<KeyListEventArgs> eventHandler)
    {
        Finished -= eventHandler;
    }
    

    // Start the search.
    internal bool StartFetch(string email, string keyServer, string passphrase)
    {
        try
        {
            // A second start while running is refused, because it would overwrite the fields and
            // lists of the active run. A false return means nothing was started.
            if (IsBusy() == true ||
                string.IsNullOrEmpty(email) == true ||
                string.IsNullOrEmpty(keyServer) == true ||
                string.IsNullOrEmpty(passphrase) == true)
                return false;

            // The inputs are stored in fields before RunWorkerAsync because SearchOnKeyServer
            // reads them from there on the worker thread, not from the DoWork argument.
            this.KeyServer = keyServer;
            this.Email = email;
            this.Passphrase = passphrase;
            m_cWorker.RunWorkerAsync();
        }
        catch (Exception e)
        {
            // An exception from RunWorkerAsync is logged and reported to the caller as false.
            GupLogger.LogException(e);
            return false;
        }
        return true;
    }


    internal void CancelFetch()
    {
        if (IsBusy() == true)
        {
            // CancelAsync only sets CancellationPending, which SearchOnKeyServer checks before and
            // after each step. The GnuPG wrapper is interrupted as well.
            m_cWorker.CancelAsync();
            GnuPGWrapper.InterruptExecute();
        }
    }


    /// <summary>
    /// Search the keys on the KeyServer and import them
    /// </summary>
    private void SearchOnKeyServer(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = sender as BackgroundWorker;
        if (worker == null)
            return;

        using (new GupAutomaticLogger(GupLogger.EGupLogType.Debug, string.Empty, string.Empty))
        {
            try
            {
                // Initialize the return values
                this.Counter = 0;
                // The key list stays null until the server search returns, so a Started handler
                // receives null for it and 0 as the counter.
                m_cKeysToImport = null;
                m_cSuccessfulImports = new List<string>();
                m_cSuccessfulFingerprints = new List<string>();
                m_cSuccessfulKeyIds = new List<string>();


                // Each cancellation check sets e.Cancel and returns, so RunWorkerCompleted reports
                // Cancelled and Finished carries true.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // fire the "Started" event
                if (Started != null)
                {
                    KeyListEventArgs start = new KeyListEventArgs(this.Counter, 0, m_cKeysToImport, m_cSuccessfulImports, m_cSuccessfulFingerprints, m_cSuccessfulKeyIds, false);
                    Started(this, start);
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }




                // Search for the public keys on server
                List<PrimaryKey> keysToImports = GnuPG.ListPublicKeysFormServer(this.Email, this.KeyServer);

                // Each key found is reduced to its BestKeyId. For example, two matching keys give
                // two ids and two passes through the loop below.
                m_cKeysToImport = keysToImports.ConvertAll<string>(delegate(PrimaryKey key) { return key.BestKeyId; });

                foreach (string id in m_cKeysToImport)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // One import can return several keys, and all their ids are appended, so
                    // m_cSuccessfulKeyIds can end up longer than m_cKeysToImport.
                    m_cSuccessfulKeyIds.AddRange(GnuPG.ImportPublicKeysFromServer(id, this.KeyServer, this.Passphrase).ConvertAll<string>(delegate(PrimaryKey k) { return k.BestKeyId; }));

                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The counter is advanced for every key, with or without a progress
                    // subscriber. With two keys, the progress events carry 1 and then 2.
                    int counter = this.Counter + 1;
                    this.Counter = counter;

                    // fire the "ContinuousInformation" event
                    if (ContinuousInformation != null)
                    {
                        KeyListEventArgs contInfo = new KeyListEventArgs(counter, 0, m_cKeysToImport, m_cSuccessfulImports, m_cSuccessfulFingerprints, m_cSuccessfulKeyIds, false);
                        ContinuousInformation(this, contInfo);
                    }
                    
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                }


            }
            catch (Exception exception)
            {
                // Exceptions are logged and rethrown, so RunWorkerCompleted sees them as Error
                // and Finished reports the run as not completed, like a cancelled one, with
                // whatever the lists held when the exception occurred.
                GupLogger.LogException(exception);
                throw;
            }

            // A cancellation that arrives after the last check still marks the run as cancelled.
            e.Cancel = worker.CancellationPending;
        }
    }







    /// <summary>
    /// Handle the RunWorkerCompleted Event of the BackgroundWorker
    /// </summary>
    private void FormatOperationOnKeyServer(object sender, RunWorkerCompletedEventArgs e)
    {
        // Write it to the Log
        GupLogger.LogString(Belviren.KeyManagement.Properties.Resources.SearchOnKeyServerLog_WorkerFinished, GupLogger.EGupLogType.Information);

        // fire the "Finished" event
        if (Finished != null)
        {
            // The cancelled flag is the e.Cancel value that SearchOnKeyServer set, or true when
            // it ended with an exception.
            KeyListEventArgs fin = new KeyListEventArgs(this.Counter, 0, m_cKeysToImport, m_cSuccessfulImports, m_cSuccessfulFingerprints, m_cSuccessfulKeyIds, e.Cancelled || e.Error != null);
            Finished(this, fin);
        }
    }



}
