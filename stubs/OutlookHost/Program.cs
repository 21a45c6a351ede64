/*
 * The Outlook host stand-in: a small WinForms program that plays Outlook's part for the add-in.
 * It creates the stand-in application with one mail account, fills the inbox from a folder of
 * .eml files, opens the explorer window, creates the add-in's start class (ThisAddIn), starts it
 * and shows its ribbon, and stops it when the window is closed.
 * Usage: OutlookHost.exe [--gpg-path <gpg>] [mail folder]
 * --gpg-path is start.sh's: it writes the add-in's GnuPG path setting when that is unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using gpg4oTNG;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;

namespace OutlookHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string gpgPath = null;
            string mailFolder = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--gpg-path" && i + 1 < args.Length)
                {
                    gpgPath = args[++i];
                }
                else
                {
                    mailFolder = args[i];
                }
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            // As in Outlook, an exception from the add-in's window procedures is reported and the host goes on.
            System.Windows.Forms.Application.ThreadException += (s, e) => Console.Error.WriteLine("add-in: " + e.Exception);

            var application = new OlApplication();
            var mails = new List<OlMail>();
            if (mailFolder != null)
            {
                foreach (string file in Directory.GetFiles(mailFolder, "*.eml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    mails.Add(MailFile.Load(application, file));
                }
            }
            // the user's account: the address the mails were sent to most often
            Recipient user = mails.SelectMany(m => m.Recipients.Cast<OlRecipient>()).GroupBy(r => r.Address.ToLowerInvariant())
                                  .OrderByDescending(g => g.Count()).Select(g => g.First()).FirstOrDefault();
            OlAccount account = user != null
                ? application.Session.AddAccount(user.Name, user.Address)
                : application.Session.AddAccount(System.Environment.UserName, System.Environment.UserName + "@localhost");
            foreach (OlMail mail in mails)
            {
                account.DeliveryStore.Folder(OlDefaultFolders.olFolderInbox).Add(mail);
            }

            var explorer = new ExplorerForm(application, account);
            IntPtr handle = explorer.Handle;
            if (gpgPath != null)
            {
                SetGnuPGPathIfUnset(gpgPath);
            }
            var addIn = new ThisAddIn(application);
            IRibbonExtensibility ribbon = addIn.CreateRibbonExtensibilityObject();
            bool started = false;
            try
            {
                addIn.Startup();
                started = true;
                explorer.ShowRibbon(ribbon);
            }
            catch (System.Exception ex)
            {
                Console.Error.WriteLine("The add-in did not start: " + ex);
            }
            // Outlook closes the windows of its process and ends it when it quits, also when an add-in has left
            // threads running. The add-in's forms still open on this thread are closed first, so that the runtime
            // does not finalize them and their images in no set order. The process ends here rather than after the
            // loop: Mono posts its quit message through the thread's current context, which a dialog that threw
            // while it was being shown (the key preview, see README) leaves behind, and the message is then lost.
            explorer.FormClosed += (s, e) =>
            {
                if (started)
                {
                    addIn.Shutdown();
                }
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != explorer && !f.InvokeRequired).ToList())
                {
                    form.Close();
                }
                System.Environment.Exit(0);
            };
            explorer.Show();
            System.Windows.Forms.Application.Run();
        }

        /// <summary>
        /// The add-in's GnuPG path setting, written through the add-in's own configuration.
        /// </summary>
        private static void SetGnuPGPathIfUnset(string gpgPath)
        {
            var config = Belviren.GPG4O.Main.Config.Config.Instance;
            if (string.IsNullOrEmpty((string)config.OpenPGP_PathToExecutable))
            {
                config.OpenPGP_PathToExecutable.Value = gpgPath;
            }
        }
    }
}
