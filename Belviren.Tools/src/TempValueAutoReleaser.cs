/*
 * Sets a temporary value on a property for the lifetime of a scope. The constructor writes the
 * value at once and Dispose resets it, so the usual shape is a using block around the code that
 * needs the override.
 */
namespace Belviren.Tools {
    using System;

    /// <summary>
    ///     The TempValueAutoReleaser allows to set a temporary value and auto releases
    ///     it when it is disposed.
    /// </summary>
    /// <typeparam name="T">
    ///     The type of the property
    /// </typeparam>
    public class TempValueAutoReleaser<T> : IDisposable {
        private readonly ITempValueProperty<T> _configProperty;
        private          bool                  _disposed;

        /// <summary>
        ///     Constructs a new instance of <see cref="TempValueAutoReleaser{T}" />
        /// </summary>
        /// <param name="configProperty">
        ///     The config property to store the temporary value in
        /// </param>
        /// <param name="value">
        ///     The temporary value
        /// </param>
        public TempValueAutoReleaser(ITempValueProperty<T> configProperty, T value) {
            this._configProperty = configProperty;

            // set the temporary value
            this._configProperty.TemporaryValue = value;
        }

        /// <inheritdoc />
        public void Dispose() {
            // The flag makes repeated Dispose calls harmless, so ResetTemporaryValue runs only on
            // the first call.
            if (_disposed)
                return;

            this._disposed = true;

            this._configProperty.ResetTemporaryValue();
        }
    }
}
