// Stand-in for the host's secure string helpers (card numbers kept out of plain strings).
using System.Runtime.InteropServices;
using System.Security;

namespace Fenvato.Smartpoint.Enterprise.Extensions
{
    public static class SecureStringExtensions
    {
        public static SecureString ConvertToSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (char c in text ?? string.Empty)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        public static string ConvertToUnSecureString(this SecureString secure)
        {
            System.IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
