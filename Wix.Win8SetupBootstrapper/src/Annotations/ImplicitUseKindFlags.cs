namespace Wix.Win8SetupBootstrapper.Annotations
{
    using System;

    /// <summary>
    /// ImplicitUseKindFlags.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default = Access | Assign | InstantiatedWithFixedConstructorSignature.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Access = 1.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Assign = 2.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// InstantiatedWithFixedConstructorSignature = 4.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// InstantiatedNoFixedConstructorSignature = 8.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
