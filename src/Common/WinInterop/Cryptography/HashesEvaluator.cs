/*
 * Computes the MD5 hash of a string's UTF-8 bytes as lowercase hex, two characters per byte, so
 * every result is 32 characters long.
 */
using System.Security.Cryptography;
using System.Text;

namespace Common.WinInterop.Cryptography
{
    public static class HashesEvaluator
    {
        public static string GetMD5HashString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder result = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    result.Append(b.ToString("x2"));
                }

                return result.ToString();
            }
        }
    }
}
