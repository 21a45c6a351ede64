/*
 * Releases a host object reference: a COM object through the runtime, a list element by element;
 * null and other objects are left alone.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Belviren.Tools
{
    public static class ComObjectExtensions
    {
        public static void ReleaseComObject(this object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is IList list)
            {
                foreach (object item in list)
                {
                    item.ReleaseComObject();
                }
                return;
            }
            if (Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
