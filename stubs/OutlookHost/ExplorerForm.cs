/*
 * Part of the Outlook host stand-in: the explorer window. It shows a folder's mails (inbox, sent
 * items, drafts), the reading area with the selected mail's header, attachments and body, Reply,
 * Reply all and Forward on it, and the add-in's ribbon; selecting mails and attachments goes
 * through the stand-in explorer, which raises Outlook's events. The reading area's panels are
 * named after the Outlook window classes the add-in looks for when it places its pane.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;

namespace OutlookHost
{
    internal sealed class ExplorerForm : Form
    {
        private static readonly OlDefaultFolders[] FolderTypes = { OlDefaultFolders.olFolderInbox, OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDrafts };

        private readonly OlApplication m_App;
        private readonly OlAccount m_Account;
        private readonly ComboBox m_Folders = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListView m_Items = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        private readonly Label m_Header = new Label { Dock = DockStyle.Top, Height = 60 };
        private readonly ListView m_Attachments = new ListView { Dock = DockStyle.Top, Height = 48, View = System.Windows.Forms.View.List, HideSelection = false };
        private readonly TextBox m_Body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, BackColor = SystemColors.Window };
        private readonly HashSet<OlMail> m_Watched = new HashSet<OlMail>();
        private readonly Timer m_WindowWatch = new Timer { Interval = 300 };
        private IRibbonExtensibility m_Ribbon;
        private RibbonBar m_RibbonBar;
        private OlMail m_Shown;
        private int m_ShownCount;

        public ExplorerForm(OlApplication application, OlAccount account)
        {
            m_App = application;
            m_Account = account;
            Text = "Outlook stand-in - " + account.SmtpAddress;
            Size = new Size(1000, 700);

            m_Items.Columns.Add("From", 200);
            m_Items.Columns.Add("Subject", 260);
            m_Items.Columns.Add("Received", 120);
            var newMail = new Button { Dock = DockStyle.Top, Text = "New mail" };
            newMail.Click += (s, e) => NewMail();
            var list = new Panel { Dock = DockStyle.Left, Width = 400 };
            list.Controls.Add(m_Items);
            list.Controls.Add(m_Folders);
            list.Controls.Add(newMail);
            list.Controls.Add(ResponseButtons(application, () => m_Shown));

            // reading area, a child of the window as in Outlook: AWFC_OlBodyRenderWindow > NetUIDockWindow
            // (the pane's place) > NetUIDockWindow (body) > NetUISign (header, separator 4332, body 4159)
            var readingArea = new Panel { Dock = DockStyle.Fill, Name = "AWFC_OlBodyRenderWindow" };
            var dock = new Panel { Dock = DockStyle.Fill, Name = "NetUIDockWindow" };
            var body = new Panel { Dock = DockStyle.Fill, Name = "NetUIDockWindow" };
            var sign = new Panel { Dock = DockStyle.Fill, Name = "NetUISign" };
            m_Body.Tag = 4159;
            sign.Controls.Add(m_Body);
            sign.Controls.Add(m_Attachments);
            sign.Controls.Add(new Label { Dock = DockStyle.Top, Height = 2, BorderStyle = BorderStyle.Fixed3D, Tag = 4332 });
            sign.Controls.Add(m_Header);
            body.Controls.Add(sign);
            dock.Controls.Add(body);
            readingArea.Controls.Add(dock);
            Controls.Add(readingArea);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(list);

            Explorer = application.OpenExplorer(account.DeliveryStore.Folder(OlDefaultFolders.olFolderInbox));
            Explorer.Window = this;
            m_Folders.Items.AddRange(new object[] { "Inbox", "Sent Items", "Drafts" });
            m_Folders.SelectedIndex = 0;
            m_Folders.SelectedIndexChanged += (s, e) =>
            {
                Explorer.CurrentFolder = account.DeliveryStore.Folder(FolderTypes[m_Folders.SelectedIndex]);
                FillList();
            };
            m_Items.SelectedIndexChanged += (s, e) => SelectMail();
            m_Items.DoubleClick += (s, e) => { if (m_Shown != null) ShowInspector(m_App.Display(m_Shown)); };
            m_Attachments.SelectedIndexChanged += (s, e) =>
            {
                Explorer.SelectAttachments(m_Attachments.SelectedItems.Cast<ListViewItem>().Select(i => (Attachment)i.Tag).ToArray());
                m_RibbonBar?.Invalidate();
            };
            Activated += (s, e) => m_App.Activate(Explorer);
            application.MsoExecuted += PrintPreview;
            m_WindowWatch.Tick += (s, e) => WatchWindows();
            FillList();
        }

        public OlExplorer Explorer { get; }

        /// <summary>
        /// Shows the add-in's ribbon (Outlook asks for it once the add-in has started).
        /// </summary>
        public void ShowRibbon(IRibbonExtensibility ribbon)
        {
            m_Ribbon = ribbon;
            m_RibbonBar = new RibbonBar(ribbon, "Microsoft.Outlook.Explorer",
                                        attachments => attachments ? (Explorer.AttachmentSelection.Count > 0 ? Explorer.AttachmentSelection : null) : (object)Explorer);
            Controls.Add(m_RibbonBar);
            m_WindowWatch.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_WindowWatch.Stop();
            Explorer.CloseWindow();
            base.OnFormClosed(e);
        }

        private void NewMail()
        {
            var mail = (OlMail)m_App.CreateItem(OlItemType.olMailItem);
            mail.SendUsingAccount = m_Account;
            ShowInspector(m_App.Display(mail));
        }

        private void ShowInspector(OlInspector inspector)
        {
            if (inspector != null && inspector.Window == null)
            {
                new InspectorForm(m_App, inspector, m_Ribbon).Show();
            }
        }

        /// <summary>
        /// Reply, Reply all and Forward on a mail: the stand-in mail item's own methods, which raise
        /// Outlook's events; the new mail is displayed and gets its compose window from WatchWindows.
        /// </summary>
        internal static Control ResponseButtons(OlApplication application, Func<OlMail> mail)
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            foreach (var (text, respond) in new (string, Func<OlMail, object>)[] { ("Reply", m => m.Reply()), ("Reply all", m => m.Reply(true)), ("Forward", m => m.Forward()) })
            {
                var button = new Button { Text = text, AutoSize = true };
                button.Click += (s, e) => { if (mail() is OlMail shown && respond(shown) is OlMail response) application.Display(response); };
                buttons.Controls.Add(button);
            }
            return buttons;
        }

        /// <summary>
        /// Gives a window to every inspector without one (opened by the add-in, or a reply or
        /// forward), and shows mails that arrived in the shown folder (sent items after a send).
        /// </summary>
        private void WatchWindows()
        {
            foreach (OlInspector inspector in m_App.Inspectors.Cast<OlInspector>().ToList())
            {
                ShowInspector(inspector);
            }
            if (Explorer.CurrentFolder.Items.Count != m_ShownCount)
            {
                FillList();
            }
        }

        private void FillList()
        {
            m_Items.BeginUpdate();
            m_Items.Items.Clear();
            foreach (OlMail mail in Explorer.CurrentFolder.Items.Cast<object>().OfType<OlMail>())
            {
                string date = mail.Sent ? mail.ReceivedTime.Year < 4501 ? mail.ReceivedTime.ToString("g") : mail.SentOn.ToString("g") : string.Empty;
                m_Items.Items.Add(new ListViewItem(new[] { mail.SenderName.Length > 0 ? mail.SenderName : mail.SenderEmailAddress, mail.Subject, date }) { Tag = mail });
            }
            m_Items.EndUpdate();
            m_ShownCount = Explorer.CurrentFolder.Items.Count;
            // the rebuilt list has nothing selected: as in Outlook, the explorer's selection changes with it
            SelectMail();
        }

        private void SelectMail()
        {
            OlMail mail = m_Items.SelectedItems.Count == 1 ? (OlMail)m_Items.SelectedItems[0].Tag : null;
            if (mail == m_Shown)
            {
                return;
            }
            if (mail != null && m_Watched.Add(mail))
            {
                ((MailItem)mail).PropertyChange += name => { if (m_Shown == mail) ShowMailLater(); };
            }
            m_Shown = mail;
            if (mail != null)
            {
                Explorer.Select(mail);
            }
            else
            {
                Explorer.ClearSelection();
            }
            ShowMail(mail);
            m_RibbonBar?.Invalidate();
        }

        private void ShowMailLater()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() => ShowMail(m_Shown)));
            }
        }

        private void ShowMail(OlMail mail)
        {
            m_Header.Text = mail == null ? string.Empty
                : "From: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">\r\nTo: " + mail.To + "\r\nSubject: " + mail.Subject;
            m_Body.Text = mail == null ? string.Empty : mail.Body.Replace("\r\n", "\n").Replace("\n", "\r\n");
            m_Attachments.Items.Clear();
            if (mail != null)
            {
                foreach (OlAttachment attachment in mail.Attachments)
                {
                    m_Attachments.Items.Add(new ListViewItem(attachment.DisplayName) { Tag = attachment });
                }
            }
        }

        /// <summary>
        /// Office's print preview command, run by the add-in on a mail window.
        /// </summary>
        private void PrintPreview(string idMso, OlInspector inspector)
        {
            var mail = inspector.CurrentItem as OlMail;
            if (idMso != "FilePrintPreview" || mail == null)
            {
                return;
            }
            var document = new PrintDocument();
            document.PrintPage += (s, e) =>
                e.Graphics.DrawString("Subject: " + mail.Subject + "\r\n\r\n" + mail.Body, Font, Brushes.Black, e.MarginBounds);
            using (var preview = new PrintPreviewDialog { Document = document })
            {
                preview.ShowDialog(this);
            }
        }
    }
}
