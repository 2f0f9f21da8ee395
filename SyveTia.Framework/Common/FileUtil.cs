using System;
using System.IO;

namespace SyveTia.Common
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// Deletes the folder, with what it holds when recursive is true. Where throwOnError is
        /// false, a folder that can't be deleted is left as it is.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive, bool throwOnError)
        {
            try
            {
                Directory.Delete(path, recursive);
            }
            catch (Exception) when (!throwOnError)
            {
            }
        }

        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }
}
