/*
 * String and byte hashing helpers that chain encoding, hashing and hex formatting. The
 * one-argument ToHashString uses MD5 with Encoding.Default, so its result for non-ASCII text
 * depends on the machine's ANSI code page.
 */
using System.Security.Cryptography;
using System.Text;

namespace System
{
    public static class HashExtensions
    {
        public const string MD5 = "MD5";

        public const string DefaultHashAlgorithm = MD5;


        public static string ToHashString(this string content)
        {
            return content.ToHashString(DefaultHashAlgorithm, Encoding.Default);
        }

        public static string ToHashString(this string content, string hashName, Encoding encoding)
        {
            return content.ToHash(hashName, encoding).ToHexString();
        }

        public static byte[] ToHash(this string content, string hashName, Encoding encoding)
        {
            return encoding.GetBytes(content).ToHash(hashName);
        }

        public static byte[] ToHash(this byte[] content, string hashName)
        {
            using (var algorithm = CreateHashAlgorithm(hashName))
            {
                return algorithm.ComputeHash(content);
            }
        }

        public static string ToHexString(this byte[] content)
        {
            var sb = new StringBuilder(content.Length * 2);

            foreach (byte b in content)
            {
                // "x2" writes two lowercase hex digits per byte, so byte 10 becomes "0a" and a
                // 16-byte MD5 digest becomes 32 characters.
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }

        public static HashAlgorithm CreateHashAlgorithm(string hashName)
        {
            var upper = hashName.ToUpperInvariant();

            // Only MD5 is matched case-insensitively, and it always gets MD5Cng. Any other name
            // goes to HashAlgorithm.Create, which returns null for a name it does not know.
            if (upper == MD5)
            {
                return new MD5Cng();
            }

            return HashAlgorithm.Create(hashName);
        }
    }
}
