/*
 * Builds single-line JSON for the "generate-postscript-for-pdf" method. Its parameters follow the
 * PDF variant but add a page-number offset and take a PostScript output path instead of a PDF
 * settings string.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GeneratePostscriptForPDFJson
    {
        public static string Serialize(string originalDocumentPath, string documentPath, int pageNumberOffset, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string postscriptFilePath)
        {
            // pageNumberOffset is written as a JSON integer: an offset of 12 appears as
            // "pageNumberOffset": 12. It sits beside the boolean singleFile and the two
            // dictionaries, which are serialized as objects.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "generate-postscript-for-pdf" },
                { "params", new Hashtable()
                    {
                        { "originalDocumentPath", originalDocumentPath },
                        { "documentPath", documentPath },
                        { "pageNumberOffset", pageNumberOffset },
                        { "singleFile", singleFile },
                        { "tocStyles", tocStyles },
                        { "projectFiles", projectFiles },
                        { "postscriptFilePath", postscriptFilePath }
                    }
                }
            });
        }
    }
}
