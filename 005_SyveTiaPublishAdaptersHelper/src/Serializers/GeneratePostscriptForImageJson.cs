/*
 * Wraps an image's attribute table and the output PostScript path in an indented JSON object for
 * the "generate-postscript-for-image" method.
 */
using Newtonsoft.Json;
using System.Collections;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GeneratePostscriptForImageJson
    {
        public static string Serialize(Hashtable attributes, string postscriptPath)
        {
            // The attributes Hashtable is nested as it is, so each of its entries becomes a
            // property inside "params"."attributes".
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "generate-postscript-for-image" },
                { "params", new Hashtable()
                    {
                        { "attributes", attributes },
                        { "postscriptPath", postscriptPath },
                    }
                }
            }, Formatting.Indented);
        }
    }
}
