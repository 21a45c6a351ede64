/*
 * Placeholders in resource texts that are replaced before the text is shown.
 */
internal static class Tags
{
    public const string TAG_APPLICATION_NAME = "#APPLICATION#";
}
