/*
 * Serializes a "get-file-includes" call for a single file as single-line JSON.
 */
using Newtonsoft.Json;
using System.Collections;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GetFileIncludesJson
    {
        public static string Serialize(string filePath)
        {
            // The one path is wrapped in a one-element array under "filePathList": a path "doc1"
            // becomes ["doc1"].
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "get-file-includes" },
                { "params", new Hashtable() { { "filePathList", new[] { filePath } } } }
            });
        }
    }
}
