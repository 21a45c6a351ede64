// Resource class of this assembly (its .resx is missing): each string member returns its own name.
namespace Belviren.OutlookCommon.Properties
{
    internal static class Resources
    {
        internal static string EExtraPaneType1 => nameof(EExtraPaneType1);
        internal static string ExtraPane => nameof(ExtraPane);
        internal static string ExtraPaneCreate => nameof(ExtraPaneCreate);
        internal static string ExtraPaneShow => nameof(ExtraPaneShow);
    }
}
