/*
 * Serializes a "generate-pdf" call as indented JSON. Under "params" it carries the original and
 * working document paths, the single-file flag, the TOC style and project-file dictionaries, the
 * PDF settings string and the target PDF path.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GeneratePDFJson
    {
        public static string Serialize(string originalDocument, string documentPath, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string pdfSettings, string pdfFilePath)
        {
            // pdfSettings is added as a plain string, so any JSON text it already holds ends up
            // escaped inside a string value rather than nested as an object.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "generate-pdf" },
                { "params", new Hashtable()
                    {
                        { "originalDocument", originalDocument },
                        { "documentPath", documentPath },
                        { "singleFile", singleFile },
                        { "tocStyles", tocStyles },
                        { "projectFiles", projectFiles },
                        { "pdfSettings", pdfSettings },
                        { "pdfFilePath", pdfFilePath }
                    }
                }
            }, Formatting.Indented);
        }
    }
}
