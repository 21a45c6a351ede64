using System.Resources;
using System.Globalization;
using System.CodeDom.Compiler;
using System.Diagnostics;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class LocalizedStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager("Belviren.GpgQueue.Properties.Resources", typeof(LocalizedStrings).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetString2()
    {
        return GetResourceManager().GetString("QTask_3", resourceCulture);
    }
}
