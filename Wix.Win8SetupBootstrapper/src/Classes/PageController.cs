/*
 * Drives the wizard's page order. The constructor builds a linked list of page ids from the
 * install or uninstall sequence node of the configuration XML; the subclass picks that node
 * through GetSequenceBaseNodeName. SetPage moves the current position in the list and has the root
 * view model show the matching view and buttons. NextPage and PreviousPage read the neighbours of
 * the current node and give Pages.None at either end. AddPageId and RemovePage change the list at
 * run time, so later neighbour lookups follow those changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.Classes.Configuration;
using Wix.Win8SetupBootstrapper.Enums;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Classes
{
    public abstract partial class PageController
    {
        private readonly RootViewModel _rootViewModel;
        private LinkedList<Pages> _pageSequence;
        public LinkedList<Pages> _originalPageSequence;
        private LinkedListNode<Pages> _currentPage;
        /// <summary>
        /// Returns the XPath of the sequence node. The path must use the ns prefix that
        /// ConfigurationLoader binds.
        /// </summary>
        protected abstract string GetSequenceBaseNodeName(bool uninstallMode);
        
        /// <summary>
        /// Setting a new list does not change _currentPage, which keeps its node from the old list.
        /// NextPage and PreviousPage follow the old list until SetPage is called again.
        /// </summary>
        public LinkedList<Pages> PageSequence
        {
            get => _pageSequence;
            set => _pageSequence = value;
        }

        public LinkedList<Pages> OriginalPageSequence => _originalPageSequence;

        /// <summary>
        /// _currentPage is null until the first SetPage call, so reading this earlier throws
        /// NullReferenceException. NextPage and PreviousPage return None instead.
        /// </summary>
        public Pages CurrentPage => _currentPage.Value;

        /// <summary>
        /// Example: with the sequence Welcome, License, Progress and current page License, NextPage
        /// is Progress and PreviousPage is Welcome; at Progress, NextPage is None.
        /// </summary>
        public Pages NextPage => _currentPage?.Next != null ? _currentPage.Next.Value : Pages.None;

        public Pages PreviousPage => _currentPage?.Previous != null ? _currentPage.Previous.Value : Pages.None;

        /// <summary>
        /// Adds a Page to the current UI Sequence.
        /// </summary>
        /// <param name="pageToAdd">The UI Page to add.</param>
        /// <returns>Indicationf If the page was added successfully.</returns>
        public bool AddPageId(string pageToAdd)
        {
            // Parsing is case sensitive, so "licensepage" fails. Numeric strings also parse: "2"
            // gives FeaturesPage, and any integer string succeeds, even one outside the named
            // values. "None" parses too.
            if (Enum.TryParse(pageToAdd, false, out Pages parsedPageToAdd))
            {
                // There is no duplicate check. A page already in the list gets a second node, and
                // the Find calls in SetPage and RemovePage only ever see the first one.
                _pageSequence.AddLast(parsedPageToAdd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the Page with the specified Page Id from the Installation Sequence.
        /// </summary>
        /// <param name="pageToRemove">The Page Id of the Page to remove.</param>
        /// <returns>Indication if Page Page was removed.</returns>
        public bool RemovePage(string pageToRemove)
        {
            if (Enum.TryParse(pageToRemove, false, out Pages parsedPageToRemove))
            {
                // Find returns the first node with this value, so each call removes one occurrence
                // at most.
                var findResult = _pageSequence.Find(parsedPageToRemove);
                if (findResult != null)
                {
                    // If this is the current page's node, _currentPage becomes detached: its Next
                    // and Previous turn null, so NextPage and PreviousPage return None.
                    _pageSequence.Remove(findResult);
                    return true;
                }
            }
            return false;
        }

        protected PageController(RootViewModel rootViewModel)
        {
            _rootViewModel = rootViewModel;
            // The abstract GetSequenceBaseNodeName is called from the base constructor. An
            // override therefore runs before the derived constructor body and cannot rely on
            // fields that body sets.
            InitializePageSequence();
        }

        private void InitializePageSequence()
        {
            _pageSequence = new LinkedList<Pages>();
            // The selected node must exist. SelectSingleNode returns null for a path that is not
            // found, and reading ChildNodes then throws.
            var pageIdNodes = ConfigurationLoader.GetConfigurationNode(GetSequenceBaseNodeName(_rootViewModel.InstallationMode == InstallationMode.Uninstall)).ChildNodes;

            // Children are read in document order. Names that match no page, including comment and
            // text nodes, are skipped, and a repeated name is added each time it appears.
            foreach (var nodeItem in pageIdNodes)
            {
                // Each check compares the full element name, prefix included, with the enum name,
                // case sensitively. None has no check, so it can never come from the XML.
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.WelcomePage.ToString()))
                {
                    _pageSequence.AddLast(Pages.WelcomePage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.UninstallPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.UninstallPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.LicensePage.ToString()))
                {
                    _pageSequence.AddLast(Pages.LicensePage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.FeaturesPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.FeaturesPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.ConfigurationPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.ConfigurationPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.ProgressPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.ProgressPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.FinishPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.FinishPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.UninstallFinishPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.UninstallFinishPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.FinishErrorPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.FinishErrorPage);
                }
                if (string.Equals(((XmlNode)nodeItem).Name, Pages.UninstallFinishErrorPage.ToString()))
                {
                    _pageSequence.AddLast(Pages.UninstallFinishErrorPage);
                }
            }
        }

        public void SetFirstPage()
        {
            // Throws NullReferenceException when the sequence is empty, because First is null.
            SetPage(_pageSequence.First.Value);
        }

        public void SetPage(Pages newPage)
        {
            // Find returns null for a page that is not in the list. If a page is current, the
            // position becomes null and the view is still built. If nothing is current, the check
            // below returns at once; for example, SetPage(Pages.None) before any other call does
            // nothing.
            var newPageNode = _pageSequence.Find(newPage);
            // Nodes are compared, not values, so calling again with the current page does not
            // rebuild the view.
            if (newPageNode == _currentPage)
            {
                // Nothing to do.
                return;
            }
            _currentPage = newPageNode;

            FrameworkElement newUiControl = null;

            // The close button is shown first for every page; the ProgressPage branch below hides
            // it again, so this order matters.
            _rootViewModel.ShowCloseButton();
            // This is a partial method. When no part of the class gives it a body, the call is
            // removed and newUiControl stays null.
            CreatePageView(newPage, ref newUiControl);

            if (newPage == Pages.WelcomePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing WelcomePage");
                _rootViewModel.EnableLangSelectionBox();
            }
            if (newPage == Pages.UninstallPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing UninstallPage");
            }
            if (newPage == Pages.LicensePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing LicensePage");
            }
            if (newPage == Pages.FeaturesPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Features Page");
            }
            if (newPage == Pages.ConfigurationPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Configuration Page");
            }
            if (newPage == Pages.ProgressPage)
            {
                // Hides the close button and, only in uninstall mode, the Next button. Next comes
                // back only when one of the finish pages below is set.
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Progress Page");
                _rootViewModel.DisableLangSelectionBox();
                _rootViewModel.HideCloseButton();
                if (_rootViewModel.UninstallMode)
                {
                    _rootViewModel.HideNextButton();
                }
            }
            if (newPage == Pages.FinishPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Finish Page");
                _rootViewModel.ShowNextButton();
            }
            if (newPage == Pages.UninstallFinishPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing UninstallFinish Page");
                _rootViewModel.ShowNextButton();
            }
            if (newPage == Pages.FinishErrorPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing FinishError Page");
                _rootViewModel.ShowNextButton();
            }
            if (newPage == Pages.UninstallFinishErrorPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing UninstallFinishError Page");
                _rootViewModel.ShowNextButton();
            }

            // Assigned even when null, which replaces the control that was shown before.
            _rootViewModel.CurrentControl = newUiControl;

            _rootViewModel.UpdateLang();
        }

        // Creates the page's view; written in PageController.View.cs, which is built with the views.
        partial void CreatePageView(Pages newPage, ref FrameworkElement newUiControl);
    }
}
