/*
 * Names the add-in's start-up and language pages use: the library's module name, the product folder
 * under the application data path (the new folder OldAppDataFileMoveService moves the old settings
 * into) and the prefix of the language-name resource keys.
 */
internal static class Constants
{
    public const string ModuleName = "Belviren.GPG4O.Main";
    public const string PRODUCT_NAME = "BelvirenOutlook";
    public const string Key_DotNetLanguageName = "__Language__";
}
