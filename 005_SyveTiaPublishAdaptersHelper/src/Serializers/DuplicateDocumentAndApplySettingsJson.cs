/*
 * Produces single-line JSON for the "duplicate-document-and-apply-settings" method. Both document
 * paths, the list-template flag, the document type and the caller's variable, condition,
 * condition-expression and cross-reference-format collections are packed into a nested "params"
 * object.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace SyveTia.Publish.Adapters.Helper.Serializers
{
    class DuplicateDocumentAndApplySettingsJson
    {
        public static string Serialize(string documentPath, string duplicateDocumentPath, bool reapplyListTemplates, IDictionary variables, IDictionary conditions, IDictionary conditionExpressions, IList xrefFormats, string documentType)
        {
            // Each IDictionary becomes a JSON object keyed by its keys in string form, the IList
            // becomes an array, and reapplyListTemplates becomes true or false. No Formatting
            // argument is passed, so the output has no indentation.
            return JsonConvert.SerializeObject(new Hashtable()
            {
                { "method", "duplicate-document-and-apply-settings" },
                { "params", new Hashtable()
                    {
                        { "documentPath", documentPath },
                        { "duplicateDocumentPath", duplicateDocumentPath },
                        { "reapplyListTemplates", reapplyListTemplates },
                        { "variables", variables },
                        { "conditions", conditions },
                        { "conditionExpressions", conditionExpressions },
                        { "xrefFormats", xrefFormats },
                        { "documentType", documentType }
                    }
                }
            });
        }
    }
}
