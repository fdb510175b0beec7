using System.Linq;
using System.Text;

namespace Obtanix.Security
{
    public static class Cryptography
    {
        /// <summary>
        /// The MD5 hash of the text's UTF-8 bytes, as 32 lower-case hex digits.
        /// </summary>
        public static string MD5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(d => d.ToString("x2")));
            }
        }
    }
}
