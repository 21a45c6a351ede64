/*
 * Dialog that shows a key in a KeySigningPage and reports the outcome as a DialogResult. OK stays
 * enabled only while the page is valid. Pressing it commits the page and maps its state to a
 * result.
 */
using System;
using System.Windows.Forms;
using Belviren.GPG;

namespace Belviren.KeyManagement
{
  public partial class ConfirmIdentityDialog : Form
  {
    public ConfirmIdentityDialog(PrimaryPublicKey key)
    {
      if (key == null)
        throw new ArgumentException("wrong class provided as key");

      // The page must exist before InitializeComponent, which applies resources to it and adds it
      // to the form.
      this.keyDetailsPage = new KeySigningPage(key);
      this.keyDetailsPage.AddValidChanged(new KeyDetailsPage.ValidChangedHandler(this.WriteKeyDetailsEvent));
      InitializeComponent();

      this.ok_Btn.Enabled = this.keyDetailsPage.IsValid();
    }

    private void okButtonClicked(object sender, EventArgs e)
    {
      this.keyDetailsPage.CommitChanges();

      if (this.keyDetailsPage.IsSignatureVerified())
      {
        // Verified and signed locally gives OK; verified but not signed locally gives Yes; not
        // verified gives No.
        this.DialogResult = (this.keyDetailsPage.IsSignedLocally() ? DialogResult.OK : DialogResult.Yes);
      }
      else
      {
        this.DialogResult = DialogResult.No;
      }
      this.Close();
    }

    private void cancelButtonClicked(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }


    /// <summary>
    /// Keeps the OK button in step with the page's validity after every change.
    /// </summary>
    private void WriteKeyDetailsEvent(object sender, ValidEventArgs e)
    {
      this.ok_Btn.Enabled = this.keyDetailsPage.IsValid();
    }

  }
}
