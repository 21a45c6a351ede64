/*
 * Handles an exception by writing its full ToString text, with type, message, inner exceptions and
 * stack trace, to the trace listeners.
 */
namespace Belviren.Tools {
    using System;
    using System.Diagnostics;

    /// <summary>
    ///     Writes the exception to the trace log
    /// </summary>
    public class TraceExceptionProcessor : ExceptionHandlingProcessor {
        /// <summary>
        ///     see base class
        /// </summary>
        public override void HandleException(Exception e) {
            Trace.WriteLine(e.ToString());
        }
    }
}
