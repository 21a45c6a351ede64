/*
 * Helpers of the add-in shared by its start-up, ribbon, dialogs and background parts: the product
 * folders, mails the add-in composes for the user (support, sales, key export, test mail), placing
 * dialogs over the host window, the start-up timer and the GnuPG install folder choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Belviren.OLKernel;
using Belviren.OutlookCommon;
using Belviren.Tools.Logging;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.GPG4O.Main
{
    public class Tools
    {
        protected Tools()
        {
        }

        /// <summary>
        /// The product folder under the application data path, which holds the rules, backups and
        /// logs.
        /// </summary>
        public static string GetAppDataDirectory()
        {
            return Environment.GetProductRootPath();
        }

        public static void CreateRequiredDirectories()
        {
            Directory.CreateDirectory(GetAppDataDirectory());
            Directory.CreateDirectory(Path.Combine(GetAppDataDirectory(), Environment.PATH_LOGFILES));
            Directory.CreateDirectory(Environment.GetProductBackupPath());
        }

        #region Mails composed for the user

        /// <summary>
        /// Opens a new mail with the given files attached, for the user to address and send.
        /// </summary>
        public static void CreateAndShowMailWithAttachments(IEnumerable<string> fileNames)
        {
            Outlook.MailItem mail = CreateMail(string.Empty, string.Empty);
            foreach (string fileName in fileNames)
            {
                mail.Attachments.Add(fileName);
            }
            mail.Display(false);
        }

        /// <summary>
        /// Opens a mail to support with the add-in's log files attached.
        /// </summary>
        public static void SendMailToSupport()
        {
            string logDir = Path.Combine(GetAppDataDirectory(), Environment.PATH_LOGFILES);
            string[] logFiles = Directory.Exists(logDir) ? Directory.GetFiles(logDir) : new string[0];
            Outlook.MailItem mail = CreateMail(AppResources.ProductName() + " " + Environment.Gpg4oVersion(), string.Empty);
            foreach (string logFile in logFiles)
            {
                mail.Attachments.Add(logFile);
            }
            mail.Display(false);
        }

        public static void SendMailToSales()
        {
            CreateMail(AppResources.ProductName(), string.Empty).Display(false);
        }

        /// <summary>
        /// Sends a mail from the account to itself, so the crypto engine handles it with the
        /// account's settings just chosen. False when the account is unknown or sending fails.
        /// </summary>
        public static bool SendEncryptedTestMail(string accountEmailAddress, string keyId, Belviren.OLCryptoEngine.SendOptionsProcessing.SendOptions.PgpStyle pgpStyle)
        {
            try
            {
                Outlook.Account account = GupAccountsHelper.FindAccountForSmtp(accountEmailAddress);
                if (account == null)
                {
                    return false;
                }
                Outlook.MailItem mail = CreateMail(AppResources.ProductName(), AppResources.ProductName() + " " + keyId + " " + pgpStyle);
                mail.SendUsingAccount = account;
                mail.Recipients.Add(accountEmailAddress);
                mail.Send();
                return true;
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                return false;
            }
        }

        private static Outlook.MailItem CreateMail(string subject, string body)
        {
            Outlook.MailItem mail = (Outlook.MailItem)OlTools.Application.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Subject = subject;
            mail.Body = body;
            return mail;
        }

        #endregion

        #region Host window

        public static bool TryGetOutlookWindow(out ParentWin32Window window)
        {
            window = new ParentWin32Window();
            return window.Handle != IntPtr.Zero;
        }

        public static bool HasOutlookWindow()
        {
            return TryGetOutlookWindow(out _);
        }

        public static bool IsGpg4oAddInConnected()
        {
            return Environment.ThisAddinBase != null;
        }

        /// <summary>
        /// Centres the form over the host window, or over the screen when that window is not known.
        /// </summary>
        public static void CenterFormToOutlookWindow(IntPtr outlookWindow, Form form)
        {
            Control owner = Control.FromHandle(outlookWindow);
            Rectangle area = owner != null ? owner.Bounds : Screen.FromControl(form).WorkingArea;
            form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
        }

        #endregion

        /// <summary>
        /// (Re)starts the timer with the interval and tick handler; runNow also calls the handler at
        /// once.
        /// </summary>
        public static void StartTimer(ref Timer timer, int milliseconds, EventHandler tick, bool runNow, object tag)
        {
            if (timer == null)
            {
                timer = new Timer();
            }
            timer.Stop();
            timer.Interval = milliseconds;
            timer.Tick -= tick;
            timer.Tick += tick;
            timer.Tag = tag;
            timer.Start();
            if (runNow)
            {
                tick(timer, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the licence-expired dialog when the add-in has no valid licence.
        /// </summary>
        public static void ShowLicenseExpiredIfNeeded(IWin32Window owner)
        {
            if (!LicenseManager.LogedInUserLicense(null, false, true).IsValidLicense())
            {
                Forms.LicenseExpired.Show(owner);
            }
        }

        /// <summary>
        /// Whether the host reads all mail as plain text by the user's option or by policy, which
        /// the crypto engine then follows.
        /// </summary>
        public static bool IsAutoDetectPolicyEnabled()
        {
            foreach (string key in new[] { @"Software\Policies\Microsoft\Office\16.0\Outlook\Options\Mail", @"Software\Microsoft\Office\16.0\Outlook\Options\Mail" })
            {
                using (RegistryKey mailOptions = Registry.CurrentUser.OpenSubKey(key))
                {
                    if (mailOptions != null && Convert.ToInt32(mailOptions.GetValue("ReadAsPlain", 0)) == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks where to install the given GnuPG version; null when cancelled.
        /// </summary>
        public static string SelectGnuPGInstallPath(IWin32Window owner, Version version)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "GnuPG " + version;
                dialog.ShowNewFolderButton = true;
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}

/// <summary>
/// The same helpers under the name the global-namespace dialogs use.
/// </summary>
internal sealed class Tools : Belviren.GPG4O.Main.Tools
{
}
