/*
 * Declares the COM interface for an MxDraw selection set. SelectAtPoint and CurrentSelect are the
 * selection methods, and both take an optional MxDrawResbuf filter that defaults to null. Count
 * and Item(index) then read the entities the set holds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MxDrawXLib
{
    /// <summary>
    /// Interface IMxDrawSelectionSet
    /// </summary>
    [ComImport()]
    [Guid("A020BE47-FE0C-4D58-BEAE-85B50F147079")]
    public interface IMxDrawSelectionSet
    {
        /// <summary>
        /// IMxDrawSelectionSet
        /// </summary>
        [DispId(0x60020000)]
        int Count
        {
            // Count has only a getter, so callers can read the size but cannot set it.
            [DispId(0x60020000)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// IMxDrawSelectionSet
        /// </summary>
        [DispId(0x60020001)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxDrawEntity Item([In] int index);


        /// <summary>
        /// When the filter is omitted, null crosses COM as the filter interface pointer.
        /// </summary>
        [DispId(0x60020003)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SelectAtPoint([In, MarshalAs(UnmanagedType.Interface)] MxDrawPoint point, [In, MarshalAs(UnmanagedType.Interface)] MxDrawResbuf filterData = null);

        /// <summary>
        /// IMxDrawSelectionSet
        /// </summary>
        [DispId(0x60020007)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CurrentSelect([In, MarshalAs(UnmanagedType.Interface)] MxDrawResbuf pFilter = null);

    }
}
