/*
 * Delete and revoke of a user identity on the identities page. Both act on the identity of the
 * selected row (for a signature or group row: the identity it belongs to), which gpg counts from
 * 1 for the primary identity and from 2 for the additional ones, as SetPrimuid does; afterwards
 * the page is rebuilt from the keyring.
 */
using System;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using GupGui;

namespace Belviren.KeyManagement
{
    public partial class KeyDetailsPage_Identities
    {
        private void DeleteIdentity_Click(object sender, EventArgs e)
        {
            this.ChangeSelectedIdentity(uid => GnuPG.DeleteUserID(this.m_key.Fingerprint, uid));
        }

        private void RevokeIdentity_Click(object sender, EventArgs e)
        {
            this.ChangeSelectedIdentity(uid => GnuPG.RevokeUserID(this.m_key.Fingerprint, uid));
        }

        private void ChangeSelectedIdentity(Func<int, bool> change)
        {
            if (this.dgvIdentities.SelectedRows.Count < 1)
            {
                return;
            }

            // Walks up from the selected row to the identity row it belongs to.
            TreeGridNode node = this.dgvIdentities.SelectedRows[0] as TreeGridNode;
            while (node != null && ((IdentityNodeTag) node.Tag).kind != EIdentityTagType.UserID)
            {
                node = node.Parent;
            }

            if (node == null)
            {
                return;
            }

            UserID userID = ((IdentityNodeTag) node.Tag).userId;
            int uid = ((IdentityNodeTag) node.Tag).isPrimary ? 1 : this.m_key.AdditionalUserIDs.IndexOf(userID) + 2;
            try
            {
                if (change(uid))
                {
                    this.SetEdited(true);
                    this.initPage();
                }
            }
            catch (GnuPGPassphraseException)
            {
                MessageBox.Show(this, UiResources.PassphraseErrorMessage(), UiResources.ErrorCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
