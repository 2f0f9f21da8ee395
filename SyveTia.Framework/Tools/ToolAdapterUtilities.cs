using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SyveTia.Tools
{
    /// <summary>
    /// Helpers for tool adapters' checksums.
    /// </summary>
    public static class ToolAdapterUtilities
    {
        /// <summary>
        /// The configuration as "name=value" strings, ordered by name.
        /// </summary>
        public static List<string> ConfigurationToOrderedList(Dictionary<string, string> configuration)
        {
            return configuration.OrderBy(item => item.Key, System.StringComparer.Ordinal).Select(item => item.Key + "=" + item.Value).ToList();
        }

        /// <summary>
        /// The MD5 checksum of the string's UTF-8 bytes, as lower case hex digits.
        /// </summary>
        public static string StringToMD5Checksum(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
            }
        }
    }
}
