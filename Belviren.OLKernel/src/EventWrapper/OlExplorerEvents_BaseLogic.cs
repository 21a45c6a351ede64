/*
 * Connects a COM event sink to an explorer through the standard connection-point mechanism. A
 * derived class supplies the event interface GUID. ConnectTo keeps a reference to the explorer,
 * finds the matching connection point, advises this object as the sink and stores the returned
 * Cookie for a later Unadvise. RemoveConnection and Dispose both unadvise and release the
 * connection point and the explorer, and DoExplorerClose runs them in that order.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;
using System.Runtime.InteropServices;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// The class is exposed to COM with no generated class interface, so Advise can hand this
    /// object to the explorer as its event sink.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public abstract class OlExplorerEvents_BaseLogic : IDisposable
    {
        private bool disposed;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
        /// <summary>
        /// Cookie returned by Advise. Zero means there is no active advise, and ConnectTo refuses
        /// to run while it is nonzero.
        /// </summary>
        protected int Cookie;
        protected object Explorer;
        private bool connected;

        protected abstract string GetGUID();

        public OlExplorerEvents_BaseLogic()
        {
            this.connectionPoint = null;
            this.Cookie = 0;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                // The flag is set first, so a repeated or re-entrant Dispose does nothing.
                disposed = true;
                //SINKHELPER release
                if (connectionPoint != null)
                {
                    //Disconnect from events
                    GupLogger.LogExpressionEX(() => connectionPoint.Unadvise(Cookie));
                    GupLogger.LogExpressionEX(() => System.Runtime.InteropServices.Marshal.ReleaseComObject(connectionPoint));
                    this.Cookie = 0;
                    this.connectionPoint = null;
                }

                //Explorer
                if (Explorer != null)
                {
                    GupLogger.LogExpressionEX(() => System.Runtime.InteropServices.Marshal.ReleaseComObject(Explorer));
                    this.Explorer = null;
                }
            }
        }

        protected bool IsConnected { get => connected; }

        private void SetConnected(bool isConnected)
        {
            connected = isConnected;
        }

        public bool ConnectTo(object explorer)
        {
            // A nonzero Cookie means an earlier Advise is still in place. This call returns false
            // and clears the connected flag, but leaves that connection untouched.
            if (this.Cookie != 0)
            {
                SetConnected(false);
                return false;
            }

            try
            {
                if (explorer != null)
                {
                    SetConnected(false);
                    this.Explorer = ComUtils.AddReference(explorer); 
                        //somehow if we don't keep the reference the explorer contacts becomes invalid and stops getting Notification

                    System.Guid conn = new Guid(this.GetGUID());
                    ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)this.Explorer).FindConnectionPoint(ref conn, out this.connectionPoint);
                    // When FindConnectionPoint yields null, the method returns false below but
                    // keeps the explorer reference, which Dispose releases later.
                    if (this.connectionPoint != null)
                    {
                        //SINKHELPER setup
                        this.connectionPoint.Advise(this, out this.Cookie);
                        // Only a positive cookie counts as connected: cookie 7 gives true, while
                        // cookie 0 gives false.
                        SetConnected(Cookie > 0);
                    }
                    return IsConnected;
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }

            // Reached for a null explorer or after a logged exception. It drops the references
            // taken during this attempt.
            ComUtils.ReleaseComObject(Explorer);
            ComUtils.ReleaseComObject(connectionPoint);
            this.Explorer = null;
            this.connectionPoint = null;

            return false;
        }

        protected void RemoveConnection()
        {
            try
            {
                // Only an advised connection is torn down here; with Cookie 0 the explorer
                // reference is left for Dispose.
                if (this.Cookie != 0 && this.connectionPoint != null)
                {
                    // An Unadvise failure is logged, and the connection point and explorer are
                    // still released.
                    try
                    {
                        this.connectionPoint.Unadvise(this.Cookie);
                    }
                    catch (Exception ev)
                    {
                        GupLogger.LogException(ev);
                    }
                    if (this.connectionPoint != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(connectionPoint);
                        this.connectionPoint = null;
                        this.Cookie = 0;
                    }
                    if (this.Explorer != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Explorer);
                        this.Explorer = null;
                    }
                }
            }
            catch (Exception ev)
            {
                GupLogger.LogException(ev);
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        protected void DoExplorerClose()
        {
            try
            {
                // RemoveConnection clears connectionPoint first, so Dispose then skips the
                // unadvise and releases only what is left.
                this.RemoveConnection();
                this.Dispose();
            }
            catch (Exception ev)
            {
                GupLogger.LogException(ev);
            }
        }

      protected void DoExplorerActivate()
        {
        }
#pragma warning restore IDE1006 // Naming Styles
    }
}
