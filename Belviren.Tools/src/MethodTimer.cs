/*
 * Times intercepted method calls: the pre-call hook stores a GupAutoLoggerTimeStamp in the call
 * message's Properties under "profilingLogger", and the post-call hook takes it out and disposes
 * it. Both hooks must see the same message properties.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Belviren.Tools.Logging;


namespace Belviren.Tools
{
    public class MethodTimer : IPreProcessor, IPostProcessor
    {
        void IPreProcessor.Process( ref IMethodCallMessage callMsg )
        {
            StartLogging( ref callMsg );
        }

        void IPostProcessor.Process( IMethodCallMessage callMsg, ref IMethodReturnMessage returnMsg )
        {
            StopLogging( callMsg );
        }

        /// <summary>
        /// Start a time stamp.
        /// </summary>
        public void StartLogging( ref IMethodCallMessage msg )
        {
            // Example: TypeName "Ns.Svc, MyAsm" and method "Run" give the label
            // "fname:Ns.Svc.Run"; without a type part only the method name is used.
            string[] typeParts = msg.TypeName.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
            string debug = ( ( typeParts.Length != 0 ) ? typeParts[0].Trim() + "." : string.Empty ) + msg.MethodName;
            GupAutoLoggerTimeStamp timeStamp = new GupAutoLoggerTimeStamp( "fname:" + debug, string.Empty );

            msg.Properties.Add( "profilingLogger", timeStamp );
        }

        /// <summary>
        /// Stop a time stamp.
        /// </summary>
        /// <param name="callMsg">The call message holding the time stamp.</param>
        public void StopLogging( IMethodCallMessage callMsg )
        {
            GupAutoLoggerTimeStamp timeStamp = callMsg.Properties[ "profilingLogger" ] as GupAutoLoggerTimeStamp;

            // A missing entry or one of another type is ignored.
            if( timeStamp != null )
            {
                callMsg.Properties.Remove( "profilingLogger" );
                timeStamp.Dispose();
            }
        }

    }
}
