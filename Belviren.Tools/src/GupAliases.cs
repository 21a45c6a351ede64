/*
 * Second names of tool classes: each reaches the same members as the class it derives from.
 */
namespace Belviren.Tools
{
    public class GupRegistry : FensatecRegistry
    {
    }

    public class GupReflection : FensatecReflection
    {
    }
}
