/*
 * Part of the Outlook host stand-in: a mail's own window (inspector). A mail not yet sent opens
 * for composing (To, Subject, Body, attachments, Send), a received or sent one for reading (with
 * Reply, Reply all, Forward). Field edits are written to the stand-in mail item, the add-in's
 * changes to the item are shown, and closing the window closes the inspector (the add-in may
 * refuse).
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;

namespace OutlookHost
{
    /// <summary>
    /// Shows the inspector's mail in its own window and registers itself as the inspector's Window:
    /// a mail not yet sent gets editable To, Subject and Body with Send and Attach, while a sent or
    /// received one gets read-only fields with Reply, Reply all and Forward. Edits go to the mail
    /// item when a field is left, before sending and on closing, and m_Writing keeps those writes
    /// from redisplaying the item; any other PropertyChange redisplays it through BeginInvoke.
    /// Closing first closes the inspector with discard and cancels the form's closing while the
    /// inspector is still listed in Inspectors. After the form closes, the handler is unhooked and
    /// the Window is cleared. The ribbon bar receives either the inspector or the selected
    /// attachments, or null when none are selected.
    /// </summary>
    internal sealed class InspectorForm : Form
    {
        private readonly OlApplication m_App;
        private readonly OlInspector m_Inspector;
        private readonly OlMail m_Mail;
        private readonly TextBox m_To = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox m_Subject = new TextBox { Dock = DockStyle.Fill };
        private readonly ListView m_Attachments = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.List, HideSelection = false };
        private readonly TextBox m_Body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true, AcceptsTab = true };
        private RibbonBar m_RibbonBar;
        private bool m_Writing;

        public InspectorForm(OlApplication application, OlInspector inspector, IRibbonExtensibility ribbon)
        {
            m_App = application;
            m_Inspector = inspector;
            m_Mail = (OlMail)inspector.CurrentItem;
            inspector.Window = this;
            bool compose = !m_Mail.Sent;
            Size = new Size(760, 560);

            var fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 3, Height = 144 };
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            // the sender's field as Outlook's "From" label (NetUILabel, control id 4263)
            var account = (m_Mail.SendUsingAccount ?? (application.Session.Accounts.Count > 0 ? application.Session.Accounts[1] : null));
            fields.Controls.Add(new Label { Text = "From", Dock = DockStyle.Fill }, 0, 0);
            fields.Controls.Add(new Label { Text = compose ? account?.SmtpAddress : m_Mail.SenderEmailAddress, Dock = DockStyle.Fill, Name = "NetUILabel", Tag = 4263 }, 1, 0);
            fields.Controls.Add(new Label { Text = "To", Dock = DockStyle.Fill }, 0, 1);
            fields.Controls.Add(m_To, 1, 1);
            fields.Controls.Add(new Label { Text = "Subject", Dock = DockStyle.Fill }, 0, 2);
            fields.Controls.Add(m_Subject, 1, 2);
            fields.Controls.Add(new Label { Text = "Attachments", Dock = DockStyle.Fill }, 0, 3);
            fields.Controls.Add(m_Attachments, 1, 3);
            fields.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
            fields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            fields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            fields.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            if (compose)
            {
                // Send as the add-in finds Outlook's own button after processing a mail: control id 4256, class "Speichern"
                var send = new Button { Text = "Send", Dock = DockStyle.Fill, Name = "Speichern", Tag = 4256 };
                send.Click += (s, e) => Send();
                var attach = new Button { Text = "Attach...", Dock = DockStyle.Top };
                attach.Click += (s, e) => Attach();
                fields.Controls.Add(send, 2, 1);
                fields.Controls.Add(attach, 2, 3);
            }
            m_To.ReadOnly = m_Subject.ReadOnly = m_Body.ReadOnly = !compose;
            // the mail's area is the window's child with Outlook's control id 103, where the add-in's pane goes
            var content = new Panel { Dock = DockStyle.Fill, Tag = 103 };
            content.Controls.Add(m_Body);
            content.Controls.Add(fields);
            if (!compose)
            {
                content.Controls.Add(ExplorerForm.ResponseButtons(application, () => m_Mail));
            }
            Controls.Add(content);
            if (ribbon != null)
            {
                m_RibbonBar = new RibbonBar(ribbon, compose ? "Microsoft.Outlook.Mail.Compose" : "Microsoft.Outlook.Mail.Read",
                                            attachments => attachments ? Selected() : (object)inspector);
                Controls.Add(m_RibbonBar);
            }

            m_To.Leave += (s, e) => Write();
            m_Subject.Leave += (s, e) => Write();
            m_Body.Leave += (s, e) => Write();
            m_Attachments.SelectedIndexChanged += (s, e) => m_RibbonBar?.Invalidate();
            ((MailItem)m_Mail).PropertyChange += OnPropertyChange;
            Activated += (s, e) => m_App.Activate(inspector);
            ShowItem();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (IsOpen())
            {
                Write();
                m_Inspector.Close(OlInspectorClose.olDiscard);
                e.Cancel = IsOpen();
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ((MailItem)m_Mail).PropertyChange -= OnPropertyChange;
            m_Inspector.Window = null;
            base.OnFormClosed(e);
        }

        private bool IsOpen()
        {
            return m_App.Inspectors.Cast<object>().Contains(m_Inspector);
        }

        private object Selected()
        {
            Attachment[] selected = m_Attachments.SelectedItems.Cast<ListViewItem>().Select(i => (Attachment)i.Tag).ToArray();
            return selected.Length > 0 ? new OlAttachmentSelection(selected) : null;
        }

        private void Send()
        {
            Write();
            m_Mail.Send();
            if (m_Mail.Sent)
            {
                Close();
            }
        }

        private void Attach()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string file in dialog.FileNames)
                    {
                        m_Mail.Attachments.Add(file, OlAttachmentType.olByValue);
                    }
                    ShowItem();
                }
            }
        }

        /// <summary>
        /// Writes the edited fields to the mail item, as Outlook does when a field is left.
        /// </summary>
        private void Write()
        {
            if (m_Mail.Sent)
            {
                return;
            }
            m_Writing = true;
            try
            {
                if (m_Mail.To != m_To.Text) m_Mail.To = m_To.Text;
                if (m_Mail.Subject != m_Subject.Text) m_Mail.Subject = m_Subject.Text;
                if (m_Mail.Body.Replace("\r\n", "\n") != m_Body.Text.Replace("\r\n", "\n")) m_Mail.Body = m_Body.Text;
            }
            finally
            {
                m_Writing = false;
            }
        }

        private void OnPropertyChange(string name)
        {
            if (!m_Writing && IsHandleCreated)
            {
                BeginInvoke(new Action(ShowItem));
            }
        }

        private void ShowItem()
        {
            Text = (m_Mail.Subject.Length > 0 ? m_Mail.Subject : "Untitled") + (m_Mail.Sent ? " - Message" : " - Compose");
            m_To.Text = m_Mail.To;
            m_Subject.Text = m_Mail.Subject;
            m_Body.Text = m_Mail.Body.Replace("\r\n", "\n").Replace("\n", "\r\n");
            m_Attachments.Items.Clear();
            foreach (OlAttachment attachment in m_Mail.Attachments)
            {
                m_Attachments.Items.Add(new ListViewItem(attachment.DisplayName) { Tag = attachment });
            }
        }
    }
}
