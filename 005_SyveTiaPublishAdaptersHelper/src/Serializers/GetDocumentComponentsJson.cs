/*
 * Builds single-line JSON for the "get-document-components" method. The input is a list of file
 * paths, a cross-reference list and nine dictionaries: conditions, condition expressions,
 * variables, and paragraph, character, table, marker, graphic and page styles.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class GetDocumentComponentsJson
    {
        public static string Serialize(IList filePathList, IDictionary conditions, IDictionary conditionExpressions, IDictionary variables, IDictionary paragraphStyles, IDictionary characterStyles, IDictionary tableStyles, IDictionary markerTypes, IDictionary graphicStyles, IDictionary pageStyles, IList xrefsList)
        {
            // Every dictionary parameter becomes a JSON object and each list becomes an array
            // under "params", keyed by the parameter's name. All nine dictionaries share the
            // IDictionary type, so the compiler cannot catch two of them swapped at a call site.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "get-document-components" },
                { "params", new Hashtable()
                    {
                        { "filePathList", filePathList },
                        { "conditions", conditions },
                        { "conditionExpressions", conditionExpressions },
                        { "variables", variables },
                        { "paragraphStyles", paragraphStyles },
                        { "characterStyles", characterStyles },
                        { "tableStyles", tableStyles },
                        { "markerTypes", markerTypes },
                        { "graphicStyles", graphicStyles },
                        { "pageStyles", pageStyles },
                        { "xrefsList", xrefsList }
                    }
                }
            });
        }
    }
}
