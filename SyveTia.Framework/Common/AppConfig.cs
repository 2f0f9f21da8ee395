using System.Configuration;

namespace SyveTia.Common
{
    /// <summary>
    /// The appSettings of the running program's .config file.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// The setting's value, or defaultValue where the setting is not there.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
