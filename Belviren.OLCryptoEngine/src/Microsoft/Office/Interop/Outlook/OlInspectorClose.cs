/*
 * Outlook's inspector close modes, declared locally and identified with the Outlook type library
 * through TypeIdentifier.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
    public enum OlInspectorClose
    {
        olDiscard = 1,
        olPromptForSave = 2,
        olSave = 0
    }
}
