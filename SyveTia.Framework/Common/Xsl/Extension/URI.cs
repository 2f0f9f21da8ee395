using System;
using SyveTia.Common.Xml.Resolver;

namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: URI functions through a resolver, registered under NameSpace.
    /// </summary>
    public class URI
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-URI";

        private readonly ExtendedUrlResolver mResolver;

        public URI(ExtendedUrlResolver resolver)
        {
            mResolver = resolver;
        }

        /// <summary>
        /// The local path that the resolver maps the URI string to, or null.
        /// </summary>
        public string AsFilePath(string uriString)
        {
            Uri mapped = mResolver.ResolveAbsoluteUri(uriString);
            return mapped != null ? mapped.LocalPath : null;
        }
    }
}
