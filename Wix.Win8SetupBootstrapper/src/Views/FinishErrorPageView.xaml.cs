/*
 * Shows the install error page bound to a FinishErrorPageViewModel. When the root view model asks
 * for it, the page also adds a requirements help link, whose address comes from localized text
 * with a fixed fallback, and appends a localized hint to the error message. The mouse handlers
 * underline the link on hover. Clicking it opens the address outside the installer and turns the
 * link red.
 */
using MahApps.Metro.Controls;
using System;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for FinishErrorPageView.xaml
    /// </summary>
    public partial class FinishErrorPageView : MetroContentControl
    {
        public FinishErrorPageView(RootViewModel rootViewModel)
        {
            DataContext = new FinishErrorPageViewModel(rootViewModel);
            InitializeComponent();

            if (rootViewModel.ShowPrereqirementsURLBlock)
            {
                var prereqirementsURL = LanguageManager.ResolveText("PrereqirementsURL");
                if (string.IsNullOrEmpty(prereqirementsURL))
                {
                    // Used when no localized address resolves, so the link never gets an empty
                    // Uri.
                    prereqirementsURL = "http://www.setup-help.example";
                }

                if (!string.IsNullOrEmpty(prereqirementsURL))
                {
                    PrereqirementsHyperLink.NavigateUri = new Uri(prereqirementsURL);
                    PrereqirementsURL.Text = prereqirementsURL;
                    // The blank line sets the hint apart as its own paragraph below the existing
                    // error message.
                    var finishText = FinishErrorMessage.Text + "\n\n" + LanguageManager.ResolveText("PrereqirementsHyperLink");
                    FinishErrorMessage.Text = finishText;
                }
            }
        }

        private void HyperlinkOnMouseEnter(object sender, EventArgs e)
        {
            PrereqirementsHyperLink.TextDecorations = TextDecorations.Underline;
        }

        private void HyperlinkOnMouseLeave(object sender, EventArgs e)
        {
            PrereqirementsHyperLink.TextDecorations = null;
        }

        private void NavigateURL_Click(object sender, RequestNavigateEventArgs e)
        {
            // Hands the absolute URI to Process.Start so it opens outside the installer window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            PrereqirementsHyperLink.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            PrereqirementsURL.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            // Marking the event handled stops the Hyperlink from also navigating itself.
            e.Handled = true;
        }
    }
}
