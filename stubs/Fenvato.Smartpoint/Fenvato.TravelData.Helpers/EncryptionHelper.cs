// Stand-in for the host's string encryption helper: its key is hidden, so this stand-in decrypts nothing.
namespace Fenvato.TravelData.Helpers
{
    public static class EncryptionHelper
    {
        public static readonly string Key = string.Empty;

        /// <summary>Cannot decrypt without the host's key: hands the text back as it was given.</summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            return cipherText;
        }
    }
}
