/*
 * Hosts a settings dialog in which a grid lists configuration pages and all page controls sit
 * docked in one panel, with only the selected page visible. The constructor builds and binds the
 * pages, and the Shown handler opens the start page. Grid selection changes go through
 * HandleSelectionChanged, which records the last accepted page so that a declined switch can go
 * back to it. Whenever a page's validity changes, HandleSpecialPages recomputes whether OK is
 * enabled. OK saves every page by matching its title and raises ConfigSaved, while Cancel undoes
 * temporary state and raises ConfigUpdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Belviren.Tools;
using Belviren.GPG4O.Main.Config;

namespace Belviren.GPG4O.Main.ConfigDialog
{
    public partial class GupConfig : Form
    {
        /// <summary>
        /// Set while HandleSelectionChanged selects a row itself, so that the SelectionChanged
        /// event this raises is ignored instead of starting a second switch.
        /// </summary>
        bool _lockPageTitleChanged = false;
        /// <summary>
        /// Title of the page last made visible. A declined switch returns to it, and a request for
        /// it without the force flag is ignored. It is empty until the first page is shown.
        /// </summary>
        string _allowChangingOfCurrentPageTo = String.Empty;
        string _currentPageTitle = String.Empty;
        /// <summary>
        /// Page controls in grid row order. This list becomes the grid's DataSource, and every loop
        /// here casts its items to ConfigPage.
        /// </summary>
        ListAdapter_ConfigDialogPage PageList = new ListAdapter_ConfigDialogPage();

        #region Ctor
        /// <summary>
        /// An empty or omitted startPageTitle falls back to the title that OK pairs with the
        /// language page. The border style is set after InitializeComponent so that it replaces the
        /// designer's fixed style. No page is made visible until Shown.
        /// </summary>
        public GupConfig(string startPageTitle = "")
            : base()
        {
            using (new GupLengthyActionCursor())
            {
                InitializeComponent();
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

                if (String.IsNullOrEmpty(startPageTitle))
                {
                    startPageTitle = AppResources.axx();
                }

                _currentPageTitle = startPageTitle;

                InitPages();
                HandleSpecialPages();
            }
        }
        #endregion

        #region Events

        #region ConfigUpdated
        event System.EventHandler ConfigUpdated;
        /// <summary>
        /// Adds a handler to ConfigUpdated, which is raised only on the Cancel path. The
        /// compare-exchange loop retries until no other thread has replaced the delegate between
        /// the read and the write, so no concurrent add is lost.
        /// </summary>
        internal void AddCancelled(System.EventHandler eventHandlerFunc)
        {
            EventHandler comparand = this.ConfigUpdated;
            EventHandler ev;
            do
            {
                ev = comparand;
                EventHandler evNew = (EventHandler)Delegate.Combine(ev, eventHandlerFunc);
                comparand = System.Threading.Interlocked.CompareExchange(ref this.ConfigUpdated, evNew, ev);
            }
            while (comparand != ev);
        }

        internal void RemoveCancelled(System.EventHandler eventHandlerFunc)
        {
            EventHandler comparand = this.ConfigUpdated;
            EventHandler ev;
            do
            {
                ev = comparand;
                EventHandler evNew = (EventHandler)Delegate.Remove(ev, eventHandlerFunc);
                comparand = System.Threading.Interlocked.CompareExchange(ref this.ConfigUpdated, evNew, ev);
            }
            while (comparand != ev);
        }
        #endregion

        #region ConfigSaved
        event System.EventHandler ConfigSaved;
        /// <summary>
        /// Adds a handler to ConfigSaved, which is raised once for each OK, using the same retry
        /// loop.
        /// </summary>
        internal void AddAccepted(System.EventHandler eventHandlerFunc)
        {
            EventHandler comparand = this.ConfigSaved;
            EventHandler ev;
            do
            {
                ev = comparand;
                EventHandler evNew = (EventHandler)Delegate.Combine(ev, eventHandlerFunc);
                comparand = System.Threading.Interlocked.CompareExchange(ref this.ConfigSaved, evNew, ev);
            }
            while (comparand != ev);
        }

        internal void RemoveAccepted(System.EventHandler eventHandlerFunc)
        {
            EventHandler comparand = this.ConfigSaved;
            EventHandler ev;
            do
            {
                ev = comparand;
                EventHandler evNew = (EventHandler)Delegate.Remove(ev, eventHandlerFunc);
                comparand = System.Threading.Interlocked.CompareExchange(ref this.ConfigSaved, evNew, ev);
            }
            while (comparand != ev);
        }
        #endregion

        #region GupConfig_Shown
        /// <summary>
        /// The start page is shown only once the form is on screen. Because the recorded title is
        /// still empty, this non-forced call passes the early-return check.
        /// </summary>
        private void GupConfig_Shown(object sender, EventArgs e)
        {
            using (new GupLengthyActionCursor())
            {
                HandleSelectionChanged(_currentPageTitle, false);
            }
        }
        #endregion

        #region grdvPages_SelectionChanged
        private void grdvPages_SelectionChanged(object sender, EventArgs e)
        {
            if (_lockPageTitleChanged)
            {
                return;
            }

            // Leaving for the page whose title OK pairs with GpgOptionsPage needs a Yes from a
            // warning box whose default button is No.
            bool changePage = true;
            if (SelectedPageTitle == AppResources.axc())
            {
                changePage = MessageBox.Show(this,
                                             AppResources.aoa(),
                                             AppResources.are(),
                                             MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Exclamation,
                                             MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }

            if (changePage)
            {
                HandleSelectionChanged(SelectedPageTitle, false);
                return;
            }

            // On No, the previous page is reselected. The force flag is needed here because that
            // title equals the recorded one and would otherwise be ignored.
            HandleSelectionChanged(_allowChangingOfCurrentPageTo, true);
        }
        #endregion

        #region PropertyGridAdapters_SelectedObjectChanged
        /// <summary>
        /// The grid is invalidated so that its classification images repaint with the new states.
        /// </summary>
        void PageConfig_PageUpdated(object sender, PageChangedArgs e)
        {
            HandleSpecialPages();
            this.grdvPages.Invalidate();
        }
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Returns the title cell of the first selected row, which is the only one because
        /// MultiSelect is off. When no row is selected it returns empty, and HandleSelectionChanged
        /// ignores that.
        /// </summary>
        public string SelectedPageTitle
        {
            get
            {
                if (grdvPages.SelectedRows.Count > 0)
                {
                    return grdvPages.SelectedRows[0].Cells[this.colTitle.Index].Value.ToString();
                }

                return String.Empty;
            }
        }
        #endregion

        #region ConfigPage
        private void InitPages()
        {
            PageList.Add(new LanguageConfigPage());
            PageList.Add(new GnuPgConfigPage(false));
            PageList.Add(new ExternalToolsPage());
            PageList.Add(new AttachmentConfigPage());
            PageList.Add(new AboutConfigPage());
            PageList.Add(new SecurityPage());
            PageList.Add(new AdvancedPage());
            PageList.Add(new GpgOptionsPage());

            foreach (ConfigPage node in PageList)
            {
                AddTabPage(node);
            }

            // Binding happens after every page is added and docked, and it replaces the designer's
            // binding source. The grid then shows one row per page.
            this.grdvPages.DataSource = this.PageList;
        }

        /// <summary>
        /// Chooses each page's save method by the page's title, so every title checked here must
        /// belong to the type added for it in InitPages. The language page is only remembered in
        /// the loop and is saved after all the other pages. Setting DialogResult closes the modal
        /// dialog, and this happens after the ConfigSaved handlers have run.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            using (new GupLengthyActionCursor())
            {
                LanguageConfigPage pageOutlook = null;
                foreach (ConfigPage node in PageList)
                {
                    if (node.Title == AppResources.axx())
                    {
                        pageOutlook = node as LanguageConfigPage;
                    }
                    else if (node.Title == AppResources.axg())
                    {
                        GnuPgConfigPage gpgCrypto = node as GnuPgConfigPage;
                        gpgCrypto.ApplySettings();
                    }
                    else if (node.Title == AppResources.axb())
                    {
                        ExternalToolsPage keyServer = node as ExternalToolsPage;
                        keyServer.Save();
                    }
                    else if (node.Title == AppResources.axk())
                    {
                        SecurityPage templates = node as SecurityPage;
                        templates.Save();
                    }
                    else if (node.Title == AppResources.axr())
                    {
                        AttachmentConfigPage other = node as AttachmentConfigPage;
                        other.SaveSettings();
                    }
                    else if (node.Title == AppResources.axw())
                    {
                        AboutConfigPage gpgMime = node as AboutConfigPage;
                        gpgMime.SaveMode();
                    }
                    else if (node.Title == AppResources.axc())
                    {
                        GpgOptionsPage logSettings = node as GpgOptionsPage;
                        logSettings.SaveSettings();
                    }
                    else if (node.Title == AppResources.axd())
                    {
                        AdvancedPage privateKeyPolicy = node as AdvancedPage;
                        privateKeyPolicy.Save();
                    }
                }

                if (pageOutlook != null)
                {
                    pageOutlook.Save();
                }

                Environment.Config.GetShowSplashScreen().Value = false;

                if (ConfigSaved != null)
                {
                    ConfigSaved(this, EventArgs.Empty);
                }

                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Runs for the Cancel button, for Escape through CancelButton, and when the advanced page
        /// raises its auto-created event. The Cancel result set here replaces the Abort value that
        /// the designer assigns to the button.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (new GupLengthyActionCursor())
            {
                Environment.Config.OpenPGP_PathToExecutable.ResetTemporaryValue();

                foreach (ConfigPage node in PageList)
                {
                    if (node.Title == AppResources.axb())
                    {
                        ExternalToolsPage keyServer = node as ExternalToolsPage;
                        keyServer.Cancel();
                    }
                }

                if (ConfigUpdated != null)
                {
                    ConfigUpdated(this, EventArgs.Empty);
                }
                DialogResult = DialogResult.Cancel;

                Close();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every page starts hidden and is docked to fill the same panel, so visibility alone
        /// decides which page is seen. Only the page with the advanced page's title also gets the
        /// handler that cancels the dialog.
        /// </summary>
        void AddTabPage(ConfigPage page)
        {
            page.Visible = false;
            page.AddValidityChanged(new ConfigPage.ValidityChangedHandler(PageConfig_PageUpdated));

            if (page.Title == AppResources.axd())
            {
                AdvancedPage policiy = page as AdvancedPage;
                policiy.AddAutoOpenPgpCreatedHandler(new System.EventHandler(PageConfig_AutoOpenPgpCreated));
            }

            this.tablePagesContainer.Controls.Add(page);
            page.Dock = DockStyle.Fill;
        }

        private void PageConfig_AutoOpenPgpCreated(object sender, EventArgs e)
        {
            this.btnCancel_Click(sender, e);
        }

        /// <summary>
        /// Takes the highest validation state over all pages, starting from All, and enables OK
        /// only if that state is below Error. One page at Error or higher therefore disables OK. The
        /// image column is hidden only when every page reports GpgOnly.
        /// </summary>
        private void HandleSpecialPages()
        {
            this.btnOK.Enabled = true;

            ConfigPage.ValidationState confLevel = ConfigPage.ValidationState.All;
            bool atLeastOnePageNeedsOpenPGP = false;
            foreach (ConfigPage node in PageList)
            {
                if (node.GetValidationState() > confLevel)
                {
                    confLevel = node.GetValidationState();
                }
                if (node.GetValidationState() != ConfigPage.ValidationState.GpgOnly)
                {
                    atLeastOnePageNeedsOpenPGP = true;
                }
            }

            this.grdvPages.Columns[this.imgColClassification.Index].Visible = atLeastOnePageNeedsOpenPGP;

            this.btnOK.Enabled = confLevel < ConfigPage.ValidationState.Error;
        }

        /// <summary>
        /// The flag forces a switch even to the current page. An empty title, or a non-forced
        /// request for the current page, does nothing. If no page has the title, every page ends up
        /// hidden and the recorded title stays unchanged.
        /// </summary>
        private void HandleSelectionChanged(string newPageTitle, bool force)
        {
            if (String.IsNullOrEmpty(newPageTitle) || (!force && (newPageTitle == _allowChangingOfCurrentPageTo)))
            {
                return;
            }
            _lockPageTitleChanged = true;

            foreach (ConfigPage page in PageList)
            {
                page.Visible = (page.Title == newPageTitle);
                if (page.Visible)
                {
                    _allowChangingOfCurrentPageTo = page.Title; // This page has passed validation or has been selected AFTER validating failed, so we are saving it
                    page.Visible = true;
                }
            }

            foreach (DataGridViewRow row in this.grdvPages.Rows)
            {
                // Stops at the first matching row, so if titles repeat, only the first of those
                // rows is selected.
                if (row.Cells[this.colTitle.Index].Value.ToString() == newPageTitle)
                {
                    row.Selected = true;
                    break;
                }
            }
            _lockPageTitleChanged = false;
        }

        #endregion
    }

    /// <summary>
    /// A BindingList tells the grid bound to it when pages are added. The designer uses this type
    /// to describe the items of its binding source.
    /// </summary>
    public class ListAdapter_ConfigDialogPage : System.ComponentModel.BindingList<IBindingProperties>
    {
        public ListAdapter_ConfigDialogPage()
        { }
    }
}
