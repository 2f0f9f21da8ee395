/*
 * Serializes a "generate-xml" call as single-line JSON. It passes the working document path, the
 * original document path and the XML output path inside a nested "params" object.
 */
using Newtonsoft.Json;
using System.Collections;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GenerateXMLJson
    {
        public static string Serialize(string documentPath, string originalDocumentPath, string xmlPath)
        {
            // The three strings go in unchanged as JSON string values under their own parameter
            // names.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "generate-xml" },
                { "params", new Hashtable()
                    {
                        { "documentPath", documentPath },
                        { "originalDocumentPath", originalDocumentPath },
                        { "xmlPath", xmlPath }
                    }
                }
            });
        }
    }
}
