/*
 * Exports the mails of the folder shown in the host's explorer into a directory: PGP mails
 * decrypted (and, when chosen, also as they are), unencrypted and S/MIME mails when chosen. The
 * export runs MailBulkExporter; its result (mails saved, mails that failed) is shown at the end.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Models;
using Belviren.OLKernel;
using Belviren.Tools;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.GPG4O.Main.Forms
{
    /// <summary>
    /// The dialog exports the folder open in the active explorer at the moment OK is clicked, not
    /// when the dialog opened, and closes with OK only after an export has run.
    /// </summary>
    public class ExportFolderDecrypt : Form
    {
        /// <summary>
        /// Starts as the user's Personal folder, set at the end of the constructor; the text is
        /// handed to the export as it stands, with no check that the path exists.
        /// </summary>
        private readonly TextBox pathTextBox = new TextBox { Dock = DockStyle.Fill };
        /// <summary>
        /// The check box captions are the model property names taken through nameof, not resource
        /// texts, so renaming a property also changes its shown label.
        /// </summary>
        private readonly CheckBox encryptedCheckBox = new CheckBox { Text = nameof(MailExporterModel.ExportPgpMailsAsEncryptedFiles), AutoSize = true };
        private readonly CheckBox unencryptedCheckBox = new CheckBox { Text = nameof(BulkMailExporterModel.IncludeNonEncryptedMails), AutoSize = true };
        private readonly CheckBox smimeCheckBox = new CheckBox { Text = nameof(BulkMailExporterModel.IncludeSMimeMails), AutoSize = true };

        public ExportFolderDecrypt()
        {
            Text = AppResources.ProductName();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The folder browser opens at the current path text and writes back only on OK, so
            // cancelling it keeps what was typed.
            Button browseButton = new Button { Text = "...", AutoSize = true };
            browseButton.Click += (sender, e) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = pathTextBox.Text })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        pathTextBox.Text = dialog.SelectedPath;
                    }
                }
            };
            // This button has no DialogResult, so a click does not close the form by itself;
            // Export sets DialogResult at its end, while Cancel (or Esc, through CancelButton)
            // closes without exporting.
            Button exportButton = new Button { Text = "OK", AutoSize = true };
            exportButton.Click += (sender, e) => Export();
            Button cancelButton = new Button { Text = AppResources.Button_Cancel(), AutoSize = true, DialogResult = DialogResult.Cancel };

            // A fixed 360-pixel path column plus an autosized column for the browse button; the
            // button row at row 4 spans both.
            TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 360));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.Controls.Add(pathTextBox, 0, 0);
            layout.Controls.Add(browseButton, 1, 0);
            layout.Controls.Add(encryptedCheckBox, 0, 1);
            layout.Controls.Add(unencryptedCheckBox, 0, 2);
            layout.Controls.Add(smimeCheckBox, 0, 3);
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancelButton);
            // With right-to-left flow, Cancel, added first, sits rightmost and OK sits to its
            // left.
            buttons.Controls.Add(exportButton);
            layout.Controls.Add(buttons, 0, 4);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            AcceptButton = exportButton;
            CancelButton = cancelButton;
            pathTextBox.Text = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        private void Export()
        {
            // When there is no active explorer, or its current folder is not an Outlook.Folder,
            // Export returns without a message and the dialog stays open.
            Outlook.Explorer explorer = OlTools.Application.ActiveExplorer();
            Outlook.Folder folder = explorer?.CurrentFolder as Outlook.Folder;
            if (folder == null)
            {
                return;
            }

            BulkMailExporterModel model = new BulkMailExporterModel
            {
                OfficeFolderToExport = folder,
                PathForExport = pathTextBox.Text,
                ExportPgpMailsAsEncryptedFiles = encryptedCheckBox.Checked,
                IncludeNonEncryptedMails = unencryptedCheckBox.Checked,
                IncludeSMimeMails = smimeCheckBox.Checked
            };
            // The export runs synchronously on the UI thread under the wait cursor and cannot be
            // cancelled, since the token is CancellationToken.None.
            using (new GupLengthyActionCursor())
            {
                MailBulkExporter.Export(model, CancellationToken.None);
            }

            // The first line is saved count and failure count, e.g. 12 saved and 2 failed give "12
            // / 2", followed by one line per failed mail with its date, sender, subject and
            // information.
            string result = model.ResultModel.ExportedMails + " / " + model.ResultModel.MailsExitedWithError.Count;
            foreach (MailExporterErrorInfoModel error in model.ResultModel.MailsExitedWithError.Values)
            {
                result += System.Environment.NewLine + error.DateTime + " " + error.Sender + " " + error.Subject + " " + error.Information;
            }
            // A warning icon when any mail failed, an information icon otherwise.
            MessageBox.Show(this, result, AppResources.ProductName(), MessageBoxButtons.OK, model.ResultModel.MailsExitedWithError.Count == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            // Setting DialogResult closes the modal form with OK once the message box is
            // dismissed.
            DialogResult = DialogResult.OK;
        }
    }
}
