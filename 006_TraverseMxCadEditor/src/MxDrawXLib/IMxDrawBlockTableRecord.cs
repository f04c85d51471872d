/*
 * Declares the COM interface through which .NET code reaches a block table record of the MxDraw
 * library. It has name and origin properties, InsertBlock, which returns a block reference, and
 * AddCloneEntity, which takes a long id and returns an entity. Each member is bound by its DispId
 * and marked InternalCall, so the runtime's COM interop supplies the body and none is written
 * here. Strings are marshalled as BSTRs and objects as interface pointers. The interface extends
 * IMxDrawSymbolTableRecord, and InsertBlock uses scale 1 and angle 0 when those arguments are left
 * out.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MxDrawXLib
{
    /// <summary>
    /// Interface IMxDrawBlockTableRecord
    /// </summary>
    [ComImport()]
    [Guid("0898BDA3-7A39-4B5B-8CCB-AAD485AB0893")]
    public interface IMxDrawBlockTableRecord : IMxDrawSymbolTableRecord
    {
        /// <summary>
        /// IMxDrawBlockTableRecord
        /// </summary>
        [DispId(0x60040000)]
        string Name
        {
            // The getter and setter share the property's DispId and both use BStr marshalling.
            [DispId(0x60040000)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [DispId(0x60040000)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// IMxDrawBlockTableRecord
        /// </summary>
        [DispId(0x60050001)]
        MxDrawPoint Origin
        {
            // Origin passes an MxDrawPoint interface pointer, while InsertBlock takes its insert
            // point as two separate doubles.
            [DispId(0x60050001)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [DispId(0x60050001)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// IMxDrawBlockTableRecord
        /// </summary>
        [DispId(0x6005001D)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxDrawBlockReference InsertBlock([In] double dInsertPointX, [In] double dInsertPointY, [In, MarshalAs(UnmanagedType.BStr)] string psxBlkName, [In] double dScale = 1, [In] double dAng = 0);



        /// <summary>
        /// IMxDrawBlockTableRecord
        /// </summary>
        [DispId(0x60050024)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxDrawEntity AddCloneEntity([In] long lId);
    }
}
