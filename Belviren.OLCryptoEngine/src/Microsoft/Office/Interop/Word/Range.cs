/*
 * Local declaration of Word's Range COM interface with only the members this program calls; Text
 * is the default member at dispatch id 0, and strings cross COM as BSTRs.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("0002095E-0000-0000-C000-000000000046"), TypeIdentifier, DefaultMember("Text")]
    public interface Range
    {
        [DispId(0)]
        string Text { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Reserves 89 vtable slots so that InsertBefore and the members after it sit at their
        /// positions in Word's interface; removing or reordering the gaps misaligns every later
        /// call.
        /// </summary>
        [SpecialName]
        void _VtblGap1_89();
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        void InsertBefore([In, MarshalAs(UnmanagedType.BStr)] string Text);
        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall)]
        void InsertAfter([In, MarshalAs(UnmanagedType.BStr)] string Text);
        /// <summary>
        /// Skips 13 more slots so that Cut lines up.
        /// </summary>
        [SpecialName]
        void _VtblGap2_13();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x77)]
        void Cut();
    }
}
