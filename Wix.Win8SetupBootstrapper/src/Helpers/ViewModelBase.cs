/*
 * Base for the setup's view models: keeps the Burn bootstrapper application, raises
 * PropertyChanged for bound properties, and reads and writes the bundle's string variables through
 * the engine.
 */
using System.ComponentModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Wix.Win8SetupBootstrapper.Helpers
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected string ReadVariableFromBundle(string variableName)
        {
            // A name the engine does not hold gives null instead of going to the indexer.
            return Bootstrapper.Engine.StringVariables.Contains(variableName) ? Bootstrapper.Engine.StringVariables[variableName] : null;
        }

        protected void WriteVariableToBundle(string variableName, string value)
        {
            Bootstrapper.Engine.StringVariables[variableName] = value;
        }
    }
}
