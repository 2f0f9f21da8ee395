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
    }
}
