using System;

namespace SyveTia.Common.Xml.Resolver
{
    /// <summary>
    /// Resolves URIs through an IUriMapper: a string that the mapper knows (a public id, a URI of
    /// the application's schemes) becomes the URI that it maps to.
    /// </summary>
    public class MappingUrlResolver : ExtendedUrlResolver
    {
        private readonly IUriMapper mMapper;
        private readonly Uri mBaseUri;

        /// <param name="mapper">The mapper to resolve through</param>
        /// <param name="baseUri">The base of relative URIs where the caller gives none; may be null</param>
        public MappingUrlResolver(IUriMapper mapper, Uri baseUri)
        {
            mMapper = mapper;
            mBaseUri = baseUri;
        }

        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            Uri mapped = ResolveAbsoluteUri(relativeUri);
            if (mapped != null)
            {
                return mapped;
            }

            Uri resolved = base.ResolveUri(baseUri ?? mBaseUri, relativeUri);
            return ResolveAbsoluteUri(resolved.OriginalString) ?? resolved;
        }

        public override Uri ResolveAbsoluteUri(string uriString)
        {
            return mMapper.MapUri(uriString);
        }
    }
}
