/*
 * Shows read-only details for one key or several keys, using grids and text boxes that are filled
 * only by code. The constructors build the designer controls, record where the details were opened
 * from, and pass the key list to UxSetKeySectionInfo. That method clears both grids and then fills
 * either the single-key view or a multi-key summary. For a single key that was not opened from a
 * keyserver, it asks the shared GnuPGKeyList instance for matching secret keys. SetContent and the
 * status text accessors let a caller put an extra control or text in the top rows of the layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.KeyManagement;
using static Belviren.KeyManagement.GupKeyDetails;

[
    DesignerAttribute("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner)),
]
internal sealed class KeyDetailsDisplay : KeyDetailsPage
{
    /// <summary>
    /// Replaced on each UxSetKeySectionInfo call; the list passed in is kept as it is, not copied.
    /// </summary>
    private List<PrimaryPublicKey> _keyList = new List<PrimaryPublicKey>();
    /// <summary>
    /// Control placed by SetContent in the first layout row; when it is null, the job description
    /// label shows instead.
    /// </summary>
    private Control _cAdvancedOptionsControl;
    /// <summary>
    /// Decides whether the secret key lookup runs, and keyserver keys skip it. It must be set
    /// before UxSetKeySectionInfo runs, as both filling constructors do.
    /// </summary>
    private EDetailsShownFrom _detailsShownFrom;
    /// <summary>
    /// Format template of the preferred keyserver label, taken from the label's designer text.
    /// </summary>
    private string _preferredKeyserverFormat;

    private IContainer components;
    private TableLayoutPanel _tlpJobDescrAdvOptions;
    private Label _lblPrimaryUserId;
    private Label _lblKeyTrust;
    private Label _lblKeyID;
    private Label _lblKeyOwnerTrust;
    private Label _lblFingerprint;
    private DataGridView _dgvSubkeys;
    private TextBox _udtbSpacedFingerprint;
    private TextBox _tbKeyOwnerTrust;
    private TextBox _tbKeyTrust;
    private TextBox _tbKeyID;
    private TextBox _tbPrimaryUserId;
    private Label _lblJobDescription;
    private DataGridView _dgvUserIds;
    private Label lblPreferredKeyserver;
    private Label _lblSecretKeyCountMessage;
    private TextBox _udtbSpacedLongKeyID;
    private Label _lblLongKeyID;
    private DataGridViewTextBoxColumn _colSubkeyType;
    private DataGridViewTextBoxColumn _colSubkeyId;
    private DataGridViewTextBoxColumn _colSubkeyAlgorithm;
    private DataGridViewTextBoxColumn _colSubkeyCreated;
    private DataGridViewTextBoxColumn _colSubkeyExpires;
    private DataGridViewTextBoxColumn _colSubkeyFingerprint;
    private DataGridViewTextBoxColumn _colUserId;
    private DataGridViewTextBoxColumn _colUserIdTrust;

    /// <summary>
    /// Builds only the controls, so no key is shown and the source keeps the enum's default value.
    /// </summary>
    public KeyDetailsDisplay()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A null key leaves the list empty, so UxSetKeySectionInfo takes its multi-key branch and
    /// shows a count of 0. The secret key message is chosen here, and chosen again inside
    /// UxSetKeySectionInfo when there is a single key.
    /// </summary>
    public KeyDetailsDisplay(EDetailsShownFrom inFrom, PrimaryPublicKey inKey = null)
    {
        InitializeComponent();
        SetValid(true);
        _detailsShownFrom = inFrom;
        if (_detailsShownFrom != EDetailsShownFrom.Keyserver && inKey != null)
        {
            GnuPGKeyList.Instance().SetKeyListsAsDirty();
            if (GnuPGKeyList.Instance().SecretKeys(inKey.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.ANY, false).Count == 0)
            {
                _lblSecretKeyCountMessage.Text = UiResources.ResourceText20();
            }
            else
            {
                _lblSecretKeyCountMessage.Text = UiResources.ResourceText19();
            }
        }
        else
        {
            _lblSecretKeyCountMessage.Text = UiResources.ResourceText20();
        }
        if (inKey != null)
        {
            _keyList.Add(inKey);
        }

        UxSetKeySectionInfo(_keyList);
    }

    public KeyDetailsDisplay(EDetailsShownFrom inFrom, List<PrimaryPublicKey> inKeyList)
    {
        _keyList = inKeyList;
        InitializeComponent();
        SetValid(true);
        _detailsShownFrom = inFrom;
        // InitializeComponent has already set Title from resources, so this value replaces the
        // designer one.
        Title = UiResources.ResourceText22();
        UxSetKeySectionInfo(inKeyList);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    public string GetStatusText()
    {
        return _lblJobDescription.Text;
    }

    public void SetStatusText(string inDescr)
    {
        _lblJobDescription.Text = inDescr;
    }

    public Control GetContent()
    {
        return _cAdvancedOptionsControl;
    }

    /// <summary>
    /// The field is stored even when the layout controls are not built yet, and in that case
    /// nothing is placed. A non-null control goes to cell (0,0) across both columns and hides the
    /// job description label; null only shows the label again.
    /// </summary>
    public void SetContent(Control inCtrl)
    {
        _cAdvancedOptionsControl = inCtrl;
        if (_lblJobDescription == null || _tlpJobDescrAdvOptions == null)
        {
            return;
        }
        _lblJobDescription.Visible = (_cAdvancedOptionsControl == null);
        if (_cAdvancedOptionsControl == null)
        {
            return;
        }
        _tlpJobDescrAdvOptions.Controls.Add(_cAdvancedOptionsControl, 0, 0);
        _tlpJobDescrAdvOptions.SetColumnSpan(_cAdvancedOptionsControl, 2);
    }

    /// <summary>
    /// Shows only the given keys, for instance the key a revocation certificate belongs to.
    /// </summary>
    internal void SetLockedKeys(List<PrimaryPublicKey> keys)
    {
        Keys = keys;
    }

    /// <summary>
    /// Both grids are cleared first so that repeated calls do not pile up rows. Exactly one key
    /// fills every field and both grids; any other count, including zero, fills only the trust
    /// boxes and the count message.
    /// </summary>
    internal override void UxSetKeySectionInfo(List<PrimaryPublicKey> inKeyList)
    {
        _keyList = inKeyList;
        // clear the data
        _dgvUserIds.Rows.Clear();
        _dgvSubkeys.Rows.Clear();

        int nRowAdded;
        DataGridViewRowCollection row;
        if (inKeyList.Count == 1)
        {
            // single key provided
            var key = inKeyList[0];
            // Outside the keyserver case, the key lists are marked dirty and then the secret keys
            // matching the fingerprint for any usage are counted. Zero picks one message and any
            // other count picks the other. Keyserver keys always get the zero-count message.
            if (_detailsShownFrom != EDetailsShownFrom.Keyserver)
            {
                GnuPGKeyList.Instance().SetKeyListsAsDirty();
                if (GnuPGKeyList.Instance().SecretKeys(key.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.ANY, false).Count == 0)
                {
                    _lblSecretKeyCountMessage.Text = UiResources.ResourceText20();
                }
                else
                {
                    _lblSecretKeyCountMessage.Text = UiResources.ResourceText19();
                }
            }
            else
            {
                _lblSecretKeyCountMessage.Text = UiResources.ResourceText20();
            }

            _tbPrimaryUserId.Text = key.UserID.Value ?? string.Empty;
            _tbKeyID.Text = (key.ShortKeyID ?? string.Empty);
            _udtbSpacedLongKeyID.Text = key.SpacedLongKey;
            // When the key's trust converts to null, the text for KeyTrustLevel.Unknown is used
            // instead.
            _tbKeyTrust.Text = Key.TrustLevelToString(key.Trust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown);
            _tbKeyOwnerTrust.Text = Key.TrustLevelToString(key.OwnerTrust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown);
            _udtbSpacedFingerprint.Text = key.SpacedFingerprint;

            // The lookup uses the key id chosen by MaxKeyId(MaxKeyIdType.FingerPrint); the label shows
            // only when the lookup reports a preferred keyserver.
            bool bpreferredSet = KeyMngmt.InvokeDefaultKeyForApp(key.MaxKeyId(MaxKeyIdType.FingerPrint), out var pkserverUrl);
            lblPreferredKeyserver.Visible = bpreferredSet;
            if (bpreferredSet)
            {
                // The label's designer text is kept as the format template, and the keyserver URL
                // fills its first placeholder.
                if (_preferredKeyserverFormat == null)
                {
                    _preferredKeyserverFormat = lblPreferredKeyserver.Text;
                }
                lblPreferredKeyserver.Text = string.Format(_preferredKeyserverFormat, pkserverUrl);
            }

            // When AdditionalUserIDs is null, the user id grid stays empty with no placeholder
            // row.
            if (key.AdditionalUserIDs != null)
            {
                // fill the uids
                foreach (UserID uid in key.AdditionalUserIDs)
                {
                    nRowAdded = _dgvUserIds.Rows.Add();
                    _dgvUserIds.Rows[nRowAdded].Cells[0].Value = uid.Value;
                    _dgvUserIds.Rows[nRowAdded].Cells[1].Value = Key.TrustLevelToString(uid.Trust);
                }

                // there are no additional uids
                if (_dgvUserIds.RowCount == 0)
                {
                    // An empty collection gets one row that holds only a resource text, with the
                    // trust cell left blank.
                    nRowAdded = _dgvUserIds.Rows.Add();
                    _dgvUserIds.Rows[nRowAdded].Cells[0].Value = UiResources.ResourceText21();
                }
            }
            // subkeys
            // first add info about the primary key
            row = _dgvSubkeys.Rows;
            // The primary key always takes the first row. The algorithm cell joins the algorithm
            // name, a resolved separator, and then either the curve display name or, when there is
            // no curve, the key length; for example, no curve and KeyLength 4096 give the name,
            // the separator and "4096". A date equal to DateTime.MaxValue shows a resource text
            // instead of a short date.
            row.Add(UiResources.ResourceText24(), key.ShortKeyID, key.Algorithm.ToString() + StringResolver.GetString(249587450) + (!string.IsNullOrEmpty(key.KeyCurve) ? GnuPG.GetDisplayNameForKeyCurve(key.KeyCurve) : key.KeyLength.ToString(CultureInfo.InvariantCulture)), (key.CreateDate != DateTime.MaxValue ? key.CreateDate.ToShortDateString() : UiResources.ResourceText23()), (key.ExpireDate != DateTime.MaxValue ? key.ExpireDate.ToShortDateString() : UiResources.ResourceText23()), key.SpacedFingerprint);

            // other subkeys
            foreach (SubKey subKey in key.SubKeys)
            {
                row = _dgvSubkeys.Rows;
                // Each subkey row keeps the same column order and rules as the primary key row, in
                // SubKeys order.
                row.Add(UiResources.ResourceText25(), subKey.ShortKeyID, subKey.Algorithm.ToString() + StringResolver.GetString(249587450) + (!string.IsNullOrEmpty(subKey.KeyCurve) ? GnuPG.GetDisplayNameForKeyCurve(subKey.KeyCurve) : subKey.KeyLength.ToString(CultureInfo.InvariantCulture)), (subKey.CreateDate != DateTime.MaxValue ? subKey.CreateDate.ToShortDateString() : UiResources.ResourceText23()), (subKey.ExpireDate != DateTime.MaxValue ? subKey.ExpireDate.ToShortDateString() : UiResources.ResourceText23()), subKey.SpacedFingerprint);
            }

            if (_dgvSubkeys.RowCount == 0)
            {
                _dgvSubkeys.Visible = false;
            }
        }
        else
        {
            // multi key list
            _lblSecretKeyCountMessage.Visible = false;
            // An empty string means no reference text has been taken yet.
            string sCommonKeyTrust = string.Empty;
            string sCommonKeyOwnerTrust = string.Empty;
            bool bCommonKeyTrustAll = true;
            bool bCommonKeyOwnerTrustAll = true;
            foreach (PrimaryPublicKey primaryPublicKey in inKeyList)
            {
                // Each key's trust text (Unknown's text when null) is compared with the first
                // non-empty text seen, and one mismatch clears the flag and stops further checks.
                // For example, with Full, Full, Marginal the reference becomes Full's text, the
                // third key differs, and the box shows the mixed-value resource text.
                if (bCommonKeyTrustAll)
                {
                    if (string.IsNullOrEmpty(sCommonKeyTrust))
                    {
                        sCommonKeyTrust = Key.TrustLevelToString(primaryPublicKey.Trust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty;
                    }

                    if (sCommonKeyTrust != (Key.TrustLevelToString(primaryPublicKey.Trust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty))
                    {
                        bCommonKeyTrustAll = false;
                    }
                }

                // Owner trust is tracked the same way, separately from trust.
                if (bCommonKeyOwnerTrustAll)
                {
                    if (string.IsNullOrEmpty(sCommonKeyOwnerTrust))
                    {
                        sCommonKeyOwnerTrust = Key.TrustLevelToString(primaryPublicKey.OwnerTrust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty;
                    }

                    if (sCommonKeyOwnerTrust != (Key.TrustLevelToString(primaryPublicKey.OwnerTrust) ?? Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty))
                    {
                        bCommonKeyOwnerTrustAll = false;
                    }
                }
            }
            _tbKeyTrust.Text = bCommonKeyTrustAll ? sCommonKeyTrust : UiResources.ResourceText112();
            _tbKeyOwnerTrust.Text = bCommonKeyOwnerTrustAll ? sCommonKeyOwnerTrust : UiResources.ResourceText112();

            // For example, three keys format the message with 3. The same text fills all four
            // identity boxes, while the grids stay empty.
            string sMultiKeyListMessage = string.Format(UiResources.ResourceText132(), inKeyList.Count);
            _tbPrimaryUserId.Text = sMultiKeyListMessage;
            _tbKeyID.Text = sMultiKeyListMessage;
            _udtbSpacedLongKeyID.Text = sMultiKeyListMessage;
            _udtbSpacedFingerprint.Text = sMultiKeyListMessage;
        }
    }

    /// <summary>
    /// Lays out a two-column table: job description in row 1, secret key message 2, primary user id
    /// 3, key id 4, long key id 5, trust 6, owner trust 7, fingerprint 8, subkey grid 9, user id
    /// grid 10 and preferred keyserver 11, with row 0 left for SetContent. Both grids are read-only
    /// and users cannot add rows, so rows come only from UxSetKeySectionInfo. Layout stays
    /// suspended until every control is set up.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyDetailsDisplay));
        DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
        this._tlpJobDescrAdvOptions = new TableLayoutPanel();
        this._udtbSpacedLongKeyID = new TextBox();
        this._dgvSubkeys = new DataGridView();
        this._colSubkeyType = new DataGridViewTextBoxColumn();
        this._colSubkeyId = new DataGridViewTextBoxColumn();
        this._colSubkeyAlgorithm = new DataGridViewTextBoxColumn();
        this._colSubkeyCreated = new DataGridViewTextBoxColumn();
        this._colSubkeyExpires = new DataGridViewTextBoxColumn();
        this._colSubkeyFingerprint = new DataGridViewTextBoxColumn();
        this._dgvUserIds = new DataGridView();
        this._udtbSpacedFingerprint = new TextBox();
        this._lblFingerprint = new Label();
        this._lblKeyOwnerTrust = new Label();
        this._lblKeyTrust = new Label();
        this._tbKeyOwnerTrust = new TextBox();
        this._tbKeyTrust = new TextBox();
        this._tbKeyID = new TextBox();
        this._lblPrimaryUserId = new Label();
        this._tbPrimaryUserId = new TextBox();
        this._lblKeyID = new Label();
        this._lblJobDescription = new Label();
        this.lblPreferredKeyserver = new Label();
        this._lblSecretKeyCountMessage = new Label();
        this._lblLongKeyID = new Label();
        this._colUserId = new DataGridViewTextBoxColumn();
        this._colUserIdTrust = new DataGridViewTextBoxColumn();
        this._tlpJobDescrAdvOptions.SuspendLayout();
        ((ISupportInitialize)(this._dgvSubkeys)).BeginInit();
        ((ISupportInitialize)(this._dgvUserIds)).BeginInit();
        this.SuspendLayout();
        // 
        // _tlpJobDescrAdvOptions
        // 
        resources.ApplyResources(this._tlpJobDescrAdvOptions, StringResolver.GetString(249579566));
        this._tlpJobDescrAdvOptions.Controls.Add(this._udtbSpacedLongKeyID, 1, 5);
        this._tlpJobDescrAdvOptions.Controls.Add(this._dgvSubkeys, 0, 9);
        this._tlpJobDescrAdvOptions.Controls.Add(this._dgvUserIds, 0, 10);
        this._tlpJobDescrAdvOptions.Controls.Add(this._udtbSpacedFingerprint, 1, 8);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblFingerprint, 0, 8);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblKeyOwnerTrust, 0, 7);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblKeyTrust, 0, 6);
        this._tlpJobDescrAdvOptions.Controls.Add(this._tbKeyOwnerTrust, 1, 7);
        this._tlpJobDescrAdvOptions.Controls.Add(this._tbKeyTrust, 1, 6);
        this._tlpJobDescrAdvOptions.Controls.Add(this._tbKeyID, 1, 4);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblPrimaryUserId, 0, 3);
        this._tlpJobDescrAdvOptions.Controls.Add(this._tbPrimaryUserId, 1, 3);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblKeyID, 0, 4);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblJobDescription, 0, 1);
        this._tlpJobDescrAdvOptions.Controls.Add(this.lblPreferredKeyserver, 0, 11);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblSecretKeyCountMessage, 0, 2);
        this._tlpJobDescrAdvOptions.Controls.Add(this._lblLongKeyID, 0, 5);
        this._tlpJobDescrAdvOptions.Name = StringResolver.GetString(249579566);
        // 
        // _udtbSpacedLongKeyID
        // 
        resources.ApplyResources(this._udtbSpacedLongKeyID, StringResolver.GetString(249587442));
        this._udtbSpacedLongKeyID.Name = StringResolver.GetString(249587442);
        this._udtbSpacedLongKeyID.ReadOnly = true;
        // 
        // _dgvSubkeys
        // 
        this._dgvSubkeys.AllowUserToAddRows = false;
        this._dgvSubkeys.AllowUserToDeleteRows = false;
        this._dgvSubkeys.AllowUserToResizeRows = false;
        this._dgvSubkeys.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        this._dgvSubkeys.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
        this._dgvSubkeys.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = SystemColors.Control;
        dataGridViewCellStyle1.Font = new Font(StringResolver.GetString(249577799), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
        dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
        this._dgvSubkeys.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
        this._dgvSubkeys.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this._dgvSubkeys.Columns.AddRange(new DataGridViewColumn[] {
            this._colSubkeyType,
            this._colSubkeyId,
            this._colSubkeyAlgorithm,
            this._colSubkeyCreated,
            this._colSubkeyExpires,
            this._colSubkeyFingerprint});
        this._tlpJobDescrAdvOptions.SetColumnSpan(this._dgvSubkeys, 2);
        dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = SystemColors.Window;
        dataGridViewCellStyle2.Font = new Font(StringResolver.GetString(249577799), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = SystemColors.Window;
        dataGridViewCellStyle2.SelectionForeColor = SystemColors.ControlText;
        dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
        this._dgvSubkeys.DefaultCellStyle = dataGridViewCellStyle2;
        resources.ApplyResources(this._dgvSubkeys, StringResolver.GetString(249587228));
        this._dgvSubkeys.Name = StringResolver.GetString(249587228);
        this._dgvSubkeys.ReadOnly = true;
        this._dgvSubkeys.RowHeadersVisible = false;
        this._dgvSubkeys.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        // 
        // _colSubkeyType
        // 
        this._colSubkeyType.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyType, StringResolver.GetString(249587213));
        this._colSubkeyType.Name = StringResolver.GetString(249587213);
        this._colSubkeyType.ReadOnly = true;
        // 
        // _colSubkeyId
        // 
        this._colSubkeyId.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyId, StringResolver.GetString(249587257));
        this._colSubkeyId.Name = StringResolver.GetString(249587257);
        this._colSubkeyId.ReadOnly = true;
        // 
        // _colSubkeyAlgorithm
        // 
        this._colSubkeyAlgorithm.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyAlgorithm, StringResolver.GetString(249587250));
        this._colSubkeyAlgorithm.Name = StringResolver.GetString(249587250);
        this._colSubkeyAlgorithm.ReadOnly = true;
        // 
        // _colSubkeyCreated
        // 
        this._colSubkeyCreated.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyCreated, StringResolver.GetString(249587292));
        this._colSubkeyCreated.Name = StringResolver.GetString(249587292);
        this._colSubkeyCreated.ReadOnly = true;
        // 
        // _colSubkeyExpires
        // 
        this._colSubkeyExpires.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyExpires, StringResolver.GetString(249587282));
        this._colSubkeyExpires.Name = StringResolver.GetString(249587282);
        this._colSubkeyExpires.ReadOnly = true;
        // 
        // _colSubkeyFingerprint
        // 
        this._colSubkeyFingerprint.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        resources.ApplyResources(this._colSubkeyFingerprint, StringResolver.GetString(249587324));
        this._colSubkeyFingerprint.Name = StringResolver.GetString(249587324);
        this._colSubkeyFingerprint.ReadOnly = true;
        // 
        // _dgvUserIds
        // 
        this._dgvUserIds.AllowUserToAddRows = false;
        this._dgvUserIds.AllowUserToDeleteRows = false;
        this._dgvUserIds.AllowUserToResizeRows = false;
        this._dgvUserIds.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        this._dgvUserIds.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
        this._dgvUserIds.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle3.BackColor = SystemColors.Control;
        dataGridViewCellStyle3.Font = new Font(StringResolver.GetString(249577799), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
        dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
        this._dgvUserIds.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
        this._dgvUserIds.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this._dgvUserIds.Columns.AddRange(new DataGridViewColumn[] {
            this._colUserId,
            this._colUserIdTrust});
        this._tlpJobDescrAdvOptions.SetColumnSpan(this._dgvUserIds, 2);
        dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle4.BackColor = SystemColors.Window;
        dataGridViewCellStyle4.Font = new Font(StringResolver.GetString(249577799), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        dataGridViewCellStyle4.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle4.SelectionBackColor = SystemColors.Window;
        dataGridViewCellStyle4.SelectionForeColor = SystemColors.ControlText;
        dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
        this._dgvUserIds.DefaultCellStyle = dataGridViewCellStyle4;
        resources.ApplyResources(this._dgvUserIds, StringResolver.GetString(249587304));
        this._dgvUserIds.Name = StringResolver.GetString(249587304);
        this._dgvUserIds.ReadOnly = true;
        this._dgvUserIds.RowHeadersVisible = false;
        this._dgvUserIds.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        // 
        // _udtbSpacedFingerprint
        // 
        resources.ApplyResources(this._udtbSpacedFingerprint, StringResolver.GetString(249587095));
        this._udtbSpacedFingerprint.Name = StringResolver.GetString(249587095);
        this._udtbSpacedFingerprint.ReadOnly = true;
        // 
        // _lblFingerprint
        // 
        resources.ApplyResources(this._lblFingerprint, StringResolver.GetString(249587075));
        this._lblFingerprint.Name = StringResolver.GetString(249587075);
        // 
        // _lblKeyOwnerTrust
        // 
        resources.ApplyResources(this._lblKeyOwnerTrust, StringResolver.GetString(249587112));
        this._lblKeyOwnerTrust.Name = StringResolver.GetString(249587112);
        // 
        // _lblKeyTrust
        // 
        resources.ApplyResources(this._lblKeyTrust, StringResolver.GetString(249587156));
        this._lblKeyTrust.Name = StringResolver.GetString(249587156);
        // 
        // _tbKeyOwnerTrust
        // 
        resources.ApplyResources(this._tbKeyOwnerTrust, StringResolver.GetString(249587137));
        this._tbKeyOwnerTrust.Name = StringResolver.GetString(249587137);
        this._tbKeyOwnerTrust.ReadOnly = true;
        // 
        // _tbKeyTrust
        // 
        resources.ApplyResources(this._tbKeyTrust, StringResolver.GetString(249587180));
        this._tbKeyTrust.Name = StringResolver.GetString(249587180);
        this._tbKeyTrust.ReadOnly = true;
        // 
        // _tbKeyID
        // 
        resources.ApplyResources(this._tbKeyID, StringResolver.GetString(249586968));
        this._tbKeyID.Name = StringResolver.GetString(249586968);
        this._tbKeyID.ReadOnly = true;
        // 
        // _lblPrimaryUserId
        // 
        resources.ApplyResources(this._lblPrimaryUserId, StringResolver.GetString(249586958));
        this._lblPrimaryUserId.Name = StringResolver.GetString(249586958);
        // 
        // _tbPrimaryUserId
        // 
        resources.ApplyResources(this._tbPrimaryUserId, StringResolver.GetString(249586997));
        this._tbPrimaryUserId.Name = StringResolver.GetString(249586997);
        this._tbPrimaryUserId.ReadOnly = true;
        // 
        // _lblKeyID
        // 
        resources.ApplyResources(this._lblKeyID, StringResolver.GetString(249586979));
        this._lblKeyID.Name = StringResolver.GetString(249586979);
        // 
        // _lblJobDescription
        // 
        resources.ApplyResources(this._lblJobDescription, StringResolver.GetString(249584593));
        this._tlpJobDescrAdvOptions.SetColumnSpan(this._lblJobDescription, 2);
        this._lblJobDescription.Name = StringResolver.GetString(249584593);
        // 
        // lblPreferredKeyserver
        // 
        resources.ApplyResources(this.lblPreferredKeyserver, StringResolver.GetString(249587026));
        this._tlpJobDescrAdvOptions.SetColumnSpan(this.lblPreferredKeyserver, 2);
        this.lblPreferredKeyserver.Name = StringResolver.GetString(249587026);
        // 
        // _lblSecretKeyCountMessage
        // 
        resources.ApplyResources(this._lblSecretKeyCountMessage, StringResolver.GetString(249587067));
        this._tlpJobDescrAdvOptions.SetColumnSpan(this._lblSecretKeyCountMessage, 2);
        this._lblSecretKeyCountMessage.Name = StringResolver.GetString(249587067);
        // 
        // _lblLongKeyID
        // 
        resources.ApplyResources(this._lblLongKeyID, StringResolver.GetString(249587044));
        this._lblLongKeyID.Name = StringResolver.GetString(249587044);
        // 
        // _colUserId
        // 
        this._colUserId.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        resources.ApplyResources(this._colUserId, StringResolver.GetString(249586839));
        this._colUserId.Name = StringResolver.GetString(249586839);
        this._colUserId.ReadOnly = true;
        // 
        // _colUserIdTrust
        // 
        this._colUserIdTrust.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        resources.ApplyResources(this._colUserIdTrust, StringResolver.GetString(249586879));
        this._colUserIdTrust.Name = StringResolver.GetString(249586879);
        this._colUserIdTrust.ReadOnly = true;
        // 
        // KeyDetailsDisplay
        // 
        resources.ApplyResources(this, StringResolver.GetString(249579286));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this._tlpJobDescrAdvOptions);
        this.Name = StringResolver.GetString(249586860);
        this.Title = StringResolver.GetString(249586897);
        this._tlpJobDescrAdvOptions.ResumeLayout(false);
        this._tlpJobDescrAdvOptions.PerformLayout();
        ((ISupportInitialize)(this._dgvSubkeys)).EndInit();
        ((ISupportInitialize)(this._dgvUserIds)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
