/*
 * Exposes the Outlook Application, the ribbon UI and untyped custom task panes.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OutlookCommon
{
    public interface IThisAddin
    {
        Application Application { get; }
        object CustomTaskPanes { get; }
        IRibbonUI Ribbon { get; }
    }
}
