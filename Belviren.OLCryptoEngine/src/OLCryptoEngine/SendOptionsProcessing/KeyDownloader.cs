/*
 * Searches a key server in the background for the public keys of mail addresses and imports usable
 * ones into a GnuPG home. Update queues addresses under a shared lock and starts a single worker
 * thread when there is first work. The worker takes one address at a time. A manual-reset event
 * marks pending work. When a key is imported, the worker wakes a shared wait handle or starts a
 * GUI timer; it also wakes the shared handle on failure or when the queue empties. GetDownloadInfo
 * reads the progress under the same lock, and Terminate stops the worker at its next wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    internal class KeyDownloader : IDisposable
    {
        private readonly object _lockObject = new object();
        private readonly HashSet<string> _emailAdressesToSearch = new HashSet<string>();
        private readonly HashSet<string> _emailAdressesSearched = new HashSet<string>();

        /// <summary>
        /// _hasWork stays set while addresses are queued and is reset by the worker when the queue
        /// empties, so it also serves as the is-downloading flag. Nothing here resets _doTerminate,
        /// so once set the worker does not run again.
        /// </summary>
        private readonly ManualResetEvent _hasWork = new ManualResetEvent(false);
        private readonly ManualResetEvent _doTerminate = new ManualResetEvent(false);

        private string _searchedEmailAddress = null;
        /// <summary>
        /// _queueCounter counts addresses finished and _queueCounterTotal counts addresses queued
        /// for the current home; both restart at 0 when the home changes.
        /// </summary>
        private int _queueCounter = 0;
        private int _queueCounterTotal = 0;

        private Thread _workerThread = null;
        private EventWaitHandle _sharedDispatcher;
        private GuiTimer _guiDispatcher;

        private string _selectedGnuPgHome;

        internal KeyDownloader(EventWaitHandle sharedDispatcher)
        {
            _sharedDispatcher = sharedDispatcher;
        }

        internal KeyDownloader(GuiTimer guiDispatcher)
        {
            this._guiDispatcher = guiDispatcher;
        }

        public void Dispose()
        {
            this.Terminate();
        }

        public void Terminate()
        {
            _doTerminate.Set();
        }

        internal void Update(HashSet<string> emailAdressesToSearch, string selectedGnuPgHome)
        {
            GupLogger.LogString($"Starting key search|{emailAdressesToSearch.Count}", GupLogger.EGupLogType.LAuto, false, false, null);

            // Without a home or any addresses nothing is queued, and no worker thread is started
            // either.
            if (string.IsNullOrEmpty(selectedGnuPgHome) || !emailAdressesToSearch.Any())
            {
                return;
            }

            lock (this._lockObject)
            {
                // Searches are remembered per GnuPG home. Switching home drops the queue, the
                // searched set and both counters, so addresses are looked up again for the new
                // home.
                if (_selectedGnuPgHome != selectedGnuPgHome)
                {
                    _selectedGnuPgHome = selectedGnuPgHome;

                    _emailAdressesToSearch.Clear();
                    _emailAdressesSearched.Clear();

                    this._queueCounter = 0;
                    this._queueCounterTotal = 0;
                }

                foreach (string emailAdressToSearch in emailAdressesToSearch)
                {
                    // Each address is counted once: it is skipped if already searched or already
                    // waiting. With queue {a}, searched {b} and input {a, b, c}, only c is added
                    // and the total rises by one.
                    if (!_emailAdressesSearched.Contains(emailAdressToSearch) && _emailAdressesToSearch.Add(emailAdressToSearch))
                    {
                        this._queueCounterTotal++;
                    }
                }

                if (_emailAdressesToSearch.Any())
                {
                    _hasWork.Set();
                }
            }

            // The thread is created once and never replaced; after Terminate, later Updates only
            // queue addresses.
            if (this._workerThread == null)
            {
                this._workerThread = new Thread(this.WorkerThreadMethod);
                this._workerThread.Start();
            }
        }

        internal bool GetDownloadInfo(out string keySearchCurrent, out int keySearchIndex, out int keySearchTotal)
        {
            bool isDownloading;

            lock (_lockObject)
            {
                isDownloading = _hasWork.WaitOne(0);
                keySearchCurrent = _searchedEmailAddress;
                keySearchTotal = this._queueCounterTotal;
                // The index is the one-based position of the address in progress: with 3 queued
                // and 1 finished, it reports 2 of 3.
                keySearchIndex = this._queueCounter + 1;
            }

            return isDownloading;
        }

        internal void SetDownloadInfo(SendOptions sendOptions, out bool isSearching)
        {
            string keySearchCurrent;
            int keySearchIndex, keySearchTotal;
            
            isSearching = this.GetDownloadInfo(out keySearchCurrent, out keySearchIndex, out keySearchTotal);

            sendOptions.InfoKeySearchCurrent = keySearchCurrent;
            sendOptions.InfoKeySearchIndex = keySearchIndex;
            sendOptions.InfoKeySearchTotal = keySearchTotal;
        }

        private void WorkerThreadMethod()
        {
            // WaitAny returns the lowest signalled index, so a set terminate event at index 0 ends
            // the loop even while work remains.
            while (WaitHandle.WaitAny(new WaitHandle[] { _doTerminate, _hasWork }) != 0)
            {
                string emailAddressToSearch = null;
                lock (this._lockObject)
                {
                    if (this._emailAdressesToSearch.Any())
                    {
                        emailAddressToSearch = this._emailAdressesToSearch.First();
                        this._emailAdressesToSearch.Remove(emailAddressToSearch);

                        // The address enters the searched set before the lookup runs, so it is not
                        // queued again even if the lookup fails.
                        if (this._emailAdressesSearched.Add(emailAddressToSearch))
                        {
                            this._searchedEmailAddress = emailAddressToSearch;
                        }
                        else
                        {
                            emailAddressToSearch = null;
                        }
                    }
                }

                if (emailAddressToSearch != null)
                {
                    try
                    {
                        List<PrimaryKey> keysFromServer = GnuPG.ListPublicKeysFormServer(emailAddressToSearch, this._selectedGnuPgHome);

                        var publicValidKeyAviable = GetFirstPrimaryValidPublicKey(keysFromServer);

                        // Once termination is requested the import is skipped, but the server
                        // query above has already run to its end.
                        if (publicValidKeyAviable != null && !this._doTerminate.WaitOne(0))
                        {
                            GnuPG.ImportPublicKeysFromServer(publicValidKeyAviable.Fingerprint, this._selectedGnuPgHome, (string)((IConfigGnuPGWrapper)Environment.ConfigGnuPG).GnuPGHomeDir);
                            if (this._sharedDispatcher != null)
                            {
                                this._sharedDispatcher.Set();
                            }

                            if (this._guiDispatcher != null)
                            {
                                this._guiDispatcher.Start();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // On failure the shared handle is woken too. The address stays in the
                        // searched set and is not retried.
                        GupLogger.LogException(e, true, false);
                        if (this._sharedDispatcher != null)
                        {
                            this._sharedDispatcher.Set();
                        }
                    }

                    lock (this._lockObject)
                    {
                        // The check and the reset run under the same lock as the Set in Update, so
                        // an address queued meanwhile cannot be left with the event cleared.
                        if (!this._emailAdressesToSearch.Any())
                        {
                            this._hasWork.Reset();

                            if (this._sharedDispatcher != null)
                            {
                                this._sharedDispatcher.Set();
                            }
                        }

                        this._searchedEmailAddress = null;
                        this._queueCounter++;
                    }
                }
            }
        }

        private PrimaryKey GetFirstPrimaryValidPublicKey(List<PrimaryKey> allKeyDatainServer)
        {
            // Returns the first non-revoked, encryption-capable public key from the server list
            // for which the local key list has no encryption key under its BestKeyId. Keys already
            // usable locally are passed over, and null means there is nothing to import.
            if (allKeyDatainServer != null)
            {
                foreach (PrimaryKey primaryKey in allKeyDatainServer)
                {
                    if (primaryKey is PrimaryPublicKey)
                    {
                        var publicKey = primaryKey as PrimaryPublicKey;

                        if (!publicKey.Revoked && publicKey.CanBeUsedForEncryption)
                        {
                            var fullPrimaryKeyList = GnuPGKeyList.Instance().PublicKeys(publicKey.BestKeyId, GnuPGKeyCacheObject.EKeyUsage.Encryption, false);

                            if (fullPrimaryKeyList == null || !fullPrimaryKeyList.Any())
                            {
                                return primaryKey;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
