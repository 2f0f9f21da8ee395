/*
 * Joins path parts into one path through Path.Combine.
 */
using System.IO;

namespace SyveTia.Common.Util
{
    /// <summary>
    /// Path operations.
    /// </summary>
    public static class PathWithCaching
    {
        public static string Combine(params string[] paths)
        {
            // Nothing is kept between calls; each call combines afresh.
            return Path.Combine(paths);
        }
    }
}
