/*
 * Pre-processing step for incoming remote calls, with a helper that formats a message through a
 * resource template and writes it to trace. Its Conditional DEBUG attribute drops calls to it from
 * builds without the DEBUG symbol.
 */
namespace Belviren.Tools {
    using System;
    using System.Diagnostics;
    using System.Runtime.Remoting.Messaging;

    using Alrivia.Properties;

    /// <summary>
    ///     Write trace messages about incoming calls.
    /// </summary>
    public class TracePreProcessor : IPreProcessor {
        /// <inheritdoc />
        public void Process(ref IMethodCallMessage msg) {
        }

        [Conditional("DEBUG")]
        private void WriteMessage(String msg) {
            Trace.WriteLine(String.Format(Resources.BAYTRACE_REGISTER_TYPE, msg));
        }
    }
}
