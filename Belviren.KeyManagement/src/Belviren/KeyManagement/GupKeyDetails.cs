/*
 * Shows one or more OpenPGP public keys as a dialog of detail pages, chosen from two grids: the
 * upper grid lists pages built for the whole key set, and the lower grid, used only for several
 * keys, holds one profile page per key. All pages sit hidden in one container, and ToggleTabs
 * shows the page whose title matches the selected row and hides every page of the other list,
 * while m_lockSelectionEvents stops the two grids' SelectionChanged handlers from re-entering each
 * other. Pages report validity and edits back through events, and PageChecker turns these into the
 * enabled state of OK and Confirm. Saving commits the edited pages, then the key list is re-read
 * from the keyring and every page is reloaded. The list passed in is the same instance exposed by
 * Keys and is changed in place when keys are removed or re-read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Belviren.Tools;
using Belviren.GPG;
using Belviren.Tools.Logging;

namespace Belviren.KeyManagement
{
	/// <summary>
	/// Zeigt Details zu einem oder mehreren Schlüsseln an.
	/// </summary>
	public class GupKeyDetails : Form
	{
        #region Types
        /// <summary>
        /// Decides which pages CreatePages builds: Import adds an owner trust page, renames the OK
        /// button and deletes keys dropped from the multi-key list from the keyring; Keyring builds
        /// the editing pages; Keyserver gets only the profile page.
        /// </summary>
        public enum EDetailsShownFrom
        {
            Keyring,
            Keyserver,
            Import
        }
		/// <summary>
		/// Only passed on to the identities page, which exists only for a single key shown from the
		/// keyring.
		/// </summary>
		public enum EActionOnStartup
		{
			None,
			AddIdentity,
			ConfirmAllIdentities
		}
        #endregion

        #region Private Fields
        /// <summary>
        /// Title of the page shown when the dialog first appears and after the multi-key list
        /// shrinks to one key.
        /// </summary>
        private string                      m_startPageTitle;
		/// <summary>
		/// The caller's own list instance, not a copy, so removals and re-reads here are visible to
		/// the caller through the same list.
		/// </summary>
		private List<PrimaryPublicKey>	    m_keys;
		private bool						m_isKeyPair;
		private bool						m_sendAsMail;
		/// <summary>
		/// Captured from the resource-applied form text before it is overwritten; every later title
		/// is built from it with two arguments, a caption and either a spaced key id or a key count
		/// text.
		/// </summary>
		private string						m_formTitlePattern;
		private EDetailsShownFrom			m_shownFrom;
		/// <summary>
		/// Only ever set to true: by any save attempt or by a page reporting a changed expiry, so
		/// callers learn whether the keyring may have changed.
		/// </summary>
		private bool						m_isUpdateNeeded;
		private EActionOnStartup			m_action;
		/// <summary>
		/// Pages that describe the whole key set; only this list is checked by PageChecker,
		/// committed by InternalSave and reloaded with the full key list.
		/// </summary>
		private ListAdapter_KeyDetailsPage	m_viewList		= new ListAdapter_KeyDetailsPage();
		/// <summary>
		/// One profile page per key, titled with the long key id; it stays empty when only one key
		/// is shown.
		/// </summary>
		private ListAdapter_KeyDetailsPage	m_multiViewList	= new ListAdapter_KeyDetailsPage();
		/// <summary>
		/// Starts true so selection changes raised while the grids are bound during construction
		/// are ignored until the Shown handler unlocks it.
		/// </summary>
		private bool						m_lockSelectionEvents	= true;
		/// <summary>
		/// Title of the page currently visible; ToggleTabs compares against it to skip redundant
		/// switches, and SearchSelectedKey matches keys against it.
		/// </summary>
		private string						m_lastSelectedRowTitle	= string.Empty;

        private System.ComponentModel.IContainer    m_components;
        private TableLayoutPanel                    m_mainLayout;
        private Panel                               m_detailsContainer;
        private DataGridView                        m_viewListView;
        private DataGridViewImageColumn             m_viewListImageColumn;
        private DataGridViewTextBoxColumn           m_viewListTitleColumn;
        private DataGridViewTextBoxColumn           m_viewListValidFromColumn;
        private DataGridViewCheckBoxColumn          m_viewListIsValidColumn;
        private DataGridViewTextBoxColumn           m_viewListValidUntilColumn;
        private DataGridViewCheckBoxColumn          m_viewListIsExpiredColumn;
        private DataGridViewTextBoxColumn           m_viewListIdentityNameColumn;
        private DataGridViewTextBoxColumn           m_viewListDstColumn;
        private DataGridViewTextBoxColumn           m_viewListIdentityAddressColumn;
        private DataGridViewCheckBoxColumn          m_viewListIsRevokedColumn;
        private DataGridViewTextBoxColumn           m_viewListIdentityFingerprintColumn;
        private DataGridViewTextBoxColumn           m_viewListIdentityCommentColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyIdColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyFingerprintColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyCreateTimeColumn;
        private DataGridViewCheckBoxColumn          m_viewListSubKeyValidUntilColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyAlgoColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyLengthColumn;
        private DataGridViewImageColumn             m_viewListSubKeyDisabledColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyIsRevokedColumn;
        private DataGridViewCheckBoxColumn          m_viewListSubKeyUsageColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyListItemIconColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyListItemIsCardKeyColumn;
        private DataGridViewTextBoxColumn           m_viewListGRIPColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyListItemIsInViewColumn;
        private DataGridViewCheckBoxColumn          m_viewListSubKeyListItemValueColumn;
        private DataGridViewTextBoxColumn           m_viewListSubKeyListItemValue2Column;
        private DataGridViewTextBoxColumn           m_viewListTextColumn1;
        private DataGridViewTextBoxColumn           m_viewListTextColumn2;
        private DataGridViewTextBoxColumn           m_viewListTextColumn3;
        private DataGridViewTextBoxColumn           m_viewListTextColumn4;
        private DataGridViewTextBoxColumn           m_viewListTextColumn5;
        private DataGridViewTextBoxColumn           m_viewListTextColumn6;
        private DataGridViewTextBoxColumn           m_viewListTextColumn7;
        private DataGridViewTextBoxColumn           m_viewListTextColumn8;
        private DataGridViewCheckBoxColumn          m_viewListCheckColumn1;
        private DataGridViewTextBoxColumn           m_viewListTextColumn9;
        private DataGridViewCheckBoxColumn          m_viewListCheckColumn2;
        private DataGridViewCheckBoxColumn          m_viewListCheckColumn3;
        private DataGridViewTextBoxColumn           m_viewListTextColumn10;
        private DataGridViewTextBoxColumn           m_viewListTextColumn11;
        private DataGridViewTextBoxColumn           m_viewListSubKeyListItemValueToolTipColumn;
        private Panel                               m_noKeyPanel;
        private Label                               m_noKeyLabel;
        private TableLayoutPanel                    m_buttonLayout;
        private Button                              m_okButton;
        private Button                              m_cancelButton;
        private Button                              m_btnConfirm;
        private DataGridView                        m_multiViewListView;
        private DataGridViewImageColumn             dataGridViewImageColumn1;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn2;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn4;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn2;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn6;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn7;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn8;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn3;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn9;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn10;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn11;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn12;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn13;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn4;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn14;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn15;
        private DataGridViewImageColumn             dataGridViewImageColumn2;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn17;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn5;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn18;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn19;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn5;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn6;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn20;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn21;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn22;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn23;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn24;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn25;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn26;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn27;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn28;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn7;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn8;
        private DataGridViewCheckBoxColumn          dataGridViewCheckBoxColumn9;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn29;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn30;
        private DataGridViewTextBoxColumn           dataGridViewTextBoxColumn31;
        private TableLayoutPanel                    m_masterUserLayout;
        private ContextMenuStrip                    m_multiViewContextMenu;
        private ToolStripMenuItem                   m_deleteFromKeyringContextMenuItem;
		#endregion

		#region Constructors + Destructors

		/// <summary>
		/// Order matters: IsKeyPair has to be known before CreatePages, because it decides whether
		/// the key actions and expiry pages exist for a single key.
		/// </summary>
		public GupKeyDetails(List<PrimaryPublicKey> keys, string startPageTitle = "", EDetailsShownFrom shownFrom = EDetailsShownFrom.Keyring, EActionOnStartup action = EActionOnStartup.None)
        {
            using var logger = new GupAutomaticLogger();
            
			InitializeComponent();
			this.m_shownFrom = shownFrom;
			this.m_action = action;
			// Checked after InitializeComponent, so a null list still builds the controls before
			// the exception is thrown.
			if(keys == null)
				throw new ArgumentNullException("keys", "Keine Liste mit Schlüsseln übergeben.");
			this.m_keys = keys;
			this.m_formTitlePattern = Text;
			
			if(keys.Count == 1)
			{
                // A single key counts as a key pair when at least one secret key with encrypting
                // or signing usage is found for its best key id.
                List<PrimaryKey> secretKeys = GnuPGKeyList.Instance().SecretKeys(m_keys[0].BestKeyId, GnuPGKeyCacheObject.EKeyUsage.Encrypting | GnuPGKeyCacheObject.EKeyUsage.Signing, false);
				if(secretKeys != null && secretKeys.Count > 0)
					IsKeyPair = true;

				Text = string.Format(m_formTitlePattern, UiResources.WarningCaption(), m_keys[0].SpacedLongKey);
			}
			else
			{
                // With several keys, the title shows a count text instead of one key id, e.g.
                // three keys give the count text formatted with 3.
                string text = string.Format(UiResources.ResourceText132(), m_keys.Count);
				Text = string.Format(m_formTitlePattern, UiResources.WarningCaption(), text);
			}

			// An empty or null start page title falls back to the same resource text that each
			// multi-view page uses as its status text.
			if(string.IsNullOrEmpty(startPageTitle))
				startPageTitle = UiResources.ResourceText22();
			m_startPageTitle = startPageTitle;
			
			CreatePages();

			// Any count other than one builds the per-key list, so an empty key list also reaches
			// CreateMultiViewPages and gets an empty lower grid.
			if(keys.Count != 1)
				CreateMultiViewPages();

			m_okButton.Text = UiResources.ResourceText2();
			if(shownFrom == EDetailsShownFrom.Import)
				m_okButton.Text = UiResources.ResourceText1();

			// Runs once up front so OK and Confirm reflect the initial validity of the pages
			// before the user touches anything.
			PageChecker();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && m_components != null)
				m_components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Public Members

		public bool IsKeyPair
		{
			get{ return m_isKeyPair; }
			private set{ m_isKeyPair = value; }
		}

		public bool SendAsMail
		{
			get{ return m_sendAsMail; }
		}

		public List<PrimaryPublicKey> Keys
		{
			get{ return m_keys; }
		}

		public bool IsUpdateNeeded
		{
			get { return m_isUpdateNeeded; }
		}

		/// <summary>
		/// Sealing it means the constructor's Text assignments can never run into an override from
		/// a derived class.
		/// </summary>
		public sealed override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}
        #endregion

        #region Private Members
        /// <summary>
        /// Builds one profile page per key, in the order of m_keys; OnMultiViewRemoveFromKeyring
        /// relies on that order, because it maps a grid row index straight to an index in m_keys.
        /// </summary>
        private void CreateMultiViewPages()
		{
            using var logger = new GupAutomaticLogger();
            foreach (PrimaryPublicKey key in m_keys)
			{
				KeyDetailsDisplay page = new KeyDetailsDisplay(m_shownFrom, key);
				page.SetStatusText(UiResources.ResourceText22());
				page.Title = key.MaxKeyId(MaxKeyIdType.LongID);
				m_multiViewList.Add(page);
			}

			foreach (KeyDetailsPage page in m_multiViewList)
				AddPage(page);

			// Replaces the binding source the grid got in InitializeComponent and makes the lower
			// grid visible.
			m_multiViewListView.DataSource	= m_multiViewList;
			m_multiViewListView.Visible		= true;
		}

		/// <summary>
		/// Pages are added in display order: profile, then owner trust for imports, or for keyring
		/// keys the actions and expiry pages, identities, key server and owner trust; a key shown
		/// from a key server gets only the profile page.
		/// </summary>
		private void CreatePages()
        {
            int count;
            using var logger = new GupAutomaticLogger();
            //------------------------
            // Profile
            KeyDetailsDisplay pageProfile = new KeyDetailsDisplay(m_shownFrom, m_keys);
			pageProfile.SetStatusText(pageProfile.Title);
			m_viewList.Add(pageProfile);

			//------------------------
			// Owner trust
			if(m_shownFrom == EDetailsShownFrom.Import)
			{
				OwnerTrustPage page = new OwnerTrustPage(m_keys);
				m_viewList.Add(page);
			}

            if (m_shownFrom == EDetailsShownFrom.Keyring)
			{
				//------------------------
				// Key actions and expire date
				if(m_keys.Count == 1 && IsKeyPair)
				{
					KeyActionsPage page = new KeyActionsPage(m_keys[0]);
					m_viewList.Add(page);
                    
                    KeyDetailsPage_ExpireDate datePage = new KeyDetailsPage_ExpireDate(m_keys[0]);
                    m_viewList.Add(datePage);
                }

				//------------------------
				// Identities
                if (m_keys.Count == 1)
                {
                    KeyDetailsPage_Identities page = new(m_keys[0], m_action);
					m_viewList.Add(page);
				}

				//--------------------
				// Key server
				KeyServerPage pageStore = new(m_keys);
                // A request from the key server page saves everything and closes the dialog
                // through OnEditReady.
                pageStore.AddRequested(new EventHandler(OnEditReady));
				m_viewList.Add(pageStore);

				//-------------------------
				// Owner trust
				count				= 0;
				// Counts how many of the keys have a secret part, looked up by fingerprint.
				foreach (PrimaryPublicKey key in m_keys)
				{
					List<PrimaryKey> keys = GnuPGKeyList.Instance().SecretKeys(key.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.Encrypting | GnuPGKeyCacheObject.EKeyUsage.Signing, false);
					int secretKeyCount = keys.Count;
					if(secretKeyCount > 0)
						count++;
				}

				// The owner trust page only appears when the set is uniform: all keys secret or
				// all public-only. For example, 3 keys with 2 secret give count 2 and 1 public
				// key, so no page is added.
				int publickKeys			= m_keys.Count - count;
				if(count == 0 || publickKeys == 0)
				{
					OwnerTrustPage ownerTrustPage = new OwnerTrustPage(m_keys);
					m_viewList.Add(ownerTrustPage);
				}
			}

			foreach (KeyDetailsPage page in m_viewList)
				AddPage(page);

			m_viewListView.DataSource = m_viewList;
		}

		/// <summary>
		/// If unsaved valid edits exist (Confirm enabled), the user must agree before continuing;
		/// declining leaves the dialog open with nothing saved.
		/// </summary>
		private void OnEditReady(object sender, EventArgs e)
		{
            using var logger = new GupAutomaticLogger();
            if (m_btnConfirm.Enabled)
            {
                DialogResult dialogResult = MessageBox.Show(this, UiResources.ResourceText92(), UiResources.WarningCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dialogResult != DialogResult.Yes)
                    return;
            }

            // Set before the save is tried, so it stays true even when saving fails and the dialog
            // stays open.
            m_sendAsMail = true;

            if (InternalSave())
                Close();
        }

		/// <summary>
		/// Shown handler: picks the multi-key or single-key icon, unlocks selection handling, shows
		/// the start page and leaves the lower grid with no selection.
		/// </summary>
		private void ViewListToggleGroup(object sender, EventArgs e)
		{
            using var logger = new GupAutomaticLogger();
            if (m_keys.Count > 1)
                Icon = Icon.FromHandle(UiResources.ResourceImage19().GetHicon());
            else
                Icon = Icon.FromHandle(UiResources.ResourceImage15().GetHicon());
            m_lockSelectionEvents = false;
            ToggleTabs(m_startPageTitle, m_viewListView, false);
			m_multiViewListView.ClearSelection();
		}

		/// <summary>
		/// Every page is hidden and docked into the shared container; visibility alone decides
		/// which page the user sees, and the three subscriptions feed PageChecker and
		/// m_isUpdateNeeded.
		/// </summary>
		private void AddPage(KeyDetailsPage page)
		{
            using var logger = new GupAutomaticLogger();
            page.Visible = false;
			page.AddValidChanged(new KeyDetailsPage.ValidChangedHandler(DetailsPageOnKeyChange));
			page.AddEditedChanged(new KeyDetailsPage.EditedChangedHandler(DetailsPageOnEditStatusChanged));
			page.AddExpiryValidChanged(new KeyDetailsPage.ValidChangedHandler(PageOnIsValidChanged));
			m_detailsContainer.Controls.Add(page);
			page.Dock = DockStyle.Fill;
		}

		private void PageOnIsValidChanged(object sender, ValidEventArgs e)
		{
            // A sticky OR: once any page reports true the flag stays true, even if a later event
            // reports false.
            m_isUpdateNeeded = m_isUpdateNeeded | e.CurrentValue;
        }

        private void DetailsPageOnEditStatusChanged(object sender, WasEditedEventArgs e)
        {
            PageChecker();
        }

        private void DetailsPageOnKeyChange(object sender, ValidEventArgs e)
		{
            PageChecker();
        }

		/// <summary>
		/// Walks the pages in order until the first invalid one, which disables OK, shows column 0
		/// of the upper grid and stops the walk. Each valid page before it hides column 0 and may
		/// turn Confirm on if it is edited. Confirm is only ever switched on here; InternalSave
		/// turns it off. Example: pages A (valid, edited) and B (invalid) leave Confirm enabled, OK
		/// disabled and column 0 visible.
		/// </summary>
		private void PageChecker()
		{
            using var logger = new GupAutomaticLogger();
			m_okButton.Enabled = true;
			foreach(KeyDetailsPage page in m_viewList)
			{
				if(!page.IsValid())
				{
					m_viewListView.Columns[0].Visible = true;
					m_okButton.Enabled = false;
					break;
				}
				else
				{
					m_viewListView.Columns[0].Visible = false;
					m_btnConfirm.Enabled |= (page.IsEdited() && page.IsValid());
				}
			}
		}

		/// <param name="title">Titel der betroffenen Page. Es kann auch string.empty oder null übergeben werden!</param>
		private void ToggleTabs(string title, DataGridView changeListItemView, bool changeListItemViewToShown)
		{
			// The first call replaces the empty last title with a fixed resource string, so the
			// early return below never compares against an empty value.
			if(string.IsNullOrEmpty(m_lastSelectedRowTitle))
				m_lastSelectedRowTitle = StringResolver.GetString(249578315);
			
			// Unless the caller forces a switch, an empty title or the page already showing ends
			// the call without touching selection or visibility.
			if(!changeListItemViewToShown)
			{
				if(string.IsNullOrEmpty(title) || title == m_lastSelectedRowTitle)
					return;
			}

			// Selecting a row below raises SelectionChanged; the lock stops the handlers from
			// calling back into this method.
			m_lockSelectionEvents = true;
			if(changeListItemView != null)
			{
				foreach(DataGridViewRow dgvRow in changeListItemView.Rows)
				{
                    // Rows are matched on column index 1, the title column of both grids.
                    if (dgvRow.Cells[1].Value.ToString() == title)
                    {
					    dgvRow.Selected = true;
						break;
					}
				}
			}

					
			// The list bound to the given grid gets its page with the matching title made visible;
			// all others in that list are hidden. A null grid is treated as the upper grid.
			ListAdapter_KeyDetailsPage list = m_viewList;
			if(changeListItemView == m_multiViewListView)
				list = m_multiViewList;
			foreach(KeyDetailsPage page in list)
			{
				page.Visible = page.Title == title;
				if(page.Visible)
				{
					m_lastSelectedRowTitle			= page.Title;
                    // The form title shows the key whose long key id equals the current page
                    // title; when none matches and several keys exist, the count text is shown
                    // again.
                    PrimaryPublicKey primaryPublicKey = m_keys.Find(SearchSelectedKey);
                    if (primaryPublicKey != null)
					    Text	= string.Format(m_formTitlePattern, UiResources.WarningCaption(), primaryPublicKey.SpacedLongKey);
					else if(m_keys.Count > 1)
                    {
                        string text = string.Format(UiResources.ResourceText132(), m_keys.Count);
                        Text = string.Format(m_formTitlePattern, UiResources.WarningCaption(), text);
                    }
				}
			}

			// Every page of the other list is hidden, so only one page stays visible across both
			// lists.
			list = m_multiViewList;
			if(changeListItemView == m_multiViewListView)
				list = m_viewList;
			
			foreach(KeyDetailsPage page in list)
				page.Visible = false;

			m_lockSelectionEvents = false;
		}

		private bool SearchSelectedKey(PrimaryPublicKey key)
		{
			return key.LongKeyID == m_lastSelectedRowTitle;
		}

		/// <summary>
		/// Returns the title cell of the first selected row, or an empty string for a null grid or
		/// no selection, which ToggleTabs treats as nothing to show.
		/// </summary>
		private static string GetSelectedRowTitle(DataGridView dataGridView)
		{
			if(dataGridView != null && dataGridView.SelectedRows.Count > 0)
			{
                return dataGridView.SelectedRows[0].Cells[1].Value.ToString();
			}
            else
				return string.Empty;
		}

		private void ViewListViewSelectionChanged(object sender, System.EventArgs e)
		{
			if(m_lockSelectionEvents)
				return;

			// Clearing the other grid's selection under the lock keeps only one grid with a
			// selected row and stops its handler from switching pages.
			if(m_viewListView.SelectedRows.Count > 0)
			{
				m_lockSelectionEvents = true;
				m_multiViewListView.ClearSelection();
				m_lockSelectionEvents = false;
			}

            string selectedViewTitle = GetSelectedRowTitle(m_viewListView);
            ToggleTabs(selectedViewTitle, m_viewListView, false);
		}

		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
            using var logger = new GupAutomaticLogger();
            // On failure the dialog stays open after the error message, so edits can be corrected
            // and saved again.
            if (InternalSave())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                MessageBox.Show(UiResources.ResourceText71(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void OnCancelButtonClick(object sender, System.EventArgs e)
        {
            using var logger = new GupAutomaticLogger();
            // The button's own DialogResult is Abort; this assignment replaces it with Cancel
            // before closing.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnBtnConfirmClick(object sender, System.EventArgs e)
        {
            using var logger = new GupAutomaticLogger();
            // The Confirm button carries DialogResult Abort, which would close a modal dialog;
            // resetting to None keeps it open so changes can be saved and reloaded in place.
            DialogResult = DialogResult.None;
            InternalSave();
            // The keys are re-read from the keyring before reloading, so pages see the state
            // written by the save, including keys that no longer exist.
            FindPrimaryKeysByManualDeletedSubkeys();
            ReloadKeyAfterSave();
        }

        private void ReloadKeyAfterSave()
        {
            string title;
            DataGridView dataGridView;
            List<PrimaryPublicKey> keyList;
            using var logger = new GupAutomaticLogger();
            // Title and grid are captured before the reload, which may change rows or selection.
            title           = m_lastSelectedRowTitle;
            dataGridView    = null;

            if (m_multiViewListView.SelectedRows.Count > 0)
				dataGridView = m_multiViewListView;
            else
                if (m_viewListView.SelectedRows.Count > 0)
                dataGridView = m_viewListView;

			// Shared pages get the whole refreshed list; each per-key page below gets a
			// one-element list with the key whose long key id matches its title, and a page whose
			// key is gone is not reloaded.
			foreach(KeyDetailsPage page in m_viewList)
				page.ReloadKey(m_keys);
			
			foreach (KeyDetailsPage page in m_multiViewList)
			{
				foreach (PrimaryPublicKey key in m_keys)
				{
					if (page.Title == key.MaxKeyId(MaxKeyIdType.LongID))
					{
						keyList = new List<PrimaryPublicKey>();
						keyList.Add(key);
						page.ReloadKey(keyList);
					}
				}
			}
			
			if(dataGridView != null)
				ToggleTabs(title, dataGridView, false);
        }

		/// <summary>
		/// Commits edited pages of the upper list in order. Any exception is logged, skips the
		/// remaining pages, leaves Confirm enabled and returns false. m_isUpdateNeeded is set
		/// whether or not the save worked, because earlier pages may already have committed.
		/// </summary>
		private bool InternalSave()
		{
            using var logger = new GupAutomaticLogger();
            bool all = false;
			try
			{
				foreach(KeyDetailsPage page in m_viewList)
				{
					if(page.IsEdited())
						page.CommitChanges();
				}
				m_btnConfirm.Enabled = false;
                all = true;
			}
			catch(Exception e)
			{
				GupLogger.LogException(e, true, false);
			}
			
			m_isUpdateNeeded = true;
			return all;
		}

		private void MultiViewListViewSelectionChanged(object sender, System.EventArgs e)
		{
			if(m_lockSelectionEvents)
				return;

			// Mirrors ViewListViewSelectionChanged for the lower grid.
			using(new GupAutomaticLogger())
			{
				if(m_multiViewListView.SelectedRows.Count > 0)
				{
					m_lockSelectionEvents = true;
					m_viewListView.ClearSelection();
					m_lockSelectionEvents = false;
				}
            
				string title = GetSelectedRowTitle(m_multiViewListView);
				ToggleTabs(title, m_multiViewListView, false);
			}
		}

        /// <summary>
        /// Re-reads each key from the public keyring by its best key id and replaces the contents
        /// of m_keys with what is found, in the same order. A key that no longer yields a result is
        /// dropped, e.g. three keys with one removed from the keyring leave two. An empty list is
        /// left as it is.
        /// </summary>
        private void FindPrimaryKeysByManualDeletedSubkeys()
        {
            List<PrimaryKey> primaryKeys;
            using var logger = new GupAutomaticLogger();
            if (m_keys.Count > 0)
            {
                primaryKeys = new List<PrimaryKey>();
                foreach (PrimaryPublicKey publicKey in m_keys)
                {
                    List<PrimaryKey> primaryKeyList = GnuPGKeyList.Instance().PublicKeys(publicKey.BestKeyId, GnuPGKeyCacheObject.EKeyUsage.Encrypting | GnuPGKeyCacheObject.EKeyUsage.Signing, false);
                    if (primaryKeyList.Count > 0)
                        primaryKeys.Add(primaryKeyList[0] as PrimaryPublicKey);
                }

                // Cleared and refilled rather than reassigned, so the caller's list instance stays
                // in sync.
                m_keys.Clear();
                foreach (PrimaryKey primaryKey in primaryKeys)
                    m_keys.Add(primaryKey as PrimaryPublicKey);

                primaryKeys.Clear();
            }
        }

        /// <summary>
        /// Removes the selected key from the dialog. The grid row index is used as an index into
        /// m_keys, which works because the per-key pages were created in m_keys order and removals
        /// keep both lists aligned.
        /// </summary>
        private void OnMultiViewRemoveFromKeyring(object sender, System.EventArgs e)
		{
            KeyDetailsDisplay keyDetailsPage;
            using var logger = new GupAutomaticLogger();

			if(m_multiViewListView.SelectedRows.Count <= 0)
				return;
			keyDetailsPage = m_multiViewListView.SelectedRows[0].DataBoundItem as KeyDetailsDisplay;
			PrimaryPublicKey primaryKey = GetPrimaryKey(m_multiViewListView.SelectedRows[0].Index);
            if (primaryKey == null)
				return;

            m_keys.Remove(primaryKey);
			m_multiViewList.Remove(keyDetailsPage);
			keyDetailsPage.Visible = false;
			keyDetailsPage.Dispose();

			// Removing the last key closes the dialog before the keyring step below, so that key
			// is not deleted from the keyring.
			if(m_multiViewList.Count == 0)
			{
				Close();
				return;
			}

			// Only keys that arrived through an import are deleted from the keyring; keys from the
			// keyring or a key server are only removed from the view.
			if(m_shownFrom == EDetailsShownFrom.Import)
				GnuPG.DeletePublicKey(primaryKey.Fingerprint);

			FindPrimaryKeysByManualDeletedSubkeys();

			// With one key left, the lower grid is hidden, the icon changes to the single-key one
			// and the shared pages are reloaded before the start page is shown again.
			if(m_multiViewListView.Rows.Count == 1)
			{
				m_multiViewListView.Visible	= false;
				Icon						= Icon.FromHandle(UiResources.ResourceImage15().GetHicon());
				UpdateKeyAfterDelete();
				ToggleTabs(m_startPageTitle, m_viewListView, false);
            }
			else
			{
				// Makes sure a row stays selected by picking the last one, then forces the first
				// key's page to show, whatever the previous page was.
				if(m_multiViewListView.SelectedRows.Count == 0)
				m_multiViewListView.Rows[m_multiViewListView.Rows.Count-1].Selected = true;
            
				primaryKey = GetPrimaryKey(0);

				if(primaryKey != null)
					ToggleTabs(primaryKey.MaxKeyId(MaxKeyIdType.LongID), m_multiViewListView, true);
			
				UpdateKeyAfterDelete();
			}
		}

        private void UpdateKeyAfterDelete()
        {
            using var logger = new GupAutomaticLogger();
            foreach (KeyDetailsPage page in m_viewList)
                page.ReloadKey(m_keys);
        }

        /// <summary>
        /// Indexes m_keys directly; an index beyond the list throws ArgumentOutOfRangeException.
        /// </summary>
        private PrimaryPublicKey GetPrimaryKey(int index)
        {
            return m_keys[index];
        }

        /// <summary>
        /// A right-click on a data row selects that row before the context menu opens, so the
        /// delete item acts on the row under the pointer; clicks on header rows are ignored.
        /// </summary>
        private void OnMultiViewListCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0)
            {
                return;
            }
            m_multiViewListView.CurrentCell = m_multiViewListView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (m_multiViewListView.Rows[e.RowIndex].Selected)
            {
                return;
            }
            m_multiViewListView.ClearSelection();
            m_multiViewListView.Rows[e.RowIndex].Selected = true;
        }
		#endregion

		#region Designer
		/// <summary>
		/// Builds two grids with matching columns, the upper for the shared pages and the lower for
		/// per-key pages with the delete context menu, places them beside the shared page container
		/// and the button row, and hooks the grid selection handlers and Shown handler.
		/// </summary>
		private void InitializeComponent()
		{
			m_components = new System.ComponentModel.Container();
			DataGridViewCellStyle viewHeaderStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle viewCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle viewRowHeaderStyle = new DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GupKeyDetails));
			DataGridViewCellStyle multiViewHeaderStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle multiViewCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle multiViewRowHeaderStyle = new DataGridViewCellStyle();
			m_viewListView = new DataGridView();
			m_viewListImageColumn = new DataGridViewImageColumn();
			m_viewListTitleColumn = new DataGridViewTextBoxColumn();
			m_viewListValidUntilColumn = new DataGridViewTextBoxColumn();
			m_viewListIsExpiredColumn = new DataGridViewCheckBoxColumn();
			m_viewListIdentityNameColumn = new DataGridViewTextBoxColumn();
			m_viewListDstColumn = new DataGridViewTextBoxColumn();
			m_viewListIdentityAddressColumn = new DataGridViewTextBoxColumn();
			m_viewListIsRevokedColumn = new DataGridViewCheckBoxColumn();
			m_viewListIdentityFingerprintColumn = new DataGridViewTextBoxColumn();
			m_viewListIdentityCommentColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyIdColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyFingerprintColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyCreateTimeColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyValidUntilColumn = new DataGridViewCheckBoxColumn();
			m_viewListSubKeyAlgoColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyLengthColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyDisabledColumn = new DataGridViewImageColumn();
			m_viewListSubKeyIsRevokedColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyUsageColumn = new DataGridViewCheckBoxColumn();
			m_viewListSubKeyListItemIconColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyListItemIsCardKeyColumn = new DataGridViewTextBoxColumn();
			m_viewListGRIPColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyListItemIsInViewColumn = new DataGridViewTextBoxColumn();
			m_viewListSubKeyListItemValueColumn = new DataGridViewCheckBoxColumn();
			m_viewListSubKeyListItemValue2Column = new DataGridViewTextBoxColumn();
			m_viewListTextColumn1 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn2 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn3 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn4 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn5 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn6 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn7 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn8 = new DataGridViewTextBoxColumn();
			m_viewListCheckColumn1 = new DataGridViewCheckBoxColumn();
			m_viewListCheckColumn2 = new DataGridViewCheckBoxColumn();
			m_viewListCheckColumn3 = new DataGridViewCheckBoxColumn();
			m_viewListTextColumn10 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn11 = new DataGridViewTextBoxColumn();
			m_viewListTextColumn9 = new DataGridViewTextBoxColumn();
			m_mainLayout = new TableLayoutPanel();
			m_buttonLayout = new TableLayoutPanel();
			m_btnConfirm = new Button();
			m_cancelButton = new Button();
			m_okButton = new Button();
			m_detailsContainer = new Panel();
			m_masterUserLayout = new TableLayoutPanel();
			m_multiViewListView = new DataGridView();
			dataGridViewImageColumn1 = new DataGridViewImageColumn();
			dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn2 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn6 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn7 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn8 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn3 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn9 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn10 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn11 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn12 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn13 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn4 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn14 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn15 = new DataGridViewTextBoxColumn();
			dataGridViewImageColumn2 = new DataGridViewImageColumn();
			dataGridViewTextBoxColumn17 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn5 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn18 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn19 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn6 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn20 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn21 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn22 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn23 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn24 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn25 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn26 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn27 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn28 = new DataGridViewTextBoxColumn();
			dataGridViewCheckBoxColumn7 = new DataGridViewCheckBoxColumn();
			dataGridViewCheckBoxColumn8 = new DataGridViewCheckBoxColumn();
			dataGridViewCheckBoxColumn9 = new DataGridViewCheckBoxColumn();
			dataGridViewTextBoxColumn29 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn30 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn31 = new DataGridViewTextBoxColumn();
			m_multiViewContextMenu = new ContextMenuStrip(m_components);
			m_deleteFromKeyringContextMenuItem = new ToolStripMenuItem();
			m_viewListSubKeyListItemValueToolTipColumn = new DataGridViewTextBoxColumn();
			m_noKeyPanel = new Panel();
			m_noKeyLabel = new Label();
			BindingSource viewListBindingSource = new BindingSource(m_components);
			BindingSource multiViewListBindingSource = new BindingSource(m_components);
			((System.ComponentModel.ISupportInitialize)viewListBindingSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)multiViewListBindingSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)m_viewListView).BeginInit();
			m_mainLayout.SuspendLayout();
			m_buttonLayout.SuspendLayout();
			m_masterUserLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)m_multiViewListView).BeginInit();
			m_multiViewContextMenu.SuspendLayout();
			m_noKeyPanel.SuspendLayout();
			SuspendLayout();
			// 
			// viewListBindingSource
			// 
			viewListBindingSource.AllowNew = false;
			viewListBindingSource.DataSource = typeof(KeyDetailsPage);
			// 
			// multiViewListBindingSource
			// 
			multiViewListBindingSource.AllowNew = false;
			multiViewListBindingSource.DataSource = typeof(KeyDetailsPage);
			// 
			// m_viewListView
			// 
			m_viewListView.AllowUserToAddRows = false;
			m_viewListView.AllowUserToDeleteRows = false;
			m_viewListView.AllowUserToResizeRows = false;
			m_viewListView.AutoGenerateColumns = false;
			m_viewListView.BackgroundColor = Color.White;
			m_viewListView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			viewHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			viewHeaderStyle.BackColor = SystemColors.Control;
			viewHeaderStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			viewHeaderStyle.ForeColor = SystemColors.WindowText;
			viewHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			viewHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			viewHeaderStyle.WrapMode = DataGridViewTriState.True;
			m_viewListView.ColumnHeadersDefaultCellStyle = viewHeaderStyle;
			m_viewListView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			m_viewListView.ColumnHeadersVisible = false;
			m_viewListView.Columns.AddRange(new DataGridViewColumn[] {
				m_viewListImageColumn,
				m_viewListTitleColumn,
				m_viewListValidUntilColumn,
				m_viewListIsExpiredColumn,
				m_viewListIdentityNameColumn,
				m_viewListDstColumn,
				m_viewListIdentityAddressColumn,
				m_viewListIsRevokedColumn,
				m_viewListIdentityFingerprintColumn,
				m_viewListIdentityCommentColumn,
				m_viewListSubKeyIdColumn,
				m_viewListSubKeyFingerprintColumn,
				m_viewListSubKeyCreateTimeColumn,
				m_viewListSubKeyValidUntilColumn,
				m_viewListSubKeyAlgoColumn,
				m_viewListSubKeyLengthColumn,
				m_viewListSubKeyDisabledColumn,
				m_viewListSubKeyIsRevokedColumn,
				m_viewListSubKeyUsageColumn,
				m_viewListSubKeyListItemIconColumn,
				m_viewListSubKeyListItemIsCardKeyColumn,
				m_viewListGRIPColumn,
				m_viewListSubKeyListItemIsInViewColumn,
				m_viewListSubKeyListItemValueColumn,
				m_viewListSubKeyListItemValue2Column,
				m_viewListTextColumn1,
				m_viewListTextColumn2,
				m_viewListTextColumn3,
				m_viewListTextColumn4,
				m_viewListTextColumn5,
				m_viewListTextColumn6,
				m_viewListTextColumn7,
				m_viewListTextColumn8,
				m_viewListCheckColumn1,
				m_viewListCheckColumn2,
				m_viewListCheckColumn3,
				m_viewListTextColumn10,
				m_viewListTextColumn11,
				m_viewListTextColumn9});
			m_viewListView.DataSource = viewListBindingSource;
			viewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			viewCellStyle.BackColor = SystemColors.Window;
			viewCellStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			viewCellStyle.ForeColor = SystemColors.ControlText;
			viewCellStyle.SelectionBackColor = SystemColors.Highlight;
			viewCellStyle.SelectionForeColor = SystemColors.HighlightText;
			viewCellStyle.WrapMode = DataGridViewTriState.False;
			m_viewListView.DefaultCellStyle = viewCellStyle;
			resources.ApplyResources(m_viewListView, StringResolver.GetString(249577834));
			m_viewListView.MultiSelect = false;
			m_viewListView.Name = StringResolver.GetString(249577834);
			m_viewListView.ReadOnly = true;
			viewRowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			viewRowHeaderStyle.BackColor = SystemColors.Control;
			viewRowHeaderStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			viewRowHeaderStyle.ForeColor = SystemColors.WindowText;
			viewRowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			viewRowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			viewRowHeaderStyle.WrapMode = DataGridViewTriState.True;
			m_viewListView.RowHeadersDefaultCellStyle = viewRowHeaderStyle;
			m_viewListView.RowHeadersVisible = false;
			m_viewListView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			m_viewListView.StandardTab = true;
			m_viewListView.SelectionChanged += new EventHandler(ViewListViewSelectionChanged);
			// 
			// view list columns
			// 
			m_viewListImageColumn.DataPropertyName = StringResolver.GetString(249577620);
			resources.ApplyResources(m_viewListImageColumn, StringResolver.GetString(249577620));
			m_viewListImageColumn.Name = StringResolver.GetString(249577620);
			m_viewListImageColumn.ReadOnly = true;
			m_viewListImageColumn.Resizable = DataGridViewTriState.False;
			m_viewListTitleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			m_viewListTitleColumn.DataPropertyName = StringResolver.GetString(249577611);
			resources.ApplyResources(m_viewListTitleColumn, StringResolver.GetString(249577611));
			m_viewListTitleColumn.Name = StringResolver.GetString(249577611);
			m_viewListTitleColumn.ReadOnly = true;
			m_viewListTitleColumn.Resizable = DataGridViewTriState.False;
			m_viewListValidUntilColumn.DataPropertyName = StringResolver.GetString(249577611);
			resources.ApplyResources(m_viewListValidUntilColumn, StringResolver.GetString(249577663));
			m_viewListValidUntilColumn.Name = StringResolver.GetString(249577663);
			m_viewListValidUntilColumn.ReadOnly = true;
			m_viewListIsExpiredColumn.DataPropertyName = StringResolver.GetString(249577684);
			resources.ApplyResources(m_viewListIsExpiredColumn, StringResolver.GetString(249577675));
			m_viewListIsExpiredColumn.Name = StringResolver.GetString(249577675);
			m_viewListIsExpiredColumn.ReadOnly = true;
			m_viewListIdentityNameColumn.DataPropertyName = StringResolver.GetString(249577500);
			resources.ApplyResources(m_viewListIdentityNameColumn, StringResolver.GetString(249577487));
			m_viewListIdentityNameColumn.Name = StringResolver.GetString(249577487);
			m_viewListIdentityNameColumn.ReadOnly = true;
			m_viewListDstColumn.DataPropertyName = StringResolver.GetString(249577507);
			resources.ApplyResources(m_viewListDstColumn, StringResolver.GetString(249577550));
			m_viewListDstColumn.Name = StringResolver.GetString(249577550);
			m_viewListDstColumn.ReadOnly = true;
			m_viewListIdentityAddressColumn.DataPropertyName = StringResolver.GetString(249577570);
			resources.ApplyResources(m_viewListIdentityAddressColumn, StringResolver.GetString(249581452));
			m_viewListIdentityAddressColumn.Name = StringResolver.GetString(249581452);
			m_viewListIdentityAddressColumn.ReadOnly = true;
			m_viewListIsRevokedColumn.DataPropertyName = StringResolver.GetString(249581479);
			resources.ApplyResources(m_viewListIsRevokedColumn, StringResolver.GetString(249581520));
			m_viewListIsRevokedColumn.Name = StringResolver.GetString(249581520);
			m_viewListIsRevokedColumn.ReadOnly = true;
			m_viewListIdentityFingerprintColumn.DataPropertyName = StringResolver.GetString(249581547);
			resources.ApplyResources(m_viewListIdentityFingerprintColumn, StringResolver.GetString(249581330));
			m_viewListIdentityFingerprintColumn.Name = StringResolver.GetString(249581330);
			m_viewListIdentityFingerprintColumn.ReadOnly = true;
			m_viewListIdentityCommentColumn.DataPropertyName = StringResolver.GetString(249581346);
			resources.ApplyResources(m_viewListIdentityCommentColumn, StringResolver.GetString(249581386));
			m_viewListIdentityCommentColumn.Name = StringResolver.GetString(249581386);
			m_viewListIdentityCommentColumn.ReadOnly = true;
			m_viewListSubKeyIdColumn.DataPropertyName = StringResolver.GetString(249581211);
			resources.ApplyResources(m_viewListSubKeyIdColumn, StringResolver.GetString(249581247));
			m_viewListSubKeyIdColumn.Name = StringResolver.GetString(249581247);
			m_viewListSubKeyIdColumn.ReadOnly = true;
			m_viewListSubKeyFingerprintColumn.DataPropertyName = StringResolver.GetString(249581252);
			resources.ApplyResources(m_viewListSubKeyFingerprintColumn, StringResolver.GetString(249581297));
			m_viewListSubKeyFingerprintColumn.Name = StringResolver.GetString(249581297);
			m_viewListSubKeyFingerprintColumn.ReadOnly = true;
			m_viewListSubKeyCreateTimeColumn.DataPropertyName = StringResolver.GetString(249581063);
			resources.ApplyResources(m_viewListSubKeyCreateTimeColumn, StringResolver.GetString(249581100));
			m_viewListSubKeyCreateTimeColumn.Name = StringResolver.GetString(249581100);
			m_viewListSubKeyCreateTimeColumn.ReadOnly = true;
			m_viewListSubKeyValidUntilColumn.DataPropertyName = StringResolver.GetString(249581122);
			resources.ApplyResources(m_viewListSubKeyValidUntilColumn, StringResolver.GetString(249581170));
			m_viewListSubKeyValidUntilColumn.Name = StringResolver.GetString(249581170);
			m_viewListSubKeyValidUntilColumn.ReadOnly = true;
			m_viewListSubKeyAlgoColumn.DataPropertyName = StringResolver.GetString(249580932);
			resources.ApplyResources(m_viewListSubKeyAlgoColumn, StringResolver.GetString(249580985));
			m_viewListSubKeyAlgoColumn.Name = StringResolver.GetString(249580985);
			m_viewListSubKeyAlgoColumn.ReadOnly = true;
			m_viewListSubKeyLengthColumn.DataPropertyName = StringResolver.GetString(249581015);
			resources.ApplyResources(m_viewListSubKeyLengthColumn, StringResolver.GetString(249580999));
			m_viewListSubKeyLengthColumn.Name = StringResolver.GetString(249580999);
			m_viewListSubKeyLengthColumn.ReadOnly = true;
			m_viewListSubKeyDisabledColumn.DataPropertyName = StringResolver.GetString(249580824);
			resources.ApplyResources(m_viewListSubKeyDisabledColumn, StringResolver.GetString(249580806));
			m_viewListSubKeyDisabledColumn.Name = StringResolver.GetString(249580806);
			m_viewListSubKeyDisabledColumn.ReadOnly = true;
			m_viewListSubKeyIsRevokedColumn.DataPropertyName = StringResolver.GetString(249580891);
			resources.ApplyResources(m_viewListSubKeyIsRevokedColumn, StringResolver.GetString(249580927));
			m_viewListSubKeyIsRevokedColumn.Name = StringResolver.GetString(249580927);
			m_viewListSubKeyIsRevokedColumn.ReadOnly = true;
			m_viewListSubKeyUsageColumn.DataPropertyName = StringResolver.GetString(249580676);
			resources.ApplyResources(m_viewListSubKeyUsageColumn, StringResolver.GetString(249580723));
			m_viewListSubKeyUsageColumn.Name = StringResolver.GetString(249580723);
			m_viewListSubKeyUsageColumn.ReadOnly = true;
			m_viewListSubKeyListItemIconColumn.DataPropertyName = StringResolver.GetString(249580796);
			resources.ApplyResources(m_viewListSubKeyListItemIconColumn, StringResolver.GetString(249580779));
			m_viewListSubKeyListItemIconColumn.Name = StringResolver.GetString(249580779);
			m_viewListSubKeyListItemIconColumn.ReadOnly = true;
			m_viewListSubKeyListItemIsCardKeyColumn.DataPropertyName = StringResolver.GetString(249580603);
			resources.ApplyResources(m_viewListSubKeyListItemIsCardKeyColumn, StringResolver.GetString(249580584));
			m_viewListSubKeyListItemIsCardKeyColumn.Name = StringResolver.GetString(249580584);
			m_viewListSubKeyListItemIsCardKeyColumn.ReadOnly = true;
			m_viewListGRIPColumn.DataPropertyName = StringResolver.GetString(249580614);
			resources.ApplyResources(m_viewListGRIPColumn, StringResolver.GetString(249580657));
			m_viewListGRIPColumn.Name = StringResolver.GetString(249580657);
			m_viewListGRIPColumn.ReadOnly = true;
			m_viewListSubKeyListItemIsInViewColumn.DataPropertyName = StringResolver.GetString(249580421);
			resources.ApplyResources(m_viewListSubKeyListItemIsInViewColumn, StringResolver.GetString(249580472));
			m_viewListSubKeyListItemIsInViewColumn.Name = StringResolver.GetString(249580472);
			m_viewListSubKeyListItemIsInViewColumn.ReadOnly = true;
			m_viewListSubKeyListItemValueColumn.DataPropertyName = StringResolver.GetString(249580500);
			resources.ApplyResources(m_viewListSubKeyListItemValueColumn, StringResolver.GetString(249580490));
			m_viewListSubKeyListItemValueColumn.Name = StringResolver.GetString(249580490);
			m_viewListSubKeyListItemValueColumn.ReadOnly = true;
			m_viewListSubKeyListItemValue2Column.DataPropertyName = StringResolver.GetString(249580514);
			resources.ApplyResources(m_viewListSubKeyListItemValue2Column, StringResolver.GetString(249580309));
			m_viewListSubKeyListItemValue2Column.Name = StringResolver.GetString(249580309);
			m_viewListSubKeyListItemValue2Column.ReadOnly = true;
			m_viewListTextColumn1.DataPropertyName = StringResolver.GetString(249580337);
			resources.ApplyResources(m_viewListTextColumn1, StringResolver.GetString(249580321));
			m_viewListTextColumn1.Name = StringResolver.GetString(249580321);
			m_viewListTextColumn1.ReadOnly = true;
			m_viewListTextColumn2.DataPropertyName = StringResolver.GetString(249580410);
			resources.ApplyResources(m_viewListTextColumn2, StringResolver.GetString(249580393));
			m_viewListTextColumn2.Name = StringResolver.GetString(249580393);
			m_viewListTextColumn2.ReadOnly = true;
			m_viewListTextColumn3.DataPropertyName = StringResolver.GetString(249580161);
			resources.ApplyResources(m_viewListTextColumn3, StringResolver.GetString(249580214));
			m_viewListTextColumn3.Name = StringResolver.GetString(249580214);
			m_viewListTextColumn3.ReadOnly = true;
			m_viewListTextColumn4.DataPropertyName = StringResolver.GetString(249580236);
			resources.ApplyResources(m_viewListTextColumn4, StringResolver.GetString(249580286));
			m_viewListTextColumn4.Name = StringResolver.GetString(249580286);
			m_viewListTextColumn4.ReadOnly = true;
			m_viewListTextColumn5.DataPropertyName = StringResolver.GetString(249580049);
			resources.ApplyResources(m_viewListTextColumn5, StringResolver.GetString(249580035));
			m_viewListTextColumn5.Name = StringResolver.GetString(249580035);
			m_viewListTextColumn5.ReadOnly = true;
			m_viewListTextColumn6.DataPropertyName = StringResolver.GetString(249580118);
			resources.ApplyResources(m_viewListTextColumn6, StringResolver.GetString(249580096));
			m_viewListTextColumn6.Name = StringResolver.GetString(249580096);
			m_viewListTextColumn6.ReadOnly = true;
			m_viewListTextColumn7.DataPropertyName = StringResolver.GetString(249579931);
			resources.ApplyResources(m_viewListTextColumn7, StringResolver.GetString(249579918));
			m_viewListTextColumn7.Name = StringResolver.GetString(249579918);
			m_viewListTextColumn7.ReadOnly = true;
			m_viewListTextColumn8.DataPropertyName = StringResolver.GetString(249579946);
			resources.ApplyResources(m_viewListTextColumn8, StringResolver.GetString(249579993));
			m_viewListTextColumn8.Name = StringResolver.GetString(249579993);
			m_viewListTextColumn8.ReadOnly = true;
			m_viewListCheckColumn1.DataPropertyName = StringResolver.GetString(249580017);
			resources.ApplyResources(m_viewListCheckColumn1, StringResolver.GetString(249580007));
			m_viewListCheckColumn1.Name = StringResolver.GetString(249580007);
			m_viewListCheckColumn1.ReadOnly = true;
			m_viewListCheckColumn2.DataPropertyName = StringResolver.GetString(249579839);
			resources.ApplyResources(m_viewListCheckColumn2, StringResolver.GetString(249579819));
			m_viewListCheckColumn2.Name = StringResolver.GetString(249579819);
			m_viewListCheckColumn2.ReadOnly = true;
			m_viewListCheckColumn3.DataPropertyName = StringResolver.GetString(249579897);
			resources.ApplyResources(m_viewListCheckColumn3, StringResolver.GetString(249579887));
			m_viewListCheckColumn3.Name = StringResolver.GetString(249579887);
			m_viewListCheckColumn3.ReadOnly = true;
			m_viewListTextColumn10.DataPropertyName = StringResolver.GetString(249579655);
			resources.ApplyResources(m_viewListTextColumn10, StringResolver.GetString(249579701));
			m_viewListTextColumn10.Name = StringResolver.GetString(249579701);
			m_viewListTextColumn10.ReadOnly = true;
			m_viewListTextColumn11.DataPropertyName = StringResolver.GetString(249579724);
			resources.ApplyResources(m_viewListTextColumn11, StringResolver.GetString(249579714));
			m_viewListTextColumn11.Name = StringResolver.GetString(249579714);
			m_viewListTextColumn11.ReadOnly = true;
			m_viewListTextColumn9.DataPropertyName = StringResolver.GetString(249579545);
			resources.ApplyResources(m_viewListTextColumn9, StringResolver.GetString(249579539));
			m_viewListTextColumn9.Name = StringResolver.GetString(249579539);
			m_viewListTextColumn9.ReadOnly = true;
			// 
			// m_mainLayout
			// 
			m_mainLayout.BackColor = SystemColors.Control;
			resources.ApplyResources(m_mainLayout, StringResolver.GetString(249579566));
			m_mainLayout.Controls.Add(m_buttonLayout, 1, 2);
			m_mainLayout.Controls.Add(m_detailsContainer, 1, 0);
			m_mainLayout.Controls.Add(m_masterUserLayout, 0, 0);
			m_mainLayout.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
			m_mainLayout.Name = StringResolver.GetString(249579566);
			// 
			// m_buttonLayout
			// 
			resources.ApplyResources(m_buttonLayout, StringResolver.GetString(249579610));
			m_buttonLayout.Controls.Add(m_btnConfirm, 3, 0);
			m_buttonLayout.Controls.Add(m_cancelButton, 2, 0);
			m_buttonLayout.Controls.Add(m_okButton, 1, 0);
			m_buttonLayout.Name = StringResolver.GetString(249579610);
			// 
			// m_btnConfirm
			// 
			resources.ApplyResources(m_btnConfirm, StringResolver.GetString(249579586));
			m_btnConfirm.DialogResult = DialogResult.Abort;
			m_btnConfirm.Name = StringResolver.GetString(249579586);
			m_btnConfirm.UseVisualStyleBackColor = true;
			m_btnConfirm.Click += new EventHandler(OnBtnConfirmClick);
			// 
			// m_cancelButton
			// 
			resources.ApplyResources(m_cancelButton, StringResolver.GetString(249579633));
			m_cancelButton.DialogResult = DialogResult.Abort;
			m_cancelButton.Name = StringResolver.GetString(249579633);
			m_cancelButton.UseVisualStyleBackColor = true;
			m_cancelButton.Click += new EventHandler(OnCancelButtonClick);
			// 
			// m_okButton
			// 
			resources.ApplyResources(m_okButton, StringResolver.GetString(249579617));
			m_okButton.Name = StringResolver.GetString(249579617);
			m_okButton.UseVisualStyleBackColor = true;
			m_okButton.Click += new EventHandler(OnOkButtonClick);
			// 
			// m_detailsContainer
			// 
			resources.ApplyResources(m_detailsContainer, StringResolver.GetString(249583509));
			m_detailsContainer.BackColor = SystemColors.Control;
			m_detailsContainer.Name = StringResolver.GetString(249583509);
			m_mainLayout.SetRowSpan(m_detailsContainer, 2);
			// 
			// m_masterUserLayout
			// 
			resources.ApplyResources(m_masterUserLayout, StringResolver.GetString(249583495));
			m_masterUserLayout.Controls.Add(m_multiViewListView, 0, 1);
			m_masterUserLayout.Controls.Add(m_viewListView, 0, 0);
			m_masterUserLayout.Name = StringResolver.GetString(249583495);
			m_mainLayout.SetRowSpan(m_masterUserLayout, 2);
			// 
			// m_multiViewListView
			// 
			m_multiViewListView.AllowUserToAddRows = false;
			m_multiViewListView.AllowUserToDeleteRows = false;
			m_multiViewListView.AllowUserToResizeRows = false;
			m_multiViewListView.AutoGenerateColumns = false;
			m_multiViewListView.BackgroundColor = Color.White;
			m_multiViewListView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			multiViewHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			multiViewHeaderStyle.BackColor = SystemColors.Control;
			multiViewHeaderStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			multiViewHeaderStyle.ForeColor = SystemColors.WindowText;
			multiViewHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			multiViewHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			multiViewHeaderStyle.WrapMode = DataGridViewTriState.True;
			m_multiViewListView.ColumnHeadersDefaultCellStyle = multiViewHeaderStyle;
			m_multiViewListView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			m_multiViewListView.ColumnHeadersVisible = false;
			m_multiViewListView.Columns.AddRange(new DataGridViewColumn[] {
				dataGridViewImageColumn1,
				dataGridViewTextBoxColumn1,
				dataGridViewTextBoxColumn4,
				dataGridViewCheckBoxColumn2,
				dataGridViewTextBoxColumn6,
				dataGridViewTextBoxColumn7,
				dataGridViewTextBoxColumn8,
				dataGridViewCheckBoxColumn3,
				dataGridViewTextBoxColumn9,
				dataGridViewTextBoxColumn10,
				dataGridViewTextBoxColumn11,
				dataGridViewTextBoxColumn12,
				dataGridViewTextBoxColumn13,
				dataGridViewCheckBoxColumn4,
				dataGridViewTextBoxColumn14,
				dataGridViewTextBoxColumn15,
				dataGridViewImageColumn2,
				dataGridViewTextBoxColumn17,
				dataGridViewCheckBoxColumn5,
				dataGridViewTextBoxColumn18,
				dataGridViewTextBoxColumn19,
				dataGridViewTextBoxColumn3,
				dataGridViewTextBoxColumn5,
				dataGridViewCheckBoxColumn6,
				dataGridViewTextBoxColumn20,
				dataGridViewTextBoxColumn21,
				dataGridViewTextBoxColumn22,
				dataGridViewTextBoxColumn23,
				dataGridViewTextBoxColumn24,
				dataGridViewTextBoxColumn25,
				dataGridViewTextBoxColumn26,
				dataGridViewTextBoxColumn27,
				dataGridViewTextBoxColumn28,
				dataGridViewCheckBoxColumn7,
				dataGridViewCheckBoxColumn8,
				dataGridViewCheckBoxColumn9,
				dataGridViewTextBoxColumn29,
				dataGridViewTextBoxColumn30,
				dataGridViewTextBoxColumn31});
			m_multiViewListView.ContextMenuStrip = m_multiViewContextMenu;
			m_multiViewListView.DataSource = viewListBindingSource;
			multiViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			multiViewCellStyle.BackColor = SystemColors.Window;
			multiViewCellStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			multiViewCellStyle.ForeColor = SystemColors.ControlText;
			multiViewCellStyle.SelectionBackColor = SystemColors.Highlight;
			multiViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
			multiViewCellStyle.WrapMode = DataGridViewTriState.False;
			m_multiViewListView.DefaultCellStyle = multiViewCellStyle;
			resources.ApplyResources(m_multiViewListView, StringResolver.GetString(249583538));
			m_multiViewListView.MultiSelect = false;
			m_multiViewListView.Name = StringResolver.GetString(249583538);
			m_multiViewListView.ReadOnly = true;
			multiViewRowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			multiViewRowHeaderStyle.BackColor = SystemColors.Control;
			multiViewRowHeaderStyle.Font = new Font(StringResolver.GetString(249577799), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			multiViewRowHeaderStyle.ForeColor = SystemColors.WindowText;
			multiViewRowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
			multiViewRowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			multiViewRowHeaderStyle.WrapMode = DataGridViewTriState.True;
			m_multiViewListView.RowHeadersDefaultCellStyle = multiViewRowHeaderStyle;
			m_multiViewListView.RowHeadersVisible = false;
			m_multiViewListView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			m_multiViewListView.StandardTab = true;
			m_multiViewListView.CellMouseDown += new DataGridViewCellMouseEventHandler(OnMultiViewListCellMouseDown);
			m_multiViewListView.SelectionChanged += new EventHandler(MultiViewListViewSelectionChanged);
			// 
			// multi view list columns
			// 
			dataGridViewImageColumn1.DataPropertyName = StringResolver.GetString(249577620);
			resources.ApplyResources(dataGridViewImageColumn1, StringResolver.GetString(249583520));
			dataGridViewImageColumn1.Name = StringResolver.GetString(249583520);
			dataGridViewImageColumn1.ReadOnly = true;
			dataGridViewImageColumn1.Resizable = DataGridViewTriState.False;
			dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewTextBoxColumn1.DataPropertyName = StringResolver.GetString(249577611);
			resources.ApplyResources(dataGridViewTextBoxColumn1, StringResolver.GetString(249583559));
			dataGridViewTextBoxColumn1.Name = StringResolver.GetString(249583559);
			dataGridViewTextBoxColumn1.ReadOnly = true;
			dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
			dataGridViewTextBoxColumn4.DataPropertyName = StringResolver.GetString(249577611);
			resources.ApplyResources(dataGridViewTextBoxColumn4, StringResolver.GetString(249583584));
			dataGridViewTextBoxColumn4.Name = StringResolver.GetString(249583584);
			dataGridViewTextBoxColumn4.ReadOnly = true;
			dataGridViewCheckBoxColumn2.DataPropertyName = StringResolver.GetString(249577684);
			resources.ApplyResources(dataGridViewCheckBoxColumn2, StringResolver.GetString(249583361));
			dataGridViewCheckBoxColumn2.Name = StringResolver.GetString(249583361);
			dataGridViewCheckBoxColumn2.ReadOnly = true;
			dataGridViewTextBoxColumn6.DataPropertyName = StringResolver.GetString(249577500);
			resources.ApplyResources(dataGridViewTextBoxColumn6, StringResolver.GetString(249583395));
			dataGridViewTextBoxColumn6.Name = StringResolver.GetString(249583395);
			dataGridViewTextBoxColumn6.ReadOnly = true;
			dataGridViewTextBoxColumn7.DataPropertyName = StringResolver.GetString(249577507);
			resources.ApplyResources(dataGridViewTextBoxColumn7, StringResolver.GetString(249583484));
			dataGridViewTextBoxColumn7.Name = StringResolver.GetString(249583484);
			dataGridViewTextBoxColumn7.ReadOnly = true;
			dataGridViewTextBoxColumn8.DataPropertyName = StringResolver.GetString(249577570);
			resources.ApplyResources(dataGridViewTextBoxColumn8, StringResolver.GetString(249583261));
			dataGridViewTextBoxColumn8.Name = StringResolver.GetString(249583261);
			dataGridViewTextBoxColumn8.ReadOnly = true;
			dataGridViewCheckBoxColumn3.DataPropertyName = StringResolver.GetString(249581479);
			resources.ApplyResources(dataGridViewCheckBoxColumn3, StringResolver.GetString(249583294));
			dataGridViewCheckBoxColumn3.Name = StringResolver.GetString(249583294);
			dataGridViewCheckBoxColumn3.ReadOnly = true;
			dataGridViewTextBoxColumn9.DataPropertyName = StringResolver.GetString(249581547);
			resources.ApplyResources(dataGridViewTextBoxColumn9, StringResolver.GetString(249583320));
			dataGridViewTextBoxColumn9.Name = StringResolver.GetString(249583320);
			dataGridViewTextBoxColumn9.ReadOnly = true;
			dataGridViewTextBoxColumn10.DataPropertyName = StringResolver.GetString(249581346);
			resources.ApplyResources(dataGridViewTextBoxColumn10, StringResolver.GetString(249583353));
			dataGridViewTextBoxColumn10.Name = StringResolver.GetString(249583353);
			dataGridViewTextBoxColumn10.ReadOnly = true;
			dataGridViewTextBoxColumn11.DataPropertyName = StringResolver.GetString(249581211);
			resources.ApplyResources(dataGridViewTextBoxColumn11, StringResolver.GetString(249583130));
			dataGridViewTextBoxColumn11.Name = StringResolver.GetString(249583130);
			dataGridViewTextBoxColumn11.ReadOnly = true;
			dataGridViewTextBoxColumn12.DataPropertyName = StringResolver.GetString(249581252);
			resources.ApplyResources(dataGridViewTextBoxColumn12, StringResolver.GetString(249583156));
			dataGridViewTextBoxColumn12.Name = StringResolver.GetString(249583156);
			dataGridViewTextBoxColumn12.ReadOnly = true;
			dataGridViewTextBoxColumn13.DataPropertyName = StringResolver.GetString(249581063);
			resources.ApplyResources(dataGridViewTextBoxColumn13, StringResolver.GetString(249583190));
			dataGridViewTextBoxColumn13.Name = StringResolver.GetString(249583190);
			dataGridViewTextBoxColumn13.ReadOnly = true;
			dataGridViewCheckBoxColumn4.DataPropertyName = StringResolver.GetString(249581122);
			resources.ApplyResources(dataGridViewCheckBoxColumn4, StringResolver.GetString(249583216));
			dataGridViewCheckBoxColumn4.Name = StringResolver.GetString(249583216);
			dataGridViewCheckBoxColumn4.ReadOnly = true;
			dataGridViewTextBoxColumn14.DataPropertyName = StringResolver.GetString(249580932);
			resources.ApplyResources(dataGridViewTextBoxColumn14, StringResolver.GetString(249582994));
			dataGridViewTextBoxColumn14.Name = StringResolver.GetString(249582994);
			dataGridViewTextBoxColumn14.ReadOnly = true;
			dataGridViewTextBoxColumn15.DataPropertyName = StringResolver.GetString(249581015);
			resources.ApplyResources(dataGridViewTextBoxColumn15, StringResolver.GetString(249583020));
			dataGridViewTextBoxColumn15.Name = StringResolver.GetString(249583020);
			dataGridViewTextBoxColumn15.ReadOnly = true;
			dataGridViewImageColumn2.DataPropertyName = StringResolver.GetString(249580824);
			resources.ApplyResources(dataGridViewImageColumn2, StringResolver.GetString(249583054));
			dataGridViewImageColumn2.Name = StringResolver.GetString(249583054);
			dataGridViewImageColumn2.ReadOnly = true;
			dataGridViewTextBoxColumn17.DataPropertyName = StringResolver.GetString(249580891);
			resources.ApplyResources(dataGridViewTextBoxColumn17, StringResolver.GetString(249583085));
			dataGridViewTextBoxColumn17.Name = StringResolver.GetString(249583085);
			dataGridViewTextBoxColumn17.ReadOnly = true;
			dataGridViewCheckBoxColumn5.DataPropertyName = StringResolver.GetString(249580676);
			resources.ApplyResources(dataGridViewCheckBoxColumn5, StringResolver.GetString(249582863));
			dataGridViewCheckBoxColumn5.Name = StringResolver.GetString(249582863);
			dataGridViewCheckBoxColumn5.ReadOnly = true;
			dataGridViewTextBoxColumn18.DataPropertyName = StringResolver.GetString(249580796);
			resources.ApplyResources(dataGridViewTextBoxColumn18, StringResolver.GetString(249582889));
			dataGridViewTextBoxColumn18.Name = StringResolver.GetString(249582889);
			dataGridViewTextBoxColumn18.ReadOnly = true;
			dataGridViewTextBoxColumn19.DataPropertyName = StringResolver.GetString(249580603);
			resources.ApplyResources(dataGridViewTextBoxColumn19, StringResolver.GetString(249582923));
			dataGridViewTextBoxColumn19.Name = StringResolver.GetString(249582923);
			dataGridViewTextBoxColumn19.ReadOnly = true;
			dataGridViewTextBoxColumn3.DataPropertyName = StringResolver.GetString(249580614);
			resources.ApplyResources(dataGridViewTextBoxColumn3, StringResolver.GetString(249582949));
			dataGridViewTextBoxColumn3.Name = StringResolver.GetString(249582949);
			dataGridViewTextBoxColumn3.ReadOnly = true;
			dataGridViewTextBoxColumn5.DataPropertyName = StringResolver.GetString(249580421);
			resources.ApplyResources(dataGridViewTextBoxColumn5, StringResolver.GetString(249582727));
			dataGridViewTextBoxColumn5.Name = StringResolver.GetString(249582727);
			dataGridViewTextBoxColumn5.ReadOnly = true;
			dataGridViewCheckBoxColumn6.DataPropertyName = StringResolver.GetString(249580500);
			resources.ApplyResources(dataGridViewCheckBoxColumn6, StringResolver.GetString(249582753));
			dataGridViewCheckBoxColumn6.Name = StringResolver.GetString(249582753);
			dataGridViewCheckBoxColumn6.ReadOnly = true;
			dataGridViewTextBoxColumn20.DataPropertyName = StringResolver.GetString(249580514);
			resources.ApplyResources(dataGridViewTextBoxColumn20, StringResolver.GetString(249582787));
			dataGridViewTextBoxColumn20.Name = StringResolver.GetString(249582787);
			dataGridViewTextBoxColumn20.ReadOnly = true;
			dataGridViewTextBoxColumn21.DataPropertyName = StringResolver.GetString(249580337);
			resources.ApplyResources(dataGridViewTextBoxColumn21, StringResolver.GetString(249582621));
			dataGridViewTextBoxColumn21.Name = StringResolver.GetString(249582621);
			dataGridViewTextBoxColumn21.ReadOnly = true;
			dataGridViewTextBoxColumn22.DataPropertyName = StringResolver.GetString(249580410);
			resources.ApplyResources(dataGridViewTextBoxColumn22, StringResolver.GetString(249582655));
			dataGridViewTextBoxColumn22.Name = StringResolver.GetString(249582655);
			dataGridViewTextBoxColumn22.ReadOnly = true;
			dataGridViewTextBoxColumn23.DataPropertyName = StringResolver.GetString(249580161);
			resources.ApplyResources(dataGridViewTextBoxColumn23, StringResolver.GetString(249582681));
			dataGridViewTextBoxColumn23.Name = StringResolver.GetString(249582681);
			dataGridViewTextBoxColumn23.ReadOnly = true;
			dataGridViewTextBoxColumn24.DataPropertyName = StringResolver.GetString(249580236);
			resources.ApplyResources(dataGridViewTextBoxColumn24, StringResolver.GetString(249582715));
			dataGridViewTextBoxColumn24.Name = StringResolver.GetString(249582715);
			dataGridViewTextBoxColumn24.ReadOnly = true;
			dataGridViewTextBoxColumn25.DataPropertyName = StringResolver.GetString(249580049);
			resources.ApplyResources(dataGridViewTextBoxColumn25, StringResolver.GetString(249582485));
			dataGridViewTextBoxColumn25.Name = StringResolver.GetString(249582485);
			dataGridViewTextBoxColumn25.ReadOnly = true;
			dataGridViewTextBoxColumn26.DataPropertyName = StringResolver.GetString(249580118);
			resources.ApplyResources(dataGridViewTextBoxColumn26, StringResolver.GetString(249582519));
			dataGridViewTextBoxColumn26.Name = StringResolver.GetString(249582519);
			dataGridViewTextBoxColumn26.ReadOnly = true;
			dataGridViewTextBoxColumn27.DataPropertyName = StringResolver.GetString(249579931);
			resources.ApplyResources(dataGridViewTextBoxColumn27, StringResolver.GetString(249582545));
			dataGridViewTextBoxColumn27.Name = StringResolver.GetString(249582545);
			dataGridViewTextBoxColumn27.ReadOnly = true;
			dataGridViewTextBoxColumn28.DataPropertyName = StringResolver.GetString(249579946);
			resources.ApplyResources(dataGridViewTextBoxColumn28, StringResolver.GetString(249582579));
			dataGridViewTextBoxColumn28.Name = StringResolver.GetString(249582579);
			dataGridViewTextBoxColumn28.ReadOnly = true;
			dataGridViewCheckBoxColumn7.DataPropertyName = StringResolver.GetString(249580017);
			resources.ApplyResources(dataGridViewCheckBoxColumn7, StringResolver.GetString(249582349));
			dataGridViewCheckBoxColumn7.Name = StringResolver.GetString(249582349);
			dataGridViewCheckBoxColumn7.ReadOnly = true;
			dataGridViewCheckBoxColumn8.DataPropertyName = StringResolver.GetString(249579839);
			resources.ApplyResources(dataGridViewCheckBoxColumn8, StringResolver.GetString(249582383));
			dataGridViewCheckBoxColumn8.Name = StringResolver.GetString(249582383);
			dataGridViewCheckBoxColumn8.ReadOnly = true;
			dataGridViewCheckBoxColumn9.DataPropertyName = StringResolver.GetString(249579897);
			resources.ApplyResources(dataGridViewCheckBoxColumn9, StringResolver.GetString(249582409));
			dataGridViewCheckBoxColumn9.Name = StringResolver.GetString(249582409);
			dataGridViewCheckBoxColumn9.ReadOnly = true;
			dataGridViewTextBoxColumn29.DataPropertyName = StringResolver.GetString(249579655);
			resources.ApplyResources(dataGridViewTextBoxColumn29, StringResolver.GetString(249582443));
			dataGridViewTextBoxColumn29.Name = StringResolver.GetString(249582443);
			dataGridViewTextBoxColumn29.ReadOnly = true;
			dataGridViewTextBoxColumn30.DataPropertyName = StringResolver.GetString(249579724);
			resources.ApplyResources(dataGridViewTextBoxColumn30, StringResolver.GetString(249582213));
			dataGridViewTextBoxColumn30.Name = StringResolver.GetString(249582213);
			dataGridViewTextBoxColumn30.ReadOnly = true;
			dataGridViewTextBoxColumn31.DataPropertyName = StringResolver.GetString(249579545);
			resources.ApplyResources(dataGridViewTextBoxColumn31, StringResolver.GetString(249582247));
			dataGridViewTextBoxColumn31.Name = StringResolver.GetString(249582247);
			dataGridViewTextBoxColumn31.ReadOnly = true;
			// 
			// m_multiViewContextMenu
			// 
			m_multiViewContextMenu.Items.AddRange(new ToolStripItem[] {
				m_deleteFromKeyringContextMenuItem});
			m_multiViewContextMenu.Name = StringResolver.GetString(249582273);
			resources.ApplyResources(m_multiViewContextMenu, StringResolver.GetString(249582273));
			// 
			// m_deleteFromKeyringContextMenuItem
			// 
			m_deleteFromKeyringContextMenuItem.Name = StringResolver.GetString(249582323);
			resources.ApplyResources(m_deleteFromKeyringContextMenuItem, StringResolver.GetString(249582323));
			m_deleteFromKeyringContextMenuItem.Click += new EventHandler(OnMultiViewRemoveFromKeyring);
			// 
			// m_viewListSubKeyListItemValueToolTipColumn
			// 
			m_viewListSubKeyListItemValueToolTipColumn.DataPropertyName = StringResolver.GetString(249579545);
			resources.ApplyResources(m_viewListSubKeyListItemValueToolTipColumn, StringResolver.GetString(249582086));
			m_viewListSubKeyListItemValueToolTipColumn.Name = StringResolver.GetString(249582086);
			m_viewListSubKeyListItemValueToolTipColumn.ReadOnly = true;
			// 
			// m_noKeyPanel
			// 
			resources.ApplyResources(m_noKeyPanel, StringResolver.GetString(249582119));
			m_noKeyPanel.Controls.Add(m_noKeyLabel);
			m_noKeyPanel.Name = StringResolver.GetString(249582119);
			// 
			// m_noKeyLabel
			// 
			resources.ApplyResources(m_noKeyLabel, StringResolver.GetString(249582160));
			m_noKeyLabel.Name = StringResolver.GetString(249582160);
			// 
			// GupKeyDetails
			// 
			AcceptButton = m_okButton;
			resources.ApplyResources(this, StringResolver.GetString(249579286));
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = m_cancelButton;
			Controls.Add(m_mainLayout);
			Controls.Add(m_noKeyPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = StringResolver.GetString(249582145);
			Shown += new EventHandler(ViewListToggleGroup);
			((System.ComponentModel.ISupportInitialize)viewListBindingSource).EndInit();
			((System.ComponentModel.ISupportInitialize)multiViewListBindingSource).EndInit();
			((System.ComponentModel.ISupportInitialize)m_viewListView).EndInit();
			m_mainLayout.ResumeLayout(false);
			m_buttonLayout.ResumeLayout(false);
			m_buttonLayout.PerformLayout();
			m_masterUserLayout.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)m_multiViewListView).EndInit();
			m_multiViewContextMenu.ResumeLayout(false);
			m_noKeyPanel.ResumeLayout(false);
			m_noKeyPanel.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
    }
}
