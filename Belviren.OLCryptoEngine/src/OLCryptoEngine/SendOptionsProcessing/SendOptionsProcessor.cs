/*
 * Works out the effective send options (encryption, signing, style, key status and attachment
 * handling) for a mail being composed, on a background worker thread. Setters and event handlers
 * record the sender address, subject, recipients and per-source option sets, then signal the
 * worker. Each worker pass rebuilds _soActual from configuration, account, parent, S/MIME,
 * per-item user, rule and persistent layers in a fixed order, then resolves recipient keys. A
 * later layer only overrides fields it sets to something other than NoChange. Subscribers to
 * SendOptionsChanged are called when the result differs from the last one delivered, and
 * CalculateActualSendOptions lets a caller wait synchronously for one pass.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using static Belviren.GPG.GnuPG;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.GPG;
using Belviren.GPG.Properties;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public partial class SendOptionsProcessor : IItemProcessor, IDisposable, ISendOptionsProcessor
    {
        /// <summary>
        /// Longest time CalculateActualSendOptions waits for the worker to finish a pass before
        /// returning null.
        /// </summary>
        private const int WaitTimeoutMs = 5000;
        /// <summary>
        /// Longest time Dispose waits for the worker thread to exit before logging an error.
        /// </summary>
        private const int TerminateMaxWaitMs = 20000;

        /// <summary>
        /// Configuration layer, the base of every pass, refilled from the GnuPG settings by
        /// Init_soConfiguration.
        /// </summary>
        private SendOptions _soConfiguration;
        /// <summary>
        /// Account layer for the current sender address, fetched again on every pass.
        /// </summary>
        private SendOptions _soUserAccount;
        /// <summary>
        /// Parent settings, merged right after the account layer when present.
        /// </summary>
        private SendOptions _soParentInitSettings;
        /// <summary>
        /// Per-item user choices, merged in WfSoPersistent; any change they make marks the result
        /// as not automatic.
        /// </summary>
        internal SendOptions SoUserIrSettings;
        /// <summary>
        /// Persistent user settings, merged last so they win over rules and key decisions; the
        /// *Fixed properties read them.
        /// </summary>
        private SendOptions _soUserAccountSettings;
        /// <summary>
        /// Last S/MIME flag state reported by SendOptionsSMimeChanged, used to skip repeated
        /// reports with the same flags.
        /// </summary>
        private SendOptions _soOlSMime;
        /// <summary>
        /// Result of the latest worker pass, replaced by a new object each pass.
        /// </summary>
        private SendOptions _soActual;
        /// <summary>
        /// Last result handed to subscribers, compared against to avoid repeated notifications.
        /// </summary>
        private SendOptions _soActualSent;
        /// <summary>
        /// Sticky flags: once set to true they are never cleared here, and each pass copies them
        /// into _soActual.
        /// </summary>
        private bool _soSmimeInitiallyActivated;
        private bool _soSignFlagActivatedOnce;
        private SendOptionsChangedHandler _soChanged;
        /// <summary>
        /// Guards the sender address, subject and recipient list written from caller threads.
        /// </summary>
        private readonly object _soDataLock = new object();
        private string _email;
        private string _subject;
        private List<GupRecipient> _recipients = new List<GupRecipient>();
        private readonly RecipientResolver _recpResolver = new RecipientResolver();
        private readonly Thread _soWorker;
        /// <summary>
        /// Auto-reset: set by Invalidate, by InvalidateGui and by the key downloader. Several sets
        /// before the worker wakes collapse into one pass.
        /// </summary>
        private readonly AutoResetEvent _evtSoWorkerRun = new AutoResetEvent(false);
        /// <summary>
        /// Set by CalculateActualSendOptions; a pass woken by it also sets _evtDoSoWorkerReady when
        /// done.
        /// </summary>
        private readonly AutoResetEvent _evtDoSoWorkerStart = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset so that once Dispose sets it, every later wait in the worker sees it.
        /// </summary>
        private readonly ManualResetEvent _evtDoSoWorkerQuit = new ManualResetEvent(false);
        private readonly ManualResetEvent _evtDoSoWorkerReady = new ManualResetEvent(false);
        private readonly KeyDownloader _keyDownloader;
        /// <summary>
        /// Guards _soWorkerTodo, which handlers OR flags into and the worker takes and clears at
        /// the start of each pass.
        /// </summary>
        private readonly object _soWorkerTodoLock = new object();
        private RefreshFlags _soWorkerTodo;

        public SendOptions SoOlSMimeSettings { get { return _soOlSMime; } set { _soOlSMime = value; } }

        /// <summary>
        /// OnSendDataChanged runs before the thread starts. Its Invalidate leaves the run event
        /// set, so the worker's first wait returns at once and computes an initial result. The run
        /// event is also handed to the key downloader so it can wake the worker.
        /// </summary>
        public SendOptionsProcessor(IMailItemLayer mailItemLayer)
        {
            OnSendDataChanged(mailItemLayer);

            Rulemanager.Instance.RulesChanged += OnRulesChanged;
            Environment.ConfigAccount.AccountSettingsChanged += OnAccountSettingsChanged;
            Environment.KeyDataNotification.KeyListChanged += OnKeyListChanged;

            _keyDownloader = new KeyDownloader(this._evtSoWorkerRun);
            _soWorker = new Thread(DoWork);
            _soWorker.Start();
        }

        #region sendoptionshandler

        public delegate void SendOptionsChangedHandler(object sender, SendOptions so);

        public event SendOptionsChangedHandler SendOptionsChanged
        {
            // Adding a subscriber forces the next pass to notify, so the new subscriber gets the
            // current result even if it has not changed.
            add { _soChanged += value; this.InvalidateGui(); }
            remove { _soChanged -= value; }
        }

        #endregion

        public RecipientResolver RecipientResolver => _recpResolver;
        /// <summary>
        /// A property counts as fixed when the persistent layer holds a concrete value for it
        /// rather than NoChange.
        /// </summary>
        public bool PgpStyleFixed => (_soUserAccountSettings != null && _soUserAccountSettings.PgpStyleOpt.Val != SendOptions.PgpStyle.NoChange);
        public bool SigningStateFixed => (_soUserAccountSettings != null && _soUserAccountSettings.SignOpt.Val != SendOptions.Sign.NoChange);
        public bool EncryptionStateFixed => (_soUserAccountSettings != null) && (_soUserAccountSettings.EncryptOpt.Val != SendOptions.Encrypt.NoChange);
        public string FromEmailAdr => _email;

        private void SetEmailAdr(string email)
        {
            lock (_soDataLock)
            {
                _email = email;
            }
        }

        private string GetSubject()
        {
            return _subject;
        }

        private void SetSubject(string subject)
        {
            lock (_soDataLock)
            {
                _subject = subject;
            }
        }

        private List<GupRecipient> GetRecipientList()
        {
            return _recipients;
        }

        private void SetRecipientList(List<GupRecipient> recipients)
        {
            lock (_soDataLock)
            {
                _recipients = recipients;
            }
        }

        /// <summary>
        /// The ready event is reset before start is signalled, so a Set left over from an earlier
        /// pass cannot end this wait. The method returns the _soActual reference, or null after
        /// WaitTimeoutMs.
        /// </summary>
        public virtual SendOptions CalculateActualSendOptions()
        {
            using (new GupAutomaticLogger())
            {
                _evtDoSoWorkerReady.Reset();
                _evtDoSoWorkerStart.Set();

                var workerSoReady = _evtDoSoWorkerReady.WaitOne(WaitTimeoutMs) ? _soActual : null;
                return workerSoReady;
            }
        }

        /// <summary>
        /// Handlers are removed first so no new passes are requested. The worker is then told to
        /// quit and joined before the key downloader is terminated.
        /// </summary>
        public void Dispose()
        {
            Environment.KeyDataNotification.KeyListChanged -= OnKeyListChanged;
            Environment.ConfigAccount.AccountSettingsChanged -= OnAccountSettingsChanged;
            Rulemanager.Instance.RulesChanged -= OnRulesChanged;

            _evtDoSoWorkerQuit.Set();
            if (false == _soWorker.Join(TerminateMaxWaitMs))
                GupLogger.LogString(StringLookup.ee(1212692210), GupLogger.EGupLogType.Error);

            _keyDownloader.Terminate();
        }

        protected void Init_soConfiguration()
        {
            // A value derived from configuration, for example HideAttachmentFileName true gives
            // Hidden, else Visible. Attaching the own public key is always No at this layer.
            if (_soConfiguration == null) { _soConfiguration = new SendOptions(); }

            _soConfiguration.AttachmentFileNameOpt = new SendOptions.Option<SendOptions.AttachmentFileName>(Environment.ConfigGnuPG.HideAttachmentFileName ? SendOptions.AttachmentFileName.Hidden : SendOptions.AttachmentFileName.Visible, SendOptions.SendOptionsProvider.Configuration);
            _soConfiguration.AttachmentFileExtensionOpt = new SendOptions.Option<SendOptions.AttachmentFileExtension>(Environment.ConfigGnuPG.UseGPGFileExtension ? SendOptions.AttachmentFileExtension.Gpg : SendOptions.AttachmentFileExtension.Pgp, SendOptions.SendOptionsProvider.Configuration);
            _soConfiguration.TrustKeysOpt = new SendOptions.Option<SendOptions.TrustKeys>(Environment.ConfigGnuPG.OpenPGP_AlwaysTrustKeys ? SendOptions.TrustKeys.TrustAll : SendOptions.TrustKeys.VerifyUsedKeys, SendOptions.SendOptionsProvider.Configuration);
            _soConfiguration.AttachMyPublicKeyOpt = new SendOptions.Option<SendOptions.AttachMyPublicKey>(SendOptions.AttachMyPublicKey.No, SendOptions.SendOptionsProvider.Configuration);
        }

        protected void Init_soAccount()
        {
            // Uses whatever sender address is current, so a changed From address gives a different
            // account layer on the next pass.
            _soUserAccount = Environment.ConfigAccount.GetAccountSendOptions(this.FromEmailAdr);
        }

        /// <summary>
        /// A null item is ignored. When SenderMailAddress is null or empty, the active account's
        /// SMTP address is used as sender.
        /// </summary>
        public void OnSendDataChanged(IMailItemLayer mi)
        {
            if (mi == null) { return; }

            var email = string.IsNullOrEmpty(mi.SenderMailAddress) ? mi.SmtpAddressActiveAccount : mi.SenderMailAddress;
            this.SetEmailAdr(email);
            this.SetSubject(mi.Subject);
            this.SetRecipientList(GupRecipient.ConvertFromLayer(mi.Recipients));
            Invalidate();
        }

        public void OnSendFromChanged(string fromEmailAdr)
        {
            // Ordinal, case-sensitive comparison; only an actual change triggers a pass.
            if (!string.Equals(this.FromEmailAdr, fromEmailAdr))
            {
                this.SetEmailAdr(fromEmailAdr);
                Invalidate();
            }
        }

        internal void OnSubjectChange(string newSubject)
        {
            this.SetSubject(newSubject);
            Invalidate();
        }

        internal void OnRecipientsChanged(IRecipientsLayer newRecp)
        {
            this.SetRecipientList(GupRecipient.ConvertFromLayer(newRecp));
            Invalidate();
        }

        internal void OnRulesChanged(object o)
        {
            // Rules may now match differently, so the next pass clears the recipient resolver's
            // cached results in WfInitActual.
            lock (_soWorkerTodoLock)
            {
                _soWorkerTodo |= RefreshFlags.DropRecipientResolverCache;
            }

            Invalidate();
        }

        internal void OnAccountSettingsChanged(object o, EventArgs arg)
        {
            Invalidate();
        }

        internal void OnKeyListChanged(object o, EventArgs arg)
        {
            Invalidate();
        }

        /// <summary>
        /// Only signals the worker; the recompute happens asynchronously on its thread.
        /// </summary>
        public void Invalidate()
        {
            _evtSoWorkerRun.Set();
        }

        protected void InvalidateGui()
        {
            lock (_soWorkerTodoLock)
            {
                _soWorkerTodo |= RefreshFlags.CheckForNewSendOptionsAndInvoke;
            }

            _evtSoWorkerRun.Set();
        }

        /// <summary>
        /// so must be non-null. A clone is stored so later changes to the caller's object do not
        /// leak in, and nothing happens when the values are equal.
        /// </summary>
        public void SendOptionsUserIrSettingChanged(SendOptions so)
        {
            if (!so.Equals(SoUserIrSettings))
            {
                SoUserIrSettings = new SendOptions(so.Clone() as SendOptions);
                Invalidate();
            }
        }


        /// <summary>
        /// The MAPI status fields record Yes or No. EncryptOpt and SignOpt are only Yes or
        /// NoChange, so a cleared S/MIME flag never forces PGP encryption or signing off. Either
        /// flag sets the style to OlSmime.
        /// </summary>
        public void SendOptionsSMimeChanged(bool sMimeEnc, bool sMimeSign, bool canInvalidate = true)
        {
            var soSmime = new SendOptions
            {
                SMimeEncryptMapiFlagStatus = new SendOptions.Option<SendOptions.Encrypt>(sMimeEnc ? SendOptions.Encrypt.Yes : SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.OutlookSmime),
                EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(sMimeEnc ? SendOptions.Encrypt.Yes : SendOptions.Encrypt.NoChange, SendOptions.SendOptionsProvider.OutlookSmime),
                SMimeSignMapiFlagStatus = new SendOptions.Option<SendOptions.Sign>(sMimeSign ? SendOptions.Sign.Yes : SendOptions.Sign.No, SendOptions.SendOptionsProvider.OutlookSmime),
                SignOpt = new SendOptions.Option<SendOptions.Sign>(sMimeSign ? SendOptions.Sign.Yes : SendOptions.Sign.NoChange, SendOptions.SendOptionsProvider.OutlookSmime),
                PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>((sMimeEnc || sMimeSign) ? SendOptions.PgpStyle.OlSmime : SendOptions.PgpStyle.NoChange, SendOptions.SendOptionsProvider.OutlookSmime)
            };
            // These sticky flags are updated before the duplicate check below, so they change even
            // when the report is otherwise skipped.
            if (sMimeSign) { _soSignFlagActivatedOnce = true; }
            // Counts as initially activated only if the very first report has a flag on.
            if (_soOlSMime == null && (sMimeEnc | sMimeSign))
            {
                _soSmimeInitiallyActivated = true;
            }

            // Skips logging and recomputing when both MAPI flags equal the last reported state.
            if (_soOlSMime != null && 
                soSmime.SMimeEncryptMapiFlagStatus.Val == _soOlSMime.SMimeEncryptMapiFlagStatus.Val &&
                soSmime.SMimeSignMapiFlagStatus.Val == _soOlSMime.SMimeSignMapiFlagStatus.Val)
                return;

            Environment.Library.Log.LogNormal(string.Format(StringLookup.ee(1212692273), sMimeEnc, sMimeSign));
            _soOlSMime = new SendOptions(soSmime);
            // canInvalidate false lets a caller record the state without starting a pass.
            if (canInvalidate) { Invalidate(); }
        }

        /// <summary>
        /// When the target is null, it becomes a clone of soUpdate and a pass is always requested.
        /// Otherwise soUpdate is merged into a clone of the target, and the target is replaced and
        /// a pass requested only if a value changed.
        /// </summary>
        private void UpdateSendOptions(ref SendOptions soInstance, SendOptions soUpdate)
        {
            var hasInstance = soInstance != null;
            // Merging into a clone rather than the stored object keeps the stored layer untouched
            // when nothing changes.
            var soNew = hasInstance ? new SendOptions(soInstance.Clone() as SendOptions) : new SendOptions(soUpdate.Clone() as SendOptions);
            if (!hasInstance || UpdateSendOptions(soNew, soUpdate))
            {
                soInstance = soNew;
                Invalidate();
            }
        }

        public void OverwriteSendOptionsPersistent(SendOptions so) { UpdateSendOptions(ref _soUserAccountSettings, so); }
        public void OverwriteSendOptionsUi(SendOptions so) { UpdateSendOptions(ref SoUserIrSettings, so); }

        public void SendOptionsInitParentSettings(SendOptions so)
        {
            _soParentInitSettings = so.Clone() as SendOptions;
        }
		
		
		/// <summary>
		/// WaitAny indexes: 0 run, 1 start, 2 quit. When several are set, the lowest index wins. So
		/// with run and start both set, a run pass happens first and the still-set start event
		/// causes a second pass, which signals ready.
		/// </summary>
		private void DoWork()
        {
            while (true)
            {
                var index = WaitHandle.WaitAny(new WaitHandle[] { _evtSoWorkerRun, _evtDoSoWorkerStart, _evtDoSoWorkerQuit });
                if (index == 2) { return; }

                RefreshFlags todoRn;
                lock (_soWorkerTodoLock)
                {
                    // Flags are taken and cleared under the lock, so flags added during this pass
                    // stay pending for the next one.
                    todoRn = _soWorkerTodo;
                    _soWorkerTodo = RefreshFlags.NoPendingWork;
                }

                DoWork_Public(todoRn);

                var invSoChanged = (todoRn & RefreshFlags.CheckForNewSendOptionsAndInvoke) == RefreshFlags.CheckForNewSendOptionsAndInvoke;
                WfSoChangedNotify(invSoChanged);
                // Ready is set only after subscribers were notified for this pass.
                if (index == 1) { _evtDoSoWorkerReady.Set(); }
            }
        }

        /// <summary>
        /// Layer order is config, account, parent, S/MIME, per-item user, rules, key decision,
        /// persistent; each later merge wins on the fields it sets. For a disabled account the
        /// result carries only the account state.
        /// </summary>
        private void DoWork_Public(RefreshFlags todoRn)
        {
            this.Init_soConfiguration();
            this.Init_soAccount();

            // _soUserAccount is dereferenced here, so GetAccountSendOptions must return an object.
            if (_soUserAccount.AccountStateOpt.Val == SendOptions.AccountState.Enabled)
            {
                WfInitActual(todoRn);
                OverwriteUserSendOptions();
                AddSMimeDataToOutput();
                WfSoPersistent();

                MatchingRules matchingRules = WfSoRules();

                WfEncryptDecision(matchingRules);
                WfPgpStyleFix();

                // Sticky S/MIME flags are copied after the layering, so no layer can clear them.
                _soActual.SMimeInitiallyActivated = _soSmimeInitiallyActivated;
                _soActual.SMimeSignFlagActivatedOnce = _soSignFlagActivatedOnce;
                CalculateActualInvalidFlags();
                CalculateActualOlSmimeFlags();
            }
            else
            {
                _soActual = new SendOptions { AccountStateOpt = _soUserAccount.AccountStateOpt };
            }
        }

        private void OverwriteUserSendOptions()
        {
            // Without parent settings this step is skipped.
            if (_soParentInitSettings == null) return;
            UpdateSendOptions(_soActual, _soParentInitSettings);
        }

        private void CalculateActualOlSmimeFlags()
        {
            // A result with S/MIME flags that may conflict, but with integration not enabled, is
            // turned into a disabled account state naming the reason.
            if (!_soActual.SmimeIntegrationEnabled && _soActual.HasAnyPotentiallyConflictingSmimeFlag)
                _soActual.AccountStateOpt = new SendOptions.Option<SendOptions.AccountState>(SendOptions.AccountState.DisabledByNoSmimeIntegrationAllowed, SendOptions.SendOptionsProvider.OutlookSmime);
        }

        private void CalculateActualInvalidFlags()
        {
            // An invalid style combination is marked Conflicted rather than corrected.
            bool styleOk = CryptographyStyleValidator.ValidateSendOptions(_soActual);
            if (!styleOk)
            {
                _soActual.PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(SendOptions.PgpStyle.Conflicted, SendOptions.SendOptionsProvider.Unknown);
            }
        }

        private void AddSMimeDataToOutput()
        {
            // Applies only while some S/MIME flag is active.
            if (_soOlSMime == null || !_soOlSMime.HasActiveSmimeFlag) { return; }

            UpdateSendOptions(_soActual, _soOlSMime);

            // Appends two looked-up entries to the comma-separated UsedRuleNames, starting from an
            // empty list when none are set.
            string ruleNames = _soActual.UsedRuleNames ?? string.Empty;
            GupString.AddCsv(ref ruleNames, StringLookup.ee(1212692233), StringLookup.ee(1212693381));
            _soActual.UsedRuleNames = ruleNames;
        }

        private void WfSoPersistent()
        {
            // Update user decisions
            var soChanged = UpdateSendOptions(_soActual, SoUserIrSettings);
            // IsAutomatic stays true only when the per-item user layer changed no value: it is
            // null, all NoChange, or equal to what is already there.
            _soActual.IsAutomatic = !soChanged;
        }

        private void WfPgpStyleFix()
        {
            // Without persistent settings nothing is applied.
            if (_soUserAccountSettings == null) { return; }

            // Update user decisions
            var soChanged = UpdateSendOptions(_soActual, _soUserAccountSettings);
            // Forces a notification, since persistent values overrode the computed ones.
            if (soChanged) { lock (_soWorkerTodoLock) { _soWorkerTodo |= RefreshFlags.CheckForNewSendOptionsAndInvoke; } }
        }

        private void WfInitActual(RefreshFlags todoRn)
        {
            // Fresh object each pass, so values from an earlier pass never carry over.
            _soActual = new SendOptions(_soConfiguration);
            UpdateSendOptions(_soActual, _soUserAccount);
            if ((todoRn & RefreshFlags.DropRecipientResolverCache) == RefreshFlags.DropRecipientResolverCache) // drop if rules maybe changed
                _recpResolver.UnresolveAllRecipients();
        }

        private MatchingRules WfSoRules()
        {
            // Update rule solutions
            if (_soActual.HasActiveSmimeFlag) { return null; }
            // A manual user choice disables rules and clears their names from the result.
            if (!_soActual.IsAutomatic) { _soActual.UsedRuleNames = string.Empty; return null; }

            var applyingRules = Rulemanager.Instance.GetMatchingRules(this.GetRecipientList(), this.FromEmailAdr, this.GetSubject());
            if (applyingRules == null || !applyingRules.Any()) { return null; }

            // The combined options of all matching rules are merged as one layer, and the rules
            // are returned for recipient resolution.
            var useRuleSo = applyingRules.GetSendOptions();
            UpdateSendOptions(_soActual, useRuleSo);
            return applyingRules;
        }

        /// <summary>
        /// Three cases. Outlook S/MIME style needs no PGP keys. Encrypt Yes or IfPossible resolves
        /// recipient keys and may start key downloads. Anything else needs no keys.
        /// </summary>
        private void WfEncryptDecision(MatchingRules matchingRules)
        {
            if (_soActual.PgpStyleOpt.Val == SendOptions.PgpStyle.OlSmime)
            {
                _soActual.KeyStatusOpt = new SendOptions.Option<SendOptions.KeyStatus>(SendOptions.KeyStatus.KeysNotRequired, SendOptions.SendOptionsProvider.OutlookSmime);
            }
            else if (_soActual.EncryptOpt.Val == SendOptions.Encrypt.Yes || _soActual.EncryptOpt.Val == SendOptions.Encrypt.IfPossible)
            {
                // Defaults to KeysOk, which stays in place if the recipient list is null.
                _soActual.KeyStatusOpt = new SendOptions.Option<SendOptions.KeyStatus>(SendOptions.KeyStatus.KeysOk, SendOptions.SendOptionsProvider.RecipientResolver);
                lock (_soDataLock)
                {
                    if (GetRecipientList() != null)
                    {
                        _recpResolver.UpdateRecipients(GetRecipientList(), matchingRules);
                        _soActual.KeyStatusOpt = new SendOptions.Option<SendOptions.KeyStatus>(_recpResolver.GetKeyStatus(), SendOptions.SendOptionsProvider.RecipientResolver);

                        // IfPossible is settled here. For example, KeysOk or KeysAmbiguous turns
                        // it into Yes, and any other status turns it into No with KeysNotRequired.
                        if (_soActual.EncryptOpt == SendOptions.Encrypt.IfPossible)
                        {
                            if ((_soActual.KeyStatusOpt == SendOptions.KeyStatus.KeysOk) || (_soActual.KeyStatusOpt == SendOptions.KeyStatus.KeysAmbiguous))
                                _soActual.EncryptOpt.Val = SendOptions.Encrypt.Yes;
                            else
                            {
                                _soActual.EncryptOpt.Val = SendOptions.Encrypt.No;
                                _soActual.KeyStatusOpt.Val = SendOptions.KeyStatus.KeysNotRequired;
                            }
                        }

                        // Missing-key counts and the recipient map are only kept in the result
                        // when encryption is on; otherwise they are reset.
                        if (_soActual.EncryptOpt.Val == SendOptions.Encrypt.Yes)
                        {
                            //check for missing keys
                            _soActual.MissingOrAmbiguousKeyCount = _recpResolver.GetMissingOrAmbiguousCount();
                            _soActual.RecpDict = _recpResolver.RecpDict;
                        }
                        else // remove information if necessary
                        {
                            _soActual.MissingOrAmbiguousKeyCount = 0;
                            _soActual.RecpDict.Clear();
                        }
                    }
                }

                // Key downloading is skipped entirely when automatic public key import is not
                // available.
                if (!Environment.FeaturesCryptoEngine.CanAutoImportPublicKey) { return; }

                // Asks the downloader to fetch keys for addresses that still lack one, from the
                // configured key server.
                _keyDownloader.Update(this._recpResolver.GetMailAddressesWithMissingKeys(), Environment.ConfigGnuPG.KeyServerForAutoImport);
                bool stateChanged;
                _keyDownloader.SetDownloadInfo(_soActual, out stateChanged);
                // While a download changes the state, the result reports that keys are being
                // searched.
                if (stateChanged) { _soActual.KeyStatusOpt.Val = SendOptions.KeyStatus.KeysSearching; }
            }
            else
            {
                _soActual.KeyStatusOpt = new SendOptions.Option<SendOptions.KeyStatus>(SendOptions.KeyStatus.KeysNotRequired, SendOptions.SendOptionsProvider.RecipientResolver);
            }
        }

        private void WfSoChangedNotify(bool checkForNotifyNeeded)
        {
            // Notifies when the result differs from the last one delivered, or when a notification
            // was forced.
            var notify = !_soActual.Equals(_soActualSent);
            if (!checkForNotifyNeeded && !notify) { return; }

            // Without subscribers _soActualSent is not updated, so a later subscriber still sees
            // the result as new.
            if (_soChanged == null) { return; }
            _soChanged(this, _soActual);
            _soActualSent = _soActual;
        }

        /// <summary>
        /// Merges soB into soA field by field: each option whose value in soB is not NoChange
        /// replaces soA's option. Returns whether any value differed; a null soB returns false. For
        /// example, soA Encrypt No with soB Encrypt Yes gives true, while soB Encrypt NoChange
        /// leaves soA untouched.
        /// </summary>
        private static bool UpdateSendOptions(SendOptions soA, SendOptions soB)
        {
            bool modified = false;

            if (soB == null) { return false; }

            if (soB.AccountStateOpt.Val != SendOptions.AccountState.NoChange)
            {
                modified = modified || !soA.AccountStateOpt.Val.Equals(soB.AccountStateOpt.Val);
                soA.AccountStateOpt = soB.AccountStateOpt;
            }
            if (soB.SMimeIntegrationOpt.Val != SendOptions.SMimeIntegration.NoChange)
            {
                modified = modified || !soA.SMimeIntegrationOpt.Val.Equals(soB.SMimeIntegrationOpt.Val);
                soA.SMimeIntegrationOpt = soB.SMimeIntegrationOpt;
            }
            if (soB.EncryptOpt.Val != SendOptions.Encrypt.NoChange)
            {
                modified = modified || !soA.EncryptOpt.Val.Equals(soB.EncryptOpt.Val);
                soA.EncryptOpt = soB.EncryptOpt;
            }
            if (soB.SignOpt.Val != SendOptions.Sign.NoChange)
            {
                modified = modified || !soA.SignOpt.Val.Equals(soB.SignOpt.Val);
                soA.SignOpt = soB.SignOpt;
            }
            if (soB.SMimeEncryptMapiFlagStatus.Val != SendOptions.Encrypt.NoChange)
            {
                modified = modified || !soA.SMimeEncryptMapiFlagStatus.Val.Equals(soB.SMimeEncryptMapiFlagStatus.Val);
                soA.SMimeEncryptMapiFlagStatus = soB.SMimeEncryptMapiFlagStatus;
            }
            if (soB.SMimeSignMapiFlagStatus.Val != SendOptions.Sign.NoChange)
            {
                modified = modified || !soA.SMimeSignMapiFlagStatus.Val.Equals(soB.SMimeSignMapiFlagStatus.Val);
                soA.SMimeSignMapiFlagStatus = soB.SMimeSignMapiFlagStatus;
            }
            if (soB.PgpStyleOpt.Val != SendOptions.PgpStyle.NoChange)
            {
                modified = modified || !soA.PgpStyleOpt.Val.Equals(soB.PgpStyleOpt.Val);
                soA.PgpStyleOpt = soB.PgpStyleOpt;
            }
            if (soB.AttachMyPublicKeyOpt.Val != SendOptions.AttachMyPublicKey.NoChange)
            {
                modified = modified || !soA.AttachMyPublicKeyOpt.Val.Equals(soB.AttachMyPublicKeyOpt.Val);
                soA.AttachMyPublicKeyOpt = soB.AttachMyPublicKeyOpt;
            }
            if (soB.AttachmentFileNameOpt.Val != SendOptions.AttachmentFileName.NoChange)
            {
                modified = modified || !soA.AttachmentFileNameOpt.Val.Equals(soB.AttachmentFileNameOpt.Val);
                soA.AttachmentFileNameOpt = soB.AttachmentFileNameOpt;
            }
            if (soB.AttachmentFileExtensionOpt.Val != SendOptions.AttachmentFileExtension.NoChange)
            {
                modified = modified || !soA.AttachmentFileExtensionOpt.Val.Equals(soB.AttachmentFileExtensionOpt.Val);
                soA.AttachmentFileExtensionOpt = soB.AttachmentFileExtensionOpt;
            }
            if (soB.TrustKeysOpt.Val != SendOptions.TrustKeys.NoChange)
            {
                modified = modified || !soA.TrustKeysOpt.Val.Equals(soB.TrustKeysOpt.Val);
                soA.TrustKeysOpt = soB.TrustKeysOpt;
            }
            if (soB.KeyStatusOpt.Val != SendOptions.KeyStatus.NoChange)
            {
                modified = modified || !soA.KeyStatusOpt.Val.Equals(soB.KeyStatusOpt.Val);
                soA.KeyStatusOpt = soB.KeyStatusOpt;
            }
            // A null primary key and empty rule names in soB count as "no change" and never clear
            // soA's values.
            if (soB.SendFromPrimaryKey != null)
            {
                modified = modified || !soA.SendFromPrimaryKey.Equals(soB.SendFromPrimaryKey);
                soA.SendFromPrimaryKey = soB.SendFromPrimaryKey;
            }
            if (!string.IsNullOrEmpty(soB.UsedRuleNames))
            {
                modified = modified || !soA.UsedRuleNames.Equals(soB.UsedRuleNames);
                soA.UsedRuleNames = soB.UsedRuleNames;
            }

            // The two boolean flags can only be raised by a merge, never cleared.
            if (soB.SMimeInitiallyActivated)
            {
                modified = modified || !soA.SMimeInitiallyActivated.Equals(soB.SMimeInitiallyActivated);
                soA.SMimeInitiallyActivated = true;
            }
            if (soB.SMimeSignFlagActivatedOnce)
            {
                modified = modified || !soA.SMimeSignFlagActivatedOnce.Equals(soB.SMimeSignFlagActivatedOnce);
                soA.SMimeSignFlagActivatedOnce = true;
            }
            return modified;
        }
    }

    /// <summary>
    /// Test variant that returns fixed options (encrypt on, sign off, all keys trusted and OK) with
    /// the chosen style and key, without waiting on the worker. The base constructor still starts
    /// the worker.
    /// </summary>
    public class SendOptionsProcessorTestMail : SendOptionsProcessor
    {
        public PrimaryKey SendFromPrimaryKey;
        public SendOptions.PgpStyle PGPStyle;
        public SendOptionsProcessorTestMail(IMailItemLayer mailItemLayer) : base(mailItemLayer) { }

        public override SendOptions CalculateActualSendOptions()
        {
            return new SendOptions(SendOptions.SendOptionsProvider.AccountState, SendOptions.AccountState.Enabled, SendOptions.Encrypt.Yes, SendOptions.Sign.No, this.PGPStyle)
            {
                TrustKeysOpt = { Val = SendOptions.TrustKeys.TrustAll },
                KeyStatusOpt = { Val = SendOptions.KeyStatus.KeysOk },
                SendFromPrimaryKey = this.SendFromPrimaryKey
            };
        }
    }
}
