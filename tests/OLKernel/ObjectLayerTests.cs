/*
 * Exercises the mail layer and EventFactory's wrappers on an OlApplication from OutlookStandIn.
 * Each test gets a new fixture: the constructor puts one mail with one recipient and a small text
 * attachment into Alice's inbox. Dispose removes the wrappers bound to that mail or to an explorer
 * showing that inbox. The kernel library is started on this app only when no application is set
 * yet, and only then does Dispose free it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belviren.OLKernel;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace Tests.OLKernel
{
    /// <summary>
    /// 007's object layer and event factory on Outlook's stand-in. Where another test class has started the
    /// kernel on its own stand-in, that one stays the application; these tests remove only their own wrappers.
    /// </summary>
    public class ObjectLayerTests : IDisposable
    {
        /// <summary>
        /// True only when this instance initialised the kernel and set the global application, so
        /// Dispose undoes exactly what the constructor did.
        /// </summary>
        private readonly bool started;
        private readonly OlApplication app = new OlApplication();
        private readonly OlFolder inbox;
        private readonly OlMail mail;
        /// <summary>
        /// A GUID name per fixture keeps each test's attachment file apart.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

        public ObjectLayerTests()
        {
            // the engine's UI thread first: Mono's WinForms synchronization contexts all post to the thread that made the first one
            _ = Tests.Engine.EngineHost.Instance;
            // A kernel already started by another test class keeps its own application, and this
            // fixture then leaves it alone.
            started = GupOutlookCommon.Application == null;
            if (started)
            {
                // Init comes before the global application is assigned; Dispose reverses the order
                // with Free and then null.
                Belviren.OLKernel.Environment.Library.Init(new object[] { app });
                GupOutlookCommon.Application = app;
            }
            inbox = app.Session.AddAccount("Alice", "alice@example.org").DeliveryStore.Folder(OlDefaultFolders.olFolderInbox);
            mail = (OlMail)app.CreateItem(OlItemType.olMailItem);
            mail.Subject = "Quarterly report";
            mail.Recipients.Add("Bob <bob@example.org>");
            File.WriteAllText(file, "figures");
            // The file is written before it is attached; its text "figures" is what the layer test
            // decodes from attachment.Data.
            mail.Attachments.Add(file);
            inbox.Add(mail);
        }

        public void Dispose()
        {
            // Matches wrappers on the mail and on any explorer whose current folder is this inbox;
            // for other items the null-conditional yields null, which never equals the inbox.
            EventFactory.RemoveAllEvents(w => w.Item == mail || (w.Item as OlExplorer)?.CurrentFolder == inbox);
            if (started)
            {
                Belviren.OLKernel.Environment.Library.Free();
                GupOutlookCommon.Application = null;
                OlTools.Application = null;
            }
            File.Delete(file);
        }

        [Fact]
        public void MailLayerReadsSubjectRecipientsAndAttachments()
        {
            // The test casts the result back to MailItemLayer to dispose it at its end.
            var layer = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(mail);

            Assert.Equal("Quarterly report", layer.Subject);
            Assert.Equal(mail.EntryID, layer.EntryID);
            IRecipientLayer recipient = layer.Recipients.Single();
            Assert.Equal("bob@example.org", recipient.EmailAddress);
            Assert.True(recipient.IsTypeTo);
            IAttachmentLayer attachment = layer.Attachments.Attachments.Single();
            Assert.Equal(Path.GetFileName(file), attachment.FileName);
            Assert.Equal("figures", System.Text.Encoding.UTF8.GetString(attachment.Data));
            ((MailItemLayer)layer).Dispose();
        }

        [Fact]
        public void ReadWrapperRunsItsHandlerUntilRemoved()
        {
            int reads = 0;
            MailRead wrapper = EventFactory.GetItemEvent<MailRead>(mail, w => reads++);

            // Selecting the mail in an explorer raises its Read event once, so the counter goes
            // from 0 to 1.
            app.OpenExplorer(inbox).Select(mail);
            Assert.Equal(1, reads);
            Assert.Same(wrapper, EventFactory.FindEvent(mail));

            // After removal, raising Read directly leaves the counter at 1 and FindEvent finds
            // nothing for the mail.
            EventFactory.RemoveEvent(wrapper);
            mail.RaiseRead();
            Assert.Equal(1, reads);
            Assert.Null(EventFactory.FindEvent(mail));
        }

        [Fact]
        public void ExplorerSelectionChangeReachesItsWrapper()
        {
            OlExplorer explorer = app.OpenExplorer(inbox);
            ItemEventWrapper fired = null;
            // The cast to WrapperEventHandler fixes which handler type the lambda becomes; the
            // handler records the wrapper it is called with.
            var wrapper = EventFactory.GetOlEvent<ExplorerSelectionChange>(explorer, (WrapperEventHandler<ItemEventWrapper>)(w => fired = w));

            explorer.Select(mail);

            Assert.Same(wrapper, fired);
            // GetSelected returns disposable wrappers, and the single one must refer to the mail
            // by its EntryID.
            using (CompareEventWrapper selected = OlTools.GetSelected(explorer).Single())
            {
                Assert.True(selected.SameEntryId(mail.EntryID));
            }
        }

        [Fact]
        public void SendWrapperThatCancelsKeepsTheMailUnsent()
        {
            // The handler sets cancel, so Send must leave Sent false; the wrapper also stays
            // registered after the cancelled send.
            EventFactory.GetItemEvent<MailSend>(mail, (ItemEvents10EventWrapper w, ref bool cancel) => cancel = true);

            mail.Send();

            Assert.False(mail.Sent);
            Assert.NotNull(EventFactory.FindEvent(mail));
        }

        [Fact]
        public void CancellingTheExplorerWindowCloseKeepsItOpen()
        {
            using (var form = new Form())
            {
                OlExplorer explorer = app.OpenExplorer(inbox);
                // A real Form is the explorer's window, so the close goes through WinForms; the
                // handler runs once and its cancel keeps the form undisposed.
                explorer.Window = form;
                form.Show();
                int closing = 0;
                EventFactory.GetOlEvent<WndMessageBeforeCloseExplorer>(explorer,
                    (WrapperCancelEventHandler<ItemEventWrapper>)((ItemEventWrapper w, ref bool cancel) => { closing++; cancel = true; }));

                form.Close();

                Assert.Equal(1, closing);
                Assert.False(form.IsDisposed);
            }
        }
    }
}
