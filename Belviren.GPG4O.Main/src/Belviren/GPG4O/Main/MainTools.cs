/*
 * Keeps a start time and a debug time, and checks by reflection whether InfoForm declares a
 * non-public instance method whose name starts with "Gender".
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Forms;

namespace Belviren.GPG4O.Main;

public static class MainTools
{
    private static DateTime? DateTimeStart = DateTime.MinValue;
    private static DateTime? DateTimeStop = DateTime.MinValue;

    internal static DateTime GetStartTime()
    {
        // DateTime.MinValue means no start time was set, and then the current time is returned.
        if (DateTimeStart != DateTime.MinValue)
            return DateTimeStart.GetValueOrDefault();
        return DateTime.Now;
    }

    internal static DateTime GetDebugTime()
    {
        return DateTimeStop.GetValueOrDefault();
    }

    /// <summary>
    /// Calls are removed from non-DEBUG builds, so GetDebugTime returns DateTime.MinValue there.
    /// </summary>
    [Conditional("DEBUG")]
    internal static void SetDebugTime(DateTime time)
    {
        DateTimeStop = time;
    }

    internal static bool HasPrefixedInfoFormMethod()
    {
        try
        {
            var methodInfos =
                typeof(InfoForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic |
                                            BindingFlags.DeclaredOnly);
            Array.Sort(methodInfos, (a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
            foreach (var methodInfo in methodInfos)
                if (methodInfo.Name.StartsWith("Gender"))
                    return true;
        }
        catch
        {
        }
        // Any reflection error is swallowed and reported as false.
        return false;
    }
}
