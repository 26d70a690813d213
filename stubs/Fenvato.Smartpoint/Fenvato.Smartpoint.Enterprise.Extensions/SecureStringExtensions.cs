// Stand-in for the host's secure-string extension methods.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Fenvato.Smartpoint.Enterprise.Extensions
{
    public static class SecureStringExtensions
    {
        public static SecureString ConvertToSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (char c in text ?? string.Empty) secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static string ConvertToUnSecureString(this SecureString secure)
        {
            if (secure == null) return string.Empty;
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try { return Marshal.PtrToStringUni(pointer); }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(pointer); }
        }
    }
}
