/*
 * The host half of the add-in's environment: the host add-in object handed to Library.Init, and the
 * check that hides the add-in's ribbon while the configuration forbids the add-in.
 */
using Belviren.OutlookCommon;

namespace Belviren.GPG4O.Main
{
    public static partial class Environment
    {
        /// <summary>
        /// The host add-in object (first argument of Library.Init); its Application is handed on to
        /// the crypto engine.
        /// </summary>
        public static IThisAddin ThisAddinBase { get; private set; }

        public static class ConfigRestriction
        {
            /// <summary>
            /// True while the configuration disables the add-in (the same policy switch that makes
            /// FeatureManager.AddInIsDisabled true); the ribbon is then hidden.
            /// </summary>
            public static bool RestrictGPG4OMisconfiguration(bool log)
            {
                bool restricted = PolicyConfig.GetTertiaryPolicyFlagTwo();
                if (restricted && log)
                {
                    Belviren.Tools.Logging.GupLogger.LogString("GPG4O Plugin is disabled by configuration", Belviren.Tools.Logging.GupLogger.EGupLogType.Debug);
                }
                return restricted;
            }
        }
    }
}
