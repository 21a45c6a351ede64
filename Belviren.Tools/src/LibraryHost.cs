/*
 * One per library (its Environment.Library): runs the library's init, free and language handlers
 * once each as the host calls them, and gives the library its module loggers.
 */
using System;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    /// <summary>
    /// Holds the library's handlers and an initialized flag, so the host's Init and Free calls run
    /// InitHandler and FreeHandler at most once per pairing; a Free without an Init before it does
    /// nothing.
    /// </summary>
    public class LibraryHost
    {
        private readonly string _name;
        private IConfigCulture _culture;
        /// <summary>
        /// Set by Init and cleared by Free, so Init can run its handler again after a Free.
        /// </summary>
        private bool _initialized;

        public LibraryHost(string name)
        {
            _name = name;
        }

        public Action<object[]> InitHandler { get; set; }

        public Action FreeHandler { get; set; }

        public LanguageChangedHandler LanguageChangedHandler { get; set; }

        public string Name
        {
            get { return _name; }
        }

        public ModuleLogger Log
        {
            // Fetched from ModuleLog on every read rather than kept here; the module name is the
            // one given to the constructor.
            get { return ModuleLog.GetModuleLogger(_name); }
        }

        public ModuleLogger LogGroup(string groupName)
        {
            return ModuleLog.GetModuleLogger(_name, groupName);
        }

        public static void CheckArg(int count, object[] args)
        {
            if (args == null || args.Length < count)
            {
                // For example CheckArg(2, new object[1]) throws with "2 arguments expected, 1
                // given"; a null array reports 0 given.
                throw new ArgumentException(string.Format("{0} arguments expected, {1} given", count, args == null ? 0 : args.Length));
            }
        }

        public void Init(object[] args)
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            InitHandler?.Invoke(args);
        }

        /// <summary>
        /// Hooks the library's language handler to the configuration's language changes; the
        /// configuration is also what Environment.Platform hands to the tools.
        /// </summary>
        public void InitCulture(IConfigCulture config)
        {
            // Passing the configuration that is already hooked returns early, so repeated calls
            // never subscribe the handler twice.
            if (config == null || ReferenceEquals(config, _culture))
            {
                return;
            }
            // Unhooks from the previous configuration before switching, so only the latest
            // configuration raises the handler.
            if (_culture != null && LanguageChangedHandler != null)
            {
                _culture.LanguageChanged -= LanguageChangedHandler;
            }
            _culture = config;
            Environment.Platform = config;
            if (LanguageChangedHandler != null)
            {
                config.LanguageChanged += LanguageChangedHandler;
            }
        }

        public void Free()
        {
            if (!_initialized)
            {
                return;
            }
            _initialized = false;
            FreeHandler?.Invoke();
            // Free also drops the configuration, so a later InitCulture with the same object hooks
            // it again instead of taking the early return.
            if (_culture != null && LanguageChangedHandler != null)
            {
                _culture.LanguageChanged -= LanguageChangedHandler;
            }
            _culture = null;
        }
    }
}
