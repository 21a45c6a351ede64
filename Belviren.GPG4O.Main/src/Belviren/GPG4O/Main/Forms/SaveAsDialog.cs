/*
 * Saves the mail shown in the reading pane decrypted to a file the user picks (full version only;
 * the pane opens the about dialog otherwise).
 */
using System;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Models;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.GPG4O.Main.Forms
{
    public class SaveAsDialog : Form
    {
        private readonly IMailItemLayer mailItemLayer;

        public SaveAsDialog(IMailItemLayer mailItemLayer)
        {
            this.mailItemLayer = mailItemLayer;
            ShowInTaskbar = false;
            Opacity = 0;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = ExporterPgpMail.CreateSuggestedFileName(mailItemLayer, FileFormats.MsgFileExtension);
                dialog.Filter = "*" + FileFormats.MsgFileExtension + "|*" + FileFormats.MsgFileExtension;
                if (dialog.ShowDialog(Owner) == DialogResult.OK)
                {
                    ExporterPgpMail.Export(new SingleMailExporterModel { MiLayer = mailItemLayer, FullFilePathDecryptedFile = dialog.FileName });
                }
            }
            Close();
        }
    }
}
