using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;

namespace SyveTia.Publish.Adapters.Helper
{
    /// <summary>
    /// An implementation that handles map-specific properties.
    /// </summary>
    internal class HelperMapInfo
    {
        public string DirectoryUriAsString
        {
            get
            {
                return mDirectoryUriAsString;
            }
        }

        public string Directory
        {
            get
            {
                // Resolved through the adapter on every read rather than cached, so mAdapter must
                // be set before this property is used.
                return mAdapter.ScriptEntryResolver.ResolveAbsoluteUri(mDirectoryUriAsString).LocalPath;
            }
        }

        public string Extension
        {
            get
            {
                return mExtension;
            }
        }

        public string Cmd
        {
            get
            {
                return mCmd;
            }
        }

        public string Graphics
        {
            get
            {
                return mGraphics;
            }
        }

        public bool Valid
        {
            get
            {
                // Both cmd and extension are required for a usable map; graphics is optional and
                // may be null.
                return !string.IsNullOrEmpty(mCmd) && !string.IsNullOrEmpty(mExtension);
            }
        }

        /// <summary>
        /// A helper constructor that initializes the basic map properties from a JSON map object
        /// </summary>
        /// <param name="adapter">Reference to the adapter</param>
        /// <param name="directoryUriAsString">The URI to the map directory</param>
        /// <param name="map">The JSON object holding the map properties</param>
        public HelperMapInfo(HelperAdapter adapter, string directoryUriAsString, JObject map)
        {
            // The adapter is only stored here; Directory calls into it on each read.
            mAdapter = adapter;
            mDirectoryUriAsString = directoryUriAsString;
            LoadMap(map);
        }

        /// <summary>
        /// Gets some basic map properties from the object.
        /// </summary>
        /// <param name="map">The JSON map object</param>
        private void LoadMap(JObject map)
        {
            // Casting a missing JToken to string yields null, which replaces the empty-string
            // defaults below. Valid treats null the same as empty.
            mCmd = (string)map["cmd"];
            mExtension = (string)map["extension"];
            mGraphics = (string)map["graphics"];
        }

        private HelperAdapter mAdapter;
        private string mDirectoryUriAsString = string.Empty;

        private string mCmd = string.Empty;
        private string mExtension = string.Empty;
        private string mGraphics = string.Empty;
    }
}
