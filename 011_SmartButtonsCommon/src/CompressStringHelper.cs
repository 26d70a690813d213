/*
 * Gzip-compresses strings after encoding them as UTF-16, either to raw bytes or to Base64 text,
 * and reverses each form. Pair CompressToBytes with DecompressBytes and Compress with Decompress,
 * because only the Base64 pair adds a text layer. Whitespace-only input counts as empty and does
 * not round-trip. Empty input becomes null from CompressToBytes but an empty string from Compress.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
 
namespace SmartButtonsCommon
{
    public static class CompressStringHelper
    {
        public static byte[] CompressToBytes(string s)
        {
            if (String.IsNullOrWhiteSpace(s))
            {
                return null;
            }
            var b = Encoding.Unicode.GetBytes(s);
            using (var ms = new MemoryStream(b))
            using (var outStream = new MemoryStream())
            {
                // The gzip stream must be disposed before ToArray so its final block and footer
                // are flushed into outStream. Reading earlier gives truncated data.
                using (var gZipStream = new GZipStream(outStream, CompressionMode.Compress))
                {
                    ms.CopyTo(gZipStream);
                }
                return outStream.ToArray();
            }
        }

        public static string Compress(string s)
        {
            if (String.IsNullOrWhiteSpace(s))
            {
                return String.Empty;
            }
            var b = Encoding.Unicode.GetBytes(s);
            using (var ms = new MemoryStream(b))
            using (var outStream = new MemoryStream())
            {
                using (var gZipStream = new GZipStream(outStream, CompressionMode.Compress))
                {
                    ms.CopyTo(gZipStream);
                }
                return Convert.ToBase64String(outStream.ToArray());
            }
        }

        public static string DecompressBytes(byte[] bytes)
        {
            // A null or zero-length array yields an empty string without touching GZipStream.
            if (bytes == null || bytes.Length == 0)
            {
                return String.Empty;
            }
            using (var ms = new MemoryStream(bytes))
            using (var outStream = new MemoryStream())
            {
                using (var gZipStream = new GZipStream(ms, CompressionMode.Decompress))
                {
                    gZipStream.CopyTo(outStream);
                }
                // The bytes are decoded as UTF-16 to match the encoding used on compression. Any
                // other encoding would garble the text.
                return Encoding.Unicode.GetString(outStream.ToArray());
            }
        }

        public static string Decompress(string s)
        {
            if (String.IsNullOrWhiteSpace(s))
            {
                return String.Empty;
            }
            // Input that is not valid Base64 throws FormatException here, before decompression
            // starts.
            var b = Convert.FromBase64String(s);
            using (var ms = new MemoryStream(b))
            using (var outStream = new MemoryStream())
            {
                using (var gZipStream = new GZipStream(ms, CompressionMode.Decompress))
                {
                    gZipStream.CopyTo(outStream);
                }
                return Encoding.Unicode.GetString(outStream.ToArray());
            }
        }
    }
}
