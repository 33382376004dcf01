/*
 * Turns a SecureString into an ordinary managed string. It copies the contents to unmanaged
 * memory, reads them out, and zeroes and frees that buffer in finally, even if reading fails. The
 * returned string itself stays in managed memory and is not cleared.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Brivodex.AddIn.Core.Framework.Extensions
{
    public static class SecureStringExtension
    {
        public static string ToUnsecureString(this SecureString source)
        {
            var intPtr = IntPtr.Zero;

            try
            {
                intPtr = Marshal.SecureStringToGlobalAllocUnicode(source);
                return Marshal.PtrToStringUni(intPtr) ?? throw new InvalidOperationException();
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
            }
        }
    }
}
