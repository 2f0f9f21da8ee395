using System.IO;

namespace SyveTia.Common
{
    /// <summary>
    /// File and folder calls for paths of any length.
    /// </summary>
    public static class LongPathIO
    {
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Deletes the file; a file that is not there is no error.
        /// </summary>
        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public static string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }
    }
}
