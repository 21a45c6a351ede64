/*
 * Reference counting of the host's COM objects. Under Mono the host's objects are managed objects that
 * implement its interop interfaces; they count as COM objects by that general rule and need no release.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Belviren.Tools
{
    public static class GupCom
    {
        /// <summary>A runtime-callable wrapper, or an object implementing an interface of Office's interop assemblies.</summary>
        public static bool IsComObject(object obj)
        {
            return obj != null && (Marshal.IsComObject(obj) || obj.GetType().GetInterfaces().Any(i => i.IsImport || (i.Namespace ?? string.Empty).StartsWith("Microsoft.Office.Interop.")));
        }

        /// <summary>Releases one reference; returns the remaining count (0 for objects without one).</summary>
        public static int ReleaseComObject(object obj, bool finalRelease = false)
        {
            if (obj == null || !Marshal.IsComObject(obj)) return 0;
            return finalRelease ? Marshal.FinalReleaseComObject(obj) : Marshal.ReleaseComObject(obj);
        }

        /// <summary>Hands out <paramref name="obj"/> in <paramref name="target"/> with one more reference.</summary>
        public static void AddReferenceCnt<T>(T obj, ref T target, bool releaseTarget = false, bool checkValid = false) where T : class
        {
            if (releaseTarget) ReleaseComObject(target);
            if (checkValid && !IsComObject(obj)) { target = null; return; }
            if (obj != null && Marshal.IsComObject(obj))
            {
                IntPtr unknown = Marshal.GetIUnknownForObject(obj);
                try { target = (T)Marshal.GetObjectForIUnknown(unknown); }
                finally { Marshal.Release(unknown); }
            }
            else
            {
                target = obj;
            }
        }
    }
}
