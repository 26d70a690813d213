using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Fenvato.Smartpoint.WiX.CustomActions
{
    /// <summary>
    /// Reversible string encryption keyed from _seedKey. Ciphertext is Base64, and new values carry
    /// an "AES:" prefix that selects the decryption path.
    /// </summary>
    public static class CryptoHelper
    {

        private const string _seedKey = "SEED_KEY_PLACEHOLDER"; //This key should be same for all environmnet
        /// <summary>
        /// Returns true when licenseKey is empty or encrypts to exactly defaultLicenseKey. The
        /// string comparison works because a fixed key, ECB and no IV always give the same
        /// ciphertext for the same text.
        /// </summary>
        public static bool VerifyHash(string licenseKey, string defaultLicenseKey)
        {
            var requireFreshInstall = true;
            if (!string.IsNullOrEmpty(licenseKey))
            {
                //This will take the given license key, encrypt it and compare it to the global license key

                requireFreshInstall = string.Equals(EncryptPlainTextToCipherText(licenseKey), defaultLicenseKey);
            }

            return requireFreshInstall;
        }

        public static string EncryptPlainTextToCipherText(string PlainText)
        {

            // using AES but there are other algorithms
            return "AES:" + EncryptWithAes(PlainText);
        }

        public static string DecryptCipherTextToPlainText(string CipherText)
        {
            // Text without "AES:" is taken as TripleDES ciphertext. Input in neither format fails
            // in Base64 decoding or padding removal, and a null argument throws
            // NullReferenceException.
            if (CipherText.StartsWith("AES:"))
            {
                //we need to remove the "AES:" pattern
                CipherText = CipherText.Substring(4);

                return DecryptWithAes(CipherText);
            }
            else
            {
                return DecryptWithTripleDES(CipherText);
            }
        }


        // encrypt with use of
        // Advanced Encryption Standard (AES) provider
        private static string EncryptWithAes(string PlainText)
        {
            //Convert the PlainText to Bytes
            byte[] MessageBytes = UTF8Encoding.UTF8.GetBytes(PlainText);

            //Hash the Key with SHA256
            SHA256CryptoServiceProvider HashProvider = new SHA256CryptoServiceProvider();
            // SHA-256 yields 32 bytes, so this is an AES-256 key, and every call derives the same
            // key.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(_seedKey));

            //Release resources
            HashProvider.Clear();
            //Set the cryptographic Parameters of the encryption algorithm
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider()
            {
                Key = TDESKey,

                //Set the Mode
                Mode = CipherMode.ECB,

                //Set the padding mode
                Padding = PaddingMode.PKCS7
            };

            //Encrypt with algorithm
            ICryptoTransform Encryptor = AES.CreateEncryptor();

            //Encrypt the text
            byte[] Results = Encryptor.TransformFinalBlock(MessageBytes, 0, MessageBytes.Length);

            //Release resources
            AES.Clear();

            //Return the encrypted text in Base64 formate)
            return Convert.ToBase64String(Results, 0, Results.Length);
        }


        private static string DecryptWithAes(string CipherText)
        {
            //Convert the encrypted text from Base64 to Bytes
            byte[] MessageBytes = Convert.FromBase64String(CipherText);

            //Hash the Key with SHA256
            SHA256CryptoServiceProvider HashProvider = new SHA256CryptoServiceProvider();
            // Must match EncryptWithAes exactly in seed, hash, mode and padding, or decryption
            // fails.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(_seedKey));

            //Release resources
            HashProvider.Clear();

            //Set the cryptographic Parameters of the encryption algorithm
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider()
            {
                Key = TDESKey,

                //Set the Mode
                Mode = CipherMode.ECB,

                //Set the padding mode
                Padding = PaddingMode.PKCS7
            };

            //Decrypt with algorithm
            ICryptoTransform Decryptor = AES.CreateDecryptor();
            // PKCS7 padding is checked here; a wrong key or damaged text ends in a
            // CryptographicException.
            byte[] Results = Decryptor.TransformFinalBlock(MessageBytes, 0, MessageBytes.Length);

            //Release resources
            AES.Clear();

            //Convert Bytes to string and return it 
            return UTF8Encoding.UTF8.GetString(Results);

        }



        private static string EncryptWithTripleDES(string PlainText)
        {
            //Convert the PlainText to Bytes
            byte[] MessageBytes = UTF8Encoding.UTF8.GetBytes(PlainText);

            //Hash the Key with MD5
            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which TripleDES accepts as a two-part key.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(_seedKey));

            //Release resources
            HashProvider.Clear();

            //Set the cryptographic Parameters of the encryption algorithm
            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider()
            {
                Key = TDESKey,

                //Set the Mode
                Mode = CipherMode.ECB,

                //Set the padding mode
                Padding = PaddingMode.PKCS7
            };

            //Encrypt with algorithm
            ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();

            //Encrypt the text
            byte[] Results = Encryptor.TransformFinalBlock(MessageBytes, 0, MessageBytes.Length);

            //Release resources
            TDESAlgorithm.Clear();

            //Return the encrypted text in Base64 formate)
            return Convert.ToBase64String(Results, 0, Results.Length);
        }


        private static string DecryptWithTripleDES(string CipherText)
        {
            //Convert the encrypted text from Base64 to Bytes
            byte[] MessageBytes = Convert.FromBase64String(CipherText);

            //Hash the Key with MD5
            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            // Must derive the key the same way as EncryptWithTripleDES to read TripleDES values.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(_seedKey));

            //Release resources
            HashProvider.Clear();

            //Set the cryptographic Parameters of the encryption algorithm
            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider()
            {
                Key = TDESKey,

                //Set the Mode 
                Mode = CipherMode.ECB,

                //Set the padding mode
                Padding = PaddingMode.PKCS7
            };

            //Decrypt with algorithm
            ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
            byte[] Results = Decryptor.TransformFinalBlock(MessageBytes, 0, MessageBytes.Length);

            //Release resources
            TDESAlgorithm.Clear();

            //Convert Bytes to string and return it  
            return UTF8Encoding.UTF8.GetString(Results);

        }

    }
}
