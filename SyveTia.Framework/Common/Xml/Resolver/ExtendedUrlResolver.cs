using System;
using System.Xml;

namespace SyveTia.Common.Xml.Resolver
{
    /// <summary>
    /// An XmlUrlResolver that also answers what an absolute URI string resolves to.
    /// </summary>
    public abstract class ExtendedUrlResolver : XmlUrlResolver
    {
        /// <summary>
        /// The URI that the string resolves to, or null where it can't be resolved.
        /// </summary>
        public abstract Uri ResolveAbsoluteUri(string uriString);
    }
}
