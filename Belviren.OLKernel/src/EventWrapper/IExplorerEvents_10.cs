/*
 * Declares a COM dispinterface, fixed by its GUID and IDispatch type, for explorer window events:
 * activation, folder and view switches, selection changes, window sizing and moving, item copy,
 * cut and paste, and inline responses. Calls arrive by DispId, not by method name, so each DispId
 * must stay as given. The Before methods take a cancel flag.
 */
using System.Runtime.InteropServices;

namespace Belviren.OLKernel.EventWrapper
{
    [ComVisible (true)]
    [ComImport ()]
    [Guid ("0006300F-0000-0000-C000-000000000046")]
    [InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExplorerEvents_10
    {
        [DispId (0xf001)]
        int Activate ();

        [DispId (0xf002)]
        int FolderSwitch ();

        /// <summary>
        /// Because cancel is passed by ref, a value the implementation sets is written back to the
        /// COM caller.
        /// </summary>
        [DispId (0xf003)]
        int BeforeFolderSwitch (object newFolder, ref bool cancel);

        [DispId (0xf004)]
        int ViewSwitch ();

        [DispId (0xf005)]
        int BeforeViewSwitch (object newView, ref bool cancel);

        [DispId (0xf006)]
        int Deactivate ();

        [DispId (0xf007)]
        int SelectionChange ();

        [DispId (0xf008)]
        int Close ();

        [DispId (0xfa11)]
        int BeforeMaximize (ref bool cancel);

        [DispId (0xfa12)]
        int BeforeMinimize (ref bool cancel);

        [DispId (0xfa13)]
        int BeforeMove (ref bool cancel);

        [DispId (0xfa14)]
        int BeforeSize (ref bool cancel);

        [DispId (0xfa0E)]
        void BeforeItemCopy (ref bool cancel);

        [DispId (0xfa0F)]
        void BeforeItemCut (ref bool cancel);

        [DispId (0xfa10)]
        void BeforeItemPaste (object clipboardContent, object folder, ref bool cancel);

        [DispId (0xfc92)]
        void InlineResponse (object item);

        [DispId (0xfc96)]
        void InlineResponseClose ();
    }
}
