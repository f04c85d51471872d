/*
 * Declares the native entry points that the interface classes call: an allocator pair, @new and
 * delete, plus in-place constructors, destructors and queries for the generator and the
 * authentication object. A block from @new is handed to a constructor, which returns the object
 * pointer. Teardown must call the matching destructor and then delete on that pointer. The query
 * functions take their outputs through pointer arguments.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal class Module1
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the security stack walk on each call. The output byte is
    /// passed by pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool SequenceNumberGeneratorC_GetNextSequenceNumber(LOD.SequenceNumberGeneratorC* pGenerator, byte* pNextSequenceNumber);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static unsafe extern void SequenceNumberGeneratorC_Destructor(LOD.SequenceNumberGeneratorC* pGenerator);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static unsafe extern LOD.SequenceNumberGeneratorC* SequenceNumberGeneratorC_Constructor(LOD.SequenceNumberGeneratorC* pGenerator);

    /// <summary>
    /// The key comes back by storing an sbyte pointer through ppAuthKey.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool CSensorAuthenticationCompilationC_GetAuthenticationKey(LOD.CSensorAuthenticationCompilationC* pAuthLib, sbyte** ppAuthKey, LOD.SequenceNumberGeneratorC* pGenerator);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool CSensorAuthenticationCompilationC_IsSensorAllowed(LOD.CSensorAuthenticationCompilationC* pAuthLib, int* pSecurityKey);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static unsafe extern void CSensorAuthenticationCompilationC_Destructor(LOD.CSensorAuthenticationCompilationC* pAuthLib);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static unsafe extern LOD.CSensorAuthenticationCompilationC* CSensorAuthenticationCompilationC_Constructor(LOD.CSensorAuthenticationCompilationC* pAuthLib, int lSessionID);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    public static extern unsafe void delete(void* memory);

    /// <summary>
    /// The constructors compare the result against null before running a native constructor in it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
    public static extern unsafe void* @new(uint size);
}
