using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utils.Service
{
    public static class Crypto
    {
        /// <summary>
        /// SHA-256 of the text's UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string Sha256Encode(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
