/*
 * Receives the mail window's COM events as an event sink. The window's close event runs the base
 * class's close handling and logs any exception. Inline-reply open and close events are raised as
 * .NET events. Every other callback returns 0 straight away.
 */
using Belviren.Tools.Logging;
using System;
using System.Runtime.InteropServices;
using Belviren.Tools;

namespace Belviren.OLKernel.EventWrapper
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class OlExplorerEvents_10_SinkHelper : OlExplorerEvents_BaseLogic, IExplorerEvents_10
    {

        /// <summary>
        /// Raised with the inline-reply item passed as the sender.
        /// </summary>
        public event EventHandler InlineResponse;

        public OlExplorerEvents_10_SinkHelper()
        {
        }

        ~OlExplorerEvents_10_SinkHelper()
        {
            Dispose();
        }

        #region IExplorerEvents_10 Members

        int IExplorerEvents_10.Activate()
        {
            return 0;
        }

        /// <summary>
        /// None of these handlers sets Cancel, so the action the window reports always goes ahead.
        /// </summary>
        int IExplorerEvents_10.BeforeFolderSwitch(object NewFolder, ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.BeforeMaximize(ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.BeforeMinimize(ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.BeforeMove(ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.BeforeSize(ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.BeforeViewSwitch(object NewView, ref bool Cancel)
        {
            return 0;
        }

        int IExplorerEvents_10.Deactivate()
        {
            return 0;
        }

        int IExplorerEvents_10.FolderSwitch()
        {
            return 0;
        }

        int IExplorerEvents_10.SelectionChange()
        {
            return 0;
        }

        int IExplorerEvents_10.ViewSwitch()
        {
            return 0;
        }

        /// <summary>
        /// Any exception from the close handling is logged here rather than thrown back to the COM
        /// caller, and the method still returns 0.
        /// </summary>
        int IExplorerEvents_10.Close()
        {
            try
            {
                this.DoExplorerClose();
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex, true, false);
            }

            return 0;
        }

        void IExplorerEvents_10.BeforeItemCopy(ref bool Cancel)
        {
        }

        void IExplorerEvents_10.BeforeItemCut(ref bool Cancel)
        {
        }

        void IExplorerEvents_10.BeforeItemPaste(object ClipboardContent, object Target, ref bool Cancel)
        {
        }

        /// <summary>
        /// Supplies the fixed identifier string that the base class asks for through this override.
        /// </summary>
        protected override String GetGUID()
        {
            return "{000630A0-0000-0000-C000-000000000046}";
        }

        void IExplorerEvents_10.InlineResponse(object Item)
        {
            // With no subscribers the event field is null, so the event is skipped.
            if (InlineResponse != null)
            {
                InlineResponse(Item, EventArgs.Empty);
            }
        }

        public event EventHandler InlineResponseClose;

        /// <summary>
        /// Listeners get a null sender, so they cannot learn from it which reply closed.
        /// </summary>
        void IExplorerEvents_10.InlineResponseClose()
        {
            if (InlineResponseClose != null)
            {
                InlineResponseClose(null, EventArgs.Empty);
            }
        }

        #endregion
    }
}
