using System.Security.Cryptography;
using System.Text;

namespace GaltaNorEndPointRuntime.Infrastructure
{
    /// <summary>
    /// Makes the hex MD5 hash of a text, e.g. to name the runner's pipe after its folder.
    /// </summary>
    public static class MD5HashCreator
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of the text; the result is 32 lower-case hex digits.
        /// </summary>
        public static string CalculateHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
