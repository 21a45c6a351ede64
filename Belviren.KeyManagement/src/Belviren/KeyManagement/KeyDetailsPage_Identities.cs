/*
 * Shows a key's user identities in a tree grid and keeps the page's buttons and context-menu items
 * in step with the selected row. initPage re-reads the key with its signatures and rebuilds the
 * tree through createChild. Each user identity gets a top row, and under it one group of
 * signatures from keys found in the key list and one group of signer key IDs that could not be
 * resolved. Every row carries an IdentityNodeTag, and selectionChanged reads the selected row's
 * tag and the owning GupKeyDetails form to set enabled states. Actions that change the key rebuild
 * the tree first and then raise a key-change notification with the reloaded key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;
using GupGui;

namespace Belviren.KeyManagement
{
    public partial class KeyDetailsPage_Identities : KeyDetailsPage
    {
        /// <summary>
        /// Parameterless constructor used by the designer; EditorBrowsable(Never) hides it from
        /// IntelliSense. It builds the controls but loads no key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public KeyDetailsPage_Identities()
        {
            this.InitializeComponent();
            ((DataGridViewImageColumn)this.dgvIdentities.Columns[this.colIcon.Index]).ImageLayout = DataGridViewImageCellLayout.Normal;
            this.SetValid(true);
            this.Title = UiResources.ResourceText13();
            this.LastmouseMovePos = new Point(0, 0);
            this.HideToolTip = false;
            // toolTip1 is created only when signing is not allowed. Otherwise it stays null,
            // because InitializeComponent never creates it, so the mouse handlers show nothing.
            if (!FeaturePolicies.AllowSign)
            {
                this.toolTip1 = new ToolTip();
                this.toolTip1.Active = false;
            }
        }

        /// <summary>
        /// Loads the key into the tree at once. It can queue one startup action on Load, which runs
        /// after the selectionChanged handler added in InitializeComponent.
        /// </summary>
        public KeyDetailsPage_Identities(PrimaryPublicKey key, GupKeyDetails.EActionOnStartup action) : this()
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            this.m_key = key;
            this.initPage();
            if (action == GupKeyDetails.EActionOnStartup.ConfirmAllIdentities)
            {
                // The click handlers match the Load signature, so the dialog opens as soon as the
                // page loads; the return keeps the two actions exclusive.
                this.Load += this.ConfirmIdentity_Click;
                return;
            }
            if (action == GupKeyDetails.EActionOnStartup.AddIdentity)
            {
                this.Load += this.AddIdentity_Click;
            }
        }

        /// <summary>
        /// Read by Btn_MouseLeave: the tooltip is hidden on leave only while this is true.
        /// </summary>
        public bool HideToolTip
        {
            get
            {
                return this.hideTooTip_;
            }
            set
            {
                this.hideTooTip_ = value;
            }
        }

        /// <summary>
        /// Mouse position at which the sign tooltip was last shown; Btn_MouseMove ignores moves
        /// unless both X and Y differ from it.
        /// </summary>
        public Point LastmouseMovePos
        {
            get
            {
                return this.LastmouseMove_;
            }
            set
            {
                this.LastmouseMove_ = value;
            }
        }

        private ToolTip ToolTip
        {
            get
            {
                return this.toolTip1;
            }
            set
            {
                this.toolTip1 = value;
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from a freshly listed copy of the key and replaces m_key with
        /// that copy, so later actions and notifications use the reloaded object.
        /// </summary>
        private void initPage()
        {
            // Unhooked during the rebuild so clearing and adding rows does not run
            // selectionChanged on a half-built tree. The handler is always re-added in finally,
            // which keeps exactly one subscription.
            this.dgvIdentities.SelectionChanged -= this.dgvIdentities_SelectionChanged;
            try
            {
                this.dgvIdentities.Nodes.Clear();
                GnuPGKeyList.Instance().SetKeyListsAsDirty();

                try
                {
                    // Only the first listed key for the fingerprint is used. An empty result lands
                    // in the IndexOutOfRangeException branch, which reports an error and leaves
                    // the tree empty.
                    this.m_key = (PrimaryPublicKey) GnuPG.ListSignatures(new[] {this.m_key.Fingerprint})[0];
                }
                catch(IndexOutOfRangeException)
                {
                    // if fingerprint is not known...
                    MessageBox.Show(this, UiResources.ResourceText91(), UiResources.ErrorCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                catch(Exception ex)
                {
                    GupLogger.LogException(ex, true, false);
                    return;
                }

                // The primary identity is added first, so it is always the top row, followed by
                // the additional identities in list order.
                this.createChild(this.m_key.UserID, true);


                // add all sub nodes
                foreach(UserID uid in this.m_key.AdditionalUserIDs)
                {
                    this.createChild(uid, false);
                }
            }
            finally
            {
                this.dgvIdentities.SelectionChanged += this.dgvIdentities_SelectionChanged;
                // Runs once after the rebuild. While the page has no parent form yet, as when
                // called from the constructor, it returns early, and the Load handler repeats it.
                this.selectionChanged();
            }
        }

        /// <summary>
        /// Adds one user identity row and its two optional group rows. isPrimary is stored in the
        /// tag and also makes the row bold.
        /// </summary>
        private void createChild(UserID userID, bool isPrimary)
        {
            // add user id to tree
            TreeGridNode parentNode = new TreeGridNode();
            parentNode.Tag = new IdentityNodeTag
            {
                kind = EIdentityTagType.UserID,
                userId = userID,
                isPrimary = isPrimary
            };
            if(isPrimary)
            {
                // Primary user id is written bold
                parentNode.DefaultCellStyle.Font = new Font(this.dgvIdentities.DefaultCellStyle.Font, FontStyle.Bold);
            }
            this.dgvIdentities.Nodes.Add(parentNode);

            parentNode.Cells[this.colName.Index].Value = userID.Value;
            // The icon cell is a composed bitmap chosen by validity: revoked, unknown, or
            // otherwise.
            parentNode.Cells[this.colIcon.Index].Value = GupImageHelper.GetSingleBitmapFromImageList(new List<Image>
            {
                userID.Validity == KeyValidity.Revoked ? UiResources.ResourceImage23() :
                userID.Validity == KeyValidity.Unknown ? UiResources.ResourceImage24() :
                                                         UiResources.ResourceImage25()
            }, 2, 78, LeftRightAlignment.Right);

            #region create child tree node(s) to the level 2 identities of this userid
            // The group row is added only when there are resolved signatures; with none, the
            // identity row has no resolved child.
            if(userID.ResolvedSignatures.Count > 0)
            {
                // add child nodes: level 2 signatures
                List<Signature> level2Sigs = userID.ResolvedSignatures;

                List<Signature> filteredSigs = new List<Signature>();

                foreach(Signature signature in level2Sigs)
                {
                    // filter multiple signatures with same id by date
                    if(!level2Sigs.Exists(delegate(Signature sig)
                    {
                        return sig.LongKeyID == signature.LongKeyID && sig.CreateDate > signature.CreateDate;
                    }))
                    {
                        filteredSigs.Add(signature);
                    }
                }

                filteredSigs.Sort(new SignaturEqualityComparer());

                TreeGridNode resolvedRoot = new TreeGridNode();
                resolvedRoot.Expand();
                parentNode.Nodes.Add(resolvedRoot);
                resolvedRoot.Tag = new IdentityNodeTag
                {
                    kind = EIdentityTagType.Identities,
                    userId = null
                };
                // The count shown in the group header is taken before the signature-type filter
                // below, so it can be larger than the number of child rows.
                resolvedRoot.Cells[this.colName.Index].Value = string.Format(UiResources.ResourceText127(), filteredSigs.Count);
                // A blank bitmap with the same 78-pixel width as the composed icons keeps the icon
                // column aligned for group rows.
                resolvedRoot.Cells[this.colIcon.Index].Value = new Bitmap(78, 24);
                foreach(Signature sig in filteredSigs)
                {
                    // Only these signature types get a row; signatures of other types stay out of
                    // the tree.
                    if(sig.SignatureType == SignatureType.CertGeneric ||
                        sig.SignatureType == SignatureType.CertUnverified ||
                        sig.SignatureType == SignatureType.CertCasual ||
                        sig.SignatureType == SignatureType.CertSubstantial ||
                        sig.SignatureType == SignatureType.Revocation)
                    {
                        TreeGridNode child = new TreeGridNode();

                        // The signer's key is looked up in the cached key list by LongKeyID, and
                        // the first match is stored for hasPrivateKey.
                        child.Tag = new IdentityNodeTag
                        {
                            kind = EIdentityTagType.Signature,
                            userId = sig.UserID,
                            signerKey = (PrimaryPublicKey) GnuPGKeyList.Instance()
                                .PublicKeys(sig.LongKeyID,
                                            GnuPGKeyCacheObject.EKeyUsage.Encryption | GnuPGKeyCacheObject.EKeyUsage.Sign |
                                            GnuPGKeyCacheObject.EKeyUsage.Authentication, false)[0]
                        };
                        // The key's own signature is inserted at index 0 so it stays first
                        // regardless of the sort, and it shows a fixed text instead of the
                        // signer's name.
                        if(sig.LongKeyID == this.m_key.LongKeyID)
                        {
                            resolvedRoot.Nodes.Insert(0, child);
                            child.Cells[this.colName.Index].Value = UiResources.ResourceText137();
                        }
                        else
                        {
                            resolvedRoot.Nodes.Add(child);
                            child.Cells[this.colName.Index].Value = sig.UserID.Value + " " + sig.SpacedLongKey + " )";
                        }
                        // Two icons are combined: revocation versus signature, then the signer
                        // identity's validity.
                        child.Cells[this.colIcon.Index].Value = GupImageHelper.GetSingleBitmapFromImageList(new List<Image>
                        {
                            sig.SignatureType == SignatureType.Revocation ? UiResources.ResourceImage1() :
                                                                            UiResources.ResourceImage2(),
                            sig.UserID.Validity == KeyValidity.Revoked ? UiResources.ResourceImage23() :
                            sig.UserID.Validity == KeyValidity.Unknown ? UiResources.ResourceImage24() :
                                                                         UiResources.ResourceImage25()
                        }, 2, 78, LeftRightAlignment.Right);
                    }
                }
            }
            #endregion
            #region create child tree node(s) to the level 2 signatures that in the unresolved list
            // Unresolved signers are deduplicated by the same newest-date rule but not sorted.
            // Their tags carry no userId or signerKey, only the spaced key ID text.
            if(userID.UnresolvedSignatures.Count > 0)
            {
                List<Signature> filteredSigs = new List<Signature>();

                foreach(Signature signature in userID.UnresolvedSignatures)
                {
                    // filter multiple signatures with same id by date
                    if(!userID.UnresolvedSignatures.Exists(delegate(Signature sig)
                    {
                        return sig.LongKeyID == signature.LongKeyID && sig.CreateDate > signature.CreateDate;
                    }))
                    {
                        filteredSigs.Add(signature);
                    }
                }

                TreeGridNode missingRoot = new TreeGridNode();
                parentNode.Nodes.Add(missingRoot);
                missingRoot.Tag = new IdentityNodeTag
                {
                    kind = EIdentityTagType.UnresolvedIdentities,
                    userId = null
                };

                missingRoot.Cells[this.colName.Index].Value = string.Format(UiResources.ResourceText138(), filteredSigs.Count);
                missingRoot.Cells[this.colIcon.Index].Value = new Bitmap(78, 24);
                foreach(Signature sig in filteredSigs)
                {
                    if(sig.SignatureType == SignatureType.CertGeneric ||
                        sig.SignatureType == SignatureType.CertUnverified ||
                        sig.SignatureType == SignatureType.CertCasual ||
                        sig.SignatureType == SignatureType.CertSubstantial ||
                        sig.SignatureType == SignatureType.Revocation)
                    {
                        TreeGridNode child = new TreeGridNode();
                        child.Tag = new IdentityNodeTag
                        {
                            kind = EIdentityTagType.UnresolvedSignature,
                            userId = null
                        };
                        missingRoot.Nodes.Add(child);
                        child.Cells[this.colName.Index].Value = sig.SpacedLongKey;
                        child.Cells[this.colIcon.Index].Value = GupImageHelper.GetSingleBitmapFromImageList(new List<Image>
                        {
                            sig.SignatureType == SignatureType.Revocation ? UiResources.ResourceImage1() :
                                        UiResources.ResourceImage2()
                        }, 2, 78, LeftRightAlignment.Right);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// True when any top-level UserID row's identity has at least one unresolved signature;
        /// group rows are skipped before the per-node check.
        /// </summary>
        private bool hasUnresolvedSignatures()
        {
            foreach(TreeGridNode tgn in this.dgvIdentities.Nodes)
            {
                // filter only userIDs
                if((((IdentityNodeTag) tgn.Tag).kind == EIdentityTagType.UserID) && (this.hasUnresolvedSignatures(tgn)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws on null. The tag's userId must be set, which holds only for UserID rows, because
        /// HasUnresolvedSignatures dereferences it.
        /// </summary>
        private bool hasUnresolvedSignatures(TreeGridNode node)
        {
            if(node == null)
            {
                throw new ArgumentNullException("node");
            }

            return ((IdentityNodeTag) node.Tag).HasUnresolvedSignatures();
        }

        /// <summary>
        /// Starts from all secret keys (empty filter) and removes those matching the signerKey of a
        /// direct child row. Rows whose tag has no signerKey remove nothing. It returns true if any
        /// secret key is left.
        /// </summary>
        private bool hasPrivateKey(int rowIndex)
        {
            TreeGridNode node = this.dgvIdentities.GetNodeForRow(rowIndex);

            List<PrimaryKey> secKeys = GnuPGKeyList.Instance().SecretKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.Encryption | GnuPGKeyCacheObject.EKeyUsage.Sign | GnuPGKeyCacheObject.EKeyUsage.Authentication, false);
            // remove all keys that are the signer key of one of the node's children
            foreach(TreeGridNode tgn in node.Nodes)
            {
                secKeys.RemoveAll(delegate(PrimaryKey key)
                {
                    IdentityNodeTag tag = (IdentityNodeTag) tgn.Tag;
                    if (tag == null || tag.signerKey == null)
                    {
                        return false;
                    }
                    return key.Fingerprint == tag.signerKey.Fingerprint;
                });
            }
            return secKeys.Count > 0;
        }

        /// <summary>
        /// Enabled states depend on both the form (IsKeyPair) and the selected row's tag kind. The
        /// cast throws if the page sits on another form type.
        /// </summary>
        private void selectionChanged()
        {
            GupKeyDetails detailsForm = (GupKeyDetails) base.FindForm();
            if(detailsForm == null)
            {
                return;
            }
            // With nothing selected, only the two buttons are updated; the menu items keep their
            // previous state.
            if(this.dgvIdentities.SelectedRows.Count < 1)
            {
                this.btnAdd.Enabled = detailsForm.IsKeyPair;
                this.btnRevokeIdentity.Enabled = this.hasUnresolvedSignatures();
                return;
            }
            IdentityNodeTag rowIDTag = (IdentityNodeTag) this.dgvIdentities.SelectedRows[0].Tag;

            this.btnAdd.Enabled = this.miAdd.Enabled = detailsForm.IsKeyPair;
            // The button bound to SetPrimuid is enabled only on a key pair, for a UserID row that
            // is not already primary, so SetPrimuid always finds a selected identity row.
            this.btnConfirmIdentity.Enabled = this.miChangeDetails.Enabled = detailsForm.IsKeyPair 
                && (rowIDTag.kind == EIdentityTagType.UserID) 
                && !rowIDTag.isPrimary;
            this.btnSign.Enabled = FeaturePolicies.AllowSign;

            switch(rowIDTag.kind)
            {
                case EIdentityTagType.None:
                {
                    this.btnDeleteIdentity.Enabled = this.miDeleteIdentity.Enabled = false;
                    this.btnRevokeIdentity.Enabled = this.miRevokeIdentity.Enabled = this.hasUnresolvedSignatures();
                    break;
                }
                case EIdentityTagType.UserID:
                {
                    // Delete depends on the secret-key check for the selected row's index; revoke
                    // depends on that row's unresolved signatures.
                    this.btnDeleteIdentity.Enabled = this.miDeleteIdentity.Enabled = this.hasPrivateKey(this.dgvIdentities.SelectedRows[0].Index);
                    this.btnRevokeIdentity.Enabled = this.miRevokeIdentity.Enabled = this.hasUnresolvedSignatures(this.dgvIdentities.SelectedRows[0] as TreeGridNode);
                    break;
                }
                case EIdentityTagType.Signature:
                {
                    this.btnDeleteIdentity.Enabled = this.miDeleteIdentity.Enabled = false;
                    this.btnRevokeIdentity.Enabled = this.miRevokeIdentity.Enabled = false;
                    break;
                }
                // Both unresolved kinds share one branch: delete off, revoke always on.
                case EIdentityTagType.UnresolvedSignature:
                case EIdentityTagType.UnresolvedIdentities:
                {
                    this.btnDeleteIdentity.Enabled = this.miDeleteIdentity.Enabled = false;
                    this.btnRevokeIdentity.Enabled = this.miRevokeIdentity.Enabled = true;
                    break;
                }
            }
        }

        private void dgvIdentities_SelectionChanged(object sender, EventArgs e)
        {
            this.selectionChanged();
        }

        /// <summary>
        /// Does nothing without a parent GupKeyDetails form or when the key has no secret part.
        /// After OK it marks the page edited, rebuilds, and only then notifies, so the event
        /// carries the reloaded key.
        /// </summary>
        private void AddIdentity_Click(object sender, EventArgs e)
        {
            GupKeyDetails detailsForm = (GupKeyDetails) base.FindForm();
            if(detailsForm == null)
            {
                return;
            }
            if(!detailsForm.IsKeyPair)
            {
                return;
            }
            AddIdentityDialog addID = new AddIdentityDialog(this.m_key);
            if(addID.ShowDialog(detailsForm) != DialogResult.OK)
            {
                return;
            }
            this.SetEdited(true);
            this.initPage();
            KeyMngmt.Instance.RaiseAfterKeyChange(KeyMngmt.EKeyAction.AddIdentity, this.m_key);
        }

        /// <summary>
        /// Reached from the sign button, the confirm menu item and the ConfirmAllIdentities startup
        /// action. Yes and OK both rebuild the tree, but only Yes raises the change notification;
        /// any exception is logged.
        /// </summary>
        private void ConfirmIdentity_Click(object sender, EventArgs e)
        {
            try
            {
                ConfirmIdentityDialog cid = new ConfirmIdentityDialog(this.m_key);
                DialogResult confirmed = cid.ShowDialog(base.FindForm());
                if(confirmed == DialogResult.Yes || confirmed == DialogResult.OK)
                {
                    this.SetEdited(true);
                    this.initPage();
                    if(confirmed == DialogResult.Yes)
                    {
                        KeyMngmt.Instance.RaiseAfterKeyChange(KeyMngmt.EKeyAction.ConfirmIdentity, this.m_key);
                    }
                }
            }
            catch(Exception ex)
            {
                GupLogger.LogException(ex, true, false);
            }
        }

        /// <summary>
        /// Needs a selected row whose tag holds a userId. GnuPG counts the primary identity as 1,
        /// so additional identities start at 2. With additional [A, B, C] and B selected, IndexOf
        /// gives 1 and uid becomes 3. An identity not in the list gives -1 + 2 = 1.
        /// </summary>
        private void SetPrimuid(object sender, EventArgs e)
        {
            UserID userID = ((IdentityNodeTag) this.dgvIdentities.SelectedRows[0].Tag).userId;
            int uid = this.m_key.AdditionalUserIDs.IndexOf(userID) + 2;
            try
            {
                // The page is refreshed and the change raised only when the call reports success.
                // A passphrase failure shows a message, and other exceptions are not caught here.
                if(GnuPG.SetPrimaryUserID(this.m_key.Fingerprint, uid))
                {
                    this.SetEdited(true);
                    this.initPage();
                    KeyMngmt.Instance.RaiseAfterKeyChange(KeyMngmt.EKeyAction.ChangePrimarydentity, this.m_key);
                }
            }
            catch(GnuPGPassphraseException)
            {
                MessageBox.Show(this, UiResources.PassphraseErrorMessage(), UiResources.ErrorCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void dgv_NodeExpanding(object sender, ExpandingEventArgs e)
        {
            // A wait cursor is set only for nodes with more than 50 children; NodeExpanded always
            // restores the default.
            if(e.Node.Nodes.Count > 50)
            {
                this.Cursor = Cursors.WaitCursor;
            }
        }

        private void dgv_NodeExpanded(object sender, ExpandedEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Right arrow expands and Left arrow collapses the current node, giving tree-style
        /// keyboard navigation in the grid.
        /// </summary>
        private void dgv_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if(e.KeyData == System.Windows.Forms.Keys.Right)
            {
                if(!this.dgvIdentities.CurrentNode.IsExpanded)
                {
                    this.dgvIdentities.CurrentNode.Expand();
                }
            }
            else if(e.KeyData == System.Windows.Forms.Keys.Left)
            {
                if(this.dgvIdentities.CurrentNode.IsExpanded)
                {
                    this.dgvIdentities.CurrentNode.Collapse();
                }
            }
        }

        private void dgv_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header cells (index -1) are excluded. Selecting the clicked cell selects its whole
            // row under FullRowSelect, which runs selectionChanged so the menu items match that
            // row before the menu opens.
            if((e.Button & MouseButtons.Right) == MouseButtons.Right && e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                this.dgvIdentities[e.ColumnIndex, e.RowIndex].Selected = true;
                this.cms_identities.Show(Control.MousePosition);
            }
        }

        /// <summary>
        /// Handles moves over the button panel, whose coordinates match btnSign.Location. A move
        /// where both X and Y differ from the last recorded position, while the tooltip is inactive
        /// and the pointer is inside btnSign's bounds, shows the tooltip and clears HideToolTip.
        /// Every other path sets HideToolTip.
        /// </summary>
        private void Btn_MouseMove(object sender, MouseEventArgs e)
        {
            if(this.ToolTip != null)
            {
                if(this.LastmouseMovePos.X != e.Location.X)
                {
                    if(this.LastmouseMovePos.Y != e.Location.Y)
                    {
                        if(!this.ToolTip.Active)
                        {
                            if(e.Location.X >= this.btnSign.Location.X)
                            {
                                if(e.Location.X <= this.btnSign.Location.X + this.btnSign.Width)
                                {
                                    if(e.Location.Y >= this.btnSign.Location.Y)
                                    {
                                        if(e.Location.Y <= this.btnSign.Location.Y + this.btnSign.Height)
                                        {
                                            string toolTipText = UiResources.ResourceText109();
                                            // Centres the text horizontally on the button. With a
                                            // 100-pixel button and 60-pixel text, textWidth is 60 and the
                                            // offset is 50 - 30 = 20.
                                            int textWidth = (int) this.CreateGraphics().MeasureString(toolTipText, this.btnAdd.Font).Width;
                                            this.ToolTip.Active = true;
                                            this.ToolTip.Show(toolTipText, this.btnSign, this.btnSign.Width / 2 - textWidth / 2, this.btnSign.Height / 2);
                                            this.LastmouseMovePos = e.Location;
                                            this.HideToolTip = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        this.HideToolTip = true;
                        return;
                    }
                }
            }
            this.HideToolTip = true;
        }

        /// <summary>
        /// Hides the tooltip only if one exists and the last move allowed hiding.
        /// </summary>
        private void Btn_MouseLeave(object sender, EventArgs e)
        {
            if(this.ToolTip != null && this.HideToolTip)
            {
                this.ToolTip.Active = false;
                this.ToolTip.Hide(this.btnSign);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the events the page relies on. SelectionChanged is subscribed
        /// here, which initPage's unhook and rehook pairs with, and Load runs selectionChanged
        /// before any handler added by the constructor. btnSign and miConfirmIdentity go to
        /// ConfirmIdentity_Click, while btnConfirmIdentity and miChangeDetails go to SetPrimuid.
        /// Collapsing shows a wait cursor above 100 children.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyDetailsPage_Identities));
            this.dgvIdentities = new TreeGridView();
            this.colName = new TreeGridColumn();
            this.colIcon = new DataGridViewImageColumn();
            this.colErrors = new DataGridViewTextBoxColumn();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.btnAdd = new Button();
            this.btnDeleteIdentity = new Button();
            this.btnSign = new Button();
            this.btnRevokeIdentity = new Button();
            this.btnConfirmIdentity = new Button();
            this.lblIdentities = new Label();
            this.cms_identities = new ContextMenuStrip(this.components);
            this.miAdd = new ToolStripMenuItem();
            this.miDeleteIdentity = new ToolStripMenuItem();
            this.miConfirmIdentity = new ToolStripMenuItem();
            this.miRevokeIdentity = new ToolStripMenuItem();
            this.miChangeDetails = new ToolStripMenuItem();
            ((ISupportInitialize)(this.dgvIdentities)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.cms_identities.SuspendLayout();
            this.SuspendLayout();
            this.dgvIdentities.AllowUserToAddRows = false;
            this.dgvIdentities.AllowUserToDeleteRows = false;
            this.dgvIdentities.AllowUserToResizeRows = false;
            this.dgvIdentities.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvIdentities.BackgroundColor = SystemColors.Window;
            this.dgvIdentities.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvIdentities.Columns.AddRange(new DataGridViewColumn[] {
            this.colName,
            this.colIcon,
            this.colErrors});
            resources.ApplyResources(this.dgvIdentities, "dgvIdentities");
            this.dgvIdentities.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dgvIdentities.GridColor = SystemColors.Control;
            this.dgvIdentities.ImageList = null;
            this.dgvIdentities.MultiSelect = false;
            this.dgvIdentities.Name = "dgvIdentities";
            this.dgvIdentities.ReadOnly = true;
            this.dgvIdentities.RowHeadersVisible = false;
            this.dgvIdentities.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvIdentities.ShowCellErrors = false;
            this.dgvIdentities.ShowLines = false;
            this.dgvIdentities.ShowRowErrors = false;
            this.dgvIdentities.NodeExpanding += this.dgv_NodeExpanding;
            this.dgvIdentities.NodeExpanded += this.dgv_NodeExpanded;
            this.dgvIdentities.NodeCollapsing += delegate(object sender, CollapsingEventArgs e)
            {
                if(e.Node.Nodes.Count > 100)
                {
                    this.Cursor = Cursors.WaitCursor;
                }
            };
            this.dgvIdentities.NodeCollapsed += delegate(object sender, CollapsedEventArgs e)
            {
                this.Cursor = Cursors.Default;
            };
            this.dgvIdentities.CellMouseClick += this.dgv_CellMouseClick;
            this.dgvIdentities.SelectionChanged += this.dgvIdentities_SelectionChanged;
            this.dgvIdentities.PreviewKeyDown += this.dgv_PreviewKeyDown;
            this.colName.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.colName.DefaultNodeImage = null;
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.colIcon.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.colIcon, "colIcon");
            this.colIcon.Name = "colIcon";
            this.colIcon.ReadOnly = true;
            resources.ApplyResources(this.colErrors, "colErrors");
            this.colErrors.Name = "colErrors";
            this.colErrors.ReadOnly = true;
            this.colErrors.SortMode = DataGridViewColumnSortMode.NotSortable;
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.btnAdd);
            this.flowLayoutPanel1.Controls.Add(this.btnDeleteIdentity);
            this.flowLayoutPanel1.Controls.Add(this.btnSign);
            this.flowLayoutPanel1.Controls.Add(this.btnRevokeIdentity);
            this.flowLayoutPanel1.Controls.Add(this.btnConfirmIdentity);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.MouseLeave += this.Btn_MouseLeave;
            this.flowLayoutPanel1.MouseMove += this.Btn_MouseMove;
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.AddIdentity_Click);
            resources.ApplyResources(this.btnDeleteIdentity, "btnDeleteIdentity");
            this.btnDeleteIdentity.Name = "btnDeleteIdentity";
            this.btnDeleteIdentity.UseVisualStyleBackColor = true;
            this.btnDeleteIdentity.Click += new EventHandler(this.DeleteIdentity_Click);
            resources.ApplyResources(this.btnSign, "btnSign");
            this.btnSign.Name = "btnSign";
            this.btnSign.UseVisualStyleBackColor = true;
            this.btnSign.Click += new EventHandler(this.ConfirmIdentity_Click);
            resources.ApplyResources(this.btnRevokeIdentity, "btnRevokeIdentity");
            this.btnRevokeIdentity.Name = "btnRevokeIdentity";
            this.btnRevokeIdentity.UseVisualStyleBackColor = true;
            this.btnRevokeIdentity.Click += new EventHandler(this.RevokeIdentity_Click);
            resources.ApplyResources(this.btnConfirmIdentity, "btnConfirmIdentity");
            this.btnConfirmIdentity.Name = "btnConfirmIdentity";
            this.btnConfirmIdentity.Click += new EventHandler(this.SetPrimuid);
            resources.ApplyResources(this.lblIdentities, "lblIdentities");
            this.lblIdentities.Name = "lblIdentities";
            this.cms_identities.Items.AddRange(new ToolStripItem[] {
            this.miAdd,
            this.miDeleteIdentity,
            this.miConfirmIdentity,
            this.miRevokeIdentity,
            this.miChangeDetails});
            this.cms_identities.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cms_identities, "cms_identities");
            this.miAdd.Name = "miAdd";
            resources.ApplyResources(this.miAdd, "miAdd");
            this.miAdd.Click += new EventHandler(this.AddIdentity_Click);
            this.miDeleteIdentity.Name = "miDeleteIdentity";
            resources.ApplyResources(this.miDeleteIdentity, "miDeleteIdentity");
            this.miDeleteIdentity.Click += new EventHandler(this.DeleteIdentity_Click);
            this.miConfirmIdentity.Name = "miConfirmIdentity";
            resources.ApplyResources(this.miConfirmIdentity, "miConfirmIdentity");
            this.miConfirmIdentity.Click += new EventHandler(this.ConfirmIdentity_Click);
            this.miRevokeIdentity.Name = "miRevokeIdentity";
            resources.ApplyResources(this.miRevokeIdentity, "miRevokeIdentity");
            this.miRevokeIdentity.Click += new EventHandler(this.RevokeIdentity_Click);
            this.miChangeDetails.Name = "miChangeDetails";
            resources.ApplyResources(this.miChangeDetails, "miChangeDetails");
            this.miChangeDetails.Click += new EventHandler(this.SetPrimuid);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dgvIdentities);
            this.Controls.Add(this.lblIdentities);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "KeyDetailsPage_Identities";
            this.Load += delegate(object sender, EventArgs e)
            {
                this.selectionChanged();
            };
            ((ISupportInitialize)(this.dgvIdentities)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.cms_identities.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Set by the constructor and replaced by each initPage with the freshly listed key; it is
        /// never null after construction.
        /// </summary>
        private PrimaryPublicKey m_key;

        /// <summary>
        /// Null unless signing is disallowed; every use checks for null first.
        /// </summary>
        private ToolTip toolTip1;

        private Point LastmouseMove_;

        private bool hideTooTip_;

        private IContainer components;

        private TreeGridView dgvIdentities;

        private FlowLayoutPanel flowLayoutPanel1;

        private Button btnAdd;

        private Button btnDeleteIdentity;

        private Button btnRevokeIdentity;

        private Label lblIdentities;

        private Button btnConfirmIdentity;

        private Button btnSign;

        private ContextMenuStrip cms_identities;

        private ToolStripMenuItem miAdd;

        private ToolStripMenuItem miDeleteIdentity;

        private ToolStripMenuItem miConfirmIdentity;

        private ToolStripMenuItem miRevokeIdentity;

        private ToolStripMenuItem miChangeDetails;

        private TreeGridColumn colName;

        private DataGridViewImageColumn colIcon;

        private DataGridViewTextBoxColumn colErrors;

        /// <summary>
        /// Per-row data read by selectionChanged and the action handlers, chosen by kind. UserID
        /// rows set userId and isPrimary, Signature rows set the signer's userId and signerKey, and
        /// group and unresolved rows leave userId null.
        /// </summary>
        private sealed class IdentityNodeTag
        {
            internal EIdentityTagType kind;

            internal UserID userId;

            internal bool isPrimary;

            internal PrimaryPublicKey signerKey;

            /// <summary>
            /// Requires userId to be set, so it may be called only on UserID or Signature tags.
            /// </summary>
            internal bool HasUnresolvedSignatures()
            {
                return this.userId.UnresolvedSignatures.Count > 0;
            }
        }
    }
}
