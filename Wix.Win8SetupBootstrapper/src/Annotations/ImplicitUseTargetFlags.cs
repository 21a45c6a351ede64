namespace Wix.Win8SetupBootstrapper.Annotations
{
    using System;

    /// <summary>
    /// ImplicitUseTargetFlags.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default = Itself.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Itself = 1.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members = 2.
        /// </summary>
        Members = 2,

        /// <summary>
        /// WithMembers = Itself | Members.
        /// </summary>
        WithMembers = Itself | Members
    }
}
