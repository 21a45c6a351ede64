/*
 * Helpers for List<T> that throw ArgumentNullException on a null list rather than treating it as
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Belviren.OLKernel
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal static class ListExt
	{
  
    internal static bool IsNotEmpty<T>(List<T> list)
    {
      if(list == null) throw new ArgumentNullException();
      return list.Count!=0;
    }


    internal static T FirstOrDefault<T>(List<T> list)
    {
      if(list == null) throw new ArgumentNullException();
      // An empty list yields default(T), such as null for a reference type or 0 for int.
      if(list.Count > 0) return list[0];
      return default(T);
    }
  }
}
