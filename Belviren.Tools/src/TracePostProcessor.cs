namespace Belviren.Tools {
    using System;
    using System.Diagnostics;
    using System.Runtime.Remoting.Messaging;

    using Alrivia.Properties;

    /// <summary>
    ///     Write trace messages about the return values of incoming calls.
    /// </summary>
    public class TracePostProcessor : IPostProcessor {
        /// <inheritdoc />
        public void Process(IMethodCallMessage callMsg, ref IMethodReturnMessage retMsg) {
            // write the return value to the trace output
            Trace.WriteLine(String.Format(Resources.BAYTRACE_OUT_SERVER_RETURN_VALUE, retMsg.ReturnValue));
        }
    }
}
