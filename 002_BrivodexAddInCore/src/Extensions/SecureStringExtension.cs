/*
 * Copies a SecureString into an ordinary managed string by marshalling it to unmanaged Unicode
 * memory and reading that memory back.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Brivodex.AddIn.Core.Extensions
{
    public static class SecureStringExtension
    {
        public static string ToUnsecureString(this SecureString source)
        {
            var result = IntPtr.Zero;

            try
            {
                result = Marshal.SecureStringToGlobalAllocUnicode(source);
                // PtrToStringUni returns null for a zero pointer, and that case is turned into an
                // InvalidOperationException.
                return Marshal.PtrToStringUni(result) ?? throw new InvalidOperationException();
            }
            finally
            {
                // Runs even when reading fails, so the unmanaged plaintext copy is zeroed before
                // it is freed.
                Marshal.ZeroFreeGlobalAllocUnicode(result);
            }
        }
    }
}
