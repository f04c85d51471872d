/*
 * Wraps two native objects, a sequence-number generator and a sensor authentication object, in
 * disposable managed classes and exposes each through an accessor class. Each interface class asks
 * Module1.@new for raw memory, runs the native constructor in it and keeps the returned pointer.
 * On disposal it runs the native destructor and then Module1.delete. SequenceNumberAccessorC owns
 * one SequenceNumberInterfaceC, and AuthenticationAccessorC owns one WrapperInterfaceC.
 * AuthenticationAccessorC reads the sequence accessor's internal interface so that a key request
 * can be given that generator. Once an accessor is disposed or released, its query methods return
 * false or an empty string instead of calling native code.
 */
#pragma warning restore
namespace Authentication
{
    using System;
    using System.Runtime.InteropServices;

    public class SequenceNumberInterfaceC : IDisposable
    {
        /// <summary>
        /// Set only by DisposeImpl; Teardown frees the pointer without changing this flag.
        /// </summary>
        private bool m_bDisposed;
        /// <summary>
        /// Native object owned by this instance. It is null before construction, after a failed
        /// allocation and after disposal. It is freed here, so holders of the GetGenerator result
        /// must not free it.
        /// </summary>
        private unsafe LOD.SequenceNumberGeneratorC* m_pGeneratorImpl;

        #region Methods
        public unsafe SequenceNumberInterfaceC()
        {
            // A new instance starts with this field null, so the allocation below runs on every
            // construction.
            if (IntPtr.Zero == (IntPtr)m_pGeneratorImpl)
            {
                // Requests 4 bytes from the native allocator, and the native constructor then
                // builds the generator in place in that block.
                LOD.SequenceNumberGeneratorC* memory = (LOD.SequenceNumberGeneratorC*)Module1.@new(4u);
                // Cleared on both branches once nothing has thrown. The finally block therefore
                // frees the block only when the native constructor throws, so a throwing
                // constructor does not leak the allocation.
                var needFree = true;
                try
                {
                    if (null != memory)
                    {
                        this.m_pGeneratorImpl = Module1.SequenceNumberGeneratorC_Constructor(memory);
                        needFree = false;
                    }
                    else
                    {
                        // The allocator returned null, so the field stays null and later calls see
                        // no generator.
                        this.m_pGeneratorImpl = null;
                        needFree = false;
                    }
                }
                finally
                {
                    if (needFree)
                    {
                        Module1.delete(memory);
                    }
                }
            }
        }
        /// <summary>
        /// Frees the native generator without touching m_bDisposed. Nulling the field turns a
        /// repeat call into a no-op instead of a second delete.
        /// </summary>
        private unsafe void Teardown()
        {
            if (IntPtr.Zero != (IntPtr)this.m_pGeneratorImpl)
            {
                var pGenerator = this.m_pGeneratorImpl;
                // The destructor must run before delete, because it works on the memory that
                // delete releases.
                Module1.SequenceNumberGeneratorC_Destructor(pGenerator);
                Module1.delete(pGenerator);
                this.m_pGeneratorImpl = null;
            }
        }
        /// <summary>
        /// The m_bDisposed guard means repeated Dispose calls free the native object at most once.
        /// </summary>
        private unsafe void DisposeImpl()
        {
            if (!m_bDisposed)
            {
                var pGenerator = this.m_pGeneratorImpl;
                if (IntPtr.Zero != (IntPtr)pGenerator)
                {
                    Module1.SequenceNumberGeneratorC_Destructor(pGenerator);
                    Module1.delete(pGenerator);
                    this.m_pGeneratorImpl = null;
                }
                m_bDisposed = true;
            }
        }
        /// <summary>
        /// The signature matches UnhandledExceptionEventHandler, so the method can be attached to
        /// AppDomain.UnhandledException.
        /// </summary>
        public static void AccessViolationHandler(object oSender, UnhandledExceptionEventArgs oArgs)
        {
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Returns the raw pointer, which is null after Dispose; ownership stays with this object.
        /// </summary>
        public unsafe LOD.SequenceNumberGeneratorC* GetGenerator()
        {
            return this.m_pGeneratorImpl;
        }
        /// <summary>
        /// With disposing true, cleanup goes through the flagged DisposeImpl. With false, it goes
        /// through Teardown, which touches only the native pointer.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeImpl();
            }
            else
            {
                Teardown();
            }

        }
        public void Dispose()
        {
            Dispose(true);
            // The native memory is already freed at this point, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }


    /// <summary>
    /// Follows the same allocate, construct, destruct and delete pattern as
    /// SequenceNumberInterfaceC, for a native authentication object built from a session ID.
    /// </summary>
    internal class WrapperInterfaceC : IDisposable
    {
        private bool m_bDisposed;
        private unsafe LOD.CSensorAuthenticationCompilationC* m_poAuthLibImpl;

        /// <summary>
        /// The unsigned ID is cast to int before the native call. In an unchecked context
        /// 4294967295u arrives as -1, while values up to 2147483647 pass through unchanged.
        /// </summary>
        public unsafe WrapperInterfaceC(uint ulSessionID)
        {
            m_bDisposed = false;
            if (IntPtr.Zero == (IntPtr)m_poAuthLibImpl)
            {
                // Requests 16 bytes, in which the native constructor builds the object with the
                // session ID.
                LOD.CSensorAuthenticationCompilationC* memory = (LOD.CSensorAuthenticationCompilationC*)Module1.@new(16u);
                // As above, the finally block frees the block only if the native constructor
                // throws.
                var needFree = true;
                try
                {
                    if (null != memory)
                    {
                        this.m_poAuthLibImpl = Module1.CSensorAuthenticationCompilationC_Constructor(memory, (int)ulSessionID);
                        needFree = false;
                    }
                    else
                    {
                        this.m_poAuthLibImpl = null;
                        needFree = false;
                    }
                }
                finally
                {
                    if (needFree)
                    {
                        Module1.delete(memory);
                    }
                }
            }
        }
        /// <summary>
        /// Passes the signed ID straight to the native constructor without conversion.
        /// </summary>
        public unsafe WrapperInterfaceC(int lSessionID)
        {
            m_bDisposed = false;
            if (IntPtr.Zero == (IntPtr)m_poAuthLibImpl)
            {
                LOD.CSensorAuthenticationCompilationC* memory = (LOD.CSensorAuthenticationCompilationC*)Module1.@new(16u);
                var needFree = true;
                try
                {
                    if (null != memory)
                    {
                        this.m_poAuthLibImpl = Module1.CSensorAuthenticationCompilationC_Constructor(memory, lSessionID);
                        needFree = false;
                    }
                    else
                    {
                        this.m_poAuthLibImpl = null;
                        needFree = false;
                    }
                }
                finally
                {
                    if (needFree)
                    {
                        Module1.delete(memory);
                    }
                }
            }
        }
        private unsafe void Teardown()
        {
            if (IntPtr.Zero != (IntPtr)this.m_poAuthLibImpl)
            {
                var pGenerator = this.m_poAuthLibImpl;
                Module1.CSensorAuthenticationCompilationC_Destructor(pGenerator);
                Module1.delete(pGenerator);
                this.m_poAuthLibImpl = null;
            }
        }
        /// <summary>
        /// Marks the object disposed even when the pointer was already null, for example after a
        /// failed allocation.
        /// </summary>
        private unsafe void DisposeImpl()
        {
            if (!m_bDisposed)
            {
                var pGenerator = this.m_poAuthLibImpl;
                if (IntPtr.Zero != (IntPtr)pGenerator)
                {
                    Module1.CSensorAuthenticationCompilationC_Destructor(pGenerator);
                    Module1.delete(pGenerator);
                    this.m_poAuthLibImpl = null;
                }
                m_bDisposed = true;
            }
        }
        public static void AccessViolationHandler(object oSender, UnhandledExceptionEventArgs oArgs)
        {
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeImpl();
            }
            else
            {
                Teardown();
            }

        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Authentication
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Public owner of one SequenceNumberInterfaceC. The field is internal so that
    /// AuthenticationAccessorC can pass the same generator into a key request.
    /// </summary>
    public class SequenceNumberAccessorC : IDisposable
    {
        internal SequenceNumberInterfaceC m_oInterface;

        #region Methods

        public SequenceNumberAccessorC()
        {
            this.m_oInterface = null;
            if (null == this.m_oInterface)
            {
                this.m_oInterface = new SequenceNumberInterfaceC();
            }
        }
        private void Teardown()
        {
            var oInterface = m_oInterface;
            if (null != oInterface)
            {
                oInterface.Dispose();
                this.m_oInterface = null;
            }
        }
        #endregion Methods


        #region Accessors
        /// <summary>
        /// Copies out the reference, or null after Dispose. This accessor keeps ownership, so
        /// disposing it also disposes the interface the caller holds.
        /// </summary>
        public void GetInterface(ref SequenceNumberInterfaceC seqInterface)
        {
            seqInterface = this.m_oInterface;
        }
        /// <summary>
        /// Returns false without writing nextSequenceNumber once the interface has been dropped;
        /// otherwise the result comes from the interface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetNextSequenceNumber(ref byte nextSequenceNumber)
        {
            var generator = this.m_oInterface;
            if (generator != null)
            {
                return generator.GetNextSequenceNumber(ref nextSequenceNumber);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Only the disposing path releases the interface; with false, nothing is released here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                var oInterface = m_oInterface;
                if (null != oInterface)
                {
                    oInterface.Dispose();
                    this.m_oInterface = null;
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
namespace Authentication
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Owns one WrapperInterfaceC for a session. After ReleaseAuthentication or Dispose drops it,
    /// RequestAccess returns false and both GetAuthenticationKey overloads return an empty string.
    /// </summary>
    public class AuthenticationAccessorC : IDisposable
    {
        private WrapperInterfaceC m_oInterface;

        #region Methods
        /// <summary>
        /// The two constructors differ only in the ID type, which WrapperInterfaceC converts.
        /// </summary>
        public AuthenticationAccessorC(uint ulSessionId)
        {
            this.m_oInterface = null;
            if (null == this.m_oInterface)
            {
                this.m_oInterface = new WrapperInterfaceC(ulSessionId);
            }
        }
        public AuthenticationAccessorC(int lSessionId)
        {
            this.m_oInterface = null;
            if (null == this.m_oInterface)
            {
                this.m_oInterface = new WrapperInterfaceC(lSessionId);
            }
        }
        private void Teardown()
        {
            var oInterface = m_oInterface;
            if (null != oInterface)
            {
                oInterface.Dispose();
                this.m_oInterface = null;
            }
        }
        #endregion Methods


        #region Accessors
        /// <summary>
        /// The array is handed to the native check as is and is never reassigned here despite being
        /// ref. Returns false after release.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RequestAccess(ref int[] rSecurityKey)
        {
            var bRet = false;
            var oInterface = this.m_oInterface;
            if (null != oInterface)
            {
                bRet = oInterface.IsSensorAllowed(rSecurityKey);
            }
            return bRet;
        }
        /// <summary>
        /// Chooses the overload by generator. A null accessor, or one whose interface has been
        /// disposed, leads to the overload without a generator; otherwise its interface is passed
        /// along.
        /// </summary>
        public string GetAuthenticationKey(ref SequenceNumberAccessorC sequenceGenerator)
        {
            var oInterface = this.m_oInterface;
            if (null != oInterface)
            {
                SequenceNumberInterfaceC oSequencInterface = null;
                var oSequenceAccessor = sequenceGenerator;
                if (null != oSequenceAccessor)
                {
                    oSequencInterface = oSequenceAccessor.m_oInterface;
                }
                // Filled only when the wrapper returns true; on false, control falls through to
                // the empty string.
                string authKey = null;
                if (null == oSequencInterface)
                {
                    if (oInterface.GetAuthenticationKey(ref authKey))
                    {
                        return authKey;
                    }
                }
                else
                {
                    if (oInterface.GetAuthenticationKey(ref authKey, oSequencInterface))
                    {
                        return authKey;
                    }
                }

            }
            return "";
        }
        /// <summary>
        /// The cast to SequenceNumberInterfaceC selects the two-argument overload with no
        /// generator.
        /// </summary>
        public string GetAuthenticationKey()
        {
            var oInterface = this.m_oInterface;
            if (null != oInterface)
            {
                string authKey = null;
                if (oInterface.GetAuthenticationKey(ref authKey, (SequenceNumberInterfaceC)null))
                {
                    return authKey;
                }
            }
            return "";
        }
        /// <summary>
        /// Performs the same release as Dispose(true) but leaves finalization alone. A later
        /// Dispose finds the field null and does nothing.
        /// </summary>
        public void ReleaseAuthentication()
        {
            var oInterface = m_oInterface;
            if (null != oInterface)
            {
                oInterface.Dispose();
                this.m_oInterface = null;
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                var oInterface = m_oInterface;
                if (null != oInterface)
                {
                    oInterface.Dispose();
                    this.m_oInterface = null;
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
