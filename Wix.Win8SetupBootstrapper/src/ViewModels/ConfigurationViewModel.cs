/*
 * Builds the configuration page, where the user edits bundle variables grouped under captions. The
 * page constructor walks the configured groups and drops any group tied to a package the user left
 * unselected. For each remaining variable it makes one item view model. Each item reads its
 * variable from the bundle lazily on first access, formats it through the engine and writes the
 * cleaned value back. Edits go straight back to the bundle. If no group survives the filter, the
 * constructor moves the root straight on to the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.Helpers;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// Plain holder for one group's caption, description and its editable items; the item list is
    /// created empty and filled by the page constructor.
    /// </summary>
    public class ConfigurationGroupViewModel
    {
        public ConfigurationGroupViewModel(string name, string description)
        {
            Description = description;
            Name = name;
            ConfiguratinoItems = new List<ConfigurationItemViewModel>();
        }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public List<ConfigurationItemViewModel> ConfiguratinoItems { get; private set; }
    }

    public class ConfigurationItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Set after the first read so the bundle is queried and formatted only once, even when the
        /// variable came back empty.
        /// </summary>
        private bool _isValueRetreived = false;
        private string _value;
        public ConfigurationItemViewModel(BootstrapperApplication bootstrapper,
            string caption,
            string wixVariable) : base(bootstrapper)
        {
            Caption = caption;
            WixVariable = wixVariable;
            
        }
        public string Caption { get; private set; }
        private string WixVariable { get; set; }

        public string Value
        {
            get
            {
                if (!_isValueRetreived)
                {
                    _value = ReadVariableFromBundle(WixVariable);
                    // Formatting runs only on a non-empty value; an empty or null result is cached
                    // as is and never written back.
                    if (!string.IsNullOrEmpty(_value))
                    {
                        // The engine's FormatString expands bundle variable references inside the
                        // value. The result is then stripped of any double quotes at either end,
                        // so a formatted "C:\App" with its quotes becomes C:\App.
                        _value = Bootstrapper.Engine.FormatString(_value);
                        _value = _value.Trim(new[] { '"' });
                        WriteVariableToBundle(WixVariable, _value);
                    }
                    _isValueRetreived = true;
                }
                return _value;
            }
            set
            {
                // Only a real change writes to the bundle and notifies the binding, so assigning
                // the same text again costs nothing.
                if (_value != value)
                {
                    _value = value;
                    WriteVariableToBundle(WixVariable, _value);
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
    }

    public sealed class ConfigurationViewModel : PageViewModelBase
    {
        public List<ConfigurationGroupViewModel> ConfigurationGroups { get; set; }
        public ConfigurationViewModel(RootViewModel rootViewModel) : base (rootViewModel)
        {
            ConfigurationGroups = new List<ConfigurationGroupViewModel>();
            foreach (var configuration in rootViewModel.Configuration.Ui.Pages.ConfigurationPage.ConfigurationDetails)
            {
                // A group may list comma-separated package ids. The group is skipped if any listed
                // id matches a package that is not selected. Ids that match no package are
                // ignored. With "A,B", where A is selected and B is not, the loop stops at B and
                // the group is dropped. The split parts are compared exactly as they are, so
                // spaces around a comma stay part of the id.
                if (!string.IsNullOrEmpty(configuration.PackageIds))
                {
                    var onlyIfSelected = configuration.PackageIds.Split(',');
                    PackageItemViewModel packageViewWhichIsMandatory = null;
                    foreach (var packageId in onlyIfSelected)
                    {
                        packageViewWhichIsMandatory = RootViewModel.PackagesList.FirstOrDefault(e => e.PackageId == packageId);
                        if (packageViewWhichIsMandatory != null && !packageViewWhichIsMandatory.IsSelected) break;
                    }
                    // After the loop the variable holds either the first unselected match, when
                    // the loop broke early, or the last lookup, which is null or selected, so this
                    // one test covers both outcomes.
                    if (packageViewWhichIsMandatory != null && !packageViewWhichIsMandatory.IsSelected) continue;
                }
                var configurationGroup = new ConfigurationGroupViewModel(configuration.Caption, configuration.Description);
                // Select is lazy; the foreach below enumerates it once, so each item view model is
                // created exactly once.
                var configurationData = configuration.WixVariables.Select(wix => new ConfigurationItemViewModel(Bootstrapper, wix.Caption, wix.Name));
                foreach (var config in configurationData)
                {
                    configurationGroup.ConfiguratinoItems.Add(config);
                }
                ConfigurationGroups.Add(configurationGroup);
            }
            // The page has nothing to show when every group was filtered out or none are
            // configured, so the root is told to advance past it.
            if(ConfigurationGroups.Count == 0)
            {
                RootViewModel.SetNextPage();
            }
            CanCancel = true;
            CanBack = true;
            CanNext = true;
        }
    }
}
