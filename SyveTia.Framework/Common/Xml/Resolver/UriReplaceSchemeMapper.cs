using System;
using System.Collections.Generic;

namespace SyveTia.Common.Xml.Resolver
{
    /// <summary>
    /// Maps a URI of a registered scheme, "scheme:rest", to "rest" relative to the scheme's
    /// replacement URI, and hands the result on to the base mapper where there is one.
    /// </summary>
    public class UriReplaceSchemeMapper : IUriMapper
    {
        private readonly IUriMapper mBaseMapper;
        private readonly Dictionary<string, Uri> mReplacements = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);

        /// <param name="baseMapper">The mapper that the replaced URIs go on to; may be null</param>
        public UriReplaceSchemeMapper(IUriMapper baseMapper)
        {
            mBaseMapper = baseMapper;
        }

        public void RegisterReplacementSchemeUri(string scheme, Uri replacementUri)
        {
            mReplacements[scheme] = replacementUri;
        }

        // The URI string with its scheme replaced, or null where the scheme is not registered
        private Uri Replace(string uriToMapAsString)
        {
            int colon = uriToMapAsString.IndexOf(':');
            Uri replacementUri;
            if (colon > 0 && mReplacements.TryGetValue(uriToMapAsString.Substring(0, colon), out replacementUri))
            {
                return new Uri(replacementUri, uriToMapAsString.Substring(colon + 1));
            }
            return null;
        }

        public List<Uri> PossibleMappedUris(string uriToMapAsString)
        {
            Uri replaced = Replace(uriToMapAsString);
            List<Uri> result = new List<Uri>();
            if (mBaseMapper != null)
            {
                result = mBaseMapper.PossibleMappedUris(replaced != null ? replaced.OriginalString : uriToMapAsString);
            }
            if (result.Count == 0 && replaced != null)
            {
                result.Add(replaced);
            }
            return result;
        }

        public Uri MapUri(string uriToMapAsString)
        {
            Uri replaced = Replace(uriToMapAsString);
            Uri result = null;
            if (mBaseMapper != null)
            {
                result = mBaseMapper.MapUri(replaced != null ? replaced.OriginalString : uriToMapAsString);
            }
            return result ?? replaced;
        }
    }
}
