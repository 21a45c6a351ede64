/*
 * Builds the license page. It loads a language-specific RTF license from the setup's own directory
 * into a read-only rich text box. Next stays tied to the acceptance flag. Language switching is
 * locked once this page is created, because the loaded document matches the language chosen at
 * that moment. File loading runs under a named mutex, so processes started from the same directory
 * read the file one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class LicensePageViewModel : PageViewModelBase
    {
        private bool _isLicenseApplied;
        private FrameworkElement _licenseDocument;
        /// <summary>
        /// Back is enabled in the constructor and Cancel is always on, but Next follows
        /// IsLicenseApplied alone.
        /// </summary>
        public override bool CanCancel
        {
            get
            {
                return true;
            }
        }

        public FrameworkElement LicenseDocument
        {
            get { return _licenseDocument; }
            set
            {
                _licenseDocument = value;
                OnPropertyChanged(nameof(LicenseDocument));
            }
        }
        public bool IsLicenseApplied
        {
            get { return _isLicenseApplied; }
            set
            {
                _isLicenseApplied = value;
                OnPropertyChanged(nameof(IsLicenseApplied));
                // Next is enabled only while the license is accepted; unchecking disables it
                // again.
                CanNext = value;
            }
        }

        /// <summary>
        /// The mutex name is built from the executable's directory with slashes turned into
        /// underscores, because a backslash in a Windows object name is read as a namespace
        /// separator. A directory C:\Setup gives C:_Setup followed by the fixed suffix.
        /// </summary>
        string GetMutexName()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace("\\", "_").Replace("/", "_") + "BelvirenWixBootstrapperMutex";
        }

        public LicensePageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            var eulaFile = String.Empty;
            rootViewModel.DisableLangSelectionBox();
            CanBack = true;

            var curLang = LanguageManager.GetSelLangCode();

            // A language code X is mapped to EULA_X.rtf next to the executable. If that file is
            // absent, LicenseDocument stays null and nothing is logged.
            var eulaFileName = "EULA_" + curLang + ".rtf";
            var eulaPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            eulaFile = Path.Combine(eulaPath, eulaFileName);
            if (File.Exists(eulaFile))
            {
                var mutexName = GetMutexName();
                var mutex = new Mutex(false, (mutexName));
                try
                {
                    // Waits with no timeout, so a process holding the mutex blocks this
                    // constructor until it releases it.
                    mutex.WaitOne();
                    var flowdoc = new FlowDocument();
                    var textRange = new TextRange(flowdoc.ContentStart, flowdoc.ContentEnd);
                    using (FileStream fileStream = new FileStream(eulaFile, FileMode.Open, FileAccess.Read))
                    {
                        // Loading through a TextRange spanning the whole empty FlowDocument fills
                        // that document with the parsed RTF.
                        textRange.Load(fileStream, DataFormats.Rtf);
                        fileStream.Close();
                        LicenseDocument = new RichTextBox(flowdoc)
                        {
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                            IsReadOnly = true
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Load failures are only logged; the page still opens, without a license
                    // document.
                    Bootstrapper.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, ("Failed to open EULA file:" + eulaFile)); 
                    Bootstrapper.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "Exception: " + ex.Message);
                }
                finally
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
            }
        }
    }

}
