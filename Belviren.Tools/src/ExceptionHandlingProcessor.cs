/*
 * Lets subclasses observe and replace exceptions in remoting return messages. Process does nothing
 * when the call succeeded. Otherwise it passes the exception to HandleException and, if
 * GetNewException returns a different object, swaps in a new ReturnMessage carrying it for the
 * same call.
 */
using System.Runtime.Remoting.Messaging;

namespace Belviren.Tools
{
	public abstract class ExceptionHandlingProcessor : IPostProcessor
	{
		public void Process(IMethodCallMessage callMsg, ref IMethodReturnMessage retMsg)
		{
			var e = retMsg.Exception;
			if (e == null)
				return;

			HandleException(e);

			var ne = GetNewException(e);
			// This is a reference comparison. Returning the same instance, as the default
			// GetNewException does, keeps the original return message.
			if (e != ne)
				retMsg = new ReturnMessage(ne, callMsg);
		}

		public virtual System.Exception GetNewException(System.Exception oldException)
		{
			return oldException;
		}

		public abstract void HandleException(System.Exception e);
	} // class ExceptionHandlingProcessor
}
