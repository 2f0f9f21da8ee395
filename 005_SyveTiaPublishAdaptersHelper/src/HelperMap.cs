/*
 * Builds a case-insensitive lookup from file extension to helper description. It reads every
 * map.json path the adapter reports, parses each as a JSON object and wraps it in a HelperMapInfo
 * keyed by that info's Extension. The constructor does all the loading, so Find is only a
 * read-only lookup that returns null on a miss.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using SyveTia.Common;
using SyveTia.Common.Logging;

namespace SyveTia.Publish.Adapters.Helper
{
    class HelperMap
    {
        /// <summary>
        /// Keys are compared ignoring case, so ".XML" and ".xml" land on the same entry.
        /// </summary>
        readonly Dictionary<string, HelperMapInfo> mMap;
        readonly HelperAdapter mAdapter;
        public HelperMap(HelperAdapter helperAdapter)
        {
            mMap = new Dictionary<string, HelperMapInfo>(StringComparer.OrdinalIgnoreCase);

            // Must be assigned before Initialize runs, because FillInInfo passes mAdapter to each
            // HelperMapInfo it creates.
            mAdapter = helperAdapter;
            Initialize(helperAdapter);
        }

        void FillInInfo(JObject map, string directoryUriAsString)
        {
            HelperMapInfo lHelperMapInfo = new HelperMapInfo(mAdapter, directoryUriAsString, map);
            // A map that HelperMapInfo judges not Valid is dropped without any message.
            if (lHelperMapInfo.Valid)
            {
                // The first registration of an extension wins, and later ones never replace it.
                if (!mMap.ContainsKey(lHelperMapInfo.Extension))
                {
                    mMap.Add(lHelperMapInfo.Extension, lHelperMapInfo);
                }
                else
                {
                    HelperMapInfo lExistingHelper = mMap[lHelperMapInfo.Extension];

                    //There are two adapters that try to register a helper for the same extension,
                    //warn the user.
                    if (string.Compare(lHelperMapInfo.DirectoryUriAsString,
                        lExistingHelper.DirectoryUriAsString,
                        StringComparison.OrdinalIgnoreCase) != 0)
                        Log.User.Warn(string.Format("Two or more helpers have tried to register this extension: {0}",
                            lHelperMapInfo.Extension));
                }
            }
        }

        void Initialize(HelperAdapter helperAdapter)
        {
            List<string> mapPaths = helperAdapter.GetHelperPaths(new string[] { "map.json" });
            JoinMaps(mapPaths);
        }

        void JoinMaps(List<string> mapPaths)
        {
            //Create a friendly dummy system id for the inline entities
            Uri systemIdDummy = new Uri("wwhelperadapter:");

            foreach (string lPath in mapPaths)
            {
                string lData = string.Empty;
                using (StreamReader lReader = new StreamReader(lPath))
                {
                    lData = lReader.ReadToEnd();
                }
                // A malformed file or a non-object JSON root makes Parse throw, and nothing here
                // catches it, so construction of the whole map fails.
                JObject lMap = JObject.Parse(lData);
                // For a map file inside a directory named "pdf", the name "pdf" plus a trailing
                // slash is resolved against the dummy base, giving each helper directory its own
                // identifier for the duplicate check above.
                string lDirectoryName = Path.GetFileName(FileUtil.GetDirectoryName(lPath));
                FillInInfo(lMap, new Uri(systemIdDummy, lDirectoryName + "/").ToString());
            }
        }

        public HelperMapInfo Find(string extension)
        {
            if (mMap.ContainsKey(extension))
            {
                return mMap[extension];
            }
            return null;
        }
    }
}
