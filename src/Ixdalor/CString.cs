/*
 * Sequential-layout interop struct holding a reference count and two native pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixdalor
{
    [StructLayout(LayoutKind.Sequential)]    public struct CString
    {
        public uint __CAPI_REFCOUNT;
        public IntPtr thisObj;
        public IntPtr c_str;
    }
}
