using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using Belviren.GPG4O.Main;
using gpg4oTNG;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace Tests.Ribbon
{
    [Collection("GnuPG configuration")]
    public class AddInStartTests
    {
        /// <summary>
        /// ThisAddIn started on the stand-in application completes the add-in's init; the ribbon XML
        /// GetCustomUI returns parses for every window and names a public method of the ribbon for each
        /// callback; stopping the add-in frees the engine, which lets go of the explorer's notifications.
        /// </summary>
        [Fact]
        public void AddInStartsWithAWellFormedRibbonAndStops()
        {
            var application = new OlApplication();
            OlAccount account = application.Session.AddAccount("Rita", "rita@example.org");
            application.OpenExplorer(account.DeliveryStore.Folder(OlDefaultFolders.olFolderInbox));
            // the engine the other tests started stops, so that the add-in starts its own
            Belviren.OLCryptoEngine.Environment.Library.Free();
            var addIn = new ThisAddIn(application);
            IRibbonExtensibility ribbon = addIn.CreateRibbonExtensibilityObject();
            addIn.Startup();
            try
            {
            Assert.True(Belviren.GPG4O.Main.Environment.GlobalAddin.AddInInitialized);
            foreach (string ribbonId in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read" })
            {
                XDocument xml = XDocument.Parse(ribbon.GetCustomUI(ribbonId));
                Assert.Empty(xml.DescendantNodes().OfType<XText>());
                foreach (XAttribute callback in xml.Descendants().Attributes()
                             .Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get") || a.Name.LocalName == "loadImage"))
                {
                    Assert.True(ribbon.GetType().GetMethod(callback.Value) != null, callback.Value);
                }
            }
            var notificationView = typeof(GUIProxy).GetField("notificationView", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.NotNull(notificationView.GetValue(GUIProxy.Instance));
            addIn.Shutdown();
            Assert.Null(notificationView.GetValue(GUIProxy.Instance));
            }
            finally
            {
                // the other tests run the libraries on their own settings
                Belviren.GPG.Environment.Library.Init(new object[] { Tests.Gpg.TestGpgConfig.Instance });
                Belviren.GpgQueue.Environment.Library.Init(new object[] { Tests.Gpg.TestGpgConfig.Instance });
                Tests.Engine.EngineHost.Instance.Init();
            }
        }
    }
}
