using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Belviren.OLCryptoEngine.EventLogic;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Tests.Gpg;

namespace Tests.Engine
{
    // The engine (006) started on the Outlook stand-in as the add-in starts it, once for all engine tests:
    // one account, an explorer on its inbox, on a UI thread with a message loop as in the host. Mails arrive
    // as Outlook shows them and are read by selecting them.
    internal sealed class EngineHost
    {
        private const string PropTag = "http://schemas.microsoft.com/mapi/proptag/";

        private static readonly Lazy<EngineHost> instance = new Lazy<EngineHost>(() => new EngineHost());

        public static EngineHost Instance => instance.Value;

        public OlApplication Application { get; } = new OlApplication();

        public OlFolder Inbox { get; }

        public OlExplorer Explorer { get; }

        public TestGuiProxy GuiProxy { get; } = new TestGuiProxy();

        private Control ui;

        private EngineHost()
        {
            OlAccount account = Application.Session.AddAccount("Rita Reader", "rita@example.org");
            Inbox = account.DeliveryStore.Folder(OlDefaultFolders.olFolderInbox);
            Explorer = Application.OpenExplorer(Inbox);
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                ui = new Control();
                ui.CreateControl();
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ready.Set();
                System.Windows.Forms.Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            Init();
        }

        public void Init() => OnUi(() => Belviren.OLCryptoEngine.Environment.Library.Init(new object[]
        {
            Application, GuiProxy, TestGpgConfig.Instance, new TestFeatures(), new TestKeyDataNotification()
        }));

        public T OnUi<T>(Func<T> func) => (T)ui.Invoke(func);

        public void OnUi(Action action) => ui.Invoke(action);

        // The user selects the mail in the explorer; returns its processor once the engine has processed it.
        public CryptoProcessorMail Read(OlMail mail)
        {
            var processed = new ManualResetEventSlim();
            IMailItemLayer layer = null;
            OnUi(() =>
            {
                LoadUnloadEventLogic.MailItemProcecessedHandler = (s, e) => { layer = s as IMailItemLayer; processed.Set(); };
                Explorer.Select(mail);
            });
            if (!processed.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("the mail was not processed");
            return layer?.GetItemProcessor<CryptoProcessorMail>(false);
        }

        // A received mail as Outlook shows it: body, every other MIME part an attachment, the raw MIME kept.
        public OlMail Receive(string subject, string body, string rawMime, params (string Name, string MimeType, byte[] Data)[] attachments)
        {
            var mail = (OlMail)Application.CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.SenderEmailAddress = "sam@example.org";
            mail.SenderName = "Sam Sender";
            mail.To = "Rita Reader <rita@example.org>";
            mail.Body = body;
            string dir = Path.Combine(Application.TempFolder, "in", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var a in attachments)
            {
                string file = Path.Combine(dir, a.Name);
                File.WriteAllBytes(file, a.Data);
                Attachment attachment = mail.Attachments.Add(file, OlAttachmentType.olByValue, null, a.Name);
                attachment.PropertyAccessor.SetProperty(PropTag + "0x370E001E", a.MimeType);
                attachment.PropertyAccessor.SetProperty(PropTag + "0x370E001F", a.MimeType);
            }
            mail.PropertyAccessor.SetProperty(PropTag + "0x66590102", Encoding.UTF8.GetBytes(rawMime));
            mail.MarkReceived(DateTime.Now, DateTime.Now);
            Inbox.Add(mail);
            return mail;
        }
    }
}
