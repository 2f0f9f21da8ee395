using System;
using SyveTia.Common.Xml.Resolver;

namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: EXSLT documents (exsl:document output), registered under NameSpace.
    /// </summary>
    public class ExslDocument
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-ExslDocument";

        /// <param name="workingDirectoryPath">The folder for temporary output</param>
        /// <param name="resolver">Resolves the documents' URIs</param>
        /// <param name="emptyUri">The URI of an empty document</param>
        /// <param name="memoryThreshold">Bytes in use above which output is written out</param>
        public ExslDocument(string workingDirectoryPath, ExtendedUrlResolver resolver, Uri emptyUri, int memoryThreshold)
        {
        }
    }
}
