using System.IO;

namespace SyveTia.Publish.Express
{
    /// <summary>
    /// ePublisher Express, the application: where it keeps its preferences.
    /// </summary>
    public static class RedstoneApplication
    {
        /// <summary>
        /// The application's preferences folder, relative to the local application data folder.
        /// </summary>
        public static readonly string RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH = Path.Combine("SyveTia", "ePublisher Express");

        /// <summary>
        /// The preferences folder names of the application's versions, the current one first.
        /// </summary>
        public static readonly string[] PREVIOUS_VERSION_DIRECTORY_NAMES = { "2026.1", "2025.1", "2024.1" };
    }
}
