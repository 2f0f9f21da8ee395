/*
 * Builds the JSON text for the "create-preview-images" method. The output is one indented
 * top-level object with a "method" name and a nested "params" object that holds the four paths.
 */
using Newtonsoft.Json;
using System.Collections;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class CreatePreviewImagesJson
    {
        public static string Serialize(string documentPath, string documentWifPath, string previewDirectoryPath, string previewImagesInfoPath)
        {
            // Hashtable enumeration order is not defined, so the keys can come out in any order in
            // the JSON; readers must look values up by name, not by position.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "create-preview-images" },
                { "params", new Hashtable()
                    {
                        { "documentPath", documentPath },
                        { "documentWifPath", documentWifPath },
                        { "previewDirectoryPath", previewDirectoryPath },
                        { "previewImagesInfoPath", previewImagesInfoPath }
                    }
                }
            }, Formatting.Indented);
        }
    }
}
