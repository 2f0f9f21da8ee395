/*
 * Produces indented JSON for the "get-book-components" method, pairing one document path with a
 * file list supplied by the caller.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GetBookComponentsJson
    {
        public static string Serialize(string documentPath, IList filesList)
        {
            // filesList is written as a JSON array in its own enumeration order, so a two-element
            // list yields a two-element array.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "get-book-components" },
                { "params", new Hashtable()
                    {
                        { "documentPath", documentPath },
                        { "filesList", filesList }
                    }
                }
            }, Formatting.Indented);
        }
    }
}
